using Android.Content;
using Xamarin.Tools.SharedServices.AppIconBadgeService.Android.Interfaces;

namespace Xamarin.Tools.SharedServices.AppIconBadgeService.Android.Implementations
{
    /// <summary>
    /// Sends the launcher's broadcast with the package, the launch class and the count as extras
    /// under the launcher's own names.
    /// </summary>
    abstract class BadgeBase : IBadge
    {
        protected abstract string IntentName { get; }

        protected abstract string PackageParameterName { get; }

        protected abstract string ClassParameterName { get; }

        protected abstract string CountParameterName { get; }

        public abstract string[] SupportedLaunchers { get; }

        public bool Set(Context context, ComponentName component, int badgeCount)
        {
            var intent = new Intent(IntentName);
            AddExtraToIntent(intent, context, component, badgeCount);
            context.SendBroadcast(intent);
            return true;
        }

        protected virtual void AddExtraToIntent(Intent intent, Context context, ComponentName component, int badgeCount)
        {
            intent.PutExtra(PackageParameterName, component.PackageName);
            intent.PutExtra(ClassParameterName, component.ClassName);
            intent.PutExtra(CountParameterName, badgeCount);
        }
    }

    /// <summary>
    /// The badge broadcast that launchers without a setter of their own understand.
    /// </summary>
    class DefaultBadge : BadgeBase
    {
        protected override string IntentName => "android.intent.action.BADGE_COUNT_UPDATE";

        protected override string PackageParameterName => "badge_count_package_name";

        protected override string ClassParameterName => "badge_count_class_name";

        protected override string CountParameterName => "badge_count";

        public override string[] SupportedLaunchers => new string[0];
    }
}
