/*
 * Holds the search text and the chosen scan method for the home screen. Each new search text is
 * passed to HomeViewModel.ApplyFilter, which filters the sensor list. The scan button runs the
 * RFID or barcode scan command that matches the method saved in settings. The HomeViewModel it
 * resolves must already be registered, since HomeViewModel creates this class from its own
 * constructor.
 */
using Senticode.Xamarin.Tools.Core.Abstractions.Base;
using Senticode.Xamarin.Tools.Core.Localize;
using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Simplex.Common.Interfaces.Enums;
using Simplex.Common.Interfaces.Services.Web.Staff;
using Simplex.Common.Strings;
using Simplex.Mobile.Commands.ScanCommands;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Unity;
using Xamarin.Forms;

namespace Simplex.Mobile.ViewModels
{
    public class SearchBarViewModel : ViewModelBase<AppCommands, AppSettings>
    {
        private readonly IUnityContainer _container;

        private readonly HomeViewModel _homeViewModel;

        private readonly IWebClientSettings _settings;

        public SearchBarViewModel(IUnityContainer container, IWebClientSettings settings)
        {
            _container = container;
            _container.RegisterInstance(this);
            _settings = settings;

            ScanMethod = _settings.ScanMethod;

            ScanCommand = new Command(StartScan);

            // Returns the HomeViewModel that is building this object, because that view model
            // registered itself beforehand.
            _homeViewModel = _container.Resolve<HomeViewModel>();
        }

        #region Scan Value

        private ScanMethod _scanMethod;

        private string _scanValue;

        public string ScanValue
        {
            get => _scanValue;
            set
            {
                if (_scanValue != value)
                {
                    // The filter is started before the field changes. ApplyFilter posts its work
                    // to the UI thread and uses the value passed here, so this order does not
                    // change the result.
                    _homeViewModel.ApplyFilter(value);

                    SetProperty(ref _scanValue, value);

                    OnPropertyChanged(nameof(ScanValue));
                }
            }
        }

        public ICommand ScanCommand { get; set; }

        public ScanMethod ScanMethod
        {
            get => _scanMethod;
            set
            {
                if (_scanMethod != value)
                {
                    SetProperty(ref _scanMethod, value);
                    OnPropertyChanged(nameof(ScanMethod));
                }
            }
        }

        /// <summary>
        /// Changes the shown method and the settings together; the settings are saved only when
        /// they are an AppSettingsBase.
        /// </summary>
        public async Task SetScanMethod(ScanMethod scanMethod)
        {
            ScanMethod = scanMethod;
            _settings.ScanMethod = scanMethod;

            if (_settings is AppSettingsBase appSettings)
                await appSettings.SaveAsync();
        }

        #endregion

        /// <summary>
        ///     Executes after clicking on the clear search button
        /// </summary>
        public void OnClearEntryAction()
        {
            _homeViewModel.SetIsBusy(true);
            _homeViewModel.ApplyFilter(string.Empty);
            _homeViewModel.SetIsBusy(false);
        }

        #region Helpers

        private void StartScan()
        {
            // Chooses by the saved setting rather than by the ScanMethod property; SetScanMethod
            // keeps the two equal. Any other enum value throws ArgumentOutOfRangeException.
            switch (_settings.ScanMethod)
            {
                case Common.Interfaces.Enums.ScanMethod.Rfid:
                    _container.Resolve<ScanRfIdCodeCommand>().Execute(string.Empty);
                    break;
                case Common.Interfaces.Enums.ScanMethod.Barcode:
                    _container.Resolve<ScanQrCodeCommand>().Execute(string.Empty);
                    break;
                default:
                    throw new ArgumentOutOfRangeException($"Unknown scan method: {_settings.ScanMethod}");
            }
        }

        public string TextChangedEventName => "TextChanged";

        #endregion
    }
}
