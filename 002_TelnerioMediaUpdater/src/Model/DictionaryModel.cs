/*
 * Property-bag base for models. Values live in a dictionary keyed by property name, and
 * CallerMemberName supplies that name, so a property's getter or setter can call GetX or SetX with
 * no arguments. SetValue raises the inherited OnPropertyChanged only when the new value differs
 * from the old one by Equals. Typed getters fall back to a default when the key is missing or the
 * stored value has a different type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Telnerio.Media.Updater.Model
{
    [Serializable]
    public class DictionaryModel : ValidateModel
    {
        /// <summary>
        /// A key that was never set and a key holding null both read back as null through GetValue.
        /// </summary>
        readonly Dictionary<string, object> keyValues = new Dictionary<string, object>();

        protected object GetValue([CallerMemberName] string propertyName = "")
        {
            if (keyValues.TryGetValue(propertyName, out var value))
            {
                return value;
            }
            return null;
        }

        protected T GetValue<T>(T defaultValue, [CallerMemberName] string propertyName = "")
        {
            // The "is T" check makes a stored null or a value of another type return defaultValue
            // instead of throwing on the cast.
            if (keyValues.TryGetValue(propertyName, out var value) && value is T)
            {
                return (T)value;
            }
            return defaultValue;
        }

        protected T GetValue<T>(Func<T> defaultFunc, [CallerMemberName] string propertyName = "")
        {
            if (keyValues.TryGetValue(propertyName, out var value) && value is T)
            {
                return (T)value;
            }
            // defaultFunc runs on every miss, and its result is not stored.
            return defaultFunc();
        }

        protected void SetValue(object value, [CallerMemberName] string propertyName = "")
        {
            // The value is stored even when unchanged; only the notification is skipped. Setting 5
            // over 5 raises nothing, while setting 5 over a missing value raises PropertyChanged.
            var oldValue = GetValue(propertyName);
            keyValues[propertyName] = value;
            if (!Equals(oldValue, value))
            {
                OnPropertyChanged(propertyName);
            }
        }

        protected string GetString([CallerMemberName] string propertyName = "")
        {
            return GetValue(propertyName) as string;
        }

        protected void SetString(string value, [CallerMemberName] string propertyName = "")
        {
            SetValue(value, propertyName);
        }

        protected bool GetBool([CallerMemberName] string propertyName = "")
        {
            // A missing or non-bool value reads as false.
            return (GetValue(propertyName) as bool?).GetValueOrDefault();
        }

        protected bool GetBool(bool defaultValue, [CallerMemberName] string propertyName = "")
        {
            return GetValue(propertyName) as bool? ?? defaultValue;
        }

        protected void SetBool(bool value, [CallerMemberName] string propertyName = "")
        {
            SetValue(value, propertyName);
        }

        protected int GetInt([CallerMemberName] string propertyName = "")
        {
            // "as int?" needs an exact boxed int, so a stored 5L read through GetInt returns 0;
            // the other typed getters behave the same way.
            return (GetValue(propertyName) as int?).GetValueOrDefault();
        }

        protected int GetInt(int defaultValue, [CallerMemberName] string propertyName = "")
        {
            return GetValue(propertyName) as int? ?? defaultValue;
        }

        protected void SetInt(int value, [CallerMemberName] string propertyName = "")
        {
            SetValue(value, propertyName);
        }

        protected long GetLong([CallerMemberName] string propertyName = "")
        {
            return (GetValue(propertyName) as long?).GetValueOrDefault();
        }

        protected void SetLong(long value, [CallerMemberName] string propertyName = "")
        {
            SetValue(value, propertyName);
        }

        protected float GetFloat([CallerMemberName] string propertyName = "")
        {
            return (GetValue(propertyName) as float?).GetValueOrDefault();
        }

        protected void SetFloat(float value, [CallerMemberName] string propertyName = "")
        {
            SetValue(value, propertyName);
        }

        protected double GetDouble([CallerMemberName] string propertyName = "")
        {
            return (GetValue(propertyName) as double?).GetValueOrDefault();
        }

        protected void SetDouble(double value, [CallerMemberName] string propertyName = "")
        {
            SetValue(value, propertyName);
        }

        protected DateTime GetDateTime([CallerMemberName] string propertyName = "")
        {
            // A missing or differently typed value reads as DateTime.MinValue.
            return GetValue(propertyName) as DateTime? ?? DateTime.MinValue;
        }

        protected DateTime GetDateTime(DateTime defaultValue, [CallerMemberName] string propertyName = "")
        {
            return GetValue(propertyName) as DateTime? ?? defaultValue;
        }

        protected void SetDateTime(DateTime value, [CallerMemberName] string propertyName = "")
        {
            SetValue(value, propertyName);
        }
    }
}
