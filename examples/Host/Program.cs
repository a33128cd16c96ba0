// Does AutoCAD's part for the example: loads the plug-in (NETLOAD) and runs its TorraLix
// command through the AutoCAD stand-in. WPF windows need Windows.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;

namespace Host
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string plugin = args.Length > 0 ? args[0] : Path.Combine("src", "bin", "Debug", "net10.0-windows", "TorraLix.dll");
            Assembly.LoadFrom(Path.GetFullPath(plugin));
            System.Windows.Application app = new System.Windows.Application { ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown };
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute("TorraLix ", true, false, false);
            // AutoCAD's own message loop: runs while a window is shown (a closed palette only hides).
            if (app.Windows.Count > 0)
            {
                System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                timer.Tick += (sender, e) =>
                {
                    if (!app.Windows.Cast<System.Windows.Window>().Any(w => w.IsVisible))
                    {
                        app.Shutdown();
                    }
                };
                timer.Start();
                app.Run();
            }
        }
    }
}
