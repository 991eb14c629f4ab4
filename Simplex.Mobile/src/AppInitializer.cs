/*
 * Registers the app's services, view models, pages and dialogs in a Unity container through one
 * shared instance. Initialize first registers the connection strategy, then hands the container to
 * the module aggregator and the resource initializer, then adds the remaining registrations. After
 * that, IsInitialized makes later calls return the container unchanged.
 */
using Acr.UserDialogs;
using Senticode.Base.Interfaces;
using Senticode.Xamarin.Tools.Core.Interfaces.Base;
using Senticode.Xamarin.Tools.MVVM.ViewModelProvider;
using Simplex.Common.Interfaces.Services.Data;
using Simplex.Mobile.AppStateMachine.Strategies;
using Simplex.Mobile.ModuleAggregator;
using Simplex.Mobile.Resources;
using Simplex.Mobile.Services;
using Simplex.Mobile.Services.Data;
using Simplex.Mobile.Services.Factories;
using Simplex.Mobile.ViewModels;
using Simplex.Mobile.ViewModels.Menu;
using Simplex.Mobile.Views.Menu;
using Simplex.Mobile.Views.Pages;
using Simplex.Mobile.Views.Pages.Dialogs;
using Unity;
using Unity.Injection;

namespace Simplex.Mobile
{
    internal class AppInitializer :  IInitializer, IInitializationTrigger
    {
        /// <summary>
        /// Single shared instance; the guard in Initialize only works if every caller uses this
        /// object.
        /// </summary>
        public static AppInitializer Instance { get; } = new AppInitializer();

        public bool IsInitialized { get; set; }
        public bool IsInitializing { get; set; }
        public bool IsReleasing { get; set; }

        public IUnityContainer Initialize(IUnityContainer container)
        {
            if (!IsInitialized)
            {
                // IsInitializing is true only while the registrations run. If one of them throws,
                // it stays true and IsInitialized stays false, so a later call retries the whole
                // block.
                IsInitializing = true;
                container.RegisterType<InternetConnectionStrategy>();
                ModuleAggregator.ModuleAggregator.Instance.Initialize(container);
                ResourcesInitializer.Instance.Initialize(container);
                container.RegisterInstance<IUserDialogs>(UserDialogs.Instance)
                    .RegisterType<ModelController>()
                    .RegisterType<DialogFactory>()
                    .RegisterType<ISensorDataSourceScheduler, SensorDataSourceScheduler>()
                    .RegisterType<IAuthenticationService, AuthenticationService>()
                    .RegisterFactory<ILocalizeService>(
                        c =>
                        {
                            // ILocalizeService is built from the concrete LocalizeService and
                            // initialized before it is returned, so consumers never receive one
                            // that skipped Initialize.
                            var localizeService = c.Resolve<LocalizeService>();
                            localizeService.Initialize();
                            return localizeService;
                        })
                    .RegisterType<MainViewModel>()
                    .RegisterType<MainMenuViewModel>()
                    .RegisterType<AboutMenuViewModel>()
                    .RegisterType<LicenseMenuViewModel>()
                    .RegisterType<HomePage>()
                    .RegisterType<AboutMenu>()
                    .RegisterType<BarScannerDialog>()
                    .RegisterType<LicensesInfoMenu>();
                IsInitializing = false;
            }

            IsInitialized = true;
            return container;
        }
    }
}
