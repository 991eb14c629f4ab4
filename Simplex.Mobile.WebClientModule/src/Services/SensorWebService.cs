/*
 * Wraps the sensor endpoints of the web API for the mobile client and turns each HTTP exchange
 * into an IResult rather than raw responses. Each method builds a relative URI, resolves
 * IWebClientFactory from the Unity container at call time to get a client that carries the sensors
 * API version header, and sends the request. A non-success status becomes a failed result holding
 * the response's ReasonPhrase. Otherwise the JSON body is parsed into concrete entity types and
 * exposed through their interfaces. The container, settings and header dictionary are set once in
 * the constructor and shared by every call; only GetAllAsync and GetSensorLargePicture turn thrown
 * exceptions into failed results.
 */
using Newtonsoft.Json;
using Senticode.Base;
using Senticode.Base.Interfaces;
using Senticode.Base.Services;
using Simplex.Common.Entities;
using Simplex.Common.Interfaces.Models;
using Simplex.Common.Interfaces.Models.Sensor;
using Simplex.Common.Interfaces.Services.Web;
using Simplex.Common.Interfaces.Services.Web.Staff;
using Simplex.Common.Web.Infrastructure.API;
using Simplex.Common.Web.Infrastructure.Extensions;
using Simplex.Common.Web.Infrastructure.Models;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Unity;

namespace Simplex.Mobile.WebClientModule.Services
{
    /// <summary>
    /// Service responsible for connection with web API.\n
    /// Registered as <see cref="ISensorWebService"/>.
    /// </summary>
    internal class SensorWebService : ServiceBase, ISensorWebService
    {
        /// <summary>
        /// Stored from RegisterInstance's return value, so it is the same container that now maps
        /// ISensorWebService to this instance; IWebClientFactory is looked up from it on each call
        /// and must be registered before the first request, not before construction.
        /// </summary>
        private readonly IUnityContainer _container;
        private readonly IWebClientSettings _settings;
        /// <summary>
        /// Passed as additionalHeaders to every GetClient call, so each request here carries the
        /// sensors API version header under its configured name.
        /// </summary>
        internal readonly Dictionary<string, string> _apiVersionHeaders;

        /// <summary>
        /// Initializes a new instance of the <see cref="SensorWebService"/> class.
        /// </summary>
        public SensorWebService(IUnityContainer container, IWebClientSettings settings)
        {
            _settings = settings;
            // Registration happens inside the constructor, so anything resolving ISensorWebService
            // afterwards gets this already-built object rather than a new one.
            _container = container.RegisterInstance<ISensorWebService>(this);
            _apiVersionHeaders = new Dictionary<string, string>
            {
                { WebServiceConstants.SensorsApiVersionHeaderName, WebServiceConstants.SensorsApiVersion }
            };
        }

        #region IService implementation
        /// <inheritdoc/>
        public override IResult Initialize()
        {
            // The empty action means this service has nothing of its own to set up; the base class
            // handles the rest of initialization.
            return base.Initialize(() => { });
        }

        /// <inheritdoc/>
        public override IResult Release()
        {
            return base.Release(() => { });
        }
        #endregion

        #region ISensorWebService implementation
        public async Task<IResult<IEnumerable<ISensorType>>> GetAllSensorTypesAsync(CancellationToken cancellationToken = default)
        {
            var uri = WebApi.AddSensorSourceApiController.GetAllSensorTypes();
            var response = await _container.Resolve<IWebClientFactory>().GetClient(additionalHeaders: _apiVersionHeaders).SendAsync(new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, uri), cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                // The ReasonPhrase is the only detail kept from a failed response; the body is not
                // read on this path.
                return new Result<IEnumerable<ISensorType>>(new Exception(response.ReasonPhrase));
            }

            // The extension returns a wrapper with IsSuccessful, Object and Exception, so a parse
            // failure comes back as data instead of being thrown here.
            var sensorsData = (await response.Content.ReadAsStringAsync()).ToObjectResultFromJsonString<IEnumerable<SensorType>>();
            return sensorsData.IsSuccessful ? new Result<IEnumerable<ISensorType>>(sensorsData.Object) : new Result<IEnumerable<ISensorType>>(sensorsData.Exception);
        }

        /// <inheritdoc/>
        public async Task<IResult<IEnumerable<ISensor>>> GetAllAsync(Progress<int> progress, CancellationToken cancellationToken)
        {
            // Any exception from resolving the factory, sending, cancellation or reading the body
            // is caught and returned as a failed result, so callers of this method only have to
            // check the result.
            try
            {
                var uri = WebApi.SensorSourceApiController.GetAll();
                var response = await _container.Resolve<IWebClientFactory>().GetClient(additionalHeaders: _apiVersionHeaders).SendAsync(new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, uri), cancellationToken);
                if (!response.IsSuccessStatusCode)
                {
                    return new Result<IEnumerable<ISensor>>(new Exception(response.ReasonPhrase));
                }

                var sensorsData = (await response.Content.ReadAsStringAsync()).ToObjectResultFromJsonString<List<Sensor>>();
                // Sensors whose RemovedDate has a value are dropped; for example, if the server
                // returns three sensors and one has RemovedDate set, the result holds two. ToList
                // materialises the filter before the result is returned.
                return sensorsData.IsSuccessful ? new Result<IEnumerable<ISensor>>(sensorsData.Object!.Where(x => !x.RemovedDate.HasValue).ToList()) : new Result<IEnumerable<ISensor>>(sensorsData.Exception);
            }
            catch (Exception e)
            {
                return new Result<IEnumerable<ISensor>>(e);
            }
        }

        /// <inheritdoc/>
        public async Task<IResult<IEnumerable<Guid>>> GetAllIdsAsync(Progress<int>? progress, CancellationToken cancellationToken)
        {
            var uri = WebApi.SensorSourceApiController.GetAllIds();
            var response = await _container.Resolve<IWebClientFactory>().GetClient(additionalHeaders: _apiVersionHeaders).SendAsync(new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, uri), cancellationToken);
            if (response.IsSuccessStatusCode)
            {
                // The body is expected to be a JSON array of GUIDs; parse errors are returned as a
                // failed result rather than thrown.
                var result = (await response.Content.ReadAsStringAsync()).ToObjectResultFromJsonString<List<Guid>>();
                return result.IsSuccessful ? new Result<IEnumerable<Guid>>(result.Object) : new Result<IEnumerable<Guid>>(result.Exception);
            }

            return new Result<IEnumerable<Guid>>(new Exception(response.ReasonPhrase));
        }

        /// <inheritdoc/>
        public async Task<IResult<IEnumerable<Guid>>> GetUpdatedIdsAsync(CancellationToken cancellationToken = default)
        {
            // The query is built from _settings.LastUpdateTime as read at call time; nothing in
            // this class updates that value after a successful fetch.
            var uri = WebApi.SensorSourceApiController.GetNewIds(_settings.LastUpdateTime);
            var response = await _container.Resolve<IWebClientFactory>().GetClient(additionalHeaders: _apiVersionHeaders).SendAsync(new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, uri), cancellationToken);
            if (response.IsSuccessStatusCode)
            {
                var result = (await response.Content.ReadAsStringAsync()).ToObjectResultFromJsonString<List<Guid>>();
                return result.IsSuccessful ? new Result<IEnumerable<Guid>>(result.Object) : new Result<IEnumerable<Guid>>(result.Exception);
            }

            return new Result<IEnumerable<Guid>>(new Exception(response.ReasonPhrase));
        }

        /// <inheritdoc/>
        public async Task<IResult<IEnumerable<ISensor>>> GetSensorsAsync(IEnumerable<Guid>? ids, Progress<int>? progress = null, CancellationToken cancellationToken = default)
        {
            // A null id list means "all sensors" and goes through GetAllAsync, including its
            // removed-sensor filter and exception catching. A non-null but empty list still sends
            // the POST below.
            if (ids == null)
            {
                return await GetAllAsync(progress, cancellationToken);
            }

            var uri = WebApi.SensorSourceApiController.GetSensors();
            // The ids travel in a JSON request body instead of the query string, so the length of
            // the list does not affect the URI.
            var requestData = new IdContainerModel { Ids = ids };
            var client = _container.Resolve<IWebClientFactory>().GetClient(timeout: TimeSpan.FromSeconds(30), additionalHeaders: _apiVersionHeaders);
            var content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(requestData), System.Text.Encoding.UTF8, "application/json");
            // Replacing the header leaves a bare application/json media type; the StringContent
            // constructor had set one that also carried the UTF-8 charset.
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
            var message = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, uri) { Content = content };
            var response = await client.SendAsync(message, cancellationToken);
            if (response.IsSuccessStatusCode)
            {
                // Unlike GetAllAsync, the sensors returned here are passed through as they are,
                // with no RemovedDate filtering.
                var result = (await response.Content.ReadAsStringAsync()).ToObjectResultFromJsonString<List<Sensor>>();
                return result.IsSuccessful ? new Result<IEnumerable<ISensor>>(result.Object) : new Result<IEnumerable<ISensor>>(result.Exception);
            }

            return new Result<IEnumerable<ISensor>>(new Exception(response.ReasonPhrase));
        }

        /// <inheritdoc/>
        public async Task<IResult<bool>> UpdateSensorAsync(ISensor sensor, CancellationToken cancellationToken = default)
        {
            var uri = WebApi.SensorSourceApiController.UpdateSensor();
            // Both the client and the response are declared with using, so they are disposed when
            // the method returns, on the success path and the failure path alike.
            using var client = _container.Resolve<IWebClientFactory>().GetClient(timeout: TimeSpan.FromSeconds(30), additionalHeaders: _apiVersionHeaders);
            // JsonConvert with default settings serialises the sensor's runtime type, so every
            // public property of the concrete object is sent in the PUT body.
            var content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(sensor), System.Text.Encoding.UTF8, "application/json");
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
            var message = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Put, uri) { Content = content };
            // ResponseHeadersRead lets SendAsync complete once the headers arrive; that is enough
            // here because only the status code is inspected and the body is never read.
            using var response = await client.SendAsync(message, System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken);

            if (response.IsSuccessStatusCode)
            {
                return new Result<bool>(response.IsSuccessStatusCode);
            }

            // On failure the result carries both the exception and a false value.
            return new Result<bool>(new Exception(response.ReasonPhrase), false);
        }

        /// <inheritdoc/>
        public async Task<IResult<ISensorPicture>> GetSensorLargePicture(Guid sensorId, CancellationToken cancellationToken = default)
        {
            var settings = _container.Resolve<IWebClientSettings>();

            // A path relative to the client's base address, as every other call here sends.
            var uri = WebApi.AddSensorSourceApiController.GetSensorPicture(sensorId.ToString());

            var client = _container.Resolve<IWebClientFactory>().GetClient(timeout: TimeSpan.FromSeconds(30), additionalHeaders: _apiVersionHeaders);

            var message = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, uri);
            try
            {
                // SendAsync returns once the headers are read, and the body is streamed afterwards
                // by ReadAsStringAsync. That read happens inside the try, so a connection drop
                // during download is also returned as a failed result.
                var response = await client.SendAsync(message, System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken);
                if (!response.IsSuccessStatusCode)
                {
                    return new Result<ISensorPicture>(new Exception(response.ReasonPhrase));
                }

                var sensorsPictureData = (await response.Content.ReadAsStringAsync()).ToObjectResultFromJsonString<SensorPicture?>();
                // The parser is asked for a nullable SensorPicture, and its Object is passed on
                // with the null-forgiving operator.
                return sensorsPictureData.IsSuccessful ? new Result<ISensorPicture>(sensorsPictureData.Object!) : new Result<ISensorPicture>(sensorsPictureData.Exception);
            }
            catch (Exception e)
            {
                return new Result<ISensorPicture>(e);
            }
        }

        /// <inheritdoc/>
        public async Task<IResult<bool>> CheckUniqueSignalName(string signalName, string excludeSensorId = "", CancellationToken cancellationToken = default)
        {
            // The body is parsed as a single JSON boolean, returned as the result's value.
            var uri = WebApi.AddSensorSourceApiController.CheckUniqueSignalName(signalName, excludeSensorId);
            var response = await _container.Resolve<IWebClientFactory>().GetClient(additionalHeaders: _apiVersionHeaders).SendAsync(new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, uri), cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                return new Result<bool>(new Exception(response.ReasonPhrase));
            }

            var isUnique = (await response.Content.ReadAsStringAsync()).ToObjectResultFromJsonString<bool>();
            return isUnique.IsSuccessful ? new Result<bool>(isUnique.Object) : new Result<bool>(isUnique.Exception);
        }

        /// <inheritdoc/>
        public async Task<IResult<ISensorPicture>> GetSensorLargePictureMobile(Guid sensorId, CancellationToken cancellationToken = default)
        {
            var uri = WebApi.AddSensorSourceApiController.GetSensorPictureMobile(sensorId.ToString());

            var client = _container.Resolve<IWebClientFactory>().GetClient(timeout: TimeSpan.FromSeconds(30), additionalHeaders: _apiVersionHeaders);

            var message = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, uri);
            // Without a completion option the whole response is buffered before SendAsync returns.
            // There is no try/catch here, so transport errors and cancellation reach the caller as
            // exceptions.
            var response = await client.SendAsync(message, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                return new Result<ISensorPicture>(new Exception(response.ReasonPhrase));
            }


            var sensorsPictureData = (await response.Content.ReadAsStringAsync()).ToObjectResultFromJsonString<SensorPicture?>();
            return sensorsPictureData.IsSuccessful ? new Result<ISensorPicture>(sensorsPictureData.Object!) : new Result<ISensorPicture>(sensorsPictureData.Exception);
        }

        /// <inheritdoc/>
        public async Task<IResult<bool>> DeleteSensorPicture(Guid sensorId, CancellationToken cancellationToken = default)
        {
            var uri = WebApi.AddSensorSourceApiController.DeleteSensorPicture(sensorId.ToString());

            using var client = _container.Resolve<IWebClientFactory>().GetClient(timeout: TimeSpan.FromSeconds(30), additionalHeaders: _apiVersionHeaders);

            var message = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Delete, uri);
            // ResponseHeadersRead is used because only the status decides the outcome; the client
            // and response are disposed when the method exits.
            using var response = await client.SendAsync(message, System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken);

            // Success is reported as true. Failure is reported as an exception built from
            // ReasonPhrase, with no explicit value.
            return response.IsSuccessStatusCode ? new Result<bool>(true) : new Result<bool>(new Exception(response.ReasonPhrase));
        }

        /// <inheritdoc/>
        public async Task<IResult<bool>> UploadSensorPictureMobile(ISensorPicture sensorPicture, CancellationToken cancellationToken = default)
        {
            var uri = WebApi.AddSensorSourceApiController.UploadSensorPictureMobile();
            var client = _container.Resolve<IWebClientFactory>().GetClient(timeout: TimeSpan.FromSeconds(30), additionalHeaders: _apiVersionHeaders);
            var content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(sensorPicture), System.Text.Encoding.UTF8, "application/json");
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
            var message = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, uri) { Content = content };
            var response = await client.SendAsync(message, cancellationToken);
            // The HTTP status maps straight to the boolean value and no exception is attached, so
            // a rejected upload shows up only as false.
            return new Result<bool>(response.IsSuccessStatusCode);
        }

        /// <summary>
        /// Gets Compatible Modules with its Systems from API
        /// </summary>
        public async Task<IResult<Dictionary<Guid, IEnumerable<string>>>> GetCompatibleModuleProductNames(
            IEnumerable<Guid> sensorIds)
        {
            // A null or empty id list returns a successful, empty dictionary without any network
            // call.
            if (sensorIds == null ||
                !sensorIds.Any())
            {
                return new Result<Dictionary<Guid, IEnumerable<string>>>(
                    new Dictionary<Guid, IEnumerable<string>>());
            }

            // The query repeats the sensorIds key once per id. For ids A, B and C it becomes
            // ?sensorIds=A&sensorIds=B&sensorIds=C. Guid.ToString uses the hyphenated hex form,
            // which needs no URL escaping.
            var uri = "/sensors/api/ModulesAndSystemApi/GetCompatibleModulesAndSystems?sensorIds=" +
                sensorIds.First().ToString();
            foreach (var sensorId in sensorIds.Skip(1))
            {
                uri += "&sensorIds=" + sensorId.ToString();
            }

            var client = _container.Resolve<IWebClientFactory>().GetClient(
                timeout: TimeSpan.FromSeconds(30),
                additionalHeaders: _apiVersionHeaders);

            var message = new System.Net.Http.HttpRequestMessage(
                System.Net.Http.HttpMethod.Get,
                uri);

            // The method takes no token, so the request is sent with CancellationToken.None.
            var response = await client.SendAsync(message, CancellationToken.None);

            if (!response.IsSuccessStatusCode)
            {
                return new Result<Dictionary<Guid, IEnumerable<string>>>(
                    new Exception(response.ReasonPhrase));
            }


            // The body is expected to be a JSON array of items, each with a SensorId and a
            // ModulesAndSystems collection whose entries have a Name.
            var compatibleModulesData = (await response.Content.ReadAsStringAsync())
                .ToObjectResultFromJsonString<IEnumerable<CompatibleModulesAndSystems>>();

            if (!compatibleModulesData.IsSuccessful)
            {
                return new Result<Dictionary<Guid, IEnumerable<string>>>(
                    new Exception(response.ReasonPhrase));
            }

            var dictionary = new Dictionary<Guid, IEnumerable<string>>();

            foreach (var item in compatibleModulesData.Object!)
            {
                // Add throws ArgumentException if the response lists the same SensorId twice, and
                // nothing in this method catches it. Select is lazy, so the names are projected
                // each time a value is enumerated.
                dictionary.Add(item.SensorId,
                    item.ModulesAndSystems.Select(module => module.Name));
            }

            return new Result<Dictionary<Guid, IEnumerable<string>>>(dictionary);
        }
        #endregion
    }
}
