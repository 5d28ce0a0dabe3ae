/*
 * Base for settings objects that keep string properties in the executable's configuration, keyed
 * by the calling property's name. Typed getters and setters go through GetValue and SetValue,
 * which Base64-encode names and values according to EncryptionLevel. From there, GetCacheValue and
 * SetCacheValue either write straight to the file when autoSave is on or hold values in keyValues
 * until Save. Subclasses decide where in the Configuration a value lives.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Telnerio.Media.Libaray.Model.Data
{
    public abstract class AppConfigModel : ValidateModel
    {
        /// <summary>
        /// Encoding used for the Base64 conversions; values stored under one encoding decode
        /// differently under another.
        /// </summary>
        protected Encoding encoding = Encoding.UTF8;
        protected bool autoSave = true;
        protected EncryptionLevel encryptionLevel;
        protected ConfigurationUserLevel userLevel;

        protected Dictionary<string, string> keyValues = new Dictionary<string, string>();

        protected abstract string GetConfigurationValue(Configuration cfg, string propertyName);
        protected abstract void SetConfigurationValue(Configuration cfg, string propertyName, string value);

        /// <summary>
        /// Each access opens a new Configuration, so an edit must be saved on the same instance it
        /// was made on, as SetCacheValue and Save do.
        /// </summary>
        protected Configuration Configuration => ConfigurationManager.OpenExeConfiguration(userLevel);

        protected string ToBase64(string value)
        {
            var bytes = encoding.GetBytes(value);
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// A stored value that fails to decode as Base64 is returned as is.
        /// </summary>
        protected string FromBase64(string value)
        {
            try
            {
                var result = Convert.FromBase64String(value);
                return encoding.GetString(result);
            }
            catch (Exception)
            {
                return value;
            }
        }

        /// <summary>
        /// With autoSave on, the file is always read; otherwise a pending value in keyValues wins,
        /// and keys not pending fall back to the file.
        /// </summary>
        protected string GetCacheValue(string propertyName)
        {
            if (autoSave || !keyValues.ContainsKey(propertyName))
            {
                return GetConfigurationValue(Configuration, propertyName);
            }
            return keyValues[propertyName];
        }

        protected void SetCacheValue(string propertyName, string value)
        {
            if (autoSave)
            {
                var cfg = Configuration;
                SetConfigurationValue(cfg, propertyName, value);
                cfg.Save();
            }
            else
            {
                // Pending values stay in memory until Save writes them to the configuration.
                keyValues[propertyName] = value;
            }
        }

        protected string GetValue([CallerMemberName]string propertyName = "") => GetValue(encryptionLevel, propertyName);

        /// <summary>
        /// The key is encoded only at KeyAndValue, while values are decoded at Value or above, and
        /// empty results skip decoding; at KeyAndValue, property "Name" is looked up under
        /// "TmFtZQ==".
        /// </summary>
        protected string GetValue(EncryptionLevel encryptionLevel, [CallerMemberName] string propertyName = "")
        {
            if (encryptionLevel == EncryptionLevel.KeyAndValue)
            {
                propertyName = ToBase64(propertyName);
            }
            var result = GetCacheValue(propertyName);
            if (result.Length > 0 && encryptionLevel >= EncryptionLevel.Value)
            {
                result = FromBase64(result);
            }
            return result;
        }

        protected void SetValue(string value, [CallerMemberName]string propertyName = "") => SetValue(value, encryptionLevel, propertyName);

        protected void SetValue(string value, EncryptionLevel encryptionLevel, [CallerMemberName]string propertyName = "")
        {
            // The unencoded name is kept so PropertyChanged reports the real property name, not
            // its Base64 form.
            var originalName = propertyName;
            if (encryptionLevel == EncryptionLevel.KeyAndValue)
            {
                propertyName = ToBase64(propertyName);
            }
            if (value.Length > 0 && encryptionLevel >= EncryptionLevel.Value)
            {
                value = ToBase64(value);
            }
            SetCacheValue(propertyName, value);
            // Raised on every set, even when the value is unchanged.
            OnPropertyChanged(originalName);
        }

        /// <summary>
        /// Writes every pending value into one Configuration and saves it once.
        /// </summary>
        public virtual void Save()
        {
            var cfg = Configuration;
            foreach (var item in keyValues.Keys)
            {
                SetConfigurationValue(cfg, item, keyValues[item]);
            }
            cfg.Save();
        }

        /// <summary>
        /// Levels are ordered so that "&gt;= Value" covers both value-encoding levels.
        /// </summary>
        public enum EncryptionLevel
        {
            None = 0,
            Value = 10,
            KeyAndValue = 20,
        }

        protected string GetString(EncryptionLevel? encryption = null, [CallerMemberName]string propertyName = "") => GetValue(encryption ?? encryptionLevel, propertyName);

        protected void SetString(string value, EncryptionLevel? encryption = null, [CallerMemberName]string propertyName = "") => SetValue(value, encryption ?? encryptionLevel, propertyName);

        /// <summary>
        /// Only the exact text "true" reads as true; a missing or any other value gives false.
        /// </summary>
        protected bool GetBool(EncryptionLevel? encryption = null, [CallerMemberName]string propertyName = "") => GetValue(encryption ?? encryptionLevel, propertyName) == "true";

        protected void SetBool(bool value, EncryptionLevel? encryption = null, [CallerMemberName]string propertyName = "") => SetValue(value ? "true" : "false", encryption ?? encryptionLevel, propertyName);

        /// <summary>
        /// Elements are joined with ';' and empty pieces are dropped on read, so an element
        /// containing ';' comes back as several and empty elements are lost.
        /// </summary>
        protected string[] GetArray([CallerMemberName]string propertyName = "") => GetValue(propertyName).Split(';').Where(a => a.Length > 0).ToArray();

        protected void SetArray(string[] value, [CallerMemberName]string propertyName = "")
        {
            if (value == null || value.Length == 0)
            {
                SetValue("", propertyName);
            }
            else
            {
                SetValue(string.Join(";", value), propertyName);
            }
        }
    }
}
