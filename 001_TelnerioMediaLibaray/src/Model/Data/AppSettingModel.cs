/*
 * Stores AppConfigModel values as appSettings entries of the executable's configuration, reading a
 * missing key as an empty string and adding the key on its first write.
 */
using System.Configuration;

namespace Telnerio.Media.Libaray.Model.Data
{
    public class AppSettingModel : AppConfigModel
    {
        protected override string GetConfigurationValue(Configuration cfg, string propertyName)
        {
            return cfg.AppSettings.Settings[propertyName]?.Value ?? "";
        }

        protected override void SetConfigurationValue(Configuration cfg, string propertyName, string value)
        {
            var setting = cfg.AppSettings.Settings[propertyName];
            if (setting == null)
            {
                cfg.AppSettings.Settings.Add(propertyName, value);
            }
            else
            {
                setting.Value = value;
            }
        }
    }
}
