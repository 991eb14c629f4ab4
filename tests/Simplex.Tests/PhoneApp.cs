using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Android.App;
using Android.StandIn;
using Senticode.Xamarin.Tools.Core;
using Unity;

// The app runs on the one phone of the process (one UI thread, one Xamarin.Forms, one container), so no two
// tests may drive it at once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Simplex.Tests
{
    /// <summary>
    /// Starts the program for a test as the launcher does: a fresh private storage whose stored settings point the
    /// app at the given server address (by default a free loopback port where nothing answers), a fresh device log,
    /// SplashActivity launched from the home screen; returns once Home shows.
    /// </summary>
    internal static class PhoneApp
    {
        public static Activity Start(string webServiceAddress = null)
        {
            var storage = Directory.CreateTempSubdirectory("simplex-phone").FullName;
            File.WriteAllText(Path.Combine(storage, "AppSettings.xml"),
                $"<AppSettings><WebServiceAddressString>{webServiceAddress ?? "http://127.0.0.1:" + FreePort()}</WebServiceAddressString></AppSettings>");
            lock (Phone.Logcat) Phone.Logcat.Clear();
            var activity = Launcher.Program.Launch(storage);
            Xunit.Assert.NotNull(activity);
            return activity;
        }

        public static T Resolve<T>() => ServiceLocator.Container.Resolve<T>();

        public static bool Logged(string text)
        {
            lock (Phone.Logcat) return Phone.Logcat.Any(l => l.Contains(text));
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
