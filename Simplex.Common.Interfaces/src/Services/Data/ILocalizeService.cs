/*
 * Looks up localized text by key, wrapped in IResult, and signals when translations change.
 */
using Senticode.Base.Interfaces;
using System;

namespace Simplex.Common.Interfaces.Services.Data
{
    public interface ILocalizeService
    {
        IResult<string> Localize(string key);

        event EventHandler TranslationChanged;
    }
}
