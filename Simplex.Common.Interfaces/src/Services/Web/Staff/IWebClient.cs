/*
 * Disposable HTTP sender with the shape of HttpClient.SendAsync. Its second overload takes an
 * HttpCompletionOption to choose whether the task completes after the headers or after the full
 * content is read.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Simplex.Common.Interfaces.Services.Web.Staff
{
	public interface IWebClient : IDisposable
	{
		Task<HttpResponseMessage> SendAsync(
			HttpRequestMessage request,
			CancellationToken cancellationToken);

		Task<HttpResponseMessage> SendAsync(
			HttpRequestMessage request,
			HttpCompletionOption completionOption,
			CancellationToken cancellationToken);
	}
}
