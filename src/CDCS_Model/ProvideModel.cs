/*
 * Sends a drawing's provide-status update to the server and turns any non-OK reply code into an
 * exception carrying the server's MSG text, so callers get either true or a thrown error.
 */
using System;
using System.Collections;
using CDCS_Static;
using CDCS_Util;
using Newtonsoft.Json.Linq;

namespace CDCS_Model
{
    /// <summary>
    /// 提资
    /// </summary>
    public class ProvideModel
    {
        /// <summary>
        /// 更新图纸的提资状态：projectId、dwgFileID、referenceFlag（1 初转，2 终转1，3 终转2）、referenceContent；失败时抛出异常
        /// </summary>
        public bool UpdateProvideInfo(Hashtable values, string token)
        {
            JObject reply = HttpUtil.Post("api/provide/update", values, token);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                throw new Exception(CommonUtil.objToStr(reply["data"]["MSG"]));
            }
            return true;
        }
    }
}
