/*
 * Adapts FluentFTP progress reports to a ProgressChangedEventHandler, truncating the percentage to
 * an int (99.7 becomes 99) and passing the whole FtpProgress as the user state.
 */
using FluentFTP;
using System;
using System.ComponentModel;

namespace Telnerio.Media.Updater.Kernel
{
    public class FtpProgressHandler : IProgress<FtpProgress>
    {
        readonly ProgressChangedEventHandler handler;
        public FtpProgressHandler(ProgressChangedEventHandler handler)
        {
            this.handler = handler;
        }
        public void Report(FtpProgress value)
        {
            handler.Invoke(this, new ProgressChangedEventArgs((int)value.Progress, value));
        }
    }
}
