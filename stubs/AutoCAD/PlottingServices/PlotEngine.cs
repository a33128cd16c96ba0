// Stand-in for AutoCAD's Autodesk.AutoCAD.PlottingServices.PlotEngine. No rendering: a document
// plotted to a file gives a plain PDF with a page for each page begun, sized by the media's mm
// (else by the plotted window), listing the drawing, layout, window, plot style and the
// attributes of the frames (block references) inside the window.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.PlottingServices
{
    public class PlotEngine : IDisposable
    {
        private string fileName;
        private string documentName;
        private readonly List<(double width, double height, List<string> lines)> pages = new List<(double, double, List<string>)>();

        public void BeginPlot(object plotProgressDialog, object parameters)
        {
        }

        /// <summary>
        /// Only the file name is kept, and only when plotToFile is set; the copies count is ignored
        /// here, while AutoCAD's engine plots that many copies.
        /// </summary>
        public void BeginDocument(PlotInfo plotInfo, string documentName, object parameters, int copies, bool plotToFile, string fileName)
        {
            this.fileName = plotToFile ? fileName : null;
            this.documentName = documentName;
            pages.Clear();
        }

        public void BeginPage(PlotPageInfo pageInfo, PlotInfo plotInfo, bool lastPage, object parameters)
        {
            PlotSettings settings = plotInfo.OverrideSettings;
            BlockTableRecord space = (BlockTableRecord)plotInfo.Layout.Target;
            Extents2d window = settings.PlotWindowArea;
            List<string> lines = new List<string>
            {
                "Drawing: " + documentName,
                "Layout: " + (settings.ModelType ? "Model" : space.Name),
                string.Format(CultureInfo.InvariantCulture, "Window: ({0},{1}) - ({2},{3})", window.MinPoint.X, window.MinPoint.Y, window.MaxPoint.X, window.MaxPoint.Y),
                "Plot style: " + settings.CurrentStyleSheet,
                "Media: " + settings.CanonicalMediaName
            };
            foreach (BlockReference br in space.Cast<ObjectId>().Select(id => id.Target).OfType<BlockReference>())
            {
                Extents3d box = br.GeometricExtents;
                if (br.AttributeCollection.Count > 0 && box.MinPoint.X >= window.MinPoint.X && box.MinPoint.Y >= window.MinPoint.Y && box.MaxPoint.X <= window.MaxPoint.X && box.MaxPoint.Y <= window.MaxPoint.Y)
                {
                    lines.Add("Frame: " + br.Name);
                    lines.AddRange(br.AttributeCollection.Select(id => (AttributeReference)id.Target).Select(a => a.Tag + ": " + a.TextString));
                }
            }
            Match mm = Regex.Match(settings.CanonicalMediaName ?? "", @"([\d.]+)_x_([\d.]+)_MM");
            double width = mm.Success ? double.Parse(mm.Groups[1].Value, CultureInfo.InvariantCulture) : window.MaxPoint.X - window.MinPoint.X;
            double height = mm.Success ? double.Parse(mm.Groups[2].Value, CultureInfo.InvariantCulture) : window.MaxPoint.Y - window.MinPoint.Y;
            pages.Add((Math.Max(width, 10) * 72 / 25.4, Math.Max(height, 10) * 72 / 25.4, lines));
        }

        /// <summary>
        /// This is empty in this stub, while AutoCAD generates the page's graphics between this
        /// call and EndGenerateGraphics.
        /// </summary>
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
            // Without plotToFile this stub outputs nothing, whereas AutoCAD sends the job to the
            // configured plot device.
            if (fileName != null)
            {
                File.WriteAllBytes(fileName, Pdf());
            }
        }

        public void EndPlot(object parameters)
        {
        }

        public void Dispose()
        {
        }

        /// <summary>One Helvetica line a text; text with other than ASCII is written as UTF-16BE hex.</summary>
        private byte[] Pdf()
        {
            StringBuilder kids = new StringBuilder();
            for (int i = 0; i < pages.Count; i++)
            {
                kids.Append(4 + 2 * i).Append(" 0 R ");
            }
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            Action<string> obj = body => { offsets.Add(pdf.Length); pdf.Append(offsets.Count).Append(" 0 obj\n").Append(body).Append("\nendobj\n"); };
            obj("<< /Type /Catalog /Pages 2 0 R >>");
            obj("<< /Type /Pages /Kids [" + kids + "] /Count " + pages.Count + " >>");
            obj("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>");
            foreach ((double width, double height, List<string> lines) in pages)
            {
                StringBuilder text = new StringBuilder("BT /F1 10 Tf 12 TL 20 ").Append((int)height - 30).Append(" Td\n");
                foreach (string line in lines)
                {
                    text.Append(line.All(c => c < 128) ? "(" + line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ")" : "<FEFF" + Convert.ToHexString(Encoding.BigEndianUnicode.GetBytes(line)) + ">").Append(" Tj T*\n");
                }
                text.Append("ET");
                obj(string.Format(CultureInfo.InvariantCulture, "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0:0.##} {1:0.##}] /Resources << /Font << /F1 3 0 R >> >> /Contents {2} 0 R >>", width, height, offsets.Count + 2));
                obj("<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream");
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
