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

        public static void ShowAlertDialog(string message)
        {
            MessageBox.Show(message, "AutoCAD");
        }
    }
}
