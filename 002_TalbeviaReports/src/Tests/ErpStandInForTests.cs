using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Talbevia.Reports.Tests
{
    /// <summary>
    /// The ERP stand-in (stubs/Erp) started for a test on a free loopback port, serving a copy of
    /// its data file that the test may change; stopped on Dispose.
    /// </summary>
    public sealed class ErpStandInForTests : IDisposable
    {
        private readonly Process _process;

        public ErpStandInForTests()
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Talbevia.slnx")))
            {
                root = Path.GetDirectoryName(root);
            }

            DataFile = Path.Combine(Path.GetTempPath(), $"erp-{Guid.NewGuid():N}.json");
            File.Copy(Path.Combine(root, "stubs", "Erp", "data.json"), DataFile);

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = $"http://127.0.0.1:{port}";

            _process = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(root, "stubs", "Erp", "bin", "Debug", "Erp.exe")}\" port={port} data=\"{DataFile}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            // It says so once it serves; what it logs after is read away, so it never waits on a full pipe.
            _process.StandardOutput.ReadLine();
            new Thread(() => _process.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
        }

        public string Url { get; }

        public string DataFile { get; }

        public void Dispose()
        {
            _process.Kill();
            _process.WaitForExit();
            File.Delete(DataFile);
        }
    }
}
