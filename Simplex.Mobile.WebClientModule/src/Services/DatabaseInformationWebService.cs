/*
 * Reads the server's database name and last delete time, each through a GET on a URL from
 * DatabaseInformationApiController with a new client from the container's factory. Both methods
 * wrap each handled outcome in a Result: the value on success, the JSON conversion's exception
 * when the body can't be converted, or an exception carrying the reason phrase on a failed status.
 * Exceptions thrown by SendAsync itself are not caught and reach the caller.
 */
using System;
using System.Net.Http;
using System.Threading;
using Senticode.Base;
using Senticode.Base.Interfaces;
using Senticode.Base.Services;
using Simplex.Common.Interfaces.Services.Web;
using Simplex.Common.Interfaces.Services.Web.Staff;
using static Simplex.Common.Web.Infrastructure.API.WebApi;
using Simplex.Common.Web.Infrastructure.Extensions;
using Unity;

namespace Simplex.Mobile.WebClientModule.Services
{
    public class DatabaseInformationWebService : ServiceBase, IDatabaseInformationWebService
    {
        private readonly IUnityContainer _container;
        private readonly IWebClientSettings _settings;

        public DatabaseInformationWebService(IUnityContainer container, IWebClientSettings settings)
        {
            _settings = settings;
            // Registering here means later resolves of IDatabaseInformationWebService return this
            // object.
            _container = container.RegisterInstance<IDatabaseInformationWebService>(this);
        }

        public override IResult Initialize()
        {
            return Initialize(() => { });
        }

        public override IResult Release()
        {
            return Release(() => { });
        }

        public async System.Threading.Tasks.Task<IResult<string>> GetDatabaseNameAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            string url = DatabaseInformationApiController.GetDatabaseName();
            using IWebClient httpClient = _container.Resolve<IWebClientFactory>().GetClient();
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url);
            using HttpResponseMessage response = await httpClient.SendAsync(request, cancellationToken);
            if (response.IsSuccessStatusCode)
            {
                // The body is read whole as a string and converted from JSON; IsSuccessful tells a
                // parsed value apart from a conversion failure.
                IResult<string> result = (await response.Content.ReadAsStringAsync())
                    .ToObjectResultFromJsonString<string>();

                if (result.IsSuccessful)
                {
                    return new Result<string>(result.Object);
                }

                return new Result<string>(result.Exception);
            }

            // For example, a 404 response yields an exception whose message is the reason phrase,
            // such as Not Found.
            return new Result<string>(new Exception(response.ReasonPhrase));
        }

        /// <summary>
        /// Follows the same request and result steps as GetDatabaseNameAsync, differing only in the
        /// URL and the target type.
        /// </summary>
        public async System.Threading.Tasks.Task<IResult<DateTime?>> GetLastDeleteDateTime(CancellationToken cancellationToken = default(CancellationToken))
        {
            string url = DatabaseInformationApiController.GetLastDeleteDateTime();
            using IWebClient httpClient = _container.Resolve<IWebClientFactory>().GetClient();
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url);
            using HttpResponseMessage response = await httpClient.SendAsync(request, cancellationToken);
            if (response.IsSuccessStatusCode)
            {
                // The nullable target type lets the result carry no date as well as a date.
                IResult<DateTime?> result = (await response.Content.ReadAsStringAsync())
                    .ToObjectResultFromJsonString<DateTime?>();

                if (result.IsSuccessful)
                {
                    return new Result<DateTime?>(result.Object);
                }

                return new Result<DateTime?>(result.Exception);
            }

            return new Result<DateTime?>(new Exception(response.ReasonPhrase));
        }
    }
}
