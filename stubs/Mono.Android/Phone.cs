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
    }
}
