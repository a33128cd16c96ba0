/*
 * Wraps a WebException so that its message starts with the network-error text, and keeps the
 * original as InnerException.
 */
using System;
using System.Net;
using CDCS_Static;

namespace CDCS_Util
{
    /// <summary>
    /// 与服务器通信时的异常
    /// </summary>
    public class BaseException : Exception
    {
        /// <summary>
        /// Defaults the code to ERROR_CODE.NetWorkError; all three constructors end in the int
        /// overload.
        /// </summary>
        public BaseException(WebException ex) : this(ex, ERROR_CODE.NetWorkError)
        {
        }

        public BaseException(WebException ex, int errorCode) : base(MessageConstant.MESSAGE_E_NETWORK + ex.Message, ex)
        {
        }

        public BaseException(WebException ex, ERROR_CODE errorCode) : this(ex, (int)errorCode)
        {
        }
    }
}
