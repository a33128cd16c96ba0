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

        /// <summary>The system variables the plug-in reads; ROAMABLEROOTPREFIX is the user's AutoCAD folder, DBMOD 0: nothing is edited in memory.</summary>
        private static readonly System.Collections.Generic.Dictionary<string, object> systemVariables = new System.Collections.Generic.Dictionary<string, object>(System.StringComparer.OrdinalIgnoreCase)
        {
            { "ROAMABLEROOTPREFIX", System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Autodesk", "AutoCAD", "enu") + System.IO.Path.DirectorySeparatorChar },
            { "DBMOD", (short)0 }
        };

        public static object GetSystemVariable(string name)
        {
            object value;
            return systemVariables.TryGetValue(name, out value) ? value : null;
        }

        public static void SetSystemVariable(string name, object value)
        {
            systemVariables[name] = value;
        }
    }
}
