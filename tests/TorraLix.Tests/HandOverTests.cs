/*
 * Checks that, when the server refuses a hand-over of an unknown drawing,
 * ProvideModel.UpdateProvideInfo throws with the server's own message as the exception text.
 */
using System;
using System.Collections;
using CDCS_Model;
using Xunit;

namespace TorraLix.Tests
{
    /// <summary>Hand-over (提资) of a drawing through ProvideModel.</summary>
    [Collection("server")]
    public class HandOverTests
    {
        private readonly ServerFixture server;

        public HandOverTests(ServerFixture server)
        {
            this.server = server;
            server.Login();
        }

        [Fact]
        public void AHandOverTheServerRefusesReportsItsMessage()
        {
            // Hand-over fields for drawing "NONE".
            Hashtable values = new Hashtable { { "projectId", "P001" }, { "dwgFileID", "NONE" }, { "referenceFlag", "1" }, { "referenceContent", "" } };
            Assert.Equal("图纸不存在。", Assert.ThrowsAny<Exception>(() => new ProvideModel().UpdateProvideInfo(values, server.Token)).Message);
        }
    }
}
