// Part of the stand-in Android host: Firebase Cloud Messaging on the device. The registration token is kept in the
// device's data folder; `push KEY=VALUE ...` delivers a data message to the app's FirebaseMessagingService subclass, and
// a new token reaches its OnNewToken (the first one when the app first starts, as Firebase's init does).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Firebase.Messaging;

namespace AndroidHost
{
    public static partial class Host
    {
        static readonly object pushGate = new object();
        static FirebaseMessagingService messagingService;

        static string TokenFile => Path.Combine(DataDir, "fcm-token.txt");

        /// <summary>The device's current push registration token (null before the first is issued).</summary>
        public static string PushToken
        {
            get
            {
                lock (pushGate)
                    return File.Exists(TokenFile) ? File.ReadAllText(TokenFile).Trim() : null;
            }
        }

        static bool firstTokenPending;

        /// <summary>Issues the device's first token on the UI thread's next turn, unless it has one (or one is coming).</summary>
        internal static void IssueFirstTokenSoon()
        {
            lock (pushGate)
            {
                if (firstTokenPending || File.Exists(TokenFile))
                    return;
                firstTokenPending = true;
            }
            Post(() =>
            {
                if (PushToken == null)
                    IssueToken();
                lock (pushGate)
                    firstTokenPending = false;
            });
        }

        /// <summary>A new registration token for the device, handed to the app's messaging service (OnNewToken).</summary>
        public static string IssueToken()
        {
            string token = Guid.NewGuid().ToString("N").Substring(0, 11) + ":APA91b" + Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
            lock (pushGate)
                File.WriteAllText(TokenFile, token);
            Print("push token issued: " + token);
            var service = MessagingService();
            if (service != null)
                Post(() => service.OnNewToken(token));
            return token;
        }

        /// <summary>`push KEY=VALUE ...`: a data message to the app's messaging service (OnMessageReceived).</summary>
        public static void Push(Dictionary<string, string> data)
        {
            var service = MessagingService();
            if (service == null)
            {
                Print("push dropped: the app has no FirebaseMessagingService");
                return;
            }
            var message = new RemoteMessage(new Dictionary<string, string>(data));
            Print("push delivered: " + string.Join(" ", data.Select(kv => kv.Key + "=" + kv.Value)));
            Post(() => service.OnMessageReceived(message));
        }

        /// <summary>The app's FirebaseMessagingService subclass (found among the loaded assemblies), created once.</summary>
        static FirebaseMessagingService MessagingService()
        {
            lock (pushGate)
            {
                // One service object per installed app (a new Application means a new process on Android).
                if (messagingService != null && messagingService.BaseContext == Android.App.Application.Context)
                    return messagingService;
                var stubs = typeof(FirebaseMessagingService).Assembly;
                var type = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => a != stubs && !a.IsDynamic)
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                    .FirstOrDefault(t => !t.IsAbstract && typeof(FirebaseMessagingService).IsAssignableFrom(t));
                if (type == null)
                    return null;
                var service = (FirebaseMessagingService)Activator.CreateInstance(type);
                service.AttachTo(Android.App.Application.Context);
                // As Android does, the new service's OnCreate runs on the main thread before it gets any work.
                Post(service.OnCreate);
                return messagingService = service;
            }
        }
    }
}
