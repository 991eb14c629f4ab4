// Stand-in for Android.App notifications and pending intents: the notification manager logs what it posts
// (as the status bar would show it) and keeps it, so that a tap sends its pending intent.
using System.Collections.Generic;
using Android.Content;
using Android.Util;

namespace Android.App
{
    public enum NotificationImportance
    {
        Default = 3,
    }

    [System.Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Vibrate = 2,
    }

    [System.Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        Immutable = 0x4000000,
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        private readonly Intent _intent;
        private PendingIntent(Intent intent) => _intent = intent;

        /// <summary>
        /// The request code and flags are ignored in this stub. On Android the request code tells
        /// otherwise equal pending intents apart, and flags such as OneShot or Immutable change how
        /// the intent may be sent.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);

        internal void Send() => Activity.Start(_intent);
    }

    public sealed class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, Java.Lang.ICharSequence name, NotificationImportance importance)
        {
            Id = id;
            Name = name.ToString();
        }

        public string Id { get; }
        public string Name { get; }
        public string Description { get; set; }
    }

    public sealed class Notification : Java.Lang.Object
    {
        internal string ChannelId, Title, Text;
        internal PendingIntent ContentIntent;
    }

    public sealed class NotificationManager : Java.Lang.Object
    {
        private readonly Dictionary<int, Notification> _shown = new Dictionary<int, Notification>();
        private readonly HashSet<string> _channels = new HashSet<string>();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            _channels.Add(channel.Id);
            Log.Write('I', "NotificationService", $"createNotificationChannel id={channel.Id} name={channel.Name}");
        }

        public void Notify(int id, Notification notification)
        {
            if (!_channels.Contains(notification.ChannelId))
            {
                Log.Write('E', "NotificationService", $"No Channel found for id={id} channel={notification.ChannelId}");
                return;
            }
            lock (_shown) _shown[id] = notification;
            Log.Write('I', "NotificationService", $"enqueueNotification id={id} channel={notification.ChannelId} title={notification.Title} text={notification.Text}");
        }

        /// <summary>The user taps the notification: its pending intent is sent.</summary>
        internal bool Tap(int id)
        {
            Notification n;
            lock (_shown) if (!_shown.Remove(id, out n)) return false;
            n.ContentIntent?.Send();
            return true;
        }
    }
}
