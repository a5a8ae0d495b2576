using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace OzQuake.Tests
{
    public class AboutTests
    {
        const string Leaves = "intent leaves the app: action=android.intent.action.";

        [Fact]
        public void NagMessageAtStartOpensItsPage()
        {
            var output = new DeviceRun().Play("screen", "button positive");
            Assert.Contains("message \"Tsunami bulletins are now shown in the app. Tell us what you think!\"", output);
            Assert.Contains(Leaves + "VIEW, data=https://play.google.com/store/apps/details?id=com.brilavan.ozquake", output);
        }

        [Fact]
        public void StayInTouchButtonsLeaveTheAppWithTheirIntents()
        {
            var output = new DeviceRun().Play("button negative", "nav nav_stay",
                "tap btnRate", "back", "tap btnFeedback", "back", "tap btnFacebook", "back", "tap btnTwitter", "back");
            Assert.Contains(Leaves + "VIEW, data=market://details?id=com.brilavan.ozquake", output);
            Assert.Contains(Leaves + "SENDTO, data=mailto:feedback@brilavan.example", output);
            Assert.Contains("SUBJECT=OzQuake 3.3.0 feedback, extra android.intent.extra.TEXT=\\n\\nOzQuake 3.3.0 (330)", output);
            Assert.Contains(Leaves + "VIEW, data=http://www.facebook.com/100000000000000", output);
            Assert.Contains(Leaves + "VIEW, data=http://www.twitter.com/samplestudio", output); // no Twitter app
        }

        [Fact]
        public void FaqShowsThePageOfTheDevicesLanguage()
        {
            var output = new DeviceRun().Play("nav nav_faq", "screen");
            Assert.Contains("webView WebView url http://faq.example/faq/oz-quake-faq-en.html", output); // en-AU
        }

        [Fact]
        public void CurrentLanguageIsTheTwoLetterCodeOfTheCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal("de", ISOLanguageHelper.GetCurrentLanguage());
                CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
                Assert.Equal("pt", ISOLanguageHelper.GetCurrentLanguage());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AboutShowsVersionPolicyMoreAppsAndSixTapsUnlockTesting()
        {
            var t = "tap touchMe";
            var output = new DeviceRun().Play("button negative", "nav nav_about", "screen", "tap privacyPolicy", "back", t, t, t, t, t, t,
                "nav nav_items", "screen", "nav nav_about", "tap moreApps", "screen", "tap gridview 1");
            Assert.Contains("version TextView \"Version 3.3.0 (330)\"", output);
            Assert.Contains(Leaves + "VIEW, data=http://www.privacy.example/privacy-policy", output);
            var list = output.Substring(output.IndexOf("Unlocked for testing"));
            Assert.DoesNotContain("- AdView", list.Substring(0, list.IndexOf("MoreAppsActivity")));
            Assert.Contains("[1] imgAppIcon bitmap 48x48 | txtAppTitle \"Bushfire incidents and warnings near you.\"", output);
            Assert.Contains(Leaves + "VIEW, data=https://play.google.com/store/apps/details?id=com.brilavan.ozfire", output);
        }

        [Fact]
        public void ServiceWithNoneShowsNoNagAndTheMoreAppsMessage()
        {
            TestHost.Start();
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            var bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
            var dll = Path.Combine(bin.Parent.Parent.Parent.Parent.Parent.FullName, "stubs/Service/bin", bin.Parent.Name, bin.Name, "OzQuake.Service.dll");
            var info = new ProcessStartInfo("dotnet", dll) { RedirectStandardOutput = true };
            info.Environment["OZQUAKE_SERVICE_PORT"] = port.ToString();
            info.Environment["OZQUAKE_SERVICE_DATA"] = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")); // empty
            var shared = TestHost.Port;
            using (var service = Process.Start(info))
                try
                {
                    service.StandardOutput.ReadLine(); // "listening on ..."
                    TestHost.Port = port;
                    var output = new DeviceRun().Play("nav nav_about", "tap moreApps", "screen");
                    Assert.DoesNotContain("Tsunami bulletins are now shown", output); // no nag message
                    Assert.Contains("message \"More apps could not be loaded. Please try again later.\"", output);
                }
                finally
                {
                    TestHost.Port = shared;
                    service.Kill();
                }
        }
    }
}
