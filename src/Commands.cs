using Autodesk.AutoCAD.Runtime;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace TorraLix.Com
{
    /// <summary>
    /// AutoCAD调用的命令
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// 启动：工作路径、登录
        /// </summary>
        [CommandMethod("TorraLix")]
        public void TorraLix()
        {
            IniManageModel ini = new IniManageModel();
            ApplicationVariable.workSpace = ini.GetWorkSpace();
            if (string.IsNullOrEmpty(ApplicationVariable.workSpace))
            {
                SetLocalPathWnd pathWnd = new SetLocalPathWnd();
                pathWnd.bMustSetPath = true;
                Application.ShowModalWindow(pathWnd);
                if (string.IsNullOrEmpty(ApplicationVariable.workSpace))
                {
                    return;
                }
            }

            LoginWnd loginWnd = new LoginWnd();
            if (Application.ShowModalWindow(loginWnd) != true)
            {
                return;
            }
            if (loginWnd.IsSave)
            {
                ini.SetLoginName(ApplicationVariable.username);
                ini.SetLoginUserPassToSecretINI(ApplicationVariable.username, ApplicationVariable.password, CommonUtil.GetConfigFolder() + CommonConstant.SECRET_INI_NAME);
            }
        }
    }
}
