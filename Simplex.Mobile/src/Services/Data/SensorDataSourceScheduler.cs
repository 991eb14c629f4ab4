/*
 * Loads, reloads and updates sensor data from the web service, and keeps the app's model store and
 * home screen in step with it. StartAsync runs a full first-time load when the ModelController
 * holds no sensors, and a refresh otherwise. Both paths check the server, read the database name
 * and fetch all sensors; on success they pass the sensors to UpdateModelControllerAsync, which
 * replaces the store, adds secondary units and compatible modules, and asks HomeViewModel to
 * refresh. Load failures are shown through MainPage dialogs, while the single-item web calls turn
 * exceptions into failed results. Update and delete times are saved to the web client settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Senticode.Base;
using Senticode.Base.Interfaces;
using Senticode.Base.Services;
using Simplex.Common.Entities;
using Simplex.Common.Interfaces.Enums;
using Simplex.Common.Interfaces.Models;
using Simplex.Common.Interfaces.Models.Sensor;
using Simplex.Common.Interfaces.Services.Data;
using Simplex.Common.Interfaces.Services.Web;
using Simplex.Common.Interfaces.Services.Web.Staff;
using static Simplex.Common.Web.Infrastructure.API.WebApi;
using Simplex.Mobile.Commands.DataGridCommands;
using Simplex.Mobile.Models;
using Simplex.Mobile.ViewModels;
using Simplex.Mobile.Views;
using Unity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Senticode.Xamarin.Tools.Core;
using Senticode.Xamarin.Tools.Core.Abstractions.Base;
using Simplex.Common.Strings;
using Senticode.Xamarin.Tools.Core.Localize;

namespace Simplex.Mobile.Services.Data
{
    internal class SensorDataSourceScheduler : ServiceBase, ISensorDataSourceScheduler
    {
        private readonly IUnityContainer _container;
        private readonly IDatabaseInformationWebService _databaseInformationWebService;
        private readonly ModelController _modelController;
        private readonly IWebClientSettings _settings;
        private readonly ISensorWebService _webService;
        /// <summary>
        /// Cancelled by StopAsync and GetAllFromNewAddressAsync and disposed by Release; both
        /// cancel calls do nothing while it is null.
        /// </summary>
        private CancellationTokenSource _updateCts;

        public SensorDataSourceScheduler(IUnityContainer container, ISensorWebService webService, IDatabaseInformationWebService databaseInformationWebService, ModelController modelController, IWebClientSettings settings)
        {
            _container = container;
            _webService = webService;
            _modelController = modelController;
            _settings = settings;
            _databaseInformationWebService = databaseInformationWebService;

            // Registers this instance in the container, so later resolves of
            // ISensorDataSourceScheduler return this same object.
            _container.RegisterInstance<ISensorDataSourceScheduler>(this);
        }

        public async Task StartAsync()
        {
            var homeViewModel = _container.Resolve<HomeViewModel>();
            // Busy is set before the branch and cleared after it. The home screen therefore shows
            // progress across the whole load or refresh, including while failure dialogs are
            // awaited.
            homeViewModel.SetIsBusy(true);

            // An empty store means nothing has been loaded yet, so a full first-time load runs.
            // Otherwise the existing data is refreshed through UpdateData, which reports its own
            // failures.
            if (_modelController.Sensors.Count == 0)
            {
                try
                {
                    if (!homeViewModel.IsBusy)
                    {
                        homeViewModel.SetIsBusy(true);
                    }

                    await GetAllFirstTimeAsync();
                }
                catch (Exception e)
                {
                    var page = (MainPage)Application.Current.MainPage;
                    // An exact, case-sensitive match on the exception message picks the
                    // not-authorized dialog. Any other failure clears the shown database name and
                    // reports that the first load failed.
                    if (e.Message == "Unauthorized")
                    {
                        await page.UserNotAuthorizedOrDoesNotHaveRights();
                    }
                    else
                    {
                        _container.Resolve<HomeViewModel>().SelectedDatabase = string.Empty;
                        await page.ProcessCanNotLoadFirstTime();
                    }
                }
            }
            else
            {
                if (!homeViewModel.IsBusy)
                {
                    homeViewModel.SetIsBusy(true);
                }

                await UpdateData();
            }

            homeViewModel.SetIsBusy(false);
        }

        public async Task StopAsync()
        {
            // Only cancels; Release disposes the source.
            _updateCts?.Cancel();

            await Task.CompletedTask;
        }

        public override IResult Release()
        {
            return Release(() =>
            {
                // Setting the field to null after Dispose makes later StopAsync or Release calls
                // skip it.
                if (_updateCts != null)
                {
                    _updateCts.Dispose();
                    _updateCts = null;
                }
            });
        }

        /// <inheritdoc />
        public async Task GetAllFromNewAddressAsync()
        {
            try
            {
                // The steps run in this order: stop pending work, clear the displayed list and
                // sorting, empty the store, then load from the new server. A failure in any of
                // them clears the database name and shows the new-address error.
                _updateCts?.Cancel();

                _container.Resolve<HomeViewModel>().ClearSensors();

                ClearSortValue();

                await _modelController.ReplaceAllObjectsAsync(Enumerable.Empty<Sensor>());
                await GetAllFirstTimeAsync();
            }
            catch (Exception)
            {
                _container.Resolve<HomeViewModel>().SelectedDatabase = string.Empty;
                await ((MainPage)Application.Current.MainPage).ProcessCanNotLoadNewAddress();
            }
        }

        public async Task UpdateSensorAsync(Sensor sensor)
        {
            try
            {
                DateTime now = DateTime.Now;
                // Drops the sub-second part of the local time, then converts to UTC. For example,
                // 14:03:27.845 local becomes 14:03:27 before conversion, and that value is later
                // saved as the last update time.
                sensor.UpdateDate = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second).ToUniversalTime();
                var updateSensorResult = await _webService.UpdateSensorAsync(sensor);
                // A result that is not successful shows the not-authorized dialog. A thrown
                // exception shows the generic cannot-update dialog instead.
                if (updateSensorResult.IsSuccessful)
                {
                    await SaveSettingsUpdateTimeAsync(sensor.UpdateDate);
                }
                else
                {
                    await ((MainPage)Application.Current.MainPage).UserNotAuthorizedOrDoesNotHaveRights();
                }
            }
            catch (Exception)
            {
                await ProcessUnableToUpdate();
            }
        }

        public async Task<IResult<bool>> UploadSensorPictureMobileAsync(SensorPicture sensorPicture)
        {
            try
            {
                return await _webService.UploadSensorPictureMobile(sensorPicture);
            }
            catch (Exception ex)
            {
                // Wrapping ex.ToString() puts the full exception text, including its type and
                // stack trace, into the new exception's message. The picture and signal-name calls
                // use the same pattern, while GetCompatibleModuleProductNames passes the original
                // exception.
                return new Result<bool>(new Exception(ex.ToString()));
            }
        }

        public async Task<IResult<Dictionary<Guid, IEnumerable<string>>>> GetCompatibleModuleProductNames(IEnumerable<Guid> sensorIds)
        {
            try
            {
                return await _webService.GetCompatibleModuleProductNames(sensorIds);
            }
            catch (Exception ex)
            {
                return new Result<Dictionary<Guid, IEnumerable<string>>>(ex);
            }
        }

        public async Task<IResult<bool>> DeleteSensorPictureAsync(Guid sensorId)
        {
            try
            {
                return await _webService.DeleteSensorPicture(sensorId);
            }
            catch (Exception ex)
            {
                return new Result<bool>(new Exception(ex.ToString()));
            }
        }

        /// <inheritdoc />
        public async Task<IResult<ISensorPicture>> GetSensorPictureMobileAsync(Guid sensorId)
        {
            try
            {
                return await _webService.GetSensorLargePictureMobile(sensorId);
            }
            catch (Exception ex)
            {
                return new Result<ISensorPicture>(new Exception(ex.ToString()));
            }
        }

        public async Task<IResult<bool>> CheckUniqueSignalName(string signalName, string excludeSensorId)
        {
            try
            {
                return await _webService.CheckUniqueSignalName(signalName, excludeSensorId);
            }
            catch (Exception ex)
            {
                return new Result<bool>(new Exception(ex.ToString()));
            }
        }

        public async Task<bool> CheckConnection()
        {
            try
            {
                var webClient = _container.Resolve<IWebClientFactory>().GetClient();
                var requestDatabaseName = DatabaseInformationApiController.GetDatabaseName();
                using var msgDatabaseName = new HttpRequestMessage(HttpMethod.Get, requestDatabaseName);
                using var responseDatabaseName = await webClient.SendAsync(msgDatabaseName, CancellationToken.None);

                // Only the status code counts: a success status for the database-name request
                // means connected. Any other status, or any thrown exception, returns false.
                return responseDatabaseName.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private async Task<bool> GetAllFirstTimeAsync()
        {
            // Cleared first so a previous server's name is not shown while this one loads or if it
            // fails; SetDbName fills it in again.
            _container.Resolve<HomeViewModel>().SelectedDatabase = string.Empty;

            var connectionResult = await CheckConnection();
            if (!connectionResult)
            {
                // Thrown to the caller; StartAsync and GetAllFromNewAddressAsync catch it and show
                // their load-failure dialogs.
                throw new HttpRequestException("Unable to connect to a given IP.");
            }
            // SetDbName swallows its own errors, so a missing database name does not stop the
            // sensor load.
            await SetDbName();

            var responseResult = await _webService.GetAllAsync();

            // A null or failed result rethrows the result's own exception when it carries one, so
            // that exception's message can reach the Unauthorized check in StartAsync.
            if (responseResult == null || !responseResult.IsSuccessful)
            {
                if (responseResult?.Exception != null)
                {
                    throw responseResult.Exception;
                }
                throw new HttpRequestException("Unable to load data.");
            }

            await UpdateModelControllerAsync(responseResult);
            return true;
        }

        private async Task SetDbName()
        {
            try
            {
                // Any failure here, thrown or returned, ends in the empty catch below.
                // SelectedDatabase then keeps its current value, which is empty after
                // GetAllFirstTimeAsync.
                var dbNameResult = await _databaseInformationWebService.GetDatabaseNameAsync();
                if (dbNameResult != null)
                {
                    if (dbNameResult.IsSuccessful)
                    {
                        if (!string.IsNullOrEmpty(dbNameResult.Object))
                        {
                            _container.Resolve<HomeViewModel>().SelectedDatabase = dbNameResult.Object;
                        }
                        else
                        {
                            // A successful but empty name shows the localized unknown-database
                            // text instead of a blank.
                            _container.Resolve<HomeViewModel>().SelectedDatabase = ResourceKeys.UnknownDatabase.L();
                        }
                    }
                    else
                    {
                        throw dbNameResult.Exception;
                    }
                }
                else
                {
                    if (dbNameResult?.Exception != null)
                    {
                        throw dbNameResult.Exception;
                    }
                    throw new HttpRequestException("Unable to load data.");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// autoUpdate only changes error reporting: when true, exceptions are swallowed without a
        /// dialog, but a failed result still shows one. StartAsync calls it with the default of
        /// false.
        /// </summary>
        private async Task UpdateData(bool autoUpdate = false)
        {
            try
            {
                var connectionResult = await CheckConnection();
                if (!connectionResult)
                {
                    throw new HttpRequestException("Unable to connect to a given IP.");
                }
                await SetDbName();
                var result = await _webService.GetAllAsync();

                // A failed result leaves the store untouched, so the sensors loaded earlier stay
                // on screen. A null result throws here and is handled by the catch.
                if (!result.IsSuccessful)
                {
                    await ProcessUnableToUpdate();
                    return;
                }

                await UpdateModelControllerAsync(result);
            }
            catch (Exception)
            {
                if (!autoUpdate)
                {
                    await ProcessUnableToUpdate();
                }
            }
        }

        private async Task ProcessUnableToUpdate()
        {
            await ((MainPage)Application.Current.MainPage).ProcessCanNotUpdateData();
        }

        public async Task SaveSettingsUpdateTimeAsync(DateTime last)
        {
            // Stored in whole seconds, with the input's sub-second part dropped. The new DateTime
            // has Kind Unspecified even when a UTC value is passed in.
            _settings.LastUpdateTime = new DateTime(last.Year, last.Month, last.Day, last.Hour, last.Minute, last.Second);

            // Persisted only when the settings object is an AppSettingsBase; otherwise the value
            // is only set on the object.
            if (_settings is AppSettingsBase settings) await settings.SaveAsync();
        }

        public async Task SaveSettingsDeleteTimeAsync(DateTime last)
        {
            _settings.LastDeleteTime = new DateTime(last.Year, last.Month, last.Day, last.Hour, last.Minute, last.Second);

            if (_settings is AppSettingsBase settings) await settings.SaveAsync();
        }

        private async Task UpdateModelControllerAsync(IResult<IEnumerable<ISensor>> result)
        {
            if (result.IsSuccessful)
            {
                // The store is replaced before enrichment, so the sensors are available even when
                // the type or module lookups below fail.
                await _modelController.ReplaceAllObjectsAsync(result.Object);
                try
                {
                    // Each enrichment step has its own empty catch, so a failed type lookup still
                    // lets the module lookup run. A null typeResult throws on IsSuccessful and is
                    // caught here.
                    var typeResult = await _webService.GetAllSensorTypesAsync();
                    var types = typeResult?.Object;

                    if (typeResult.IsSuccessful && types != null && types.Any())
                    {
                        // Type names are matched by exact, case-sensitive equality with the
                        // sensor's untranslated type. Sensors with no type, or no matching type,
                        // keep their current SecondaryUnit.
                        foreach (SensorObject sensor in _modelController.Sensors)
                        {
                            if (!string.IsNullOrEmpty(sensor.SensorType))
                            {
                                var type = types.FirstOrDefault(st => st.Name == sensor.OriginalEntity?.SensorType);
                                if (type != null)
                                {
                                    sensor.SecondaryUnit = type.SecondaryUnit;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                try
                {
                    // Requests modules for every stored sensor by Id; the reply maps each Id to
                    // its product names.
                    var moduleResult = await GetCompatibleModuleProductNames(_modelController.Sensors.Select(sensor => sensor.Id));
                    if (moduleResult.IsSuccessful && moduleResult.Object?.Any() == true)
                    {
                        foreach (var compatibleModules in moduleResult.Object)
                        {
                            // Single throws when no stored sensor, or more than one, has the
                            // returned Id; the catch below then stops assigning the remaining
                            // entries. Names are sorted ascending with the default string
                            // comparer. OrderBy is deferred, so the sort runs each time
                            // CompatibleModules is enumerated.
                            _modelController.Sensors.Single(sensor => sensor.Id == compatibleModules.Key).CompatibleModules = 
                                compatibleModules.Value.OrderBy(value => value);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Runs even when the result was not successful, so the home screen always refreshes
            // from the store after a load attempt.
            await _container.Resolve<HomeViewModel>().UpdateSensors();
        }

        private void ClearSortValue()
        {
            // Resets sorting to the default order and no column, so a reloaded list is not shown in a
            // previous sort.
            ServiceLocator.Container.Resolve<SortDataGridCommand>()
                .Execute(new SortDataGridCommand.Parameter(Order.Ascending, string.Empty));
        }
    }
}
