// Stands in for the Senticode.Xamarin.Tools.Core library: the UI culture and its change.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Senticode.Xamarin.Tools.Core.Interfaces.Services
{
    public interface ILocalize
    {
        CultureInfo CultureContext { get; set; }

        IEnumerable<CultureInfo> AvailableImplementation { get; }

        event Action<CultureInfo> LocalizeChanged;
    }
}
