using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using KNmSopssBD;
using Xunit;

namespace KNmSopssBD.Tests
{
    /// <summary>
    /// Runs the stand-in application server (stubs/AppServer) under Mono on a free loopback port and
    /// keeps the lines it prints, one per call.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        readonly int port = FreePort();
        readonly List<string> lines = new List<string>();
        Process process;

        public string Address => "localhost:" + port;

        public StandInServer() => Start();

        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        void Start()
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + typeof(StandInServer).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "AppServer").Value + "\" " + port)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            TaskCompletionSource listening = new TaskCompletionSource();
            process = Process.Start(start);
            process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data == null) return;
                lock (lines) lines.Add(e.Data);
                if (e.Data.StartsWith("Listening")) listening.TrySetResult();
            };
            process.BeginOutputReadLine();
            Assert.True(listening.Task.Wait(TimeSpan.FromSeconds(60)), "the stand-in server did not start");
        }

        /// <summary>Stops the server process where it is, so that no call gets a reply until Restart.</summary>
        public void Pause() => Process.Start("kill", "-STOP " + process.Id).WaitForExit();

        /// <summary>Kills the server, dropping every open connection, and starts it again on the same port.</summary>
        public void Restart()
        {
            process.Kill();
            process.WaitForExit();
            Start();
        }

        /// <summary>Whether the server printed this line; the output arrives apart from the reply, so it waits a little.</summary>
        public bool Received(string line) =>
            SpinWait.SpinUntil(() => { lock (lines) return lines.Contains(line); }, TimeSpan.FromSeconds(10));

        /// <summary>A KNmSopss as the client program sets it up: Set_Appserver, then a good login.</summary>
        public KNmSopss LoggedIn()
        {
            KNmSopss client = new KNmSopss();
            client.Set_Appserver(Address, "KNmSopss");
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secreto" }, out _, out _));
            return client;
        }

        public void Dispose()
        {
            process.StandardInput.Close();
            if (!process.WaitForExit(10000)) process.Kill();
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<StandInServer> { }
}
