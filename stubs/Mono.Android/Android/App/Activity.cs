// Stand-in for Android.App.Activity and the phone's activity manager: one task of activities whose life cycle
// (create, start, resume, pause, stop, destroy, new intent) runs on the UI thread as on a device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.StandIn;
using Android.Util;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1,
    }

    public class Activity : ContextWrapper
    {
        /// <summary>The app's task: its activities, the top one last.</summary>
        private static readonly List<Activity> Task = new List<Activity>();
        private static bool _inFront;
        private bool _started, _resumed, _stopped;

        public Intent Intent { get; set; }
        public Window Window { get; } = new Window();
        public FragmentManager FragmentManager { get; }

        public Activity() => FragmentManager = new FragmentManager(this);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Runtime.GeneratedEnum] Permission[] grantResults) { }

        /// <summary>Back, when nothing else takes it, finishes the activity.</summary>
        public virtual void OnBackPressed() => Finish();

        public void RunOnUiThread(Action action) => UiThread.Run(action);

        public void Finish() => UiThread.Post(Destroy);

        /// <summary>The system asks the user; the user grants. The activity pauses for the system's dialog.</summary>
        public void RequestPermissions(string[] permissions, int requestCode) => UiThread.Post(() =>
        {
            var wasResumed = _resumed;
            Pause();
            foreach (var p in permissions)
            {
                // Every requested permission is granted here without asking, unlike Android, where
                // the user may deny it and grantResults then holds Denied.
                Granted.Add(p);
                Log.Write('I', "GrantPermissionsActivity", "granted " + p);
            }
            OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray());
            if (wasResumed) Resume();
        });

        internal static Activity Foreground => Task.LastOrDefault(a => a._resumed);

        /// <summary>The activity manager starts an intent (posted to the UI thread).</summary>
        internal static void Start(Intent intent) => UiThread.Post(() => Launch(intent));

        private static void Launch(Intent intent)
        {
            var type = intent.Target ?? FindActivity(intent);
            if (type == null)
            {
                Log.Write('W', "ActivityTaskManager", "No Activity found to handle " + intent);
                return;
            }
            Log.Write('I', "ActivityTaskManager", "START u0 " + intent);
            PackageManager.Install(type.Assembly);
            Phone.Killed = false;
            var attribute = type.GetCustomAttribute<ActivityAttribute>();
            var top = Task.LastOrDefault();
            var existing = Task.LastOrDefault(a => a.GetType() == type);
            if (top != null && intent.Categories.Contains(Intent.CategoryLauncher))
            {
                // The app's task is brought to the front as it was.
                _inFront = true;
                top.Resume();
                return;
            }
            if (existing != null && (attribute?.LaunchMode == LaunchMode.SingleTask || existing == top && (intent.Flags.HasFlag(ActivityFlags.SingleTop) || attribute?.LaunchMode == LaunchMode.SingleTop)))
            {
                var above = Task.Skip(Task.IndexOf(existing) + 1).ToList();
                foreach (var a in above)
                {
                    a.Pause();
                    Task.Remove(a);
                }
                existing.Pause();
                existing.OnNewIntent(intent);
                existing.Resume();
                _inFront = true;
                foreach (var a in above)
                {
                    a.Stop();
                    a.OnDestroy();
                }
                return;
            }
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            top?.Pause();
            Task.Add(activity);
            _inFront = true;
            activity.OnCreate(null);
            activity.Resume();
            if (top == null || !Task.Contains(top)) return;
            if (top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) top.Destroy();
            else top.Stop();
        }

        /// <summary>The installed activity whose intent filter takes the intent's action and type.</summary>
        private static Type FindActivity(Intent intent) =>
            AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.IsDynamic ? Type.EmptyTypes : SafeTypes(a))
                .FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttributes<IntentFilterAttribute>()
                    .Any(f => f.Actions.Contains(intent.Action) && (f.DataMimeType == null || f.DataMimeType == intent.Type)));

        private static Type[] SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }

        /// <summary>Home: the activity in front is paused and stopped, the task goes to the back.</summary>
        internal static void MoveTaskToBack()
        {
            _inFront = false;
            Task.LastOrDefault()?.Stop();
        }

        /// <summary>The process dies: every activity is gone without a callback.</summary>
        internal static void KillAll()
        {
            UiThread.Run(() =>
            {
                Task.Clear();
                _inFront = false;
                Dialog.CloseAll();
                Nfc.NfcAdapter.Reset();
            });
        }

        private void Resume()
        {
            if (!_started)
            {
                if (_stopped) OnRestart();
                OnStart();
                _started = true;
            }
            if (_resumed) return;
            OnResume();
            _resumed = true;
        }

        private void Pause()
        {
            if (!_resumed) return;
            _resumed = false;
            OnPause();
        }

        private void Stop()
        {
            Pause();
            if (!_started) return;
            _started = false;
            _stopped = true;
            OnStop();
        }

        private void Destroy()
        {
            if (!Task.Contains(this)) return;
            var wasTop = Task.Last() == this;
            Pause();
            Task.Remove(this);
            if (wasTop && _inFront && Task.Count > 0) Task.Last().Resume();
            if (Task.Count == 0) _inFront = false;
            Stop();
            OnDestroy();
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataMimeType { get; set; }
    }

    public class Application : ContextWrapper
    {
        public static Context Context { get; } = new Application();
    }
}
