/*
 * Downloads the localized strings for one language as a two-level dictionary of string maps,
 * sending a sensors API version header with the request. The response stream is deserialized
 * directly with Newtonsoft.Json. Every outcome, including exceptions from the request or from
 * parsing, comes back as a Result instead of being thrown.
 */
using Senticode.Base;
using Senticode.Base.Interfaces;
using Senticode.Base.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Simplex.Common.Interfaces.Services.Web;
using Simplex.Common.Interfaces.Services.Web.Staff;
using static Simplex.Common.Web.Infrastructure.API.WebApi;

namespace Simplex.Mobile.WebClientModule.Services
{
    public class LocalizationsWebService : ServiceBase, ILocalizationsWebService
    {
        private readonly IWebClientFactory _webClientFactory;
        private readonly Dictionary<string, string> _apiVersionHeaders;

        public LocalizationsWebService(IWebClientFactory webClientFactory)
        {
            _webClientFactory = webClientFactory;
            // Built once in the constructor and passed to every client this service requests.
            _apiVersionHeaders = new Dictionary<string, string>
            {
                { WebServiceConstants.SensorsApiVersionHeaderName, WebServiceConstants.SensorsApiVersion }
            };
        }

        public async Task<IResult<Dictionary<string, Dictionary<string, string>>>> GetByLanguageAsync(string language, CancellationToken cancellationToken)
        {
            try
            {
                string url = LocalizationsApiController.GetByLanguage(language);
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url);
                // Only the extra headers are supplied; the other three arguments are null.
                using var client = _webClientFactory.GetClient(null, null, null, _apiVersionHeaders);
                using HttpResponseMessage response = await client.SendAsync(request, cancellationToken);
                JsonSerializer serializer = new JsonSerializer();

                if (response.IsSuccessStatusCode)
                {
                    // Reading from the stream avoids holding the whole body as one string before
                    // parsing.
                    await using var streamResponse = await response.Content.ReadAsStreamAsync();

                    using (StreamReader streamReader = new StreamReader(streamResponse))
                    using (JsonTextReader reader = new JsonTextReader(streamReader))
                    {
                        serializer.Converters.Add(new JavaScriptDateTimeConverter());
                        serializer.NullValueHandling = NullValueHandling.Ignore;
                        // The body must be a JSON object of objects; another top-level shape makes
                        // deserialization throw, and the catch below turns that into a failed
                        // result.
                        Dictionary<string, Dictionary<string, string>> localized = serializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(reader);
                        return new Result<Dictionary<string, Dictionary<string, string>>>(localized);
                    }
                }

                // A failed status gives a Result holding an exception with the response's reason
                // phrase.
                return new Result<Dictionary<string, Dictionary<string, string>>>(
                    new Exception(response.ReasonPhrase));
            }
            catch (Exception e)
            {
                // This also catches OperationCanceledException, so a cancelled request returns a
                // failed Result instead of throwing.
                return new Result<Dictionary<string, Dictionary<string, string>>>(e);
            }
        }
    }
}
