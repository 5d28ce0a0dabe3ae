/*
 * Builds one error string from an exception chain by joining each message to its inner exception's
 * message, outer first, separated by ':'. For example, an outer "A" wrapping an inner "B" gives
 * "A:B". The Exception overload casts to the _Exception interface and reuses the same recursion.
 */
using System;
using System.Runtime.InteropServices;

namespace Telnerio.Media.Libaray.Extern
{
    public static class ExceptionExtern
    {
        /// <summary>
        /// 获得错误信息
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static string GetMessage(this _Exception e)
        {
            if (e.InnerException != null)
            {
                return e.Message + ":" + e.InnerException.GetMessage();
            }
            else
            {
                return e.Message;
            }
        }

        /// <summary>
        /// 获得错误信息
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static string GetMessage(this Exception e)
        {
            return ((_Exception)e).GetMessage();
        }
    }
}
