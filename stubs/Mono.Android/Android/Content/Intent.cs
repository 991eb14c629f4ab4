// Stand-in for Android.Content: intents and their flags, component names, and the dialog interfaces.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        SingleTop = 0x20000000,
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
        public string PackageName { get; }
        public string ClassName { get; }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string CategoryHome = "android.intent.category.HOME";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        private readonly Bundle _extras = new Bundle();
        internal readonly System.Type Target;
        internal readonly List<string> Categories = new List<string>();

        public Intent(string action) => Action = action;

        public Intent(Context packageContext, System.Type type)
        {
            Target = type;
            Component = new ComponentName(packageContext.PackageName, type.FullName);
        }

        public string Action { get; set; }
        public string Type { get; set; }
        public ComponentName Component { get; internal set; }
        public ActivityFlags Flags { get; private set; }
        public Bundle Extras => _extras.Values.Count == 0 ? null : new Bundle(_extras);

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        internal Intent Put(string name, object value) { _extras.Values[name] = value; return this; }

        public Intent PutExtras(Bundle extras)
        {
            foreach (var kv in extras.Values) _extras.Values[kv.Key] = kv.Value;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        /// <summary>
        /// Categories is a list in this stub, so adding a category twice keeps two entries, while
        /// Android keeps categories in a set.
        /// </summary>
        public Intent AddCategory(string category) { Categories.Add(category); return this; }

        public override string ToString() =>
            $"Intent {{ act={Action} typ={Type} cmp={Component?.ClassName} extras={{{string.Join(", ", _extras.Values.Select(kv => kv.Key + "=" + kv.Value))}}} }}";
    }

    public interface IDialogInterface : Runtime.IJavaObject
    {
        void Dismiss();
    }

    public interface IDialogInterfaceOnDismissListener : Runtime.IJavaObject
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnKeyListener : Runtime.IJavaObject
    {
        bool OnKey(IDialogInterface dialog, Views.Keycode keyCode, Views.KeyEvent e);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;
        public int Which { get; }
    }
}
