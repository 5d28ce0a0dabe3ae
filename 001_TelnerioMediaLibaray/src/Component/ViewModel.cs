/*
 * Base view model that keeps title, message text and message severity in the DictionaryModel
 * store. It also offers SafeWithMessage helpers that run a delegate or await a task and turn any
 * exception into a warning message instead of rethrowing it. Both overloads are virtual, so
 * derived models can add their own handling.
 */
using System;
using System.Threading.Tasks;
using Telnerio.Media.Libaray.Constant;
using Telnerio.Media.Libaray.Extern;
using Telnerio.Media.Libaray.Model.Data;

namespace Telnerio.Media.Libaray.Component
{
    /// <summary>
    /// 视图模型基类：标题、提示消息和带消息的安全执行
    /// </summary>
    public class ViewModel : DictionaryModel
    {
        public string Title
        {
            get => GetString();
            set => SetString(value);
        }

        public string Message
        {
            get => GetString();
            set => SetString(value);
        }

        /// <summary>
        /// Stored as the enum value, as IListViewModel.MessageType in ListViewModel reads it.
        /// </summary>
        public MessageType MessageType
        {
            // An unset severity reads as Info.
            get => GetValue(MessageType.Info);
            set => SetValue(value);
        }

        /// <summary>
        /// 执行action，失败时以警告显示“意图失败：错误信息”
        /// </summary>
        public virtual void SafeWithMessage(string intent, Action action)
        {
            try
            {
                // A null action does nothing and leaves Message as it was.
                action?.Invoke();
            }
            catch (Exception e)
            {
                // With intent 保存 the text becomes 保存失败： followed by the GetMessage text; the
                // exception is swallowed, so the caller sees normal completion.
                Message = $"{intent}失败：{e.GetMessage()}";
                MessageType = MessageType.Warning;
            }
        }

        /// <summary>
        /// 等待task，失败时以警告显示“意图失败：错误信息”
        /// </summary>
        public virtual async Task SafeWithMessage(string intent, Task task)
        {
            try
            {
                // Exceptions stored in the task are rethrown by this await and caught below, so
                // the returned task itself completes without fault.
                await task;
            }
            catch (Exception e)
            {
                Message = $"{intent}失败：{e.GetMessage()}";
                MessageType = MessageType.Warning;
            }
        }
    }
}
