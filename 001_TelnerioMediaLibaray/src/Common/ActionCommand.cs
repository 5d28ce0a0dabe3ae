/*
 * An ICommand that hands the command parameter to the delegate given at construction and always
 * reports it can execute; built without a delegate, Execute does nothing.
 */
using System;
using System.Windows.Input;

namespace Telnerio.Media.Libaray.Common
{
    /// <summary>
    /// 执行委托的命令，总是可以执行。
    /// 无参构造的是什么也不做的占位命令。
    /// </summary>
    public class ActionCommand : ICommand
    {
        private readonly Action<object> action;

        public ActionCommand() { }

        public ActionCommand(Action<object> action)
        {
            this.action = action;
        }

        /// <summary>
        /// CanExecute never changes, so subscriptions are dropped and the event never fires.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => action?.Invoke(parameter);
    }
}
