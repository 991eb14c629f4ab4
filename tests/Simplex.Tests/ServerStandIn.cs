using System;
using System.Diagnostics;
using System.IO;

namespace Simplex.Tests
{
    /// <summary>The server stand-in (stubs/Server) started for a test on a free loopback port, with fresh data.</summary>
    internal sealed class ServerStandIn : IDisposable
    {
        private readonly Process _process;
        public string Address { get; }

        public ServerStandIn()
        {
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Simplex.sln"))) dir = Path.GetDirectoryName(dir);
            var config = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            var dll = Path.Combine(dir, "stubs", "Server", "bin", config, "net10.0", "Server.dll");
            Address = "http://127.0.0.1:" + PhoneApp.FreePort();
            _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {Address}")
                { RedirectStandardOutput = true, UseShellExecute = false });
            // Output is read asynchronously only (.NET refuses a switch from synchronous reading).
            var listening = new System.Threading.ManualResetEventSlim();
            _process.OutputDataReceived += (s, e) =>
            {
                if (e.Data == null) return;
                if (listening.IsSet) lock (Lines) Lines.Add(e.Data);
                else if (e.Data.Contains("Now listening")) listening.Set();
            };
            _process.BeginOutputReadLine();
            listening.Wait(TimeSpan.FromSeconds(60));
        }

        /// <summary>What the server printed after it started (e.g. the events it received).</summary>
        public System.Collections.Generic.List<string> Lines { get; } = new System.Collections.Generic.List<string>();

        public void Dispose()
        {
            _process.Kill(true);
            _process.Dispose();
        }
    }
}
