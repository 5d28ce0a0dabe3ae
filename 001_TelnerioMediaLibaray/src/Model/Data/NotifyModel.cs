/*
 * Base model that raises PropertyChanged by property name; the event field is marked
 * NonSerialized, so subscribers are left out of binary serialization.
 */
using System;
using System.ComponentModel;

namespace Telnerio.Media.Libaray.Model.Data
{
    /// <summary>
    /// 属性变更通知的模型基类
    /// </summary>
    [Serializable]
    public class NotifyModel : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
