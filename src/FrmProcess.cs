/*
 * Shows a modal progress bar driven by static fields in CommonConstant rather than by calls from
 * its owner. Load sets the caption and range, then starts a thread that sleeps
 * PROCESS_BAR_SLEEP_INTERVAL, copies processBarCurrentValue to the bar through Invoke, and closes
 * the form once the value reaches the maximum or processBarForceCloseFlag is set. Whoever starts
 * the work must clear that flag before showing the form, or the first poll closes it.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using CDCS_Static;

namespace TorraLix
{
    public partial class FrmProcess : Form
    {
        /// <summary>
        /// 代理声明(设置进度条位置)
        /// </summary>
        /// <param name="ipos">要设置的进度条数值</param>
        private delegate void DelegateSetPos(int ipos);

        /// <summary>
        /// 代理声明(关闭form)
        /// </summary>
        private delegate void DelegateCloseForm();

        /// <summary>
        /// Must be set before the form is shown, since Load copies it into the title bar.
        /// </summary>
        public String caption;
        public FrmProcess()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 设置进度条位置
        /// </summary>
        /// <param name="ipos">要设置的进度条数值</param>
        private void SetProcessPos(int ipos)
        {
            // Called from the polling thread, so it re-enters itself on the UI thread through a
            // blocking Invoke; values above the maximum are cut to it because ProgressBar.Value
            // throws outside its range.
            if (this.InvokeRequired)
            {
                DelegateSetPos setPos = new DelegateSetPos(this.SetProcessPos);
                this.Invoke(setPos, ipos);
            }
            else
            {
                if (ipos > CommonConstant.PROCESS_BAR_MAX_VALUE)
                {
                    this.progressBar1.Value = CommonConstant.PROCESS_BAR_MAX_VALUE;
                }
                else
                {
                    this.progressBar1.Value = ipos;
                }
            }
        }

        /// <summary>
        /// 关闭frm
        /// </summary>
        private void CloseForm()
        {
            if (this.InvokeRequired)
            {
                DelegateCloseForm closeForm = new DelegateCloseForm(this.CloseForm);
                this.Invoke(closeForm);
            }
            else
            {
                this.Close();
            }
           
        }

        // 画面加载处理
        private void FrmProcess_Load(object sender, EventArgs e)
        {
            this.Text = this.caption;
            this.progressBar1.Minimum = 0;
            this.progressBar1.Maximum = CommonConstant.PROCESS_BAR_MAX_VALUE;
            Thread awThread = new Thread(SleepT);
            awThread.Start();
        }

        /// <summary>
        /// 线程
        /// </summary>
        private void SleepT()
        {
            try
            {
                while (true)
                {
                    Thread.Sleep(CommonConstant.PROCESS_BAR_SLEEP_INTERVAL);
                    SetProcessPos(CommonConstant.processBarCurrentValue);
                    // Checked after the bar is updated, so a final value equal to the maximum is
                    // drawn before the form closes.
                    if (CommonConstant.processBarCurrentValue >= CommonConstant.PROCESS_BAR_MAX_VALUE)
                    {
                        break;
                    }
                    if (CommonConstant.processBarForceCloseFlag)
                    {
                        break;
                    }
                }
            }
            catch
            {
                // 异常不用处理
            }
            finally
            {
                // Runs on every exit, including exceptions swallowed above, so the owner's modal
                // ShowDialog can return.
                CloseForm();
            }
        }
    }
}
