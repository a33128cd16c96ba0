/*
 * Loads the XAML-defined layout of a window; no other behavior is coded here.
 */
using CDCD_JasonSerielData;
using System.Windows;

namespace TorraLix
{
    public partial class DownloadDWGWnd : Window
    {
        public DownloadDWGWnd()
        {
            InitializeComponent();
        }
    }
}
