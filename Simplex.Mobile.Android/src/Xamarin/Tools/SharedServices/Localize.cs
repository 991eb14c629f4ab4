/*
 * Picks the app culture from the Android default locale, with a fallback to English.
 */
using System.Globalization;
using Java.Util;
using Senticode.Xamarin.Tools.Core.Interfaces.Services;
using Senticode.Xamarin.Tools.Core.Localize;
using Unity;

namespace Xamarin.Tools.SharedServices
{
    public class Localize: LocalizeBase
    {
        public Localize(IUnityContainer container)
        {
            // Android writes locales like "de_DE"; replacing the underscore gives "de-DE", which
            // CultureInfo accepts.
            var androidLocale = Locale.Default.ToString().Replace("_", "-");
            // Both of these map to neutral English, so "en-US" becomes "en".
            if (androidLocale is "en-US" or "en-DE")
            {
                androidLocale = "en";
            }
            
            try
            {
                CultureContext = new CultureInfo(androidLocale);
            }
            catch (System.Exception)
            {
                // Used when .NET rejects the locale name.
                CultureContext = new CultureInfo("en");
            }
            // The culture chosen at startup also becomes the default language before the instance
            // registers itself as ILocalize.
            DefaultLanguage = CultureContext;
            AvailableImplementation = GetCultures();
            
            container.RegisterInstance<ILocalize>(this);
        }
    }
}
