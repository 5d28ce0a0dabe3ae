/*
 * Untyped list view model contract that lets a list fragment bind items, selection, a message with
 * its severity, and add and delete commands without knowing the element type.
 */
using System.Collections;
using System.Windows.Input;
using Telnerio.Media.Libaray.Constant;

namespace Telnerio.Media.Libaray.Fragments
{
    /// <summary>
    /// 列表碎片不知道元素类型时使用的列表视图模型
    /// </summary>
    public interface IListViewModel
    {
        object SelectedItem { get; set; }

        IList Items { get; set; }

        string Message { get; set; }

        MessageType MessageType { get; set; }

        /// <summary>
        /// 新增
        /// </summary>
        ICommand CommandAdd { get; set; }

        /// <summary>
        /// 删除
        /// </summary>
        ICommand CommandDel { get; set; }
    }
}
