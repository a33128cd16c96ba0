// Stand-in for AutoCAD's PaletteSet: a dockable palette, shown here as a plain window that hosts
// the palettes' WPF content.
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.AutoCAD.Windows
{
    public class PaletteSet
    {
        private readonly Window window = new Window();
        private readonly TabControl tabs = new TabControl();

        public PaletteSet(string name)
        {
            window.Title = name;
            window.Content = tabs;
            // A palette hides when the user closes it, and can be shown again.
            window.Closing += (sender, e) =>
            {
                e.Cancel = true;
                window.Hide();
            };
        }

        public bool Visible
        {
            get { return window.IsVisible; }
            set
            {
                if (value)
                {
                    window.Show();
                }
                else
                {
                    window.Hide();
                }
            }
        }

        public void AddVisual(string name, UIElement control)
        {
            tabs.Items.Add(new TabItem { Header = name, Content = control });
        }
    }
}
