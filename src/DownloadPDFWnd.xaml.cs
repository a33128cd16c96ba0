/*
 * Loads the XAML-defined layout of a window; no further behavior is coded here.
 */
using CDCD_JasonSerielData;
using CDCS_Util;
using System.Windows;

namespace TorraLix
{
    public partial class DownloadPDFWnd : Window
    {
        public DownloadPDFWnd()
        {
            InitializeComponent();
        }
    }
}
