/*
 * Implements INotifyDataErrorInfo with a list of error messages per property, for WPF binding
 * validation. Property setters report errors through the Validate overloads, SetError or AddError,
 * and each of these raises ErrorsChanged. The parameterless Validate clears all errors and
 * re-assigns every [Validate] property to itself so those setter checks run again. It then returns
 * whether no messages remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Telnerio.Media.Updater.Model
{
    [Serializable]
    public class ValidateModel : NotifyModel, INotifyDataErrorInfo
    {
        readonly Dictionary<string, IEnumerable<string>> errors = new Dictionary<string, IEnumerable<string>>();
        /// <summary>
        /// Counts messages rather than keys, so a property stored with an empty list does not count
        /// as an error.
        /// </summary>
        public bool HasErrors => errors.Values.SelectMany(e => e).Count() > 0;
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public string ErrorMessage
        {
            get
            {
                var errors = this.errors.Values.SelectMany(e => e).ToList();
                // One message is returned as it stands; two or more are replaced by a single
                // generic prompt.
                if (errors.Count == 1)
                {
                    return errors[0];
                }
                else if (errors.Count == 0)
                {
                    return null;
                }
                return "填写数据有错误，请先正确填写！";
            }
        }

        public IEnumerable<string> Errors => errors.SelectMany(e => e.Value);

        public IEnumerable GetErrors(string propertyName)
        {
            // A null or blank name asks for entity-level errors, which here means all messages; an
            // unknown name returns null.
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                return Errors;
            }
            if (errors.TryGetValue(propertyName, out var value))
            {
                return value;
            }
            return null;
        }

        public virtual bool Validate()
        {
            ClearError();
            foreach (var item in GetType().GetProperties())
            {
                if (item.IsDefined(typeof(ValidateAttribute), false) && item.SetMethod != null)
                {
                    // Assigning the current value back runs the setter's validation. For
                    // DictionaryModel setters no PropertyChanged fires, because the value is
                    // equal.
                    item.SetValue(this, item.GetValue(this));
                }
            }
            return !HasErrors;
        }

        public void Validate(bool valid, string error, [CallerMemberName] string propertyName = null)
        {
            if (valid)
            {
                ClearError(propertyName);
                return;
            }

            SetError(propertyName, error);
        }

        public void Validate(Func<bool> valid, string error, [CallerMemberName] string propertyName = null)
        {
            if (valid())
            {
                ClearError(propertyName);
                return;
            }

            SetError(propertyName, error);
        }

        public void Validate(Func<string>[] validates, [CallerMemberName] string propertyName = null)
        {
            // Each function returns a message or null. When all return null, an empty list is
            // still stored and ErrorsChanged is raised, and HasErrors treats that list as no
            // error.
            SetError(propertyName, validates.Select(v => v()).Where(e => e != null).ToArray());
        }

        public void SetError(string propertyName, params string[] errors)
        {
            // Remove followed by Add replaces any previous list. A null propertyName throws from
            // the dictionary.
            this.errors.Remove(propertyName);
            this.errors.Add(propertyName, errors);
            OnError(propertyName);
        }

        protected void AddError(string error, [CallerMemberName] string propertyName = null)
        {
            // Copies the existing list, or an empty one, and appends to it, so repeated AddError
            // calls accumulate messages.
            var errors = new List<string>(GetErrors(propertyName) as IEnumerable<string> ?? new string[0]) { error };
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
                return;
            }
            // The keys are copied first because the recursive ClearError removes entries while the
            // loop runs.
            foreach (var key in new List<string>(errors.Keys))
            {
                ClearError(key);
            }
        }

        void OnError(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
    }
}
