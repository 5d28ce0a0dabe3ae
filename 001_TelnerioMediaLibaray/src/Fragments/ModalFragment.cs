/*
 * Adds cancel, submit and refresh-cache commands for modal view models on top of
 * WaitableFragment's refresh wiring. InitCommand is called from WaitableFragment.OnInitialized, so
 * base.InitCommand sets CommandRefresh first. This override then keeps a ModalViewModel
 * DataContext and points its three commands at the virtual handlers.
 */
using System.Windows;
using Telnerio.Media.Libaray.Common;
using Telnerio.Media.Libaray.Component;
using Telnerio.Media.Libaray.Constant;

namespace Telnerio.Media.Libaray.Fragments
{
    /// <summary>
    /// 操作对象碎片基类
    /// </summary>
    public class ModalFragment : WaitableFragment
    {
        /// <summary>
        /// 碎片类型
        /// </summary>
        private ModalViewModel Model { get; set; }

        protected override void InitCommand()
        {
            base.InitCommand();

            ModalViewModel model = this.DataContext as ModalViewModel;
            if(model != null)
            {
                this.Model = model;

                model.CommandCancel = new ActionCommand(OnCommandCancel);
                model.CommandSubmit = new ActionCommand(OnCommandSubmit);
                model.CommandRefreshCache = new ActionCommand(OnCommandRefreshCache);
            }
        }

        #region 命令
        /// <summary>
        /// 执行刷新缓存
        /// </summary>
        /// <param name="obj"></param>
        protected virtual void OnCommandRefreshCache(object obj)
        {
            
        }

        /// <summary>
        /// 执行取消
        /// </summary>
        /// <param name="obj"></param>
        protected virtual void OnCommandCancel(object obj)
        {
            // Cancelling asks the parent fragment to close this one; no validation or model change
            // happens first.
            ParentFragment.FragmentClose(this);
        }

        /// <summary>
        /// 执行提交
        /// </summary>
        /// <param name="obj"></param>
        protected virtual void OnCommandSubmit(object obj)
        {
            // When Validate fails, the model's ErrorMessage is shown as a warning and the method
            // returns. When validation passes, it returns with no other effect.
            if(!Model.Validate())
            {
                this.Model.Message = this.Model.ErrorMessage;
                this.Model.MessageType = MessageType.Warning;
                return;
            }
        }
        #endregion
    }
}
