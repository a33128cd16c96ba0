using System;
using System.Collections;
using CDCS_Model;
using Xunit;

namespace TorraLix.Tests
{
    /// <summary>Slips seen on the jobs' paths, through the models that carry their mends.</summary>
    [Collection("server")]
    public class SlipTests
    {
        private readonly ServerFixture server;

        public SlipTests(ServerFixture server)
        {
            this.server = server;
            server.Login();
        }

        [Fact]
        public void AHandOverTheServerRefusesReportsItsMessage()
        {
            Hashtable values = new Hashtable { { "projectId", "P001" }, { "dwgFileID", "NONE" }, { "referenceFlag", "1" }, { "referenceContent", "" } };
            Assert.Equal("图纸不存在。", Assert.ThrowsAny<Exception>(() => new ProvideModel().UpdateProvideInfo(values, server.Token)).Message);
        }
    }
}
