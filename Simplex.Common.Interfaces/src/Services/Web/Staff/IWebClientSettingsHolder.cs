/*
 * Gives get-only access to the current web client settings.
 */
namespace Simplex.Common.Interfaces.Services.Web.Staff
{
	public interface IWebClientSettingsHolder
	{
		IWebClientSettings WebClientSettings { get; }
	}
}
