/*
 * Adds a busy indicator to ViewModel's guarded execution. WaitMessage holds the text shown while
 * work runs, and both SafeWithMessage overloads clear it in a finally block, even when the work
 * throws. WaitableFragment treats a non-null WaitMessage as a reason to refuse closing.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Telnerio.Media.Libaray.Common;
using Telnerio.Media.Libaray.Component;

namespace Telnerio.Media.Libaray.Fragments
{
     /// <summary>
     /// 带等待的视图模型类
     /// 当执行安全方法时，可见需等待划面
     /// </summary>
    public class WaitableViewModel: ViewModel
    {
        /// <summary>
        /// 刷新
        /// </summary>
        public ICommand CommandRefresh
        { 
            get { return (ICommand)GetValue(); }
            set { SetValue(value);}
        }

        /// <summary>
        /// 正在等待的文本
        /// </summary>
        public string WaitMessage 
        { 
            get { return (string)GetValue();}
            set { SetValue(value);}
        }

        public WaitableViewModel()
        {
            // Placeholder so that CommandRefresh is not null before a fragment wires the real
            // handler.
            CommandRefresh = new ActionCommand();
        }

        public override void SafeWithMessage(string intent, System.Action action)
        {
            try
            {
                base.SafeWithMessage(intent, action);
            }
            finally
            {
                WaitMessage = null;
            }
        }

        public override async Task SafeWithMessage(string intent, Task task)
        {
            try
            {
                // Set before awaiting so that it is visible for the whole task; an intent of "X"
                // gives "正在X....".
                WaitMessage = $"正在{intent}....";
                await base.SafeWithMessage(intent, task);
            }
            finally 
            {
                WaitMessage = null;
            }
        }
    }
}
