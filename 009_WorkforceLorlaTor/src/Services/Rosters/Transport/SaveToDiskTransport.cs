/*
 * Writes each formatted text in an export as its own file in a fixed folder. Per-employee sends
 * add the employee's text to the name; bulk sends use the week ending date alone. The extension
 * comes from the MIME type. Files are written as UTF-8 and replace any file with the same name;
 * the folder itself is not created here.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Rosters.Transport {
    public class SaveToDiskTransport : ITransport {
        private string m_folder;

        /// <summary>
        /// Initializes a new instance of the <see cref="SaveToDiskTransport"/> class.
        /// </summary>
        /// <param name="folder">The folder.</param>
        public SaveToDiskTransport(string folder) {
            m_folder = folder;
        }

        #region ITransport Members
        public bool CanSend(Employee employee) {
            return true;
        }

        /// <summary>
        /// The comparison ignores case, so "TEXT/HTML" gives html. Every other MIME type,
        /// text/plain included, gives txt.
        /// </summary>
        private static string GetExtension(string mimeType) {
            if (mimeType.Equals("text/html", StringComparison.OrdinalIgnoreCase)) return "html";
            return "txt";
        }

        /// <summary>
        /// The name is the week ending formatted yyyy-MM-dd in the invariant culture, then a dot
        /// and the extension.
        /// </summary>
        private string GenerateFilename(DateTime weekending, string mimeType) {
            return Path.Combine(m_folder, String.Format(CultureInfo.InvariantCulture, "{0}.{1}",
                weekending.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                    GetExtension(mimeType)));
        }

        /// <summary>
        /// The employee's ToString text has characters invalid in file names stripped, then joins
        /// the date with an underscore.
        /// </summary>
        private string GenerateFilename(DateTime weekending, Employee employee, string mimeType) {
            return Path.Combine(m_folder, String.Format(CultureInfo.InvariantCulture, "{0}_{1}.{2}",
                weekending.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                StringUtilities.StripChars(employee.ToString(), Path.GetInvalidFileNameChars()), GetExtension(mimeType)));
        }

        /// <summary>
        /// Writes the stream.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="text">The text.</param>
        private static void WriteStream(string filename, string text) {
            // Delete if already there
            if (File.Exists(filename)) File.Delete(filename);

            // CreateNew fails if the file exists, so the delete above must come first.
            // Encoding.UTF8.GetBytes adds no byte order mark.
            using (var file = new FileStream(filename, FileMode.CreateNew, FileAccess.Write)) {
                //we always write a UTF8 file if we can help it
                byte[] encbytes = Encoding.UTF8.GetBytes(text);
                file.Write(encbytes, 0, encbytes.Length);
                file.Close();
            }
        }

        /// <summary>
        /// Sends the specified weekending.
        /// </summary>
        /// <param name="weekending">The weekending.</param>
        /// <param name="cycle">The cycle.</param>
        /// <param name="employee">The employee.</param>
        /// <param name="data">The data.</param>
        public void Send(DateTime weekending, RosterCycle cycle, Employee employee, RosterExportData data) {
            // Names depend only on date, employee and extension. Two entries that both map to txt
            // write the same file, and the later one wins.
            foreach (FormattedText ft in data.FormattedText) {
                String filename = GenerateFilename(weekending, employee, ft.MimeType);
                WriteStream(filename, ft.Text);
            }
        }

        /// <summary>
        /// Without an employee part, every bulk send for the same week ending overwrites the
        /// previous files of that extension.
        /// </summary>
        public void Send(DateTime weekending, RosterCycle cycle, RosterExportData data) {
            foreach (FormattedText ft in data.FormattedText) {
                String filename = GenerateFilename(weekending, ft.MimeType);
                WriteStream(filename, ft.Text);
            }
        }
        #endregion
    }
}
