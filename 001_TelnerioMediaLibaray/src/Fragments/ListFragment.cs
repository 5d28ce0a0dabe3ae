/*
 * Connects a list view model to its fragment. During initialization, after the base class has
 * wired the refresh command, it keeps the DataContext if it implements IListViewModel and points
 * the model's add and delete commands at this fragment's virtual handlers. Delete first checks for
 * a selected item, then asks for confirmation in a dialog owned by ParentWindow. Only after that
 * does it pass the item to OnExecuteDel, which subclasses can replace.
 */
using System.ComponentModel;
using System.Windows;
using Telnerio.Media.Libaray.Common;

namespace Telnerio.Media.Libaray.Fragments
{
    /// <summary>
    /// 列表的碎片
    /// </summary>
    [DesignTimeVisible(false)]
    public class ListFragment: WaitableFragment 
    {
        /// <summary>
        /// 首页从Start开始
        /// </summary>
        public static int PageIndexStart { get; set; }

        /// <summary>
        /// 列表的类型
        /// </summary>
        private IListViewModel Model { get; set; }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);

            IListViewModel model = this.DataContext as IListViewModel;
            if (model != null)
            {
                this.Model = model;

                // These replace the placeholder commands created in the ListViewModel constructor.
                // If DataContext is not an IListViewModel at this point, Model stays unset.
                model.CommandAdd = new ActionCommand(OnCommandAdd);
                model.CommandDel = new ActionCommand(OnCommandDel);
            }
        }

        #region 命令
        /// <summary>
        /// 执行添加选中项
        /// </summary>
        /// <param name="parameter"></param>
        protected virtual void OnCommandAdd(object parameter)
        {
            
        }

        /// <summary>
        /// 执行删除选中项
        /// </summary>
        /// <param name="parameter"></param>
        protected virtual void OnCommandDel(object parameter)
        {
            IListViewModel model = this.Model;
            if (model.SelectedItem == null)
            {
                model.Message = "请先选择要删除的项！";
                model.MessageType = Constant.MessageType.Warning;
                return;
            }

            // Deletion goes ahead only on OK; choosing Cancel leaves the item in place.
            if (MessageBox.Show(ParentWindow,"确定要删除选择的对象吗？", "删除提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                OnExecuteDel(model.SelectedItem);
            }
        }

        /// <summary>
        /// 真正执行删除选中项的方法
        /// </summary>
        /// <param name="selectedItem"></param>
        protected virtual void OnExecuteDel(object selectedItem)
        {
            Model.Items.Remove(selectedItem);
        }
        #endregion
    }
}
