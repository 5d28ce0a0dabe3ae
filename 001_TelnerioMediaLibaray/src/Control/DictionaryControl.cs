/*
 * Stores property values in a private dictionary keyed by property name, so derived controls can
 * write properties whose getters and setters only call these helpers. The [CallerMemberName]
 * defaults make the key the name of the calling property, so a property's getter and setter share
 * one entry. Every write goes through SetValue, which replaces the entry and then raises
 * OnPropertyChanged for that name. Reads never raise notifications, and a missing or wrongly typed
 * entry comes back as null, the type's default or the caller's fallback.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Telnerio.Media.Libaray.Control
{
    /// <summary>
    /// 基于字典方式的控件类。
    /// 通过GetValue和SetValue来进行字典属性的访问。
    /// </summary>
    public class DictionaryControl : NotifyControl
    {
        private readonly Dictionary<string, object> keyValues = new Dictionary<string, object>();

        #region protected
        protected object GetValue([CallerMemberName] string propertyName = "")
        {
            if (keyValues.TryGetValue(propertyName, out object value))
            {
                return value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the stored value only when it is of type T. A missing key, a stored null or a
        /// value of another type all fall through to defaultFunc, which runs on every such read and
        /// whose result is not stored.
        /// </summary>
        protected T GetValue<T>(System.Func<T> defaultFunc, [CallerMemberName] string propertyName = "")
        {
            if (keyValues.TryGetValue(propertyName, out object value))
            {
                if (value is T)
                {
                    return (T)value;
                }
            }

            return defaultFunc();
        }

        protected void SetValue(object value, [CallerMemberName] string propertyName = "")
        {
            // The indexer adds or overwrites, so setting the same value again still raises the
            // change notification below.
            keyValues[propertyName] = value;
            OnPropertyChanged(propertyName);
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
            return (GetValue(propertyName) as bool?).GetValueOrDefault();
        }

        protected void SetBool(bool value, [CallerMemberName] string propertyName = "")
        {
            SetValue(value, propertyName);
        }

        protected int GetInt([CallerMemberName] string propertyName = "")
        {
            return (GetValue(propertyName) as int?).GetValueOrDefault();
        }

        protected void SetInt(int value, [CallerMemberName] string propertyName = "")
        {
            SetValue(value, propertyName);
        }

        protected long GetLong([CallerMemberName] string propertyName = "")
        {
            // The cast needs an exact boxed long. A value stored through SetInt as 5 is a boxed
            // int, so GetLong on that name returns 0.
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
        #endregion
    }
}
