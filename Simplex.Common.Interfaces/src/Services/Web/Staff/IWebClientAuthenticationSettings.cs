/*
 * Adds a token and its token type to the base address settings.
 */
namespace Simplex.Common.Interfaces.Services.Web.Staff
{
	public interface IWebClientAuthenticationSettings : IBaseWebClientSettings
	{
		string Token { get; set; }

		string TokenType { get; set; }
	}
}
