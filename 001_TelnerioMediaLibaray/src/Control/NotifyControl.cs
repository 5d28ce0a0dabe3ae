/*
 * UserControl base that lets derived controls raise PropertyChanged by name, so bindings to their
 * plain properties refresh.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Telnerio.Media.Libaray.Control
{
    /// <summary>
    /// 属性变更通知的控件基类
    /// </summary>
    public class NotifyControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
