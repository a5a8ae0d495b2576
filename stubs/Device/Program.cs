// The stand-in Android device. The outer process reads one gesture a line from standard input and hands each to the
// app's process; `restart` ends that process and starts the app again from the launcher (stored data stays).
// The inner process (--app) installs and boots the app on the stand-in host and plays each gesture.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using AndroidHost;

namespace Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The device's locale is fixed to en-AU in both processes, whatever the machine's
            // culture; gesture numbers still parse with the invariant culture.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo("en-AU");
            return args.Length > 0 && args[0] == "--app" ? RunApp() : RunDevice();
        }

        static int RunDevice()
        {
            Process app = StartApp();
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (line.Trim() == "restart")
                {
                    StopApp(app);
                    Host.Print("restart");
                    app = StartApp();
                    continue;
                }
                app.StandardInput.WriteLine(line);
                app.StandardInput.Flush();
            }
            StopApp(app);
            return 0;
        }

        static Process StartApp()
        {
            var info = new ProcessStartInfo(Environment.ProcessPath ?? "dotnet") { RedirectStandardInput = true, UseShellExecute = false };
            if (Path.GetFileNameWithoutExtension(info.FileName) == "dotnet")
                info.ArgumentList.Add(typeof(Program).Assembly.Location);
            info.ArgumentList.Add("--app");
            return Process.Start(info);
        }

        static void StopApp(Process app)
        {
            app.StandardInput.Close();
            app.WaitForExit();
        }

        static int RunApp()
        {
            var home = Path.Combine(Host.DataDir, "files");
            Directory.CreateDirectory(Path.Combine(home, "Documents")); // the Personal folder
            Environment.SetEnvironmentVariable("HOME", home);
            Host.Boot(Assembly.Load("OzQuake"));
            Host.WaitIdle();
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (string.IsNullOrWhiteSpace(line))
                    continue;
                try
                {
                    Play(line.Trim());
                }
                catch (Exception e)
                {
                    Host.Print("error: " + (e.InnerException ?? e).Message);
                }
                // Each gesture waits until the app is idle, or five seconds pass, before the next
                // line is read, so a gesture normally runs only after the previous one's work has
                // settled, unlike taps on a real device.
                Host.WaitIdle();
            }
            Host.Shutdown();
            return 0;
        }

        static void Play(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string rest(int from) => string.Join(" ", words.Skip(from));
            double num(int i) => double.Parse(words[i], CultureInfo.InvariantCulture);
            switch (words[0])
            {
                case "screen": Console.WriteLine(Host.Screen()); break;
                case "tap": Host.Tap(words[1], words.Length > 2 ? int.Parse(words[2]) : (int?)null); break;
                case "type": Host.Type(words[1], rest(2)); break;
                case "menu": Host.Menu(words[1]); break;
                case "nav": Host.Nav(words[1]); break;
                case "choose": Host.Choose(int.Parse(words[1])); break;
                case "button": Host.Button(words[1]); break;
                case "pref": Host.Pref(words[1]); break;
                case "refresh": Host.Refresh(words[1]); break;
                case "longpress": Host.LongPress(num(1), num(2)); break;
                case "marker": Host.TapMarker(rest(1)); break;
                case "mylocation": Host.MyLocationButton(); break;
                case "back": Host.Back(); break;
                case "location": Host.SetLocation(num(1), num(2)); break;
                case "push": Host.Push(Regex.Matches(rest(1), @"(\S+?)=(.*?)(?=\s+\S+?=|$)").ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value)); break;
                case "notification": Host.OpenLastNotification(); break;
                default: Host.Print("unknown gesture: " + words[0]); break;
            }
        }
    }
}
