// Stand-in for Android.Content.PM: the package manager over the one installed app (its manifest, its activities),
// package info and signatures, permissions, and the activity attribute enums.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Android.StandIn;

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Signatures = 0x40,
        MatchDefaultOnly = 0x10000,
    }

    public sealed class Signature : Java.Lang.Object
    {
        private readonly byte[] _bytes;
        internal Signature(byte[] bytes) => _bytes = bytes;
        public byte[] ToByteArray() => (byte[])_bytes.Clone();
    }

    public sealed class PackageInfo : Java.Lang.Object
    {
        public IList<Signature> Signatures { get; internal set; }
    }

    public sealed class ActivityInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
    }

    public sealed class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>The installed app: its package (from the AndroidManifest.xml it ships) and its assembly.</summary>
        internal static (string Package, Assembly Assembly) App = ("android", null);

        internal static void Install(Assembly assembly)
        {
            if (App.Assembly == assembly) return;
            using var manifest = assembly.GetManifestResourceStream("AndroidManifest.xml");
            App = (manifest != null ? (string)XDocument.Load(manifest).Root.Attribute("package") : assembly.GetName().Name, assembly);
        }

        /// <summary>
        /// Flags are ignored, so signatures always come back here. Android fills Signatures only
        /// when the Signatures flag is asked for.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != App.Package) throw new NameNotFoundException(packageName);
            // The app is signed with the phone's debug key.
            return new PackageInfo { Signatures = new[] { new Signature(Encoding.UTF8.GetBytes("CN=Android Debug,O=Android,C=US " + packageName)) } };
        }

        public Intent GetLaunchIntentForPackage(string packageName)
        {
            var launcher = App.Assembly?.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<global::Android.App.ActivityAttribute>()?.MainLauncher == true);
            if (packageName != App.Package || launcher == null) return null;
            return new Intent(global::Android.App.Application.Context, launcher) { Action = Intent.ActionMain }.AddCategory(Intent.CategoryLauncher);
        }

        /// <summary>
        /// Only a MAIN intent with the HOME category resolves in this stub, to Phone.HomeScreen's
        /// package. Any other intent gives null, where Android would match it against installed
        /// activities.
        /// </summary>
        public ResolveInfo ResolveActivity(Intent intent, PackageInfoFlags flags) =>
            intent.Action == Intent.ActionMain && intent.Categories.Contains(Intent.CategoryHome)
                ? new ResolveInfo { ActivityInfo = new ActivityInfo { PackageName = Phone.HomeScreen } }
                : null;

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}
