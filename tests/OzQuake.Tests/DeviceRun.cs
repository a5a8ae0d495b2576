using System;
using System.Diagnostics;
using System.IO;

namespace OzQuake.Tests
{
    /// <summary>
    /// Runs the stand-in device as `bash stubs/start` does: its own process, the proxy settings pointed at the test's
    /// service, a data folder of its own, gestures on standard input; returns all it printed.
    /// </summary>
    public class DeviceRun
    {
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "ozquake-device", Guid.NewGuid().ToString("N"));
        /// <summary>The certificate authorities the device trusts: the service's own, as the start sets it.</summary>
        public string TrustedCertificates = Environment.GetEnvironmentVariable("SSL_CERT_FILE");

        public string Play(params string[] gestures)
        {
            TestHost.Start();
            var bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
            var root = bin.Parent.Parent.Parent.Parent.Parent.FullName;
            var info = new ProcessStartInfo("dotnet", Path.Combine(root, "stubs/Device/bin", bin.Parent.Name, bin.Name, "Device.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = root,
            };
            var proxy = "http://127.0.0.1:" + TestHost.Port;
            info.Environment["HTTP_PROXY"] = info.Environment["HTTPS_PROXY"] = proxy;
            info.Environment["ANDROID_DATA_DIR"] = DataDir;
            info.Environment["SSL_CERT_FILE"] = TrustedCertificates;
            using (var device = Process.Start(info))
            {
                var output = device.StandardOutput.ReadToEndAsync();
                foreach (var gesture in gestures)
                    device.StandardInput.WriteLine(gesture);
                device.StandardInput.Close();
                device.WaitForExit(120000);
                return output.Result;
            }
        }
    }
}
