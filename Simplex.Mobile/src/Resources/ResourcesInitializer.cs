/*
 * Sets up localization during container initialization. It declares the six supported cultures
 * (English, German, French, Simplified and Traditional Chinese, and Japanese) and passes them to
 * LocalizeBase. It then registers a ResourceManager for this assembly's Localizations.Resource so
 * the manager can be resolved from the container.
 */
using System.Globalization;
using System.Resources;
using Senticode.Xamarin.Tools.Core.Interfaces.Base;
using Senticode.Xamarin.Tools.Core.Localize;
using Unity;

namespace Simplex.Mobile.Resources
{
    public class ResourcesInitializer : IInitializer
    {
        public static ResourcesInitializer Instance { get; } = new ResourcesInitializer();

        public IUnityContainer Initialize(IUnityContainer container)
        {
            const string english = "en";
            const string german = "de";
            const string french = "fr";
            const string chinese = "zh-Hans";
            const string chineseTW = "zh-Hant";
            const string japanese = "ja";
            var supportedCultures = new[] { new CultureInfo(english), new CultureInfo(german), new CultureInfo(french), new CultureInfo(chinese), new CultureInfo(chineseTW), new CultureInfo(japanese)};
            LocalizeBase.Init(supportedCultures);

            ResourceManagerInitialize(container);
            return container;
        }

        private void ResourceManagerInitialize(IUnityContainer container)
        {
            // The base name is built from this type's namespace and resolves to
            // Simplex.Mobile.Resources.Localizations.Resource.
            container.RegisterInstance(new ResourceManager(typeof(ResourcesInitializer).Namespace + ".Localizations.Resource",
                GetType().Assembly));
        }
    }
}
