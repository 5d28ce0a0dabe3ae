/*
 * Holds the values the update prompt binds to: both version strings, the publish date, the
 * filtered release notes and two flags that MainWindow sets as opposites of each other. All of
 * them are stored through the ViewModel base getters and setters.
 */
using System;
using Telnerio.Media.Updater.Model;

namespace Telnerio.Media.Updater
{
    public class MainViewModel : ViewModel
    {
        public bool IsCancelable
        {
            get => GetBool();
            set => SetValue(value);
        }

        public bool IsForceUpdate
        {
            get => GetBool();
            set => SetValue(value);
        }

        public DateTime UpdateDate
        {
            get => GetDateTime();
            set => SetDateTime(value);
        }

        public string ClientVersion
        {
            get => GetString();
            set => SetValue(value);
        }

        public string ServerVersion
        {
            get => GetString();
            set => SetValue(value);
        }

        /// <summary>
        /// Typed as object because MainWindow assigns a list of anonymous objects here.
        /// </summary>
        public object Descriptions
        {
            get => GetValue();
            set => SetValue(value);
        }
    }
}
