using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Simplex.Common.Web.Infrastructure.Extensions
{
    public static class ModelStateDictionaryEx
    {
        public static string ToAggregateErrorMessage(this ModelStateDictionary modelState)
        {
            // Joins every error across all fields, one per line. Each error's exception text
            // follows its message and is empty when there is none.
            return string.Join("\n", modelState.Values.SelectMany(x => x.Errors).Select(x => x.ErrorMessage + x.Exception));
        }

        public static AggregateException ToAggregateException(this ModelStateDictionary modelState)
        {
            // Wraps the exception of every model error, or one made from its message when it has
            // none, in one AggregateException.
            return new AggregateException(modelState.Values.SelectMany(x => x.Errors).Select(x => x.Exception ?? new Exception(x.ErrorMessage)));
        }
    }
}
