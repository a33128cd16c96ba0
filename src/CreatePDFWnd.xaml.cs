/*
 * Switches between two option panels of a PDF creation window. The local radio button shows the
 * local panel and hides the server batch panel, and the server radio button does the reverse.
 */
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;

namespace TorraLix
{
    public partial class CreatePDFWnd : Window
    {
        public CreatePDFWnd()
        {
            InitializeComponent();
        }
        private void regionAreaButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void localCreatePDFRadioButton_Click(object sender, RoutedEventArgs e)
        {
            localCreatPDFPanel.Visibility = Visibility.Visible;
            // Hidden keeps the panel's layout space, so switching does not shift the rest of the
            // window.
            serverBatchCreatePDFPanel.Visibility = Visibility.Hidden;
        }

        private void serverCreatePDFRadioButton1_Click(object sender, RoutedEventArgs e)
        {
            serverBatchCreatePDFPanel.Visibility = Visibility.Visible;
            localCreatPDFPanel.Visibility = Visibility.Hidden;
        }
    }
}
