using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using XeroApi.OAuth;

namespace PayrollInterfaces.Tests
{
    /// <summary>
    /// Starts the Xero API stand-in (stubs/XeroApiServer, copied beside the tests) on a free port
    /// and points the XeroApi session at it through XERO_API_URL; stops it at the end.
    /// </summary>
    public class XeroApiFixture : IDisposable
    {
        private readonly Process m_server;
        private readonly string m_previousAddress = Environment.GetEnvironmentVariable(XeroApiPublicSession.ServiceAddressVariable);

        public XeroApiFixture()
        {
            string script = Path.Combine(Path.GetDirectoryName(new Uri(typeof(XeroApiFixture).Assembly.CodeBase).LocalPath), "XeroApiServer", "xero_api.py");
            m_server = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" --port 0 --stop-on-stdin-eof", script))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });

            // First line: READY http://127.0.0.1:<port>
            Task<string> ready = m_server.StandardOutput.ReadLineAsync();
            if (!ready.Wait(TimeSpan.FromSeconds(30)) || ready.Result == null || !ready.Result.StartsWith("READY "))
            {
                Dispose();
                throw new InvalidOperationException("The Xero API stand-in did not start.");
            }

            Environment.SetEnvironmentVariable(XeroApiPublicSession.ServiceAddressVariable, ready.Result.Substring("READY ".Length).Trim());
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(XeroApiPublicSession.ServiceAddressVariable, m_previousAddress);
            if (m_server != null)
            {
                // Closing its standard input stops the stand-in.
                m_server.StandardInput.Close();
                if (!m_server.WaitForExit(10000))
                {
                    m_server.Kill();
                }
                m_server.Dispose();
            }
        }
    }
}
