// Stand-in for Android.Nfc: the NFC adapter of the phone. A tag held to the phone (Phone.HoldTag) goes, as a real
// tag carries it (id, NDEF records: MIME record, text records = status byte + language code + UTF-8 text), to the
// reader-mode callback of the activity in front; else a tag whose first record is a MIME record starts the activity
// whose NDEF_DISCOVERED intent filter takes that type.
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Android.Util;

namespace Android.Nfc
{
    [Flags]
    public enum NfcReaderFlags
    {
        NfcA = 1,
        NfcB = 2,
    }

    public sealed class Tag : Java.Lang.Object
    {
        internal readonly HeldTag Held;
        internal Tag(HeldTag held) => Held = held;
        public byte[] GetId() => (byte[])Held.Id.Clone();
    }

    public sealed class NdefRecord : Java.Lang.Object
    {
        public const short TnfWellKnown = 1;
        public const short TnfMimeMedia = 2;
        public static byte[] RtdText => new[] { (byte)'T' };

        private readonly byte[] _type, _payload;

        internal NdefRecord(short tnf, byte[] type, byte[] payload)
        {
            Tnf = tnf;
            _type = type;
            _payload = payload;
        }

        /// <summary>A well-known text record: status byte (language code length, UTF-8), language code, text.</summary>
        internal static NdefRecord Text(string text, string language = "en") =>
            new NdefRecord(TnfWellKnown, RtdText, new[] { (byte)language.Length }.Concat(Encoding.ASCII.GetBytes(language)).Concat(Encoding.UTF8.GetBytes(text)).ToArray());

        public short Tnf { get; }
        public byte[] GetPayload() => (byte[])_payload.Clone();
        public byte[] GetTypeInfo() => (byte[])_type.Clone();
    }

    public sealed class NdefMessage : Java.Lang.Object
    {
        private readonly NdefRecord[] _records;
        internal NdefMessage(NdefRecord[] records) => _records = records;
        public NdefRecord[] GetRecords() => (NdefRecord[])_records.Clone();

        internal static NdefMessage Of(HeldTag held)
        {
            var records = held.TextRecords.Select(t => NdefRecord.Text(t));
            if (held.MimeType != null) records = records.Prepend(new NdefRecord(NdefRecord.TnfMimeMedia, Encoding.ASCII.GetBytes(held.MimeType), Array.Empty<byte>()));
            var all = records.ToArray();
            return all.Length == 0 ? null : new NdefMessage(all);
        }
    }

    public sealed class NfcAdapter : Java.Lang.Object
    {
        public const string ActionNdefDiscovered = "android.nfc.action.NDEF_DISCOVERED";
        private static readonly NfcAdapter Adapter = new NfcAdapter();
        private static (Activity Activity, IReaderCallback Callback) _reader;

        public interface IReaderCallback : Runtime.IJavaObject
        {
            void OnTagDiscovered(Tag tag);
        }

        /// <summary>Null on a phone without NFC.</summary>
        public static NfcAdapter GetDefaultAdapter(Context context) => Phone.NfcPresent ? Adapter : null;

        public void EnableReaderMode(Activity activity, IReaderCallback callback, NfcReaderFlags flags, Bundle extras)
        {
            _reader = (activity, callback);
            Phone.ReaderMode = true;
            Log.Write('D', "NfcService", $"enableReaderMode flags={flags}");
        }

        public void DisableReaderMode(Activity activity)
        {
            if (_reader.Activity != activity) return;
            Reset();
            Log.Write('D', "NfcService", "disableReaderMode");
        }

        internal static void Reset()
        {
            _reader = default;
            Phone.ReaderMode = false;
        }

        internal static void Dispatch(HeldTag held) => UiThread.Post(() =>
        {
            if (!Phone.NfcPresent || !Phone.NfcEnabled) return;
            var tag = new Tag(held);
            var reader = _reader;
            if (reader.Callback != null && Activity.Foreground == reader.Activity)
            {
                // Android calls the reader callback on a binder thread.
                Task.Run(() => reader.Callback.OnTagDiscovered(tag));
                return;
            }
            if (held.MimeType == null)
            {
                Log.Write('D', "NfcDispatcher", "no app for this tag");
                return;
            }
            var intent = new Intent(ActionNdefDiscovered) { Type = held.MimeType };
            intent.Put("android.nfc.extra.TAG", tag).Put("android.nfc.extra.ID", held.Id).Put("android.nfc.extra.NDEF_MESSAGES", new[] { NdefMessage.Of(held) });
            Activity.Start(intent);
        });
    }
}

namespace Android.Nfc.Tech
{
    public sealed class Ndef : Java.Lang.Object
    {
        private readonly Tag _tag;
        private Ndef(Tag tag) => _tag = tag;

        /// <summary>Null for a tag that carries no NDEF message.</summary>
        public static Ndef Get(Tag tag) => NdefMessage.Of(tag.Held) == null ? null : new Ndef(tag);

        public bool IsConnected { get; private set; }
        public NdefMessage NdefMessage => IsConnected ? NdefMessage.Of(_tag.Held) : throw new InvalidOperationException("not connected");
        public void Connect() => IsConnected = true;
        public void Close() => IsConnected = false;
    }
}
