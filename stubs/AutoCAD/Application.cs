// Stand-in for AutoCAD's Autodesk.AutoCAD.ApplicationServices.Application: the host program,
// not rebuilt. Windows are shown as plain WPF windows, alerts as message boxes.
using System.Windows;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static bool? ShowModalWindow(Window formToShow)
        {
            return formToShow.ShowDialog();
        }

        public static void ShowModelessWindow(Window formToShow)
        {
            formToShow.Show();
        }

        public static void ShowModelessDialog(System.Windows.Forms.Form formToShow)
        {
            formToShow.Show();
        }

        public static void ShowAlertDialog(string message)
        {
            MessageBox.Show(message, "AutoCAD");
        }

        /// <summary>
        /// The system variables the plug-in reads; ROAMABLEROOTPREFIX is the stand-in's user folder
        /// (under the local application data); DBMOD is asked of the active drawing.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, object> systemVariables = new System.Collections.Generic.Dictionary<string, object>(System.StringComparer.OrdinalIgnoreCase)
        {
            { "ROAMABLEROOTPREFIX", System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "TorraLix CAD stand-in") + System.IO.Path.DirectorySeparatorChar }
        };

        /// <summary>DBMOD is non-zero while the active drawing differs from what it held when last read or saved.</summary>
        public static object GetSystemVariable(string name)
        {
            if (string.Equals(name, "DBMOD", System.StringComparison.OrdinalIgnoreCase))
            {
                return (short)(DocumentManager.MdiActiveDocument?.Database.IsModified == true ? 1 : 0);
            }
            object value;
            if (!systemVariables.TryGetValue(name, out value))
            {
                return null;
            }
            if (string.Equals(name, "ROAMABLEROOTPREFIX", System.StringComparison.OrdinalIgnoreCase))
            {
                FillUserFolder((string)value);
            }
            return value;
        }

        /// <summary>The user folder as a fresh install has it: the PDF plotter and its plot style, blank placeholders.</summary>
        private static void FillUserFolder(string folder)
        {
            foreach (string file in new[] { System.IO.Path.Combine("Plotters", "DWG To PDF.pc3"), System.IO.Path.Combine("Plotters", "Plot Styles", "monochrome.ctb") })
            {
                string path = System.IO.Path.Combine(folder, file);
                if (!System.IO.File.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
                    System.IO.File.WriteAllBytes(path, new byte[0]);
                }
            }
        }
    }
}
