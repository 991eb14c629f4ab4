/*
 * Drives app start-up and shutdown, recording each lifetime event in the app state machine. On
 * start it loads the settings, initializes configuration, services and scanners, and shows the
 * main page; on stop it saves the settings. Initialize and Release call the base class and then
 * the registered strategies, including the internet-connection strategy added in the constructor.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using PCLAppConfig;
using Senticode.Base.Interfaces;
using Senticode.Xamarin.Tools.Core.Abstractions.Base;
using Senticode.Xamarin.Tools.Core.Abstractions.StateMachine;
using Senticode.Xamarin.Tools.Core.Interfaces.Base;
using Senticode.Xamarin.Tools.Core.Interfaces.Base.StateMachine;
using Senticode.Xamarin.Tools.MVVM.ViewModelProvider;
using Simplex.Common.Interfaces.Services.Data;
using Simplex.Common.Interfaces.Services.Scanner;
using Simplex.Mobile.AppStateMachine;
using Simplex.Mobile.AppStateMachine.Strategies;
using Simplex.Mobile.Commands.Navigation;
using Simplex.Mobile.ViewModels;
using Simplex.Mobile.Views;
using Unity;
using Xamarin.Forms;

namespace Simplex.Mobile
{
    public class AppLifeTimeManager : AppLifeTimeManagerBase<AppSettings, AppCommands, AppState>
    {
        private readonly IUnityContainer _container;
        
        public AppLifeTimeManager(IUnityContainer container) : base(container)
        {
            Strategies.Add(container.Resolve<InternetConnectionStrategy>());
            _container = container;
        }

        protected override async void OnExecute(AppLifeTimeState state)
        {
            // The new lifetime state is pushed into AppState before any other work, so it is
            // recorded for every state, including ones the switch does not handle.
            AppSateMachine.DoNext(new StateTransformer<AppState>(appState =>
            {
                appState.AppLifeTimeState = state;
            }));
            switch (state) 
            {
                case AppLifeTimeState.Start:
                    // ConfigureAwait(true) resumes on the captured context. Initialize reads the
                    // loaded Language and address, so it must run after this await.
                    await AppSettings.LoadAsync().ConfigureAwait(true);
                    Initialize();
                    SetMainPage();
                    break;
                case AppLifeTimeState.Stop:
                    await AppSettings.SaveAsync().ConfigureAwait(true);
                    break;
            }
        }
        
        public void SetMainPage()
        {
            CurrentApplication.SetMainPage<MainPage, MainViewModel>();
            // Navigation to the home page is issued only after MainPage, with its MainViewModel,
            // is set as the application's main page.
            Container.Resolve<NavigateToPageCommand>().Execute(PageKind.Home);
        }

        public override IResult Initialize()
        {
            // Configuration is read first so Language and the web service address are filled
            // before the services below initialize. If the base initialization fails, its result
            // is returned and the strategies are not initialized.
            InitializeAppConfig();
            InitializeAppCenter();
            InitializeModelController();
            InitializeScanners();
            var result = base.Initialize();
            if (!result.IsSuccessful)
            {
                return result;
            }

            return Strategies.Initialize();
        }

        private async void InitializeModelController()
        {
            Container.Resolve<IAuthenticationService>().Initialize();
            Container.Resolve<ISensorDataSourceScheduler>().Initialize();
        }

        private void InitializeScanners()
        {
            var qrResult = Container.Resolve<IBarCodeScannerService<View>>().Initialize();
            var nfcResult = Container.Resolve<INfcScannerService>().Initialize();
            // Each scan availability flag follows its own scanner's Initialize result, so one
            // scanner failing does not hide the other.
            AppSettings.IsAvailableQrScan = qrResult.IsSuccessful;
            AppSettings.IsAvailableNfcScan = nfcResult.IsSuccessful;
        }
        
        private void InitializeAppCenter()
        {
        }

        private void InitializeAppConfig()
        {
            try
            {
                ConfigurationManager.Initialise(GetType().Assembly
                    .GetManifestResourceStream(AppSettings.CONFIG_FILE));
                // Config values only fill gaps: a Language already loaded from settings is kept,
                // and the address is replaced only when it is null or empty. Any exception, such
                // as a missing resource, is swallowed and stops any further defaults.
                if (AppSettings.Language == null)
                {
                    AppSettings.Language = ConfigurationManager.AppSettings["default.language"];
                }

                if (string.IsNullOrEmpty(AppSettings.WebServiceAddressString))
                {
                    AppSettings.WebServiceAddressString = ConfigurationManager.AppSettings["webservice.address"];
                }
            }
            catch (Exception e)
            {
                //ignored
            }
        }

        public override IResult Release()
        {
            // Services and scanners are released even when the base release fails; only the
            // strategies are skipped in that case.
            var result = base.Release();
            Container.Resolve<ISensorDataSourceScheduler>().Release();
            Container.Resolve<IAuthenticationService>().Release();
            ReleaseScanners();

            if (!result.IsSuccessful)
            {
                return result;
            }

            return Strategies.Release();
        }

        private void ReleaseScanners()
        {
            try
            {
                // If the barcode scanner's Release throws, the NFC scanner is not released and the
                // exception is swallowed.
                Container.Resolve<IBarCodeScannerService<View>>().Release();
                Container.Resolve<INfcScannerService>().Release();
            }
            catch (Exception e)
            {
                //ignored
            }
        }
    }
}
