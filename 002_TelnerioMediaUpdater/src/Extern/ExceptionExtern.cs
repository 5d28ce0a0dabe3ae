/*
 * Flattens an exception and its inner exceptions into one colon-joined message, so an outer "A"
 * wrapping "B" gives "A:B". The Exception overload casts to _Exception and reuses the recursive
 * version.
 */
using System;
using System.Runtime.InteropServices;

namespace Telnerio.Media.Updater.Extern
{
    public  static class ExceptionExtern
    {
        public static string GetMessage(this _Exception e)
        {
            if (e.InnerException != null)
            {
                return e.Message + ":" + e.InnerException.GetMessage();
            }
            return e.Message;
        }

        public static string GetMessage(this Exception e)
        {
            return ((_Exception)e).GetMessage();
        }
    }
}
