/*
 * Keeps login state built from a token type and an access token, and reports the current role. It
 * raises LoginedChanged for login changes and is initialized and released through its base
 * contracts.
 */
using System.Threading.Tasks;
using System;
using Senticode.Base.Interfaces;

namespace Simplex.Common.Interfaces.Services.Data
{
	public interface IAuthenticationService : IInitializable, IReleasable
	{
		bool Logined { get; }
		string AccessToken { get; }
		string TokenType { get; }

		Task Login(string tokenType, string accessToken);
		Task Logout();
		Task<string> GetCurrentRole();

		event EventHandler LoginedChanged;
	}
}
