/*
 * Fetches translations for one language as a dictionary of string-to-string maps, wrapped in
 * IResult and cancellable through a token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Senticode.Base.Interfaces;

namespace Simplex.Common.Interfaces.Services.Web
{
	public interface ILocalizationsWebService
	{
		Task<IResult<Dictionary<string, Dictionary<string, string>>>> GetByLanguageAsync(string language, CancellationToken token);
	}
}
