// Stands in for the Senticode.Xamarin.Tools.Core library: the supported UI cultures, the current one, and
// L(), the text of a resource key in it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using Senticode.Xamarin.Tools.Core.Interfaces.Services;
using Unity;

namespace Senticode.Xamarin.Tools.Core.Localize
{
    public abstract class LocalizeBase : ILocalize
    {
        private static CultureInfo[] _supportedCultures = Array.Empty<CultureInfo>();
        private CultureInfo _cultureContext;

        public static void Init(params CultureInfo[] supportedCultures)
        {
            _supportedCultures = supportedCultures;
        }

        public event Action<CultureInfo> LocalizeChanged;

        /// <summary>Setting it switches the UI culture (this thread and threads to come) and tells the listeners.</summary>
        public CultureInfo CultureContext
        {
            get => _cultureContext;
            set
            {
                _cultureContext = value;
                CultureInfo.CurrentUICulture = value;
                CultureInfo.DefaultThreadCurrentUICulture = value;
                LocalizeSource.Instance.Raise();
                LocalizeChanged?.Invoke(value);
            }
        }

        public CultureInfo DefaultLanguage { get; protected set; }

        public IEnumerable<CultureInfo> AvailableImplementation { get; protected set; }

        /// <summary>Read when enumerated, so a subclass built before Init still sees the cultures Init gives.</summary>
        protected IEnumerable<CultureInfo> GetCultures()
        {
            foreach (var culture in _supportedCultures)
            {
                yield return culture;
            }
        }
    }

    public static class LocalizeCodeExtension
    {
        /// <summary>The text of the key in the registered ResourceManager for the current culture; the key itself when missing.</summary>
        public static string L(this string key)
        {
            var container = ServiceLocator.Container;
            if (key == null || !container.IsRegistered<ResourceManager>())
            {
                return key ?? string.Empty;
            }

            var culture = container.IsRegistered<ILocalize>()
                ? container.Resolve<ILocalize>().CultureContext
                : CultureInfo.CurrentUICulture;
            try
            {
                return container.Resolve<ResourceManager>().GetString(key, culture) ?? key;
            }
            catch (MissingManifestResourceException)
            {
                return key;
            }
        }
    }

    /// <summary>What localised bindings listen to: it changes with the culture.</summary>
    internal sealed class LocalizeSource : INotifyPropertyChanged
    {
        public static LocalizeSource Instance { get; } = new LocalizeSource();

        public event PropertyChangedEventHandler PropertyChanged;

        public CultureInfo Culture => CultureInfo.CurrentUICulture;

        public void Raise() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Culture)));
    }
}
