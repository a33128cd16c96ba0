/*
 * Appends a timestamped line with the exception's full text to a log file in the system temp
 * folder, then shows its message in a WPF MessageBox. A failure in either step is swallowed.
 */
using System;
using System.IO;
using System.Windows;

namespace CDCS_Util
{
    /// <summary>
    /// 异常处理
    /// </summary>
    public static class ExceptionUtil
    {
        /// <summary>
        /// 记录日志并提示用户，本身不抛出异常
        /// </summary>
        public static void ExceptionExport(Exception ex)
        {
            try
            {
                File.AppendAllText(Path.Combine(Path.GetTempPath(), "TorraLix.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + ex + Environment.NewLine);
                MessageBox.Show(ex.Message);
            }
            catch (Exception)
            {
            }
        }
    }
}
