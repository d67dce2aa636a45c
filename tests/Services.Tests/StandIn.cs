using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace Services.Tests
{
    /// <summary>
    /// Starts one of the stand-ins of stubs/ (copied beside the tests under StandIns/) on a free
    /// port of 127.0.0.1, with its own folder for what it receives; stops it when disposed.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        private readonly Process mProcess;

        public StandIn(string script)
        {
            string folder = Path.Combine(Path.GetDirectoryName(new Uri(typeof(StandIn).Assembly.CodeBase).LocalPath), "StandIns");
            Folder = Path.Combine(Path.GetTempPath(), "services-tests-" + Guid.NewGuid().ToString("N"));
            mProcess = Process.Start(new ProcessStartInfo("python3")
            {
                Arguments = string.Format("\"{0}\" --port 0 --dir \"{1}\" --stop-on-stdin-eof", Path.Combine(folder, script), Folder),
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });

            // First line: READY <address> <folder>
            Task<string> ready = mProcess.StandardOutput.ReadLineAsync();
            if (!ready.Wait(TimeSpan.FromSeconds(30)) || ready.Result == null || !ready.Result.StartsWith("READY "))
            {
                Dispose();
                throw new InvalidOperationException(script + " did not start.");
            }
            Address = ready.Result.Split(' ')[1];
        }

        /// <summary>
        /// "http://127.0.0.1:port" for the web stand-ins, "127.0.0.1:port" for the SMTP sink.
        /// </summary>
        public string Address { get; private set; }

        public int Port
        {
            get { return int.Parse(Address.Substring(Address.LastIndexOf(':') + 1)); }
        }

        /// <summary>
        /// Where the stand-in keeps what it receives.
        /// </summary>
        public string Folder { get; private set; }

        /// <summary>
        /// The files the stand-in has kept, matching the pattern (files named by number), in the order received.
        /// </summary>
        public string[] Received(string pattern)
        {
            string[] files = Directory.GetFiles(Folder, pattern);
            Array.Sort(files, (a, b) => int.Parse(Path.GetFileNameWithoutExtension(a)).CompareTo(int.Parse(Path.GetFileNameWithoutExtension(b))));
            return files;
        }

        public void Dispose()
        {
            if (mProcess != null)
            {
                // Closing its standard input stops the stand-in.
                mProcess.StandardInput.Close();
                if (!mProcess.WaitForExit(10000))
                {
                    mProcess.Kill();
                }
                mProcess.Dispose();
            }
            if (Folder != null && Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
        }
    }
}
