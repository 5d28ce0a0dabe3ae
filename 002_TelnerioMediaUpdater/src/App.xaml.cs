/*
 * Startup of the updater process: reads the binary UpdateInfo file named by the first argument and
 * opens the progress window for the install directory given as the second.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using Telnerio.Media.Updater.Model;

namespace Telnerio.Media.Updater
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// 参数：RefitUpdater.DoUpdate写的更新信息文件，安装目录
    /// </summary>
    public partial class App : Application
    {
        void Application_Startup(object sender, StartupEventArgs e)
        {
            UpdateInfo info;
            using (var stream = File.OpenRead(e.Args[0]))
            {
                info = (UpdateInfo)new BinaryFormatter().Deserialize(stream);
            }
            new WindowProgress(info, e.Args[1]).Show();
        }
    }
}
