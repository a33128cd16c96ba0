/*
 * Downloads a chosen set of PDF drawings into a local folder in normal, signed or sealed form.
 * PdfDownLoadModel wraps each PDFDrawFileData as a grid row and raises PropertyChanged when its
 * status or error changes, so the grid shows progress. The user picks a folder with OnSelectPath,
 * then OnOK starts a background thread. That thread walks the rows in order, builds each target
 * path with GetSaveFilePath and records success or the error on the row. Rows that already
 * succeeded are skipped, so pressing OK again retries only the rest.
 */
using CDCD_JasonSerielData;
using CDCS_Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace TorraLix
{
    public class PdfDownLoadModel : INotifyPropertyChanged
    {
        /// <summary>
        /// 失败原因
        /// </summary>
        private string err;
        public PDFDrawFileData pdfData { get; set; }
        /// <summary>
        /// Three states: null before any attempt, false after a failure and true after success.
        /// Each change notifies the bound grid.
        /// </summary>
        public bool? IsSuccessDownloaded { get { return isSuccessDownloaded; }
            set
            {
                isSuccessDownloaded = value;
                this.OnProperyChanged("IsSuccessDownloaded");
            }
        }
        /// <summary>
        /// Relies on pdfData being non-null, which the constructor enforces.
        /// </summary>
        public string Name { get { return pdfData.pdfFileName; } }
        public string Err
        {
            get { return err; }
            set
            {
                err = value;
                this.OnProperyChanged("Err");
            }
        }
        public PdfDownLoadModel(PDFDrawFileData pdfData)
        {
            if (pdfData == null)
                throw new ArgumentNullException("pdfData=null");
            this.pdfData = pdfData;
        }
        /// <summary>
        /// Marks the row failed and stores the reason; both setters raise PropertyChanged.
        /// </summary>
        public void SetErr(string err)
        {
            this.IsSuccessDownloaded = false;
            this.Err = err;
        }
        private bool? isSuccessDownloaded = null;
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnProperyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
    }
    /// <summary>
    /// PdfDownloadWnd.xaml 的交互逻辑
    /// </summary>
    public partial class PdfDownloadWnd : Window
    {
        /// <summary>
        /// Chooses which URL each download uses and which prefix goes before the saved file name.
        /// </summary>
        private PdfType mPdfType;
        private ObservableCollection<PdfDownLoadModel> mPdfItems = new
            ObservableCollection<PdfDownLoadModel>();
        /// <summary>
        /// The chosen folder with a trailing backslash. OnOK sets it before starting the thread,
        /// and GetSaveFilePath reads it.
        /// </summary>
        private string mSavePath;
        /// <summary>
        /// A null pdfItems throws inside the try and is logged. InitData is then skipped, so the
        /// title gets no suffix and the grid stays unbound.
        /// </summary>
        public PdfDownloadWnd(PdfType pdfType, List<PDFDrawFileData> pdfItems)
        {
            try
            {
                InitializeComponent();
                this.mPdfType = pdfType;
                foreach (PDFDrawFileData item in pdfItems)
                {
                    this.mPdfItems.Add(new PdfDownLoadModel(item));
                }
                InitData();
            }
            catch(System.Net.WebException ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(new CDCS_Util.BaseException(ex));
            }
            catch (Exception ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(ex);
            }
        }
        private void InitData()
        {
            switch (this.mPdfType)
            {
                case PdfType.kSigned:
                    this.Title += "-[签名版]";break;
                case PdfType.kSealed:
                    this.Title += "-[盖章版]"; break;
                default:
                    break;
            }
            // The path box stays disabled until a folder is picked, so the user cannot type a path
            // first.
            this.txtPath.IsEnabled = false;
            this.dataGrid.ItemsSource = this.mPdfItems;
        }
        private void dataGrid_LoadingRow(object sender, System.Windows.Controls.DataGridRowEventArgs e)
        {
            try
            {
                e.Row.Header = e.Row.GetIndex() + 1;
            }
            catch (System.Net.WebException ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(new CDCS_Util.BaseException(ex));
            }
            catch (Exception ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(ex);
            }
        }
        private void OnSelectPath(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
                if (fbd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;
                this.txtPath.Text = fbd.SelectedPath;
                this.txtPath.IsEnabled = true;
            }
            catch (System.Net.WebException ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(new CDCS_Util.BaseException(ex));
            }
            catch (Exception ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(ex);
            }
        }
        private void OnOK(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.mPdfItems == null || this.mPdfItems.Count == 0)
                    return;
                var path = this.txtPath.Text.Trim();
                // Any text that is not an existing directory, including an empty box, stops here.
                if (!System.IO.Directory.Exists(path))
                {
                    MessageBox.Show("保存目录不存在！");
                    return;
                }
                this.mSavePath = path + "\\";
                // Downloads run on a separate thread so the window stays responsive; the button
                // is disabled until the thread ends, so a second click cannot start another.
                this.btnOK.IsEnabled = false;
                System.Threading.Thread trd = new Thread(new ThreadStart(this.DownloadThread));
                trd.Start();
            }
            catch (System.Net.WebException ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(new CDCS_Util.BaseException(ex));
            }
            catch (Exception ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(ex);
            }
        }
        private void DownloadThread()
        {
            try
            {
                var mode = new CreateDWGModel();
                foreach (var pdf in this.mPdfItems)
                {
                    try
                    {
                        Thread.Sleep(100);
                        // Skipping rows that already succeeded turns a second OK click into a
                        // retry of only the failed or untried rows.
                        if (pdf.IsSuccessDownloaded != null && pdf.IsSuccessDownloaded.Value)
                        {
                            continue;
                        }
                        // The signed type needs signFileUrl; any other type except kNormal needs
                        // signSealFileUrl. When that URL is missing, the row is marked failed
                        // without any request.
                        if (this.mPdfType != PdfType.kNormal && (this.mPdfType == PdfType.kSigned ? pdf.pdfData.signFileUrl : pdf.pdfData.signSealFileUrl) == null)
                        {
                            pdf.SetErr("服务器文件不存在");
                            continue;
                        }
                        if (this.mPdfType == PdfType.kSigned)
                        {
                            mode.DownloadTemplate(pdf.pdfData.signFileUrl, this.GetSaveFilePath("[签名版]" + pdf.pdfData.pdfFileName));
                        }
                        else if (this.mPdfType == PdfType.kSealed)
                        {
                            mode.DownloadTemplate(pdf.pdfData.signSealFileUrl, this.GetSaveFilePath("[盖章版]" + pdf.pdfData.pdfFileName));
                        }
                        else
                        {
                            mode.DownloadTemplate(pdf.pdfData.pdfFileUrl, this.GetSaveFilePath(pdf.pdfData.pdfFileName));
                        }

                    }
                    catch (Exception e)
                    {
                       
                        // A failure affects only this row; the loop goes on to the next file.
                        pdf.SetErr(e.Message);
                      
                        continue;
                    }
                    pdf.IsSuccessDownloaded = true;
                    pdf.Err = null;
                    // ScrollIntoView touches a UI element, so it runs on the dispatcher thread,
                    // and Invoke waits for it before the next file starts.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.dataGrid.ScrollIntoView(pdf);
                    }));
                }
            }
            catch (System.Net.WebException ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(new CDCS_Util.BaseException(ex));
            }
            catch (Exception ex)
            {
                CDCS_Util.ExceptionUtil.ExceptionExport(ex);
            }
            finally
            {
                // Re-enabling the button in finally brings it back even when the loop ends with an
                // exception.
                this.Dispatcher.BeginInvoke(new Action(() => this.btnOK.IsEnabled = true));
            }
        }

        /// <summary>
        /// Resolves fileName under the save folder and refuses any result outside it. With folder
        /// D:\out\ and name a.pdf the result is D:\out\a.pdf. A name starting with ..\ resolves to
        /// D:\a.pdf instead, fails the StartsWith test and throws, and DownloadThread stores that
        /// as the row's error.
        /// </summary>
        private string GetSaveFilePath(string fileName)
        {
            string baseDir = Path.GetFullPath(this.mSavePath);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDir += Path.DirectorySeparatorChar;
            string target = Path.GetFullPath(Path.Combine(baseDir, fileName));
            if (!target.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                throw new IOException("文件名无效");
            return target;
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
