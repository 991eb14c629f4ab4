/*
 * Parses JSON, converts its top-level object property to T, and wraps the result in Result<T>.
 */
using Newtonsoft.Json.Linq;
using Senticode.Base;
using Senticode.Base.Interfaces;

namespace Simplex.Common.Web.Infrastructure.Extensions
{
    public static class ResultExtensions
    {
		public static IResult<T> ToObjectResultFromJsonString<T>(this string json)
		{
			return new Result<T>(JObject.Parse(json)["object"].ToObject<T>());
		}
    }
}
