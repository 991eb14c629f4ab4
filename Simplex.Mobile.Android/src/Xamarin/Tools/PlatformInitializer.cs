/*
 * ActivityLocator keeps the current Activity in a static property for services that need its
 * window. PlatformInitializer registers Localize as ILocalize in the base class's container during
 * construction, guarded by a flag. Subclasses supply the remaining registrations through
 * Initialize.
 */
using Android.App;
using Senticode.Xamarin.Tools.Core;
using Simplex.Mobile.Android;
using Unity;
using Xamarin.Tools.SharedServices;
using ILocalize = Senticode.Xamarin.Tools.Core.Interfaces.Services.ILocalize;

namespace Xamarin.Tools
{
    internal static class ActivityLocator
    {
        public static Activity Current { get; set; }
    }

    public abstract class PlatformInitializer: PlatformInitializerBase
    {
        private bool _isInitialized;

        public abstract override IUnityContainer Initialize(IUnityContainer container);

        protected PlatformInitializer()
        {
            // The base constructor has already provided Container, and this runs before any
            // subclass constructor body.
            InternalInitialize(Container);
        }
        
        private void InternalInitialize(IUnityContainer container)
        {
            if (!_isInitialized)
            {
                container.RegisterType<ILocalize, Localize>();
                _isInitialized = true;
            }
        }
    }
}
