/*
 * Tests AppSettingModel against the test host's exe.config: plain, boolean and array values, two
 * encryption levels, and deferred saving. The file outlives each test, so every test starts and
 * ends with the keys it uses removed.
 */
using System;
using System.Configuration;
using System.Text;
using Telnerio.Media.Libaray.Model.Data;
using Xunit;

namespace Telnerio.Media.Tests.Libaray
{
    /// <summary>
    /// Settings in the test host's own .exe.config.
    /// </summary>
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// autoSave is a base-class field: when true each setter writes the config, and when false
        /// values wait for Save.
        /// </summary>
        class TestSettings : AppSettingModel
        {
            public TestSettings(bool autoSave = true)
            {
                this.autoSave = autoSave;
            }

            public string Plain { get => GetString(); set => SetString(value); }
            public bool Enabled { get => GetBool(); set => SetBool(value); }
            public string[] Items { get => GetArray(); set => SetArray(value); }
            public string Secret { get => GetString(EncryptionLevel.Value); set => SetString(value, EncryptionLevel.Value); }
            public string Hidden { get => GetString(EncryptionLevel.KeyAndValue); set => SetString(value, EncryptionLevel.KeyAndValue); }
        }

        /// <summary>
        /// Hidden is listed under its Base64 name because KeyAndValue encodes the key as well, so
        /// cleanup has to remove the encoded key.
        /// </summary>
        static readonly string[] Keys = { "Plain", "Enabled", "Items", "Secret", Base64("Hidden") };

        static string Base64(string value) => Convert.ToBase64String(Encoding.UTF8.GetBytes(value));

        /// <summary>
        /// Opens a fresh configuration each time, so it sees what was written to disk, and returns
        /// null when the key is absent.
        /// </summary>
        static string Stored(string key) => ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[key]?.Value;

        /// <summary>
        /// xUnit creates a new instance per test and disposes it afterwards; calling Dispose here
        /// also clears leftovers from an earlier interrupted run.
        /// </summary>
        public SettingsTests() => Dispose();

        public void Dispose()
        {
            var cfg = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            foreach (var key in Keys)
            {
                cfg.AppSettings.Settings.Remove(key);
            }
            // Saving makes the removals visible to later OpenExeConfiguration calls.
            cfg.Save(ConfigurationSaveMode.Full);
        }

        [Fact]
        public void ValuesPersistToTheConfigFile()
        {
            // Only the setters matter here; with autoSave on each one writes through, and the new
            // instance reads the values back.
            new TestSettings { Plain = "名字", Enabled = true, Items = new[] { "a", "b" } };

            var read = new TestSettings();
            Assert.Equal("名字", read.Plain);
            Assert.True(read.Enabled);
            Assert.Equal(new[] { "a", "b" }, read.Items);
            Assert.Equal("名字", Stored("Plain"));
        }

        [Fact]
        public void EncryptionLevelsStoreBase64()
        {
            new TestSettings { Secret = "p@ss", Hidden = "key" };

            // Value level stores Base64 of the UTF-8 value under the plain key; KeyAndValue
            // encodes the key too, so no entry exists under the plain name.
            Assert.Equal(Base64("p@ss"), Stored("Secret"));
            Assert.Null(Stored("Hidden"));
            Assert.Equal(Base64("key"), Stored(Base64("Hidden")));
            var read = new TestSettings();
            Assert.Equal("p@ss", read.Secret);
            Assert.Equal("key", read.Hidden);
        }

        [Fact]
        public void WithoutAutoSaveValuesWaitForSave()
        {
            var settings = new TestSettings(autoSave: false) { Plain = "held" };

            // The getter returns the held value even though nothing has been written yet.
            Assert.Equal("held", settings.Plain);
            Assert.Null(Stored("Plain"));
            settings.Save();
            Assert.Equal("held", Stored("Plain"));
        }
    }
}
