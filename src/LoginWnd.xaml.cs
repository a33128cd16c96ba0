/*
 * Runs the login dialog. Window_Loaded and userTextBox_LostFocus prefill the password box by
 * decrypting a per-user entry read from a secret INI file located relative to the application
 * path. loginButton_Click trims the credentials, AES-encrypts the password, sends both to
 * LoginModel, and on success copies the returned token, roles and user data into the static
 * ApplicationVariable store before closing with DialogResult true. The cbSave handlers keep the
 * public IsSave flag in step with the save checkbox.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;

namespace TorraLix
{
    /// <summary>
    /// LoginWnd.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWnd : Window
    {
        /// <summary>
        /// Tracks the save checkbox. It starts true, and Window_Loaded ticks the box, so it stays
        /// true unless the user unchecks it.
        /// </summary>
        public bool IsSave = true;
        public LoginWnd()
        {
            InitializeComponent();
            // Starts with an empty error line; a failed login fills it with the server's ErrorInfo
            // text.
            txtError.Text = null;
        }

        /// <summary>
        /// 登录
        /// </summary>
        private void loginButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtError.Text = null;
                string username = CommonUtil.Trim(this.userTextBox.Text);
                string password = CommonUtil.Trim(this.passwordBox.Password);
                LoginModel logmodel = new LoginModel();

                // The password is encrypted with the constant key before it is sent. The same
                // encrypted string is stored in ApplicationVariable and in userInfo, so it is
                // never kept in plain form there.
                string aesPWord = CommonUtil.AesEncrypt(password, CommonConstant.AES_KEY);
                Hashtable retlogin = logmodel.loginVertify(username, aesPWord);

                // A null result, or one without "verifyflag", counts as no usable reply: only a
                // fixed message is shown and the window stays open.
                if (retlogin != null && retlogin.ContainsKey("verifyflag"))
                {

                    string verifyflag = CommonUtil.objToStr(retlogin["verifyflag"]);
                    // Only "0" means success; any other flag value shows ErrorInfo and keeps the
                    // dialog open for another try.
                    if (verifyflag.Equals("0"))
                    {


                        // These casts assume the Hashtable holds these exact types. A missing or
                        // mistyped entry throws, the catch below reports it, and the dialog stays
                        // open with DialogResult unset.
                        ApplicationVariable.tokenInfo = (TokenInfo)retlogin["tokeninfo"];
                        ApplicationVariable.lstStaticRole = (List<StaticRole>)retlogin["staticrole"];
                        ApplicationVariable.userInfo = (UserInfoData)retlogin["userinfo"];

                        //存储用户密码
                        ApplicationVariable.userInfo.OBJ.userLoginPassword = aesPWord;

                        ApplicationVariable.username = username;
                        ApplicationVariable.password = aesPWord;

                        // Setting DialogResult to true is what tells the ShowDialog caller that
                        // login succeeded. Cancel closes without setting it.
                        this.DialogResult = true;
                        this.Close();
                    }
                    else
                    {
                        string errMessage = retlogin["ErrorInfo"].ToString();
                        txtError.Text = errMessage;
                    }
                }
                else
                {
                    MessageBox.Show(MessageConstant.MESSAGE_I_002);
                    
                }



            }
            catch (WebException ex)
            {
                // Network failures are wrapped with the NetWorkError code before reporting; every
                // other exception is reported as-is.
                ExceptionUtil.ExceptionExport(new BaseException(ex, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        private void Window_Initialized(object sender, EventArgs e)
        {

        }
  
        /// <summary>
        /// Builds only the two-column schema; no rows are added here.
        /// </summary>
        private DataTable initComboxProgramHeadTable()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("displayStartProgram"));
            dt.Columns.Add(new DataColumn("startCommand"));

            return dt;
        }

        private void bindComboxProgram(DataTable dtStartProgram)
        {
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void saveLoginName(string loginName)
        { 
        }

        private void Window_TouchEnter(object sender, TouchEventArgs e)
        {
            
        }

        private void userTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                IniManageModel iniManageService = new IniManageModel();

                //获取上一次登录的登录名
                string lastInLoginName = iniManageService.GetLoginName();
                if (lastInLoginName != null && !"".Equals(lastInLoginName)
                )
                {
                    this.userTextBox.Text = lastInLoginName;
                    // The secret INI path starts from the normalized application path, climbs with
                    // GetParent(...).Parent, then appends the config folder and the secret INI
                    // file name.
                    string fileName = FileUtil.ToRealDirectory(Directory.GetParent(FileUtil.ToRealDirectory(CommonUtil.GetApplicationPath())).Parent.FullName) + CommonConstant.CONFIGFOLD + "\\" + CommonConstant.SECRET_INI_NAME;
                    string lastInLoginUserPass = iniManageService.GetLoginUserPassFromSecretINI(lastInLoginName, fileName);
                    if (lastInLoginUserPass != null && !"".Equals(lastInLoginUserPass)
                   )
                    {
                        // The INI holds the encrypted form. It is decrypted with the same key for
                        // display, and loginButton_Click encrypts it again on submit.
                        string mm = CommonUtil.AesDecrypt(lastInLoginUserPass, CommonConstant.AES_KEY);
                        this.passwordBox.Password = mm;
                    }
                }

                // Ticking the box here raises cbSave_Checked, which sets IsSave to true.
                cbSave.IsChecked = true;
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }


        /// <summary>
        /// The password is cleared first so a password prefilled for an earlier name never stays
        /// with a new one. It is refilled only if the secret INI has an entry for the typed name.
        /// </summary>
        private void userTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                string lastInLoginName = userTextBox.Text;
                passwordBox.Password = "";

                if (lastInLoginName != null && !"".Equals(lastInLoginName))
                {
                    IniManageModel iniManageService = new IniManageModel();
                    string fileName = FileUtil.ToRealDirectory(Directory.GetParent(FileUtil.ToRealDirectory(CommonUtil.GetApplicationPath())).Parent.FullName) + CommonConstant.CONFIGFOLD + "\\" + CommonConstant.SECRET_INI_NAME;
                    string lastInLoginUserPass = iniManageService.GetLoginUserPassFromSecretINI(lastInLoginName, fileName);
                    if (lastInLoginUserPass != null && !"".Equals(lastInLoginUserPass))
                    {
                        string mm = CommonUtil.AesDecrypt(lastInLoginUserPass, CommonConstant.AES_KEY);

                        passwordBox.Password = mm;
                    }
                }
            }
            catch (WebException ex)
            {
                ExceptionUtil.ExceptionExport(new BaseException(ex, ERROR_CODE.NetWorkError));
            }
            catch (Exception ex)
            {
                ExceptionUtil.ExceptionExport(ex);
            }
        }

        /// <summary>
        /// Reads IsChecked instead of assuming true, so a null (indeterminate) state counts as not
        /// saving.
        /// </summary>
        private void cbSave_Checked(object sender, RoutedEventArgs e)
        {
            if (cbSave.IsChecked == true)
            {
                IsSave = true;
            }
            else
            {
                IsSave = false;
            }
        }

        private void cbSave_Unchecked(object sender, RoutedEventArgs e)
        {
            IsSave = false;
        }
    }
}
