using System;
using System.Globalization;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Net;
using System.Text;
using RENDALOR.Configuration;
using log4net;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Rosters.Transport {
    /// <summary>
    /// Transport which packages the supporting data base on GarlaZa's servers. It will save to disk and then upload. Expects
    /// linux shell scripts to handle decompression.
    /// </summary>
    public class GarlaZaWebExportTransport : ITransport {
        private String m_server = String.Empty;
        private String m_baseDir = String.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="GarlaZaWebExportTransport"/> class.
        /// </summary>
        /// <param name="config">The config.</param>
        public GarlaZaWebExportTransport(IConfiguration config) {
            m_baseDir = config.GetString(SiteSettingConfigSwitches.RosterUrlDomain, "rosterWebUpload");
            m_server = config.GetString(SiteSettingConfigSwitches.RosterUploadUrl, String.Empty);
            if (String.IsNullOrEmpty(m_server)) {
                throw new InvalidOperationException("Please configure the upload server in site settings");
            }
        }

        /// <summary>
        /// Zips the base directory.
        /// </summary>
        private void ZipBaseDirectory() {
            var zip = new FastZip {
                CreateEmptyDirectories = true
            };
            zip.CreateZip(m_baseDir + ".zip", m_baseDir, true, String.Empty);
        }

        /// <summary>
        /// Cleans up any files we may have saved.
        /// </summary>
        private void CleanUp() {
            String zipFile = m_baseDir + ".zip";
            if (File.Exists(zipFile)) File.Delete(zipFile);
            if (Directory.Exists(m_baseDir)) Directory.Delete(m_baseDir, true);
        }

        #region ITransport Members
        public bool CanSend(Employee employee) {
            return true;
        }

        public void Send(DateTime weekending, RosterCycle cycle, Employee employee, RosterExportData data) {
            throw new NotSupportedException();
        }

        public void Send(DateTime weekending, RosterCycle cycle, RosterExportData data) {
            var transport = new SaveToDiskTransport(m_baseDir);

            Directory.CreateDirectory(m_baseDir);

            transport.Send(weekending, cycle, data);
            ZipBaseDirectory();
            try {
                // Now create an http post to upload the data
                String responseString;
                using (var webClient = new WebClient()) {
                    webClient.Headers.Add("Content-type", "binary/octet-stream");
                    byte[] responseBytes = webClient.UploadFile(m_server + "/RosterWebsiteExtractor.php", "POST", m_baseDir + ".zip");
                    responseString = Encoding.UTF8.GetString(responseBytes, 0, responseBytes.Length);
                }

                if (responseString != "OK")
                    throw new TransportException(String.Format(CultureInfo.InvariantCulture, "Upload error: {0}", responseString));

                
            } finally {
                CleanUp();
            }
        }
        #endregion
    }
}
