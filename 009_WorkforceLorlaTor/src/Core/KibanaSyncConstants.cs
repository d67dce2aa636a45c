/*
 * Default values of the numeric Kibana sync settings, used when a setting is not stored.
 */
namespace Workforce.LorlaTor.Core
{
    public static class KibanaSyncConstants
    {
        /// <summary>
        /// Seconds an upload request may take; the same as HttpClient's own default of 100 seconds.
        /// </summary>
        public const int DEFAULT_HTTPCLIENT_REQUEST_TIMEOUT = 100;

        /// <summary>
        /// Times a failed upload is tried again.
        /// </summary>
        public const int DEFAULT_RETRIES = 3;

        /// <summary>
        /// Records sent in one upload.
        /// </summary>
        public const int DEFAULT_OPERATIONS = 1000;

        /// <summary>
        /// Minutes between uploads.
        /// </summary>
        public const int DEFAULT_UPLOAD_INTERVAL = 60;
    }
}
