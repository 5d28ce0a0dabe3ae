/*
 * View model for add, edit and view dialogs. It stores the intent, a flag for whether a cache
 * exists, and the cancel, submit and refresh-cache commands that ModalFragment fills in. Setting
 * Intent also supplies a default Title when none has been set.
 */
using System.Windows.Input;
using Telnerio.Media.Libaray.Common;
using Telnerio.Media.Libaray.Component;

namespace Telnerio.Media.Libaray.Fragments
{
    /// <summary>
    /// 操作类的视图模型基
    /// </summary>
    public class ModalViewModel : WaitableViewModel
    {
        public ModalIntent Intent
        {
            get { return GetValue(ModalIntent.None); }
            set
            {
                SetValue(value);
                // Title is filled only while it is null, so an explicit title wins and later
                // intent changes keep the first one. Setting Intent to Edit gives "编辑"; setting it
                // to View afterwards leaves "编辑". Any other value, such as None, leaves Title
                // null.
                if(Title == null)
                {
                    switch (value)
                    {
                        case ModalIntent.Add:
                            Title = "新增";
                            break;
                        case ModalIntent.Edit:
                            Title = "编辑";
                            break;
                        case ModalIntent.View:
                            Title = "查看";
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        public ICommand CommandCancel
        {
            get { return (ICommand)GetValue(); }
            set { SetValue(value);}
        }

        /// <summary>
        /// 提交
        /// </summary>
        public ICommand CommandSubmit
        {
            get { return (ICommand)GetValue(); }
            set { SetValue(value); }
        }
        
        /// <summary>
        /// 刷新
        /// </summary>
        public ICommand CommandRefreshCache 
        { 
            get { return (ICommand)GetValue(); }
            set
            {
                SetValue(value);
            }
        }

        /// <summary>
        /// 是否有缓存
        /// </summary>
        public bool IsHasCache 
        {
            get { return GetBool(); }
            set { SetBool(value); }
        }
    }
}
