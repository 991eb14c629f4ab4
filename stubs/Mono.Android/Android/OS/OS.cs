// Stand-in for Android.OS: bundles, the build version (Android 13, API 33), wake locks and the process.
using System.Collections.Generic;
using Android.StandIn;
using Android.Util;

namespace Android.OS
{
    public abstract class BaseBundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public string GetString(string key) => Values.TryGetValue(key, out var v) ? v as string : null;
        public void PutString(string key, string value) => Values[key] = value;
    }

    public sealed class Bundle : BaseBundle
    {
        public Bundle()
        {
        }

        public Bundle(Bundle bundle)
        {
            foreach (var kv in bundle.Values) Values[kv.Key] = kv.Value;
        }
    }

    public enum BuildVersionCodes
    {
        O = 26,
        Tiramisu = 33,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at 33 in this stub whatever the device, while Android reports the running
            /// system's API level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
            public static string Sdk => ((int)SdkInt).ToString();
        }
    }

    public enum WakeLockFlags
    {
        Partial = 1,
    }

    public sealed class PowerManager : Java.Lang.Object
    {
        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock(levelAndFlags, tag);

        public sealed class WakeLock : Java.Lang.Object
        {
            private readonly WakeLockFlags _flags;
            private readonly string _tag;
            internal WakeLock(WakeLockFlags flags, string tag) { _flags = flags; _tag = tag; }

            public void Acquire()
            {
                // Only logs in this stub and holds nothing, while Android keeps the CPU running
                // until Release.
                Log.Write('D', "PowerManagerService", $"acquireWakeLock flags={_flags} tag={_tag}");
            }

            public void Release()
            {
                Log.Write('D', "PowerManagerService", $"releaseWakeLock tag={_tag}");
            }
        }
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;

        /// <summary>Killing the app's own process ends the app at once, without life cycle callbacks.</summary>
        public static void KillProcess(int pid)
        {
            if (pid == MyPid()) Phone.Kill();
        }
    }
}
