/*
 * Keeps a single shared initializer, since the private constructor leaves Instance as the only
 * one. Its Initialize fills the given Unity container with Android implementations and returns
 * that same container so calls can be chained.
 */
using Simplex.Common.Interfaces.Services.Core;
using Simplex.Mobile.Android.Services;
using Simplex.Xamarin.Tools.Abstractions.Interfaces;
using Unity;
using Xamarin.Tools;
using Xamarin.Tools.SharedServices;
using Xamarin.Tools.SharedServices.AppIconBadgeService;
using Xamarin.Tools.SharedServices.NotificationService;

namespace Simplex.Mobile.Android
{
    /// <summary>
    /// The Android platform initializer: registers this head's platform services in the app's
    /// container. The services that take the container register themselves.
    /// </summary>
    public class AndroidInitializer : PlatformInitializer
    {
        public static AndroidInitializer Instance { get; } = new AndroidInitializer();

        private AndroidInitializer()
        {
        }

        public override IUnityContainer Initialize(IUnityContainer container)
        {
            container.RegisterInstance<IFileHelper>(new FileHelper());
            // The constructed objects are neither stored nor registered here; each is only handed
            // the container.
            new BackgroundService(container);
            new NotificationService(container);
            new AppIconBadgeService(container);
            // A shared Instance rather than a new object, so every resolve of
            // IStatusBarColorManager gets that same manager.
            container.RegisterInstance<IStatusBarColorManager>(StatusBarColorManager.Instance);
            container.RegisterInstance<IXamarinAppLifeCycleService>(new AppLifeCycleService());
            return container;
        }
    }
}
