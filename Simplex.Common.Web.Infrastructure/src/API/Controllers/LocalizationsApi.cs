/*
 * Builds the sensors localizations path, appending the given language string as its last segment.
 */
namespace Simplex.Common.Web.Infrastructure.API.Controllers
{
    public class LocalizationsApi
    {
        public string GetByLanguage(string language) => $"/sensors/api/localizations/{language}";
    }
}
