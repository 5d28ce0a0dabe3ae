/*
 * Base view model that reports problems through Title, Message and MessageType, all stored in
 * DictionaryModel's property bag. Its helpers check command parameter types and run actions or
 * tasks. Exceptions and validation failures become a Message with Error or Warning severity
 * instead of propagating.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Telnerio.Media.Updater.Constant;
using Telnerio.Media.Updater.Extern;

namespace Telnerio.Media.Updater.Model
{
    public class ViewModel : DictionaryModel
    {
        public ViewModel() { }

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

        public MessageType MessageType
        {
            // Stored as an int, so an unset value reads as 0, which is MessageType.Info.
            get => (MessageType)GetInt();
            set => SetInt((int)value);
        }

        public bool GetCommandParamer<T>(object paramer, out T value, [CallerMemberName] string commandName = "")
        {
            try
            {
                GetCommandParamerThrow(paramer, out value, commandName);
                return true;
            }
            catch (Exception e)
            {
                Message = e.Message;
                MessageType = MessageType.Error;
                value = default(T);
                return false;
            }
        }

        public void GetCommandParamerThrow<T>(object paramer, out T value, [CallerMemberName] string commandName = "")
        {
            // A null parameter never passes the "is T" test, even for a reference or nullable T,
            // so it throws.
            if (paramer is T)
            {
                value = (T)paramer;
                return;
            }

            value = default(T);
            throw new Exception($"[{commandName}]命令参数[{paramer}]于预期类型[{typeof(T).Name}]不匹配");
        }

        public virtual void SafeWithMessage(string intent, Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception e)
            {
                // GetMessage appends the messages of inner exceptions, so the Message shows the
                // whole chain after the intent.
                Message = $"{intent}失败：{e.GetMessage()}";
                MessageType = MessageType.Warning;
            }
        }

        public async virtual Task SafeWithMessage(string intent, Task task)
        {
            try
            {
                // The task may already be running when it is passed in; this method only awaits it
                // and turns its exception into a message.
                await task;
            }
            catch (Exception e)
            {
                Message = $"{intent}失败：{e.GetMessage()}";
                MessageType = MessageType.Warning;
            }
        }

        public virtual bool ValidateWithMessage()
        {
            if (!Validate())
            {
                Message = ErrorMessage;
                MessageType = MessageType.Warning;
            }
            return !HasErrors;
        }
    }
}
