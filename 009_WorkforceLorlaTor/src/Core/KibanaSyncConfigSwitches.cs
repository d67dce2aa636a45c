/*
 * Holds the string keys of the Kibana sync settings (WorkforceKibanaConfiguration), in the style
 * of SiteSettingConfigSwitches. The password is stored through the secure property calls.
 */
namespace Workforce.LorlaTor.Core
{
    public static class KibanaSyncConfigSwitches
    {
        public static readonly string KibanaSyncEnabled = "KibanaSync.Enabled";
        public static readonly string KibanaSyncUrl = "KibanaSync.Url";
        public static readonly string KibanaSyncUseHttps = "KibanaSync.UseHttps";
        public static readonly string KibanaSyncUsername = "KibanaSync.Username";
        public static readonly string KibanaSyncPassword = "KibanaSync.Password";

        /// <summary>
        /// The numeric keys default to the values in KibanaSyncConstants.
        /// </summary>
        public static readonly string KibanaSyncRequestTimeout = "KibanaSync.RequestTimeout";
        public static readonly string KibanaSyncUploadMaxRetries = "KibanaSync.Upload.MaxRetries";
        public static readonly string KibanaSyncUploadMaxOperations = "KibanaSync.Upload.MaxOperations";
        public static readonly string KibanaSyncUploadInterval = "KibanaSync.Upload.Interval";
    }
}
