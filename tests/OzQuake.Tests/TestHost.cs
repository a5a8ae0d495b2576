using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using com.brilavan.utils;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OzQuake.Tests
{
    /// <summary>
    /// Starts the replacement service once (its build output, a free loopback port, the sample data)
    /// with the proxy settings pointed at it, and gives each test a fresh device data folder and
    /// Application context.
    /// </summary>
    public static class TestHost
    {
        static Process service;
        public static int Port;

        public static void Start()
        {
            if (service == null)
            {
                var bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
                var root = bin.Parent.Parent.Parent.Parent.Parent.FullName;
                var l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                Port = ((IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
                Environment.SetEnvironmentVariable("OZQUAKE_SERVICE_CA", Environment.GetEnvironmentVariable("SSL_CERT_FILE")); // test.runsettings
                var info = new ProcessStartInfo("dotnet", Path.Combine(root, "stubs/Service/bin", bin.Parent.Name, bin.Name, "OzQuake.Service.dll"))
                {
                    RedirectStandardOutput = true,
                };
                info.Environment["OZQUAKE_SERVICE_PORT"] = Port.ToString();
                info.Environment["OZQUAKE_SERVICE_DATA"] = Path.Combine(root, "stubs/Service/data");
                var ready = new ManualResetEventSlim();
                service = Process.Start(info);
                service.OutputDataReceived += (s, e) => { Console.WriteLine(e.Data); ready.Set(); }; // "listening on ..."
                service.BeginOutputReadLine();
                ready.Wait(TimeSpan.FromSeconds(30));
                AppDomain.CurrentDomain.ProcessExit += (s, e) => service.Kill();
                HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + Port);
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + Port);
            }
            var data = Path.Combine(Path.GetTempPath(), "ozquake-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("ANDROID_DATA_DIR", data);
            Directory.CreateDirectory(Path.Combine(data, "home", "Documents")); // the Personal folder on Linux
            Environment.SetEnvironmentVariable("HOME", Path.Combine(data, "home"));
            AndroidHost.Host.Install(new Android.App.Application());
            AssetsHelper.ApplicationContext = Android.App.Application.Context;
        }

        /// <summary>A GET of the service's own JSON (e.g. /api/devices) as the tests read it back.</summary>
        public static JToken GetJson(string path)
        {
            using (var client = new HttpClient())
                return JToken.Parse(client.GetStringAsync("http://service.ozquake.example" + path).Result);
        }

        /// <summary>Waits up to ten seconds for a condition that background work makes true.</summary>
        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
            return condition();
        }
    }
}
