/*
 * Shows the update prompt for a downloaded manifest and the running version, filling MainViewModel
 * once in the constructor. Under a forced update, closing is blocked until OK sets DialogResult to
 * true. The buttons only set DialogResult, which closes a window shown with ShowDialog.
 */
using System.ComponentModel;
using System.Windows;
using System.Linq;
using Telnerio.Media.Updater.Model;
using System;

namespace Telnerio.Media.Updater
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        UpdateInfo Info { get; set; }
        Version CurrentVersion { get; set; }

        public MainWindow(Window owner, UpdateInfo info, Version currentVersion)
        {
            InitializeComponent();

            this.Info = info;
            this.Owner = owner;
            this.CurrentVersion = currentVersion;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            RefreshUpdateInfo();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Info.ForceUpdate may have been raised by RefreshUpdateInfo, not only by the server
            // flag.
            if (Info.ForceUpdate)
            {
                if (DialogResult != true) e.Cancel = true;
            }
            base.OnClosing(e);
        }

        void RefreshUpdateInfo()
        {
            Model.ClientVersion = this.CurrentVersion.ToString();
            Model.ServerVersion = this.Info.ServerVersion.ToString();
            Model.UpdateDate = this.Info.PublishDate;
            Model.Descriptions = this.Info.Descriptions
                .Where((d, i) =>
                {
                    // The first description is marked whether or not it passes the filter, so the
                    // list is read as newest first.
                    if (i == 0) d.Newest = " 最新!";
                    // Only versions newer than the client are shown. The forced check below uses
                    // TakeWhile instead, which stops at the first entry that is not newer; with
                    // client 1.0 and notes 1.3, 1.2 (forced), 1.0, the update therefore becomes
                    // forced.
                    return d.Version > this.CurrentVersion;
                })
                .Select(d => new { d.Newest, d.Content, d.Date, Version = d.Version.ToString() })
                .ToList();
            //一次不更新到最新版，又之前描述里面强制更新，所以要强制更新
            Info.ForceUpdate |= Info.Descriptions
                .TakeWhile(d => d.Version > this.CurrentVersion)
                .Select(d => d.Force)
                .Contains(true);
            Model.IsCancelable = !Info.ForceUpdate;
            Model.IsForceUpdate = Info.ForceUpdate;
        }

        void BtCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        void BtOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
