// Stand-in for AndroidX.Core.App.NotificationCompat (Xamarin.AndroidX.Core): the notification builder.
using Android.App;
using Android.Content;

namespace AndroidX.Core.App
{
    public class NotificationCompat : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            private readonly Notification _notification = new Notification();

            public Builder(Context context, string channelId) => _notification.ChannelId = channelId;

            public Builder SetContentIntent(PendingIntent intent) { _notification.ContentIntent = intent; return this; }
            public Builder SetContentTitle(string title) { _notification.Title = title; return this; }
            public Builder SetContentText(string text) { _notification.Text = text; return this; }
            /// <summary>
            /// Icon and defaults are ignored here; NotificationCompat sets them on the built
            /// notification.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetDefaults(int defaults) => this;
            public Notification Build() => _notification;
        }
    }
}
