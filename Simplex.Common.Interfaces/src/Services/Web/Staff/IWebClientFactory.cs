/*
 * Creates web clients with an optional token type, access token, timeout and extra headers, all
 * defaulting to null. It also exposes the shared web client settings.
 */
using System;
using System.Collections.Generic;

namespace Simplex.Common.Interfaces.Services.Web.Staff
{
	public interface IWebClientFactory : IWebClientSettingsHolder
	{
		IWebClient GetClient(
			string tokenType = null,
			string accessToken = null,
			TimeSpan? timeout = null,
			Dictionary<string, string> additionalHeaders = null);
	}
}
