// Stand-in for Android.Content.Context (and ContextWrapper): system services, the package, permissions,
// starting activities and sending broadcasts; first a shell for the plug-in stand-ins (Popup.Init), completed here.
using System.Collections.Generic;
using System.Linq;
using Android.Content.PM;
using Android.StandIn;
using Android.Util;

namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string PowerService = "power";

        private static readonly Dictionary<string, Java.Lang.Object> Services = new Dictionary<string, Java.Lang.Object>
        {
            [PowerService] = new OS.PowerManager(),
            [NotificationService] = new App.NotificationManager(),
        };

        /// <summary>Dangerous permissions the user granted; all others are granted at install.</summary>
        internal static readonly HashSet<string> Granted = new HashSet<string>();
        internal static readonly string[] Dangerous = { Manifest.Permission.Camera, Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage };

        public Java.Lang.Object GetSystemService(string name) => Services.TryGetValue(name, out var s) ? s : null;

        public PackageManager PackageManager { get; } = new PackageManager();
        public string PackageName => PackageManager.App.Package;

        public Permission CheckSelfPermission(string permission) =>
            !Dangerous.Contains(permission) || Granted.Contains(permission) ? Permission.Granted : Permission.Denied;

        public void StartActivity(Intent intent) => App.Activity.Start(intent);

        public void SendBroadcast(Intent intent) => Log.Write('I', "BroadcastQueue", "broadcast " + intent);
    }

    public class ContextWrapper : Context
    {
    }
}
