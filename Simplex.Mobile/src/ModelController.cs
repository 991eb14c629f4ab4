/*
 * Keeps the sensor list shown by the app and rebuilds it from ISensor data. ReplaceAllObjectsAsync
 * maps entities on a background thread using the localize service, then replaces Sensors on the
 * main thread while the user is logged in. A translation change restarts the sensor data source
 * scheduler. GetFilteredSensors returns a snapshot filtered by a case-insensitive substring match
 * across the sensor's text fields and tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Senticode.Xamarin.Tools.MVVM.Collections;
using Simplex.Common.Interfaces.Models.Sensor;
using Simplex.Common.Interfaces.Services.Data;
using Simplex.Mobile.Models;
using Simplex.Mobile.Services.ModelMapper;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Simplex.Mobile
{
    internal class ModelController
    {
        public ObservableRangeCollection<SensorObject> Sensors { get; } = new ObservableRangeCollection<SensorObject>();
        
        private ILocalizeService _localizeService;
        private ISensorDataSourceScheduler _sensorDataSourceScheduler;
        private IAuthenticationService _authenticationService;
        
        public ModelController(IUnityContainer container)
        {
            // Registers itself in the container before resolving its services, so later resolves
            // of ModelController get this instance.
            container.RegisterInstance(this);
            
            _localizeService = container.Resolve<ILocalizeService>();
            _localizeService.TranslationChanged += OnTranslationChanged;
            
            _sensorDataSourceScheduler = container.Resolve<ISensorDataSourceScheduler>();
            _authenticationService = container.Resolve<IAuthenticationService>();
        }

        private async  void OnTranslationChanged(object sender, EventArgs e)
        {
            await _sensorDataSourceScheduler.StartAsync();
        }

        /// <summary>
        /// Does work only when entities is an IEnumerable&lt;ISensor&gt;. Through covariance this
        /// also covers a sequence of a reference type that implements ISensor; any other type is
        /// ignored.
        /// </summary>
        public async Task ReplaceAllObjectsAsync<TModel>(IEnumerable<TModel> entities)
        {
 
            
            await Task.Run(() =>
            {
                if (entities is IEnumerable<ISensor> sensors)
                {
                    var models = new List<SensorObject>();

                    // A sensor whose mapping returns null or throws is skipped, so one bad sensor
                    // doesn't drop the rest.
                    sensors?.ForEach(sensor =>
                    {
                        try
                        {
                            var model = sensor.MapToModel(_localizeService);
                            if (model != null)
                                models.Add(model);
                        }
                        catch (Exception)
                        {
                        }
                    });


                    // The replace is posted without waiting, so the returned Task can finish
                    // before Sensors changes. Login is checked when the action runs, so results
                    // that arrive after logout are dropped.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (_authenticationService.Logined)
                        {
                           Sensors.ReplaceAll(models);
                        }
                    });

                }
            });
        }
        
        

        /// <summary>
        /// A null or empty filter returns a copy of every sensor. Otherwise a sensor is kept if any
        /// listed field contains the filter; for example, "temp" matches a SensorType of
        /// "Temperature".
        /// </summary>
        public List<SensorObject> GetFilteredSensors(string filter = null)
        {
            if (!string.IsNullOrEmpty(filter))
            {
                return Sensors
                    .Where(s => ContainsIgnoreCase(s.ZalveroId, filter) ||
                                ContainsIgnoreCase(s.SensorSupplier, filter) ||
                                ContainsIgnoreCase(s.SensorSerialNo, filter) ||
                                ContainsIgnoreCase(s.SensorType, filter) ||
                                ContainsIgnoreCase(s.SensorName, filter) ||
                                ContainsIgnoreCase(s.SignalName, filter) ||
                                ContainsIgnoreCase(s.SignalType, filter) ||
                                ContainsIgnoreCase(s.FilterType, filter) ||
                                ContainsIgnoreCase(s.SensorOrderNo, filter) ||
                                ContainsIgnoreCase(s.TagTEDS, filter) ||
                                ContainsIgnoreCase(s.Tags, filter)).ToList();
            }

            return Sensors.ToList();
        }

        private bool ContainsIgnoreCase(string original, string substring) 
            => !string.IsNullOrEmpty(original) && original.IndexOf(substring, StringComparison.InvariantCultureIgnoreCase) > -1;
        
        /// <summary>
        /// Matches when any tag contains the substring; a null list never matches.
        /// </summary>
        private bool ContainsIgnoreCase(List<string> original, string substring) 
            => original != null && original.Any(s => ContainsIgnoreCase(s, substring));
    }
}
