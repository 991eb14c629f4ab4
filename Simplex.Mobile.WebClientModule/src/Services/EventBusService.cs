/*
 * Publishes a named event with its payload as a JSON POST to the events endpoint, using a client
 * from the injected factory.
 */
using Senticode.Base.Services;
using Simplex.Mobile.WebClientModule.Services.Internal;
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Simplex.Common.Interfaces.Services.Web.Staff;
using Simplex.Common.Web.Infrastructure.API;

namespace Simplex.Mobile.WebClientModule.Services
{
    public class EventBusService : ServiceBase
    {
        private readonly WebClientFactory _httpClientFactory;

        public EventBusService(WebClientFactory httpClientFactory)
        {
            _httpClientFactory = httpClientFactory;
        }

        public async Task PublishAsync<T>(string eventName, T data, CancellationToken cancellationToken)
        {
            // The client and the response are disposed after the call.
            using IWebClient client = _httpClientFactory.GetClient();
            // The anonymous object serializes to a JSON object with eventName and data properties,
            // named after the variables.
            StringContent content = new StringContent(JsonConvert.SerializeObject(new { eventName, data }), Encoding.UTF8, "application/json");
            // Replacing the header drops the charset parameter that the StringContent constructor
            // adds.
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, EventsApi.Events) { Content = content };
            // The status code is not read, so a failed status still completes the task normally;
            // only exceptions from SendAsync reach the caller.
            using var response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }
    }
}
