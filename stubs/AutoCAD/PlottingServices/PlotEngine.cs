// Stand-in for AutoCAD's Autodesk.AutoCAD.PlottingServices.PlotEngine. No real plot: a document
// plotted to a file gives a PDF with one blank page for each page begun.
using System;
using System.IO;
using System.Text;

namespace Autodesk.AutoCAD.PlottingServices
{
    public class PlotEngine : IDisposable
    {
        private string fileName;
        private int pages;

        public void BeginPlot(object plotProgressDialog, object parameters)
        {
        }

        public void BeginDocument(PlotInfo plotInfo, string documentName, object parameters, int copies, bool plotToFile, string fileName)
        {
            this.fileName = plotToFile ? fileName : null;
            pages = 0;
        }

        public void BeginPage(PlotPageInfo pageInfo, PlotInfo plotInfo, bool lastPage, object parameters)
        {
            pages++;
        }

        public void BeginGenerateGraphics(object parameters)
        {
        }

        public void EndGenerateGraphics(object parameters)
        {
        }

        public void EndPage(object parameters)
        {
        }

        public void EndDocument(object parameters)
        {
            if (fileName != null)
            {
                File.WriteAllBytes(fileName, BlankPdf(Math.Max(pages, 1)));
            }
        }

        public void EndPlot(object parameters)
        {
        }

        public void Dispose()
        {
        }

        private static byte[] BlankPdf(int pageCount)
        {
            StringBuilder kids = new StringBuilder();
            for (int i = 0; i < pageCount; i++)
            {
                kids.Append(3 + i).Append(" 0 R ");
            }
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new System.Collections.Generic.List<int>();
            Action<string> obj = body => { offsets.Add(pdf.Length); pdf.Append(offsets.Count).Append(" 0 obj\n").Append(body).Append("\nendobj\n"); };
            obj("<< /Type /Catalog /Pages 2 0 R >>");
            obj("<< /Type /Pages /Kids [" + kids + "] /Count " + pageCount + " >>");
            for (int i = 0; i < pageCount; i++)
            {
                obj("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 842 595] >>");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(offsets.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
            {
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            }
            pdf.Append("trailer\n<< /Size ").Append(offsets.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
