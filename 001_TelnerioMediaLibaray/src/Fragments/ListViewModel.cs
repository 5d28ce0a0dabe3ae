/*
 * Holds the state of a paged, selectable list: the typed items and selection, the page index, size
 * and total, and the add, delete and refresh commands. Values are kept through the base class's
 * GetValue/SetValue helpers keyed by property name. The non-generic IListViewModel members give
 * ListFragment untyped access. Changing PageSize may move back to the first page and then runs
 * CommandRefresh, so a refresh handler sees the new size and index. The Confirm helpers guard an
 * action behind a selection check and post a warning message when nothing is selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telnerio.Media.Libaray.Common;
using Telnerio.Media.Libaray.Component;
using Telnerio.Media.Libaray.Constant;

namespace Telnerio.Media.Libaray.Fragments
{
     /// <summary>
     /// 列表的视图模型类
     /// </summary>
     /// <typeparam name="T"></typeparam>
    public class ListViewModel<T>: WaitableViewModel,IListViewModel
    {
        public ListViewModel()
        {
            // Assigning through the property runs the PageSize setter, including its page-reset
            // check and refresh call. The command placeholders below are replaced when
            // ListFragment initializes.
            PageSize = 10;
            CommandAdd = new ActionCommand();
            CommandDel = new ActionCommand();
        }

        public T SelectedItem
        {
            get { return (T)GetValue(); }
            set { SetValue(value); }
        }

        public ObservableCollection<T> Items
        {
            get { return (ObservableCollection<T>)GetValue(); }
            set { SetValue(value); }
        }

        public int PageIndexStart
        {
            get { return GetInt(ListFragment.PageIndexStart); }
            set { SetInt(value); }
        }

        public int PageSize
        {
            get { return GetInt();}
            set
            {
                // The previous size is read before SetInt so that a refresh happens only when the
                // size really changes. Setting the same size again does nothing beyond storing it.
                int old = GetInt();
                SetInt(value);
                if (old != value)
                {
                    // If the first row of a later page would lie at or past PageTotal under the new
                    // size, go back to the first page. Example: start 1, page 5, new size 20 gives
                    // (5-1)*20 = 80; with PageTotal 50 or 80 the index resets to 1.
                    if (PageIndex != PageIndexStart && (PageIndex - PageIndexStart) * value >= PageTotal)
                    {
                        PageIndex = PageIndexStart;
                    }
                    // PageIndex has already been reset by this point, so the refresh runs against
                    // the corrected page. The refresh is skipped when no command is set or the
                    // command cannot run.
                    if (CommandRefresh != null && CommandRefresh.CanExecute(null))
                    {
                        CommandRefresh.Execute(null);
                    }
                }
            }
        }

        public int PageIndex
        {
            get { return GetInt(PageIndexStart); }
            set { SetInt(value); }
        }

        public int PageTotal
        {
            get { return GetInt(); }
            set { SetInt(value); }
        }

        /// <summary>
        /// 新增
        /// </summary>
        public ICommand CommandAdd
        {
            get { return (ICommand)GetValue(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// 删除
        /// </summary>
        public ICommand CommandDel
        {
            get { return (ICommand)GetValue(); }
            set { SetValue(value); }
        }

        object IListViewModel.SelectedItem
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        IList IListViewModel.Items {
            get { return (IList)GetValue(); }
            set { SetValue(value); }
        }

        MessageType IListViewModel.MessageType
        {
            get { return (MessageType)GetValue(); }
            set { SetValue(value); }
        }

        #region 辅助方法
        /// <summary>
        /// 保证有选择的item运行指定的action。如果没有则提示。
        /// </summary>
        /// <param name="action"></param>
        public void ConfirmSelectedItem(Action<T> action = null)
        {
            // With no selection, the action is not called and only Message and MessageType change.
            // A null action makes this a bare selection check.
            if (SelectedItem == null)
            {
                this.Message = "请先选择要操作的项！";
                this.MessageType = MessageType.Warning;
                return;
            }

            if (action != null)
            {
                action(SelectedItem);
            }
        }

        /// <summary>
        /// 保证有选择的item运行指定的action。如果没有则提示。
        /// </summary>
        /// <param name="action"></param>
        public void ConfirmSelectedItems(MultiSelector selector, Action<List<T>> action = null)
        {
            if (selector.SelectedItems == null || selector.SelectedItems.Count == 0)
            {
                this.Message = "请先选择要操作的项！";
                this.MessageType = MessageType.Warning;
                return;
            }

            List<T> items = new List<T>();
            foreach (var item in selector.SelectedItems)
            {
                // Each selected object is cast to T, so the selector must hold items of the
                // model's item type. The list is a fresh copy, not a live view of SelectedItems.
                items.Add((T)item);
            }
            if (action != null)
            {
                action(items);
            }
        }
        #endregion
    }
}
