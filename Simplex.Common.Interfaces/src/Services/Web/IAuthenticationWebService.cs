/*
 * Web side of authentication: initialize, release, and get the JWT payload for a token type and
 * access token, with optional cancellation.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Threading;
using System.Threading.Tasks;
using Senticode.Base.Interfaces;

namespace Simplex.Common.Interfaces.Services.Web
{
	public interface IAuthenticationWebService
	{
		IResult Initialize();

		IResult Release();

		Task<JwtPayload> GetInfo(string tokenType, string accessToken, CancellationToken cancellationToken = default);
	}
}
