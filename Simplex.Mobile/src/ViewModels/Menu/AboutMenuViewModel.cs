/*
 * Supplies the About menu with a license entry and an HTML body read from an embedded resource
 * chosen by the current culture. The body is loaded in the constructor and loaded again whenever
 * the localization service reports a culture change. The instance registers itself in the
 * container, so later resolutions of this type return this object.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

using Senticode.Xamarin.Tools.Core.Interfaces.Services;
using Senticode.Xamarin.Tools.Core.Localize;
using Senticode.Xamarin.Tools.MVVM.Abstractions;

using Simplex.Common.Strings;
using Simplex.Mobile.Commands.Navigation;
using Simplex.Mobile.Resources;
using Simplex.Mobile.ViewModels.Abstractions;

using Unity;

using Xamarin.Forms;

namespace Simplex.Mobile.ViewModels.Menu
{
    internal class AboutMenuViewModel : ViewModelBase<AppCommands, AppSettings>
    {
        private readonly ILocalize _localize;

        public ActionViewModel LicenseInfo { get; }

        public AboutMenuViewModel(IUnityContainer container, ILocalize localize)
        {
            _localize = localize;
            container.RegisterInstance(this);

            // Selecting the entry runs the menu navigation command with MenuKind.Licenses as its
            // parameter.
            LicenseInfo = new ActionViewModel(ResourceKeys.Licenses)
            {
                Command = Container.Resolve<NavigateToMenuCommand>(),
                Parameter = MenuKind.Licenses,
                ImagePath = SvgKeys.Award
            };

            Title = ResourceKeys.About;

            Initialize(_localize.CultureContext);

            _localize.LocalizeChanged += Localize_LocalizeChanged;
        }

        private void Localize_LocalizeChanged(CultureInfo culture)
        {
            Initialize(culture);
        }

        private void Initialize(CultureInfo culture)
        {
            try
            {
                // The resource name ends with the culture name. For example, culture "de-DE" gives
                // the suffix "AboutBody_de-DE.html" after the app namespace.
                string resourceName = typeof(App).Namespace + ".Resources.AboutPage.AboutBody_" + culture.Name + ".html";

                Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);

                // With no resource for the culture, WebViewSource keeps whatever body was loaded
                // before.
                if (resource != null)
                {
                    using (var streamReader = new StreamReader(resource))
                    {
                        string html = streamReader.ReadToEnd();
                        WebViewSource = new HtmlWebViewSource { Html = html };
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        private WebViewSource _webViewSource;
        public WebViewSource WebViewSource
        {
            get => _webViewSource;
            set => SetProperty(ref _webViewSource, value);
        }

        private string _uriCompanyInformation;
        public string UriCompanyInformation
        {
            get => _uriCompanyInformation;
            set => SetProperty(ref _uriCompanyInformation, value);
        }
    }
}
