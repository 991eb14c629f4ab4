/*
 * Posts local notifications that reopen MainActivity, carrying the title and message as intent
 * extras. The NotificationManager and channel are set up by Initialize, or lazily on the first
 * ShowNotification. On Android 8 and later a "default" channel is created. Each call takes the
 * next messageId, which serves as the notification id, the pending-intent request code and the
 * return value.
 */
namespace Xamarin.Tools.SharedServices.NotificationService
{
    using global::Android.App;
    using global::Android.Content;
    using global::Android.OS;
    using AndroidX.Core.App;
    using Simplex.Mobile.Android;
    using Simplex.Xamarin.Tools.Abstractions.Interfaces;
    using Unity;

    using Application = global::Android.App.Application;

    public class NotificationService : INotificationService
    {
        #region Fields

        private const string channelId = "default";
        private const string channelName = "Default";
        private const string channelDescription = "The default channel for notifications.";

        /// <summary>
        /// Keys under which the title and message are put on the launch intent.
        /// </summary>
        public const string TitleKey = "title";
        public const string MessageKey = "message";

        /// <summary>
        /// Set by CreateNotificationChannel; until then ShowNotification calls it first, so manager
        /// is never used unset.
        /// </summary>
        private bool channelInitialized;
        private NotificationManager manager;
        /// <summary>
        /// Starts at -1 so the first notification gets id 0, the next 1, and so on.
        /// </summary>
        private int messageId = -1;

        #endregion
        
        public NotificationService(IUnityContainer container)
        {
            container.RegisterInstance<INotificationService>(this);
        }

        #region INotificationService implementation

        public void Initialize()
        {
            CreateNotificationChannel();
        }

        public int ShowNotification(string title, string message)
        {
            if (!channelInitialized)
            {
                CreateNotificationChannel();
            }

            messageId++;

            var intent = new Intent(Application.Context, typeof(MainActivity));
            intent.PutExtra(TitleKey, title);
            intent.PutExtra(MessageKey, message);

            // The notification's id as request code gives each notification its own pending intent
            // and extras; Android 12 and newer require the mutability flag.
            var pendingIntent = PendingIntent.GetActivity(Application.Context, messageId, intent, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);

            var notification = new NotificationCompat.Builder(Application.Context, channelId)
                .SetContentIntent(pendingIntent)
                .SetContentTitle(title)
                .SetContentText(message)
                .SetSmallIcon(17301651)
                .SetDefaults((int)NotificationDefaults.Sound | (int)NotificationDefaults.Vibrate)
                .Build();

            // Reusing an id would replace an existing notification; the counter keeps each one
            // separate within the process.
            manager.Notify(messageId, notification);

            return messageId;
        }

        #endregion

        #region Utils

        void CreateNotificationChannel()
        {
            // Fetched on every Android version, because ShowNotification needs the manager even
            // where channels do not exist.
            manager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);

            // Notification channels exist only from Android 8; older versions skip this step.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var name = new Java.Lang.String(channelName);
                var channel = new NotificationChannel(channelId, name, NotificationImportance.Default)
                {
                    Description = channelDescription
                };
                manager.CreateNotificationChannel(channel);
            }

            channelInitialized = true;
        }

        #endregion
    }
}
