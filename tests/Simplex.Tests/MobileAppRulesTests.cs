using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.StandIn;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Senticode.Xamarin.Tools.Core.Interfaces.Services;
using Senticode.Xamarin.Tools.Core.Localize;
using Simplex.Common.Interfaces.Enums;
using Simplex.Mobile.Commands.Navigation;
using Simplex.Mobile.Resources;
using Simplex.Mobile.Staff.Converters;
using Simplex.Mobile.ViewModels.Menu;
using Unity;
using Xamarin.Forms;
using Xunit;

namespace Simplex.Tests
{
    /// <summary>
    /// 009: the rules the tab, dialog, language, About and licence jobs rest on, through the app's
    /// own classes, each on a container of its own.
    /// </summary>
    public class MobileAppRulesTests
    {
        public MobileAppRulesTests()
        {
            Forms.Init(null, null);
        }

        [Fact]
        public void Tab_ShowsItsPage_AndAnyOtherValueTheList()
        {
            var converter = new EnumToTabPageConverter
            {
                Main = new ContentView(), S = new ContentView(), I = new ContentView(), M = new ContentView(), P = new ContentView()
            };

            Assert.Same(converter.S, converter.Convert(TabPageKind.S, null, null, null));
            Assert.Same(converter.I, converter.Convert(TabPageKind.I, null, null, null));
            Assert.Same(converter.M, converter.Convert(TabPageKind.M, null, null, null));
            Assert.Same(converter.P, converter.Convert(TabPageKind.P, null, null, null));
            Assert.Same(converter.Main, converter.Convert(TabPageKind.Main, null, null, null));
            Assert.Same(converter.Main, converter.Convert("S", null, null, null));
        }

        [Fact]
        public async Task CloseDialog_PopsOnlyTheTopPopup()
        {
            var container = new UnityContainer();
            container.RegisterInstance(new ContentPage().Navigation);
            var below = new PopupPage();
            var top = new PopupPage();
            var topClosed = false;
            top.Disappearing += (sender, args) => topClosed = true;
            await PopupNavigation.Instance.PushAsync(below);
            await PopupNavigation.Instance.PushAsync(top);

            new CloseDialogCommand(container).Execute(null);

            Assert.True(await Phone.WaitFor(() => topClosed));
            Assert.Equal(new[] { below }, PopupNavigation.Instance.PopupStack);
            await PopupNavigation.Instance.PopAllAsync();
        }

        [Fact]
        public void LanguageMenu_OffersTheFiveLanguages_AndTicksTheCurrentOne()
        {
            ResourcesInitializer.Instance.Initialize(new UnityContainer());
            var locale = new PhoneLocale("de", new SupportedCultures().All);

            var menu = new LanguageMenuViewModel(new UnityContainer(), locale);

            Assert.Equal(new[] { "en", "de", "fr", "zh-Hans", "zh-Hant" }, menu.Languages.Select(l => l.Culture.Name));
            Assert.Equal(new[] { "de" }, menu.Languages.Where(l => l.IsChecked).Select(l => l.Culture.Name));
        }

        [Fact]
        public void About_ShowsTheEnglishPage_AndKeepsItForALanguageWithoutOne()
        {
            var locale = new PhoneLocale("en");
            var about = new AboutMenuViewModel(new UnityContainer(), locale);
            var page = ((HtmlWebViewSource)about.WebViewSource).Html;

            locale.CultureContext = new CultureInfo("fr");

            Assert.Contains("<body>", page);
            Assert.Same(page, ((HtmlWebViewSource)about.WebViewSource).Html);
        }

        [Fact]
        public void Licenses_ListTheLibrariesFromTheEmbeddedFile()
        {
            var licenses = new LicenseMenuViewModel(new UnityContainer()).Licenses;

            Assert.Contains(licenses, l => l.Name == "Xamarin.Forms" && l.LicenseType == "MIT");
            Assert.All(licenses, l => Assert.False(string.IsNullOrEmpty(l.Uri) || string.IsNullOrEmpty(l.LicenseUri)));
        }

        /// <summary>The phone's UI language, without switching the culture of the test process.</summary>
        private sealed class PhoneLocale : ILocalize
        {
            private CultureInfo _culture;

            public PhoneLocale(string culture, IEnumerable<CultureInfo> available = null)
            {
                _culture = new CultureInfo(culture);
                AvailableImplementation = available;
            }

            public CultureInfo CultureContext
            {
                get => _culture;
                set
                {
                    _culture = value;
                    LocalizeChanged?.Invoke(value);
                }
            }

            public IEnumerable<CultureInfo> AvailableImplementation { get; }

            public event Action<CultureInfo> LocalizeChanged;
        }

        /// <summary>The cultures the app's resources initializer declares.</summary>
        private sealed class SupportedCultures : LocalizeBase
        {
            public IEnumerable<CultureInfo> All => GetCultures();
        }
    }
}
