/*
 * Sends the login name and password to the login endpoint and packs the outcome into a Hashtable
 * that callers read by key.
 */
using System.Collections;
using System.Collections.Generic;
using CDCD_JasonSerielData;
using CDCS_Static;
using CDCS_Util;
using Newtonsoft.Json.Linq;

namespace CDCS_Model
{
    /// <summary>
    /// 登录
    /// </summary>
    public class LoginModel
    {
        /// <summary>
        /// 登录验证。verifyflag为"0"时带tokeninfo、staticrole、userinfo，否则带ErrorInfo
        /// </summary>
        public Hashtable loginVertify(string username, string aesPassword)
        {
            // No token exists yet, so null is passed.
            JObject reply = HttpUtil.Post("api/login", new { userLoginName = username, password = aesPassword }, null);
            Hashtable result = new Hashtable();
            JToken data = reply["data"];
            if (CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                // On success the reply must hold TOKEN, LIST and OBJ under data; the user object
                // is wrapped in a new UserInfoData.
                result["verifyflag"] = "0";
                result["tokeninfo"] = data["TOKEN"].ToObject<TokenInfo>();
                result["staticrole"] = data["LIST"].ToObject<List<StaticRole>>();
                result["userinfo"] = new UserInfoData { OBJ = data["OBJ"].ToObject<UserInfo>() };
            }
            else
            {
                result["verifyflag"] = "1";
                // A reply without data still gets an ErrorInfo entry, set to the empty string.
                result["ErrorInfo"] = data == null ? "" : CommonUtil.objToStr(data["MSG"]);
            }
            return result;
        }
    }
}
