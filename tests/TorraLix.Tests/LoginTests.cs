/*
 * Checks login replies and the saved login. A reply is a Hashtable whose "verifyflag" is "0" on
 * success, with token, user and roles, and "1" on failure, with the server's text under
 * "ErrorInfo". The constructor does not log in, because each test makes its own login call.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using Xunit;

namespace TorraLix.Tests
{
    [Collection("server")]
    public class LoginTests
    {
        private readonly ServerFixture server;

        public LoginTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void GoodLoginReturnsTokenAndUser()
        {
            Hashtable reply = server.Login();
            Assert.Equal("0", reply["verifyflag"]);
            Assert.False(string.IsNullOrEmpty(((TokenInfo)reply["tokeninfo"]).access_token));
            // The user object is wrapped in UserInfoData and read through its OBJ member.
            UserInfo user = ((UserInfoData)reply["userinfo"]).OBJ;
            Assert.Equal("U001", user.userId);
            Assert.Equal("JG", user.userSpecialtyList[0].specialtyCode);
            Assert.Equal("designer", ((List<StaticRole>)reply["staticrole"])[0].roleCode);
        }

        [Fact]
        public void WrongPasswordAndUnknownUserAreRefusedWithTheServersText()
        {
            Hashtable wrong = server.Login("zhangsan", "000000");
            Assert.Equal("1", wrong["verifyflag"]);
            Assert.Equal("密码错误。", wrong["ErrorInfo"]);
            Hashtable unknown = server.Login("nobody", "123456");
            Assert.Equal("用户不存在。", unknown["ErrorInfo"]);
        }

        [Fact]
        public void SavedLoginReadsBackAsTheWindowReadsIt()
        {
            IniManageModel ini = new IniManageModel();
            // Directory.GetParent(...).Parent is two levels above the application folder; the
            // config folder and the secret ini name are appended there.
            string secret = FileUtil.ToRealDirectory(Directory.GetParent(FileUtil.ToRealDirectory(CommonUtil.GetApplicationPath())).Parent.FullName) + CommonConstant.CONFIGFOLD + "\\" + CommonConstant.SECRET_INI_NAME;
            ini.SetLoginName("zhangsan");
            // The password is stored AES-encrypted with the constant key and is decrypted after
            // reading, as the login window reads it.
            ini.SetLoginUserPassToSecretINI("zhangsan", CommonUtil.AesEncrypt("123456", CommonConstant.AES_KEY), secret);

            string name = ini.GetLoginName();
            Assert.Equal("zhangsan", name);
            Assert.Equal("123456", CommonUtil.AesDecrypt(ini.GetLoginUserPassFromSecretINI(name, secret), CommonConstant.AES_KEY));
            // A user with no saved password reads back as an empty string.
            Assert.Equal("", ini.GetLoginUserPassFromSecretINI("lisi", secret));
        }
    }
}
