/*
 * Fragment base that wires a WaitableViewModel's refresh command to the overridable
 * OnCommandRefresh during initialization. It also blocks closing while the model reports work in
 * progress. A non-null WaitMessage counts as busy; the close is then cancelled and a warning
 * dialog owned by ParentWindow is shown.
 */
using System.ComponentModel;
using System.Windows;
using Telnerio.Media.Libaray.Common;
using Telnerio.Media.Libaray.Component;

namespace Telnerio.Media.Libaray.Fragments
{
    /// <summary>
    /// 带等待功能的碎片类
    /// 支持刷新事件
    /// </summary>
    [DesignTimeVisible(false)]
    public class WaitableFragment : Fragment 
    {
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);

            // Called after base initialization, so DataContext is read as it stands at that point.
            // Subclasses extend the wiring by overriding InitCommand.
            InitCommand();
        }

        /// <summary>
        /// 初始命令
        /// </summary>
        protected virtual void InitCommand()
        {
            WaitableViewModel model = this.DataContext as WaitableViewModel;
            if (model != null)
            {
                model.CommandRefresh = new ActionCommand(OnCommandRefresh);
            }
        }

        /// <summary>
        /// 执行刷新
        /// </summary>
        /// <param name="parameter"></param>
        public virtual void OnCommandRefresh(object parameter) 
        {
        }

        public override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // A close already cancelled by the base handler is left alone, so no second warning
            // appears.
            if (!e.Cancel)
            {
                WaitableViewModel model = this.DataContext as WaitableViewModel;
                if(model != null && model.WaitMessage != null)
                {
                    e.Cancel = true;
                    MessageBox.Show(ParentWindow, "任务正在进行中，不能关闭", "警告", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }
    }
}
