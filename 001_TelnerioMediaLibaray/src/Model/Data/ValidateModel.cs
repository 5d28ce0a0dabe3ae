/*
 * Implements INotifyDataErrorInfo on top of property notification by keeping a list of messages
 * per property name. ErrorsChanged is raised whenever a property's entry is set, added to or
 * removed. The parameterless Validate clears everything, then reassigns each writable property
 * marked with ValidateAttribute to its current value. It relies on the property setters to record
 * the errors again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Telnerio.Media.Libaray.Model.Data
{
    /// <summary>
    /// Marks properties that the parameterless Validate reassigns to trigger their checks.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ValidateAttribute : Attribute { }

    [Serializable]
    public class ValidateModel : NotifyModel, INotifyDataErrorInfo
    {
        private readonly Dictionary<string, IEnumerable<string>> errors = new Dictionary<string, IEnumerable<string>>();

        /// <summary>
        /// Counts messages, not keys, so a property left with an empty array, as SetError leaves
        /// after a passing check, is not an error.
        /// </summary>
        public bool HasErrors => errors.Values.SelectMany(e => e).Count() > 0;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Gives the single message when there is one, null when there are none, and a fixed
        /// summary text when there are several.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                var errors = this.errors.Values.SelectMany(e => e).ToList();
                if (errors.Count == 1)
                {
                    return errors[0];
                }
                else if(errors.Count == 0)
                {
                    return null;
                }
                else
                {
                    return "填写数据有错误，请先正确填写！";
                }
            }
        }
        public IEnumerable<string> Errors => this.errors.SelectMany(e => e.Value);

        public IEnumerable GetErrors(string propertyName)
        {
            // A blank name returns the errors of all properties; an unknown name returns null.
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                return Errors;
            }
            return errors.TryGetValue(propertyName, out var result) ? result : null;
        }

        public virtual bool Validate()
        {
            ClearError();
            foreach (var item in this.GetType().GetProperties())
            {
                if (item.IsDefined(typeof(ValidateAttribute), false) && item.SetMethod != null)
                {
                    // Reassigning a property its own value triggers checks only if its setter
                    // validates unchanged values, as DictionaryModel.SetValueWithValidate does.
                    item.SetValue(this, item.GetValue(this));
                }
            }
            return !HasErrors;
        }

        public void Validate(bool valid, string error, [CallerMemberName]string propertyName = null)
        {
            if (valid)
            {
                ClearError(propertyName);
            }
            else
            {
                SetError(propertyName, error);
            }
        }

        public void Validate(Func<bool> valid, string error, [CallerMemberName]string propertyName = null)
        {
            if (valid())
            {
                ClearError(propertyName);
            }
            else
            {
                SetError(propertyName, error);
            }
        }

        public void Validate(Func<string>[] validates, [CallerMemberName]string propertyName = null)
        {
            // Validators run in order until the first non-null message, since Select is lazy; if
            // all return null, the entry becomes empty and the error is cleared.
            SetError(propertyName, validates.Select(v => v()).FirstOrDefault(e => e != null));
        }

        public void SetError(string propertyName, params string[] errors)
        {
            // Replaces rather than merges: the property's previous messages are dropped, and nulls
            // are filtered out.
            this.errors.Remove(propertyName);
            this.errors.Add(propertyName, errors.Where(e => e != null).ToArray());
            OnError(propertyName);
        }

        protected void AddError(string error, [CallerMemberName]string propertyName = null)
        {
            // Copies the existing messages and appends the new one, so repeated calls accumulate
            // messages, duplicates included.
            var errors = new List<string>(this.GetErrors(propertyName) as IEnumerable<string> ?? new string[0])
            {
                error
            };
            this.errors.Remove(propertyName);
            this.errors.Add(propertyName, errors);
            OnError(propertyName);
        }

        public void ClearError(string propertyName = null)
        {
            if (propertyName != null)
            {
                errors.Remove(propertyName);
                OnError(propertyName);
            }
            else
            {
                // Keys are copied first because ClearError(key) removes entries from the
                // dictionary, which would break enumerating it directly.
                foreach (var key in new List<string>(errors.Keys))
                {
                    ClearError(key);
                }
            }
        }

        private void OnError(string propertyName) => ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
    }
}
