/*
 * Registers the module's web services and client factory in a Unity container and returns that
 * container.
 */
using Senticode.Xamarin.Tools.Core.Interfaces.Base;
using Simplex.Common.Interfaces.Services.Web;
using Simplex.Common.Interfaces.Services.Web.Staff;
using Simplex.Mobile.WebClientModule.Services;
using Simplex.Mobile.WebClientModule.Services.Internal;
using Unity;

namespace Simplex.Mobile.WebClientModule
{
    public class WebClientModuleInitializer : IInitializer
    {
        public static WebClientModuleInitializer Instance { get; } = new WebClientModuleInitializer();

        public IUnityContainer Initialize(IUnityContainer container)
        {
            container.RegisterInstance(this);
            // These registrations have no lifetime, but the authentication and database
            // information services register themselves as instances in their constructors, so
            // later resolves return the first object built.
            container.RegisterType<ISensorWebService, SensorWebService>();
            container.RegisterType<IDatabaseInformationWebService, DatabaseInformationWebService>();
            container.RegisterType<IAuthenticationWebService, AuthenticationWebService>();
            // One EventBusService is shared for the container's lifetime.
            container.RegisterType<EventBusService>(TypeLifetime.Singleton);
            // PerResolve shares one factory within a single resolve call.
            container.RegisterType<IWebClientFactory, WebClientFactory>(TypeLifetime.PerResolve);
            container.RegisterType<ILocalizationsWebService, LocalizationsWebService>();
            return container;
        }
    }
}
