/*
 * Console walkthrough of the library's models. A settings class is persisted to the exe's
 * appSettings, with its password stored encoded, and a modal customer view model validates Name in
 * its setter. Main writes the settings through one instance and reads them back through another.
 * It then exercises the intent-based title, validation and SafeWithMessage turning a failing save
 * into a warning.
 */
using System;
using System.Configuration;
using System.IO;
using System.Threading.Tasks;
using Telnerio.Media.Libaray.Fragments;
using Telnerio.Media.Libaray.Model.Data;

namespace Telnerio.Media.Libaray.Example
{
    /// <summary>
    /// 保存在本程序.exe.config中的设置
    /// </summary>
    public class ExampleSettings : AppSettingModel
    {
        public string UserName { get => GetString(); set => SetString(value); }

        public string Password { get => GetString(EncryptionLevel.Value); set => SetString(value, EncryptionLevel.Value); }
    }

    /// <summary>
    /// 新增、编辑客户的视图模型
    /// </summary>
    public class CustomerViewModel : ModalViewModel
    {
        [Validate]
        public string Name
        {
            get => GetString();
            set => SetValueWithValidate(value, new Func<string>[] { () => string.IsNullOrWhiteSpace(value) ? "名称不能为空" : null });
        }
    }

    public static class Program
    {
        public static void Main()
        {
            // This instance is only used for its setters; the next instance reads the values back
            // from the config file.
            new ExampleSettings { UserName = "admin", Password = "secret" };
            var settings = new ExampleSettings();
            // Reads the raw appSettings entry past the model, to show that it differs from the
            // decoded settings.Password.
            var stored = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["Password"].Value;
            Console.WriteLine($"settings: UserName={settings.UserName} Password={settings.Password} (stored as {stored})");

            // Setting Intent while Title is still null gives the model a title taken from the
            // intent.
            var model = new CustomerViewModel { Intent = ModalIntent.Add };
            Console.WriteLine($"title: {model.Title}");
            Console.WriteLine($"empty name valid: {model.Validate()} ({model.ErrorMessage})");
            model.Name = "Telnerio";
            Console.WriteLine($"filled name valid: {model.Validate()}");

            // SaveAsync is called first and its task is handed over; the failure is caught inside
            // SafeWithMessage, so Wait returns normally and Message holds the warning.
            model.SafeWithMessage("保存", SaveAsync(model)).Wait();
            Console.WriteLine($"message: {model.Message} ({model.MessageType}), wait message: {model.WaitMessage ?? "null"}");
        }

        static async Task SaveAsync(CustomerViewModel model)
        {
            // The delay lets the exception surface through the task instead of being thrown at the
            // call.
            await Task.Delay(10);
            throw new IOException($"无法写入{model.Name}：磁盘已满");
        }
    }
}
