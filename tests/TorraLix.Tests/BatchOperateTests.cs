using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using Xunit;

namespace TorraLix.Tests
{
    [Collection("server")]
    public class BatchOperateTests
    {
        private readonly ServerFixture server;

        public BatchOperateTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void BasePdfOfADrawingDownloadsFromItsUrl()
        {
            server.Login();
            List<DownPDFData> list = new ProjectModel().getBasePDFInfo("P001", "D101", "DD101", server.Token);
            Assert.Equal("基础平面图.dwg", Assert.Single(list).dwgFileName);
            string target = Path.Combine(server.Root, "out", "基础平面图.pdf");
            new CreateDWGModel().DownloadTemplate(list[0].pdfFileUrl, target);
            // The PDF is not parsed. The label is turned into the uppercase hex of its UTF-16
            // big-endian bytes and searched for in the raw file, so this passes only if the PDF
            // stores that text as such a hex string.
            Assert.Contains(Convert.ToHexString(Encoding.BigEndianUnicode.GetBytes("图号: 基施-01")), File.ReadAllText(target));
        }

        [Fact]
        public void SignedPdfIsItsOwnFileAndADrawingWithoutPdfHasNone()
        {
            server.Login();
            ProjectModel model = new ProjectModel();
            Assert.EndsWith("pdf/P001/D101/基础平面图_签名.pdf", Assert.Single(model.getQMPDFInfo("P001", "D101", "DD101", server.Token)).pdfFileUrl);
            Assert.Empty(model.getBasePDFInfo("P001", "D102", "DD102", server.Token));
            Assert.Empty(model.getQMPDFInfo("P001", "D102", "DD102", server.Token));
            // An unknown drawing id makes getBasePDFInfo throw rather than return an empty list.
            // ThrowsAny accepts any exception type.
            Assert.ThrowsAny<Exception>(() => model.getBasePDFInfo("P001", "NONE", "", server.Token));
        }

        [Fact]
        public void LeaderGetsTheSubitemsHeLeadsADesignerTheOnesHeWorksIn()
        {
            server.Login("lisi", "654321");
            GetResponsibleSubitemParaRequestData leader = new ProjectModel().GetResponsibleSubitemInfo("P001", "PK001");
            Assert.Equal(CommonConstant.ATTR_PROFESSIONAL_MAIN_LEADER_CODE, leader.data.OBJ);
            Assert.Equal("JG", leader.data.OBJ2);
            Assert.Equal("S001", Assert.Single(leader.data.LIST).projectSubitemId);

            // Logs in again as the default user; the calls below pass that user's token.
            server.Login();
            Assert.Equal(new[] { "S001" }, new ProjectModel().getRelateSubitemList("P001", "PK001", server.Token).Select(s => s.projectSubitemId));
            Assert.Empty(new ProjectModel().getRelateSubitemList("P001", "PK002", server.Token));
        }
    }
}
