/*
 * Backs properties with a private name-to-object dictionary keyed by the caller's member name, so
 * a property body can be a single Get or Set call. Setters store the value and raise
 * PropertyChanged only when it differs from the stored one. The validating setters instead re-run
 * validation when the value is unchanged. Typed getters fall back to a default when the key is
 * missing or holds another type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Telnerio.Media.Libaray.Model.Data
{
    [Serializable]
    public class DictionaryModel : ValidateModel
    {
        private readonly Dictionary<string, object> keyValues = new Dictionary<string, object>();

        protected object GetValue([CallerMemberName]string propertyName = "") => keyValues.TryGetValue(propertyName, out var result) ? result : null;

        /// <summary>
        /// A stored value of another type or a stored null returns defaultValue; a stored int 5
        /// read as GetValue&lt;long&gt;(0) gives 0, since a boxed int is not a long.
        /// </summary>
        protected T GetValue<T>(T defaultValue, [CallerMemberName]string propertyName = "") => keyValues.TryGetValue(propertyName, out var result) && result is T t ? t : defaultValue;
        
        /// <summary>
        /// The factory runs only when no usable value exists, and its result is not stored, so it
        /// runs again on the next such read.
        /// </summary>
        protected T GetValue<T>(Func<T> defaultFunc, [CallerMemberName]string propertyName = "") => keyValues.TryGetValue(propertyName, out var result) && result is T t ? t : defaultFunc();

        protected void SetValue(object value, [CallerMemberName]string propertyName = "")
        {
            // The old value is read before the write so a change can be detected; Equals compares
            // boxed values by value, so storing 3 over 3 raises nothing.
            var source = GetValue(propertyName);
            keyValues[propertyName] = value;
            if (!Equals(source, value))
            {
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// An unchanged value re-runs the validators, which is how ValidateModel.Validate forces
        /// checks by assigning each marked property its own value; a changed value is stored and
        /// notified without running the validators in this method.
        /// </summary>
        protected void SetValueWithValidate(object value, Func<string>[] funcs, [CallerMemberName]string propertyName = "")
        {
            if (Equals(GetValue(propertyName), value))
            {
                Validate(funcs, propertyName);
            }
            else
            {
                SetValue(value, propertyName);
            }
        }

        /// <summary>
        /// Same choice as SetValueWithValidate, but with a validity result the caller has already
        /// computed.
        /// </summary>
        protected void ValidateWithValidate(object value, bool valid, string error, [CallerMemberName]string propertyName = null)
        {
            if (Equals(GetValue(propertyName), value))
            {
                Validate(valid, error, propertyName);
            }
            else
            {
                this.SetValue(value, propertyName);
            }
        }

        protected void SetValueWithValidate(object value, Func<bool> valid, string error, [CallerMemberName]string propertyName = null)
        {
            if (Equals(GetValue(propertyName), value))
            {
                // The delegate is evaluated only here, when the value is unchanged.
                Validate(valid, error, propertyName);
            }
            else
            {
                this.SetValue(value, propertyName);
            }
        }

        protected string GetString([CallerMemberName]string propertyName = "") => this.GetValue(propertyName) as string;

        protected void SetString(string value, [CallerMemberName]string propertyName = "") => this.SetValue(value, propertyName);

        /// <summary>
        /// "as bool?" yields null for a missing or non-bool entry, which falls back to false; the
        /// other typed getters work the same way with their own defaults.
        /// </summary>
        protected bool GetBool([CallerMemberName]string propertyName = "") => GetValue(propertyName) as bool? ?? false;

        protected bool GetBool(bool defaultValue, [CallerMemberName]string propertyName = "") => GetValue(propertyName) as bool? ?? defaultValue;

        protected void SetBool(bool value, [CallerMemberName]string propertyName = "") => this.SetValue(value, propertyName);

        protected int GetInt([CallerMemberName]string propertyName = "") => GetValue(propertyName) as int? ?? 0;

        protected int GetInt(int defaultValue, [CallerMemberName]string propertyName = "") => GetValue(propertyName) as int? ?? defaultValue;

        protected void SetInt(int value, [CallerMemberName]string propertyName = "") => this.SetValue(value, propertyName);

        /// <summary>
        /// A value stored as int is not read back here and gives 0; each getter needs the exact
        /// type its setter stored.
        /// </summary>
        protected long GetLong([CallerMemberName]string propertyName = "") => GetValue(propertyName) as long? ?? 0;

        protected void SetLong(long value, [CallerMemberName]string propertyName = "") => this.SetValue(value, propertyName);

        protected float GetFloat([CallerMemberName]string propertyName = "") => GetValue(propertyName) as float? ?? 0;

        protected void SetFloat(float value, [CallerMemberName]string propertyName = "") => this.SetValue(value, propertyName);

        protected double GetDouble([CallerMemberName]string propertyName = "") => GetValue(propertyName) as double? ?? 0;

        protected void SetDouble(double value, [CallerMemberName]string propertyName = "") => this.SetValue(value, propertyName);

        /// <summary>
        /// A missing or non-DateTime entry reads as DateTime.MinValue.
        /// </summary>
        protected DateTime GetDateTime([CallerMemberName]string propertyName = "") => GetValue(propertyName) as DateTime? ?? DateTime.MinValue;

        protected DateTime GetDateTime(DateTime defaultValue, [CallerMemberName]string propertyName = "") => GetValue(propertyName) as DateTime? ?? defaultValue;

        protected void SetDateTime(DateTime value, [CallerMemberName]string propertyName = "") => this.SetValue(value, propertyName);
    }
}
