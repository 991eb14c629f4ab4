// Stand-in for Plugin.NFC (CrossNFC, INFC, ITagInfo, NFCNdefRecord) on Android: while the app listens, a tag held
// to the phone is read and raised through OnMessageReceived on the UI thread. Reader mode, when an activity has it
// on, takes held tags first (as on a device), so nothing reaches the listener then.
using System;
using System.Linq;
using Android.StandIn;

namespace Plugin.NFC
{
    public delegate void NdefMessageReceivedEventHandler(ITagInfo tagInfo);

    public delegate void OnNfcStatusChangedEventHandler(bool isEnabled);

    public interface INFC
    {
        bool IsAvailable { get; }
        bool IsEnabled { get; }
        event NdefMessageReceivedEventHandler OnMessageReceived;
        event OnNfcStatusChangedEventHandler OnNfcStatusChanged;
        event EventHandler OniOSReadingSessionCancelled;
        void StartListening();
        void StopListening();
    }

    public interface ITagInfo
    {
        string SerialNumber { get; }
        bool IsSupported { get; }
        bool IsEmpty { get; }
        NFCNdefRecord[] Records { get; }
    }

    public class NFCNdefRecord
    {
        public string Message { get; set; }
    }

    public static class CrossNFC
    {
        private static readonly Lazy<INFC> Implementation = new Lazy<INFC>(() => new NFCImplementation());
        internal static global::Android.App.Activity Activity;

        public static bool IsSupported => true;

        public static INFC Current => Implementation.Value;

        public static void Init(global::Android.App.Activity activity) => Activity = activity;

        /// <summary>Tags reach the listener from the phone directly (see <see cref="NFCImplementation"/>); other intents are not the plug-in's.</summary>
        public static void OnNewIntent(global::Android.Content.Intent intent)
        {
        }
    }

    internal class NFCImplementation : INFC
    {
        private volatile bool _listening;

        public NFCImplementation() => Phone.TagHeld += OnTagHeld;

        public bool IsAvailable => Phone.NfcPresent;
        public bool IsEnabled => Phone.NfcPresent && Phone.NfcEnabled;

        public event NdefMessageReceivedEventHandler OnMessageReceived;
        public event OnNfcStatusChangedEventHandler OnNfcStatusChanged;
        public event EventHandler OniOSReadingSessionCancelled;

        public void StartListening()
        {
            if (CrossNFC.Activity == null) throw new InvalidOperationException("CrossNFC.Init(activity) was not called.");
            _listening = true;
        }

        public void StopListening() => _listening = false;

        private void OnTagHeld(HeldTag held)
        {
            if (!_listening || !IsEnabled || Phone.ReaderMode) return;
            // A MIME record (the app's own tags) carries an empty payload, read as an empty message.
            var texts = (held.TextRecords ?? Array.Empty<string>()).AsEnumerable();
            if (held.MimeType != null) texts = texts.Prepend(string.Empty);
            ITagInfo tag = new TagInfo
            {
                SerialNumber = Convert.ToHexString(held.Id ?? Array.Empty<byte>()),
                Records = texts.Select(t => new NFCNdefRecord { Message = t }).ToArray(),
            };
            CrossNFC.Activity.RunOnUiThread(() => OnMessageReceived?.Invoke(tag));
        }

        private class TagInfo : ITagInfo
        {
            public string SerialNumber { get; set; }
            public bool IsSupported => true;
            public bool IsEmpty => Records.Length == 0;
            public NFCNdefRecord[] Records { get; set; }
        }
    }
}
