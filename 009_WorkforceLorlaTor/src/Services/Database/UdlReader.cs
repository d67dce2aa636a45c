/*
 * Reads database connection details from a UDL file by parsing its third line into a
 * ConnectionInfo. When the file does not exist, an unparsed ConnectionInfo is returned instead of
 * an error.
 */
using log4net;
using System.IO;
using RENDALOR.Database.Core;

namespace Workforce.LorlaTor.Services.Database
{
    public static class UdlReader
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(UdlReader));

        public static ConnectionInfo LoadUdl(string filePath)
        {
            log.Debug("Loading UDL");
            ConnectionInfo details = new ConnectionInfo();

            StreamReader reader = null;

            if (File.Exists(filePath))
            { 
                reader = File.OpenText(filePath);
                
                try
                {
                    // Skips the first two lines, so only the third line reaches Parse.
                    reader.ReadLine();
                    reader.ReadLine();

                    string builder = reader.ReadLine();

                    details.Parse(builder);
                }
                finally
                {
                    // Closing in finally releases the file handle even if reading or parsing
                    // throws.
                    reader.Close();
                }
            }

            return details;
        }
    }
}
