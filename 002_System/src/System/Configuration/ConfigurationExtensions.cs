namespace System.Configuration
{
    public static class ConfigurationExtensions
    {
        // The value of an appSettings key, or null when the key is missing.
        public static string GetAppSetting(this Configuration configuration, string key)
        {
            return configuration.AppSettings.Settings[key]?.Value;
        }
    }
}
