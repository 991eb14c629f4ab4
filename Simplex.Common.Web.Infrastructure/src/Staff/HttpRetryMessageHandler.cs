/*
 * Sends each request to an inner HttpClientHandler through a Polly retry policy, retrying failures
 * and non-success replies other than 401 with growing waits.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Polly;

namespace Simplex.Common.Web.Infrastructure.Staff
{
    public class HttpRetryMessageHandler : DelegatingHandler
    {
        public HttpRetryMessageHandler()
            : this(new HttpClientHandler())
        {
        }

        public HttpRetryMessageHandler(HttpClientHandler handler)
            : base(handler)
        {
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            try
            {
                // Retries on HttpRequestException, TaskCanceledException or any non-success status
                // except 401, up to 3 times after waits of 2, 4 and 8 seconds, so at most four
                // attempts. Once retries run out, the last response is returned or the last
                // exception is rethrown.
                return Policy
                    .Handle<HttpRequestException>()
                    .Or<TaskCanceledException>()
                    .OrResult<HttpResponseMessage>(x => !x.IsSuccessStatusCode && x.StatusCode != HttpStatusCode.Unauthorized)
                    .WaitAndRetryAsync(3, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)))
                    .ExecuteAsync(() => base.SendAsync(request, cancellationToken));
            }
            catch (Exception)
            {
                return new Task<HttpResponseMessage>(() => new HttpResponseMessage(HttpStatusCode.BadRequest));
            }
        }
    }
}
