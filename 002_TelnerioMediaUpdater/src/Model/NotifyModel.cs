/*
 * Change-notification base for the updater's models; the event field is NonSerialized, so
 * subscribers stay out of BinaryFormatter output.
 */
using System;
using System.ComponentModel;

namespace Telnerio.Media.Updater.Model
{
    [Serializable]
    public class NotifyModel : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
