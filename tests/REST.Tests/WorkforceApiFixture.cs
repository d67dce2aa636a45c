using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Workforce.REST;
using Xunit;

namespace REST.Tests
{
    /// <summary>
    /// Starts the Workforce API stand-in (stubs/WorkforceApi, copied beside the tests) on a free
    /// port with the sample data, trusts the certificate it made for this run, and points
    /// WorkforceApi's static settings at it; stops it and removes the certificate at the end.
    /// </summary>
    public class WorkforceApiFixture : IDisposable
    {
        public const string Username = "kiosk";
        public const string Password = "secret";

        private readonly Process mServer;
        private readonly X509Certificate2 mCertificate;

        public WorkforceApiFixture()
        {
            string folder = Path.Combine(Path.GetDirectoryName(new Uri(typeof(WorkforceApiFixture).Assembly.CodeBase).LocalPath), "WorkforceApi");
            var start = new ProcessStartInfo("python3")
            {
                Arguments = string.Format("\"{0}\" \"{1}\" --port 0 --stop-on-stdin-eof",
                    Path.Combine(folder, "workforce_api.py"), Path.Combine(folder, "sample-data.json")),
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            mServer = Process.Start(start);

            // First line: READY https://127.0.0.1:<port> <certificate file>
            Task<string> ready = mServer.StandardOutput.ReadLineAsync();
            if (!ready.Wait(TimeSpan.FromSeconds(30)) || ready.Result == null || !ready.Result.StartsWith("READY "))
            {
                Dispose();
                throw new InvalidOperationException("The Workforce API stand-in did not start.");
            }
            string[] parts = ready.Result.Split(' ');
            var url = new Uri(parts[1]);

            // The stand-in's certificate is self-signed: Mono trusts it once it is in the user's
            // Trust store, which Mono's cert-sync fills (both its legacy and its BTLS store).
            mCertificate = new X509Certificate2(ReadPem(File.ReadAllText(parts[2])));
            using (Process sync = Process.Start(new ProcessStartInfo("cert-sync", "--quiet --user \"" + parts[2] + "\"") { UseShellExecute = false }))
            {
                sync.WaitForExit();
            }

            WorkforceApi.HostName = url.Host;
            WorkforceApi.PortNumber = url.Port;
            WorkforceApi.Username = Username;
            WorkforceApi.Password = Password;
        }

        private static byte[] ReadPem(string text)
        {
            int begin = text.IndexOf("-----", text.IndexOf("BEGIN CERTIFICATE", StringComparison.Ordinal), StringComparison.Ordinal) + 5;
            int end = text.IndexOf("-----END CERTIFICATE", StringComparison.Ordinal);
            return Convert.FromBase64String(text.Substring(begin, end - begin));
        }

        public void Dispose()
        {
            if (mCertificate != null)
            {
                var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadWrite);
                store.Remove(mCertificate);
                store.Close();
                // The BTLS store keeps it as <subject hash>.<n> in PEM form.
                string btls = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "new-certs", "Trust");
                string body = Convert.ToBase64String(mCertificate.RawData);
                foreach (string file in Directory.Exists(btls) ? Directory.GetFiles(btls) : new string[0])
                {
                    string text = File.ReadAllText(file);
                    if (text.Contains("BEGIN CERTIFICATE") && Convert.ToBase64String(ReadPem(text)) == body)
                    {
                        File.Delete(file);
                    }
                }
            }
            if (mServer != null)
            {
                // Closing its standard input stops the stand-in, which then removes its certificate.
                mServer.StandardInput.Close();
                if (!mServer.WaitForExit(10000))
                {
                    mServer.Kill();
                }
                mServer.Dispose();
            }
        }
    }

    [CollectionDefinition("WorkforceApi")]
    public class WorkforceApiCollection : ICollectionFixture<WorkforceApiFixture>
    {
    }
}
