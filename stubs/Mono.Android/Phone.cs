// Stand-in for the phone itself (not an Android API): what its user and its hardware do.
// The launcher and the tests act through it; the Android, NFC, camera, media and dialog stand-ins read from it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Android.StandIn
{
    /// <summary>An NFC tag held to the phone: its id and the NDEF text records on it.</summary>
    public sealed class HeldTag
    {
        public byte[] Id { get; set; } = Array.Empty<byte>();
        public string[] TextRecords { get; set; } = Array.Empty<string>();
        /// <summary>When set, the tag's first NDEF record is a MIME record of this type (as the app's own tags carry).</summary>
        public string MimeType { get; set; }
    }

    /// <summary>What the camera sees: 8-bit grey pixels, row by row.</summary>
    public sealed class CameraFrame
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public byte[] Gray { get; set; }
    }

    public static class Phone
    {
        /// <summary>The app's private storage (settings file, SQLite file).</summary>
        public static string StorageFolder { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "simplex-phone");

        /// <summary>NFC hardware present and switched on.</summary>
        public static bool NfcPresent { get; set; } = true;
        public static bool NfcEnabled { get; set; } = true;

        /// <summary>Raised when a tag is held to the phone.</summary>
        public static event Action<HeldTag> TagHeld;
        public static void HoldTag(HeldTag tag) => TagHeld?.Invoke(tag);

        /// <summary>The frame the camera sees now; null when it sees nothing.</summary>
        public static CameraFrame Camera { get; private set; }
        public static event Action<CameraFrame> CameraChanged;
        public static void ShowToCamera(CameraFrame frame) { Camera = frame; CameraChanged?.Invoke(frame); }

        /// <summary>The picture file the camera takes, and the one the user picks in the gallery; null: the user cancels.</summary>
        public static string CameraPhotoPath { get; set; }
        public static string GalleryPhotoPath { get; set; }
        public static bool PickPhotoSupported { get; set; } = true;

        /// <summary>Every alert shown, as "title | message | buttons".</summary>
        public static readonly List<string> Alerts = new List<string>();
        /// <summary>Answers the user gives to alerts to come, as button texts (e.g. "Yes", "OK").</summary>
        public static readonly ConcurrentQueue<string> Answers = new ConcurrentQueue<string>();
        private static readonly List<(string[] Buttons, TaskCompletionSource<int> Done)> Pending = new List<(string[], TaskCompletionSource<int>)>();
        public static event Action<string> Alerted;

        /// <summary>Shows an alert; completes with the index of the button the user presses
        /// (a queued answer, else the next <see cref="Answer"/>).</summary>
        public static Task<int> ShowAlert(string title, string message, params string[] buttons)
        {
            var line = $"{title} | {message} | {string.Join(", ", buttons ?? Array.Empty<string>())}";
            lock (Alerts) Alerts.Add(line);
            Console.Error.WriteLine("ALERT " + line);
            Alerted?.Invoke(line);
            var done = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
            if (Answers.TryDequeue(out var answer)) done.TrySetResult(IndexOf(buttons, answer));
            else lock (Pending) Pending.Add((buttons, done));
            return done.Task;
        }

        /// <summary>The user presses a button of the oldest open alert; false when none is open.</summary>
        public static bool Answer(string button)
        {
            (string[] Buttons, TaskCompletionSource<int> Done) alert;
            lock (Pending)
            {
                if (Pending.Count == 0) return false;
                alert = Pending[0];
                Pending.RemoveAt(0);
            }
            return alert.Done.TrySetResult(IndexOf(alert.Buttons, button));
        }

        private static int IndexOf(string[] buttons, string answer)
        {
            var i = Array.FindIndex(buttons ?? Array.Empty<string>(), b => string.Equals(b, answer, StringComparison.OrdinalIgnoreCase));
            return i;
        }

        // ---- The phone's system side, used by the launcher and the tests (added to the contract) ----

        static Phone() => TagHeld += Nfc.NfcAdapter.Dispatch;

        /// <summary>Every log line written (Log, and the system's own lines: activity starts, notifications, broadcasts, wake locks).</summary>
        public static readonly List<string> Logcat = new List<string>();

        /// <summary>True while an app has NFC reader mode on: a held tag then goes to its callback only.</summary>
        public static bool ReaderMode { get; internal set; }

        /// <summary>The package of the home screen app (badge broadcasts depend on it).</summary>
        public static string HomeScreen { get; set; } = "com.android.launcher3";

        /// <summary>True once the app's process was killed (Process.KillProcess or a crash); a new start clears it.</summary>
        public static bool Killed { get; internal set; }
        public static event Action ProcessKilled;

        internal static void Kill()
        {
            Util.Log.Write('I', "ActivityManager", "Killing process " + OS.Process.MyPid());
            Killed = true;
            App.Activity.KillAll();
            ProcessKilled?.Invoke();
        }

        /// <summary>Runs the action on the UI thread; completes when it is done.</summary>
        public static Task OnUi(Action action) => OnUi(() => { action(); return Task.CompletedTask; });

        /// <summary>Runs the action on the UI thread (its awaits come back there); completes when it is done.</summary>
        public static Task OnUi(Func<Task> action)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            UiThread.Post(async () =>
            {
                try { await action(); done.TrySetResult(true); }
                catch (Exception e) { done.TrySetException(e); }
            });
            return done.Task;
        }

        /// <summary>Completes when the UI queue has been empty for a short while (or after the timeout).</summary>
        public static async Task Settle(int timeoutMs = 10000)
        {
            var end = Environment.TickCount64 + timeoutMs;
            while (Environment.TickCount64 < end)
            {
                await Task.Delay(25);
                if (UiThread.Idle && Environment.TickCount64 - UiThread.LastWork >= 250) return;
            }
        }

        /// <summary>Waits until the condition, checked on the UI thread, holds; false after the timeout.</summary>
        public static async Task<bool> WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            var end = Environment.TickCount64 + timeoutMs;
            do
            {
                var holds = false;
                await OnUi(() => holds = condition());
                if (holds) return true;
                await Task.Delay(50);
            } while (Environment.TickCount64 < end);
            return false;
        }

        /// <summary>The user presses Back: the dialog on top gets it, else the activity in front.</summary>
        public static Task Back() => OnUi(() =>
        {
            if (!App.Dialog.BackToTop()) App.Activity.Foreground?.OnBackPressed();
        });

        /// <summary>The activity in front (resumed), if any.</summary>
        public static App.Activity ForegroundActivity => App.Activity.Foreground;

        /// <summary>The user taps a notification in the status bar; false when none has that id.</summary>
        public static async Task<bool> TapNotification(int id)
        {
            var tapped = false;
            await OnUi(() => tapped = ((App.NotificationManager)App.Application.Context.GetSystemService(Content.Context.NotificationService)).Tap(id));
            return tapped;
        }

        /// <summary>The user presses Home: the activity in front is paused and stopped.</summary>
        public static Task Home() => OnUi(App.Activity.MoveTaskToBack);

        /// <summary>Closes an alert the app dismissed itself, so that answers go to the next one.</summary>
        internal static void Close(Task<int> alert)
        {
            lock (Pending)
            {
                var i = Pending.FindIndex(p => p.Done.Task == alert);
                if (i < 0) return;
                Pending[i].Done.TrySetResult(-1);
                Pending.RemoveAt(i);
            }
        }
    }
}
