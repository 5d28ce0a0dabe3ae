/*
 * xUnit tests for the library's view models and helpers: change notification, validation, failure
 * messages, intent-based titles, fragment keys and MD5 hashing. A nested CustomerViewModel
 * supplies two validated properties. One uses a list of rules that return messages, the other a
 * predicate with a fixed message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telnerio.Media.Libaray.Constant;
using Telnerio.Media.Libaray.Fragments;
using Telnerio.Media.Libaray.Helper;
using Telnerio.Media.Libaray.Model.Component;
using Telnerio.Media.Libaray.Model.Data;
using Xunit;

namespace Telnerio.Media.Tests.Libaray
{
    public class ModelTests
    {
        class CustomerViewModel : ModalViewModel
        {
            [Validate]
            public string Name
            {
                get => GetString();
                // Each rule returns an error text or null. For "" the length rule would also fail,
                // yet the test below expects only 名称不能为空, so checking stops at the first failing
                // rule.
                set => SetValueWithValidate(value, new Func<string>[] { () => string.IsNullOrEmpty(value) ? "名称不能为空" : null, () => value?.Length >= 2 ? null : "名称至少两个字" });
            }

            [Validate]
            public string Phone
            {
                get => GetString();
                // The message is recorded when the predicate is false; null fails as well, because
                // null?.Length == 11 is false.
                set => SetValueWithValidate(value, () => value?.Length == 11, "电话要11位");
            }
        }

        [Fact]
        public void PropertyChangedOnlyWhenTheValueChanges()
        {
            var model = new CustomerViewModel();
            var changed = new List<string>();
            model.PropertyChanged += (o, e) => changed.Add(e.PropertyName);

            // Assigning the same value again raises nothing, so four assignments give exactly two
            // notifications.
            model.Message = "a";
            model.Message = "a";
            model.MessageType = MessageType.Error;
            model.MessageType = MessageType.Error;

            Assert.Equal(new[] { "Message", "MessageType" }, changed);
        }

        [Fact]
        public void ValidateRerunsValidateSetters()
        {
            // Validate reruns the setters of [Validate] properties; with both values valid it
            // returns true and ErrorMessage stays null.
            var model = new CustomerViewModel { Name = "Telnerio", Phone = "12345678901" };
            Assert.True(model.Validate());
            Assert.Null(model.ErrorMessage);

            model.Phone = "1";
            Assert.False(model.Validate());
            // With a single failing property, ErrorMessage is that property's own text.
            Assert.Equal("电话要11位", model.ErrorMessage);

            model.Name = "";
            Assert.False(model.Validate());
            Assert.Equal(new[] { "名称不能为空" }, model.GetErrors("Name"));
            // Phone ("1") and Name ("") both fail now, and ErrorMessage becomes a general prompt
            // instead of one property's text.
            Assert.Equal("填写数据有错误，请先正确填写！", model.ErrorMessage);
        }

        [Fact]
        public async Task SafeWithMessageShowsFailureAsWarning()
        {
            var model = new CustomerViewModel();
            var source = new TaskCompletionSource<bool>();
            var running = model.SafeWithMessage("保存", source.Task);
            // While the task is pending, the wait message is built from the intent.
            Assert.Equal("正在保存....", model.WaitMessage);

            source.SetException(new Exception("写入失败", new InvalidOperationException("磁盘已满")));
            await running;
            // The outer and inner exception messages follow the intent prefix joined by a colon,
            // and the wait message is cleared once the task ends.
            Assert.Equal("保存失败：写入失败:磁盘已满", model.Message);
            Assert.Equal(MessageType.Warning, model.MessageType);
            Assert.Null(model.WaitMessage);

            var passing = new CustomerViewModel();
            // A task that succeeds leaves Message unset and the severity at its Info default.
            await passing.SafeWithMessage("保存", Task.CompletedTask);
            Assert.Null(passing.Message);
            Assert.Equal(MessageType.Info, passing.MessageType);
            Assert.Null(passing.WaitMessage);
        }

        [Fact]
        public void IntentSetsTitleOnlyWhileTitleIsNull()
        {
            var model = new CustomerViewModel { Intent = ModalIntent.Edit };
            Assert.Equal("编辑", model.Title);
            // Title is already 编辑, so a later intent does not replace it.
            model.Intent = ModalIntent.View;
            Assert.Equal("编辑", model.Title);

            // A Title set before Intent in the initializer is kept.
            Assert.Equal("客户", new CustomerViewModel { Title = "客户", Intent = ModalIntent.Add }.Title);
        }

        [Fact]
        public void InitializedKeyPrefersKeyThenTitleThenTypeName()
        {
            // Key wins unless blank; a whitespace key falls back to Title, then to FragmentType's
            // full name, and with nothing set the key is empty.
            Assert.Equal("key", new FragmentModel { Key = "key", Title = "标题", FragmentType = typeof(ModelTests) }.InitializedKey);
            Assert.Equal("标题", new FragmentModel { Key = " ", Title = "标题", FragmentType = typeof(ModelTests) }.InitializedKey);
            Assert.Equal(typeof(ModelTests).FullName, new FragmentModel { FragmentType = typeof(ModelTests) }.InitializedKey);
            Assert.Equal("", new FragmentModel().InitializedKey);
        }

        [Fact]
        public void Md5OfAKnownString()
        {
            // Compares against a fixed digest written as 32 lowercase hex characters.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Md5Helper.MD5String("abc"));
        }
    }
}
