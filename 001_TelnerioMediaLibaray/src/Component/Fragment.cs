/*
 * Base control for fragments: views that carry a title, find their window and their nearest
 * enclosing fragment, and can be closed. Closing first asks the fragment through the overridable
 * OnClosing, then detaches it from its ContentControl or Panel host. Every parent lookup goes
 * through GetParent, which prefers the logical tree and falls back to the visual tree.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telnerio.Media.Libaray.Control;

namespace Telnerio.Media.Libaray.Component
{
    /// <summary>
    /// 碎片基类
    /// </summary>
    public class Fragment : DictionaryControl
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get => GetString();
            set => SetString(value);
        }

        /// <summary>
        /// 所在的窗口，消息框的所有者
        /// </summary>
        public Window ParentWindow => Window.GetWindow(this);

        /// <summary>
        /// 元素树上最近的上级碎片，没有则为null
        /// </summary>
        public Fragment ParentFragment
        {
            get
            {
                // Walks upward one element at a time; reaching the root gives null, and casting
                // null succeeds, so a fragment with no enclosing fragment gets null.
                var parent = GetParent(this);
                while (parent != null && !(parent is Fragment))
                {
                    parent = GetParent(parent);
                }
                return (Fragment)parent;
            }
        }

        /// <summary>
        /// 关闭前调用，设置e.Cancel可拒绝关闭
        /// </summary>
        public virtual void OnClosing(CancelEventArgs e)
        {
        }

        /// <summary>
        /// 关闭碎片：没有被取消时，从容纳它的ContentControl或Panel中移除
        /// </summary>
        public void FragmentClose(Fragment fragment)
        {
            // Closes the given fragment, which need not be this one; the fresh args start with
            // Cancel false, so removal goes ahead unless an override sets it.
            var e = new CancelEventArgs();
            fragment.OnClosing(e);
            if (e.Cancel)
            {
                return;
            }
            // Only the direct parent is checked; a host that is neither a ContentControl nor a
            // Panel leaves the fragment where it is.
            var holder = GetParent(fragment);
            if (holder is ContentControl content)
            {
                content.Content = null;
            }
            else if (holder is Panel panel)
            {
                panel.Children.Remove(fragment);
            }
        }

        /// <summary>
        /// Logical parent first; an element without one falls back to its visual parent, and an
        /// object that is not a Visual yields null.
        /// </summary>
        private static DependencyObject GetParent(DependencyObject element) => LogicalTreeHelper.GetParent(element) ?? (element is Visual ? VisualTreeHelper.GetParent(element) : null);
    }
}
