/*
 * Exposes the localized yes/no value of the selected sensor's CalOK parameter.
 * UpdateSelectedSensor stores the sensor and works the value out again. A handler on the
 * localization service does the same on each culture change, so the text follows the current
 * language.
 */
using Senticode.Xamarin.Tools.Core.Interfaces.Services;
using Senticode.Xamarin.Tools.MVVM.Abstractions;

using Simplex.Common.Strings;
using Simplex.Mobile.Models;
using Simplex.Mobile.Staff.Helpers;

using Unity;

namespace Simplex.Mobile.ViewModels
{
    public class SensorInformationViewModel : ViewModelBase<AppCommands, AppSettings>
    {
        #region Fields

        private readonly IUnityContainer _container;

        private string _calOkLocalizedValue;
        private SensorObject _sensorObject;

        #endregion Fields

        #region Constructors

        public SensorInformationViewModel(IUnityContainer container)
        {
            _container = container;
            SubscribeOnLocalizeChanged();
        }

        #endregion Constructors

        #region Properties

        public string CalOkLocalizedValue
        {
            get => _calOkLocalizedValue;
            set => SetProperty(ref _calOkLocalizedValue, value);
        }

        #endregion Properties

        #region Public methods

        public void UpdateSelectedSensor(SensorObject sensorObject)
        {
            _sensorObject = sensorObject;
            UpdateLocalizedValues();
        }

        #endregion Public methods

        #region Private methods

        private void SubscribeOnLocalizeChanged()
        {
            // If the resolved object is not an ILocalize, no handler is added, and the value is
            // only worked out again through UpdateSelectedSensor.
            var service = _container.Resolve(typeof(ILocalize)) as ILocalize;

            if (service == null)
            {
                return;
            }

            service.LocalizeChanged += culture => UpdateLocalizedValues();
        }

        private void UpdateLocalizedValues()
        {
            // With no sensor or no CalOK parameter, CalOkLocalizedValue becomes null.
            var calOk = _sensorObject?.GetParameter(ResourceKeys.CalOK);
            CalOkLocalizedValue = calOk?.GetYesNoLocalizedValue();
        }

        #endregion Private methods
    }
}
