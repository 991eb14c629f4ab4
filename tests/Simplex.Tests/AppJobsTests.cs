/*
 * The tests run the app end to end. Launch writes an AppSettings.xml into a new temporary folder
 * and starts the program the way the launcher does. After that, every step that touches views or
 * view models goes through Phone.OnUi, and taps go through Tap, which fires a view's
 * TapGestureRecognizer. Because the app's work finishes asynchronously, results are polled with
 * Phone.WaitFor rather than read at once. View models from PhoneApp.Resolve outlive a single
 * start, so tests clear the search box, return the side menu to its root and log out, which keeps
 * one test from leaving state behind for the next.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.StandIn;
using Rg.Plugins.Popup.Services;
using Senticode.Xamarin.Tools.Core.Interfaces.Services;
using Simplex.Common.Interfaces.Services.Data;
using Simplex.Common.Interfaces.Enums;
using Simplex.Common.Strings;
using Simplex.Mobile;
using Simplex.Mobile.Commands.Navigation;
using Simplex.Mobile.Staff.Controls;
using Simplex.Mobile.ViewModels;
using Simplex.Mobile.ViewModels.Abstractions;
using Simplex.Mobile.ViewModels.Dialogs;
using Simplex.Mobile.ViewModels.Menu;
using Simplex.Mobile.Views;
using Simplex.Mobile.Views.Menu;
using Simplex.Mobile.Views.Menu.MenuElements;
using Simplex.Mobile.Views.Pages;
using Simplex.Mobile.Views.Pages.SimpPages;
using Simplex.Mobile.Views.Regions;
using Xamarin.Forms;
using Xunit;
using Program = Launcher.Program;

namespace Simplex.Tests
{
    /// <summary>
    /// The app's own jobs (J01, J03, J11, J28-J32): start, settings, tabs, dialogs, side menu, language, About and
    /// licences, each with the program started as the launcher starts it and driven by the user's taps.
    /// </summary>
    public class AppJobsTests
    {
        [Fact]
        public async Task J01_Start_TakesTheServerAddressFromTheConfig_AndShowsHomeWithTheMainMenu()
        {
            // The stored address is empty, so the address asserted below cannot have come from the
            // stored settings.
            Launch("<WebServiceAddressString></WebServiceAddressString>");

            // The assertions read pages and bindings, so they run on the UI thread.
            await Phone.OnUi(() =>
            {
                Assert.Equal("http://localhost:5080", PhoneApp.Resolve<AppSettings>().WebServiceAddressString);
                var main = Assert.IsType<MainPage>(Application.Current.MainPage);
                // Detail must be a NavigationPage whose current page is a HomePage bound to a
                // HomeViewModel; each IsType cast throws on any other type.
                Assert.IsType<HomeViewModel>(Assert.IsType<HomePage>(((NavigationPage)main.Detail).CurrentPage).BindingContext);
                // Assert.Equal on sequences also compares order, so the menu must list exactly
                // these four titles in this order.
                Assert.Equal(new[] { ResourceKeys.Main, ResourceKeys.Languages, ResourceKeys.Settings, ResourceKeys.About },
                    ((MainViewModel)main.BindingContext).MainMenuViewModel.MenuItems.Select(i => i.Title));
            });
        }

        [Fact]
        public async Task J03_Settings_AreLoadedAtStart_AndSavedWhenTheUserLeaves()
        {
            // Launch returns the settings file path, which is kept so the saved file can be read
            // back after the user leaves.
            var file = Launch("<Language>fr</Language><ScanMethod>Barcode</ScanMethod>");
            var settings = PhoneApp.Resolve<AppSettings>();
            Assert.Equal(ScanMethod.Barcode, settings.ScanMethod);
            // The stored language must reach the localisation service's culture during start,
            // before any user action.
            Assert.Equal("fr", PhoneApp.Resolve<ILocalize>().CultureContext.Name);

            settings.ScanMethod = ScanMethod.Rfid;
            // Leaving the app for the home screen is what triggers the save; the new scan method
            // is set first so it is the value written.
            await Phone.Home();

            // The save happens asynchronously, so the file is polled; while it is being written,
            // Stored returns an empty string and this round of the check simply fails.
            Assert.True(await Phone.WaitFor(() => Stored(file).Contains("<ScanMethod>Rfid</ScanMethod>")));
            // The save writes every setting, so the stored language must still be there unchanged.
            Assert.Contains("<Language>fr</Language>", Stored(file));
        }

        [Fact]
        public async Task J11_Tabs_SwitchOnlyOnceAnEditorHasASensorSelected()
        {
            using var server = new ServerStandIn();
            Launch(SignedOut(server.Address));
            var home = PhoneApp.Resolve<HomeViewModel>();
            var tabs = PhoneApp.Resolve<TabBarRegion>();
            // The page shown before login is recorded; a tab tap without a signed-in editor and a
            // selected sensor must leave it unchanged.
            var shown = home.SelectedPage;
            await Tap(tabs.FindByName<Label>("sTab"));
            Assert.Equal(shown, home.SelectedPage);

            // In a process that still runs, the search box may hold an earlier search: the user clears it.
            await Phone.OnUi(() => home.SearchBarViewModel.ScanValue = string.Empty);
            await LogIn("editor", "editor123");
            await Phone.OnUi(() => home.SelectedSensor = home.Sensors[0]);
            // The tab bar becomes enabled only after the selection has been handled, so the test
            // waits instead of checking at once.
            Assert.True(await Phone.WaitFor(() => tabs.IsEnabled));
            await Tap(tabs.FindByName<Label>("sTab"));

            Assert.Equal(TabPageKind.S, home.SelectedPage);
            // The sensor page appears inside HomePage only once its content has been built, which
            // is why this is polled.
            Assert.True(await Phone.WaitFor(() => PhoneApp.Resolve<HomePage>().Descendants().OfType<SensorInformationPage>().Any()));
            // Logging out leaves no role, selection or sensor list behind for the next test in
            // this process.
            await LogOut();
        }

        [Fact]
        public async Task Tabs_StayOffForAViewer_AndTheRoleGoesAtLogout()
        {
            using var server = new ServerStandIn();
            Launch(SignedOut(server.Address));
            var home = PhoneApp.Resolve<HomeViewModel>();
            var tabs = PhoneApp.Resolve<TabBarRegion>();
            await Phone.OnUi(() => home.SearchBarViewModel.ScanValue = string.Empty);
            await LogIn("viewer", "viewer123");
            await Phone.OnUi(() => home.SelectedSensor = home.Sensors[0]);
            // The role is set asynchronously after login, so the test waits for "Viewer" before
            // tapping.
            Assert.True(await Phone.WaitFor(() => home.CurrentUserRole == "Viewer"));
            var shown = home.SelectedPage;
            await Tap(tabs.FindByName<Label>("pTab"));
            // For a viewer the tab bar stays disabled, and the shown page is compared to the one
            // recorded before the tap.
            Assert.False(tabs.IsEnabled);
            Assert.Equal(shown, home.SelectedPage);

            await LogOut();

            Assert.Null(home.CurrentUserRole);
        }

        [Fact]
        public async Task J28_TheCrossOfADialog_ClosesIt()
        {
            Launch(SignedOut());
            await Phone.OnUi(() => PhoneApp.Resolve<AppCommands>().OpenLoginDialogCommand.Execute(null));
            // The popup is pushed asynchronously, so the test waits until the popup stack holds
            // exactly one dialog.
            Assert.True(await Phone.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 1));
            var dialog = PopupNavigation.Instance.PopupStack[0];

            // The cross is found by its command, CloseDialogCommand, rather than by a name; First
            // throws if no view in the dialog carries that command.
            await Tap(dialog.Descendants().OfType<View>()
                .First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(t => t.Command is CloseDialogCommand)));

            Assert.True(await Phone.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0));
        }

        [Fact]
        public async Task J29_SideMenu_GoesToLanguagesAndBack_AndMainOrBackClosesIt()
        {
            Launch(SignedOut());
            var main = (MainPage)Application.Current.MainPage;
            // A start in a process that still runs keeps the side menu where it was: the user goes back to its root.
            await Phone.OnUi(() => PhoneApp.Resolve<AppCommands>().NavigateToMenuCommand.Execute(MenuKind.Main));
            await Phone.OnUi(() => main.IsPresented = true);

            await Tap(MenuItem(ResourceKeys.Languages));
            Assert.True(await Phone.WaitFor(() => Master.Content is LanguageMenu));
            // The title region of a sub-menu leads back to the main menu; Single throws unless
            // there is exactly one.
            await Tap(Master.Content.Descendants().OfType<TitleMenuRegion>().Single());
            Assert.True(await Phone.WaitFor(() => Master.Content is MainMenu));
            await Tap(MenuItem(ResourceKeys.Main));

            // Tapping Main closes the side menu and leaves HomePage as the detail page.
            Assert.True(await Phone.WaitFor(() => !main.IsPresented));
            Assert.IsType<HomePage>(((NavigationPage)main.Detail).CurrentPage);
            await Phone.OnUi(() => main.IsPresented = true);
            // The back button must close the open side menu; the check right after it does not
            // wait, so the closing has to happen within Back.
            await Phone.Back();
            Assert.False(main.IsPresented);
        }

        [Fact]
        public async Task J30_ALanguageTapped_SwitchesTheUi_IsSaved_AndTheMenuCloses()
        {
            Launch(SignedOut());
            await Phone.OnUi(() => PhoneApp.Resolve<AppCommands>().NavigateToMenuCommand.Execute(MenuKind.Localization));
            // In the language menu each Frame is one language row, bound to a LanguageObject; the
            // Assert.Equal below fixes both the set of languages and their order.
            var rows = Master.Content.Descendants().OfType<Frame>().ToList();
            Assert.Equal(new[] { "English", "German", "French", "Chinese (Simplified)", "Chinese (Traditional)" },
                rows.Select(r => ((Simplex.Mobile.Models.LanguageObject)r.BindingContext).Title));

            // Index 1 is the German row, following the order asserted just above.
            await Tap(rows[1]);

            // The three effects (menu back at root, UI culture "de", language saved as "de") may
            // arrive separately, so they are polled together.
            Assert.True(await Phone.WaitFor(() => Master.Content is MainMenu && CultureInfo.CurrentUICulture.Name == "de"
                && Stored(Path.Combine(Phone.StorageFolder, "AppSettings.xml")).Contains("<Language>de</Language>")));
        }

        [Fact]
        public async Task J30_German_ReachesTheAppsOwnTextsAndTheAboutBody_AndEnglishBringsThemBack()
        {
            Launch(SignedOut());
            // The search Entry is captured once, so the test also checks that its placeholder
            // changes in place instead of the view being rebuilt.
            var search = PhoneApp.Resolve<HomePage>().Descendants().OfType<SearchBarView>().Single().Descendants().OfType<Entry>().Single();

            await ChooseLanguage("German");
            Assert.True(await Phone.WaitFor(() => search.Placeholder == "Suchen" && MenuText(ResourceKeys.Languages) == "Sprachen"));
            // The About body must switch to the German text as well, not only the short labels.
            Assert.Contains("Sensordatenbank", await AboutBody());

            await ChooseLanguage("English");
            Assert.True(await Phone.WaitFor(() => search.Placeholder == "Search" && MenuText(ResourceKeys.Languages) == "Languages"));
            Assert.Contains("sensor database", await AboutBody());
        }

        [Fact]
        public async Task J30_StartedInGerman_TheMenuOffersTheFive_AndEnglishBringsTheTextsBack()
        {
            // SignedOut's stored language is swapped for German, so the app starts localised
            // without any tap.
            Launch(SignedOut().Replace("<Language>en<", "<Language>de<"));
            Assert.True(await Phone.WaitFor(() => MenuText(ResourceKeys.Languages) == "Sprachen"));
            await Phone.OnUi(() => PhoneApp.Resolve<AppCommands>().NavigateToMenuCommand.Execute(MenuKind.Localization));
            // Even in German the rows keep their English titles, since ChooseLanguage matches rows
            // by these same titles.
            Assert.Equal(new[] { "English", "German", "French", "Chinese (Simplified)", "Chinese (Traditional)" },
                Master.Content.Descendants().OfType<Frame>().Select(r => ((Simplex.Mobile.Models.LanguageObject)r.BindingContext).Title));

            await ChooseLanguage("English");
            Assert.True(await Phone.WaitFor(() => MenuText(ResourceKeys.Languages) == "Languages"));
        }

        [Fact]
        public async Task J31_About_ShowsItsPage_KeepsItInALanguageWithoutOne_AndOpensTheCompanyLink()
        {
            Launch(SignedOut());
            await Phone.OnUi(() => PhoneApp.Resolve<AppCommands>().NavigateToMenuCommand.Execute(MenuKind.About));
            var about = (AboutMenuViewModel)Master.Content.BindingContext;
            var page = ((HtmlWebViewSource)about.WebViewSource).Html;
            Assert.Contains("<body>", page);

            // No About page exists for "ja"; Assert.Same checks reference equality, so the same
            // HTML string object must stay in place.
            await Phone.OnUi(() => PhoneApp.Resolve<ILocalize>().CultureContext = new CultureInfo("ja"));
            Assert.Same(page, ((HtmlWebViewSource)about.WebViewSource).Html);
            await Tap(Master.Content.Descendants().OfType<LinkLabel>().Single());
            // No app on the phone can open the link, so the tap shows up only as the log line the
            // app writes about it.
            Assert.True(await Phone.WaitFor(() => PhoneApp.Logged("no app to open https://example.com")));
        }

        [Fact]
        public async Task J32_Licenses_ListTheLibrariesUsed_WithTheirLinks()
        {
            Launch(SignedOut());
            await Phone.OnUi(() => PhoneApp.Resolve<AppCommands>().NavigateToMenuCommand.Execute(MenuKind.About));
            // The About menu holds a single MenuItemView, which leads to the licences list; Single
            // throws if there are none or several.
            await Tap(Master.Content.Descendants().OfType<MenuItemView>().Single());

            Assert.True(await Phone.WaitFor(() => Master.Content is LicensesInfoMenu));
            var licenses = ((LicenseMenuViewModel)Master.Content.BindingContext).Licenses;
            Assert.Contains(licenses, l => l.Name == "Xamarin.Forms" && l.LicenseType == "MIT");
            // Every licence must carry both its project link and its licence link.
            Assert.All(licenses, l => Assert.False(string.IsNullOrEmpty(l.Uri) || string.IsNullOrEmpty(l.LicenseUri)));
        }

        /// <summary>
        /// The side menu is always a ContentPage whose Content is swapped for each menu, so the
        /// current menu is read from Master.Content.
        /// </summary>
        private static ContentPage Master => (ContentPage)((MainPage)Application.Current.MainPage).Master;

        /// <summary>
        /// Single throws when no menu item, or more than one, has this title key.
        /// </summary>
        private static MenuItemView MenuItem(string title) =>
            Master.Content.Descendants().OfType<MenuItemView>().Single(v => ((ActionViewModel)v.BindingContext).Title == title);

        /// <summary>
        /// The menu item's one Label holds the localised text, so comparing it shows whether a
        /// language change reached the menu.
        /// </summary>
        private static string MenuText(string title) => MenuItem(title).Descendants().OfType<Label>().Single().Text;

        /// <summary>The user opens the Languages menu and taps the language's row; the menu closes.</summary>
        private static async Task ChooseLanguage(string title)
        {
            await Phone.OnUi(() => PhoneApp.Resolve<AppCommands>().NavigateToMenuCommand.Execute(MenuKind.Localization));
            // The row is matched by its English title, which stays the same in every language.
            await Tap(Master.Content.Descendants().OfType<Frame>().Single(r => ((Simplex.Mobile.Models.LanguageObject)r.BindingContext).Title == title));
            // The language menu closes back to MainMenu once the tap has been handled, and that is
            // what this wait confirms.
            Assert.True(await Phone.WaitFor(() => Master.Content is MainMenu));
        }

        /// <summary>The user opens the About menu: the body it shows.</summary>
        private static async Task<string> AboutBody()
        {
            await Phone.OnUi(() => PhoneApp.Resolve<AppCommands>().NavigateToMenuCommand.Execute(MenuKind.About));
            return ((HtmlWebViewSource)((AboutMenuViewModel)Master.Content.BindingContext).WebViewSource).Html;
        }

        /// <summary>Stored settings of a signed-out phone in English, pointed at the address (by default one where
        /// nothing answers).</summary>
        private static string SignedOut(string address = null) =>
            $"<Language>en</Language><WebServiceAddressString>{address ?? "http://127.0.0.1:" + PhoneApp.FreePort()}</WebServiceAddressString>" +
            "<Token></Token><TokenType></TokenType>";

        /// <summary>The stored settings, or nothing while a save is writing them.</summary>
        private static string Stored(string file)
        {
            // An IOException means the app is writing the file at that moment; returning an empty
            // string lets the caller's poll try again.
            try
            {
                return File.ReadAllText(file);
            }
            catch (IOException)
            {
                return string.Empty;
            }
        }

        /// <summary>Starts the program as the launcher does, on a fresh private storage holding these stored settings;
        /// returns the settings file.</summary>
        private static string Launch(string settings)
        {
            // Every launch gets a new, uniquely named folder, so files saved by one test are never
            // read by another.
            var storage = Directory.CreateTempSubdirectory("simplex-phone").FullName;
            var file = Path.Combine(storage, "AppSettings.xml");
            // The fragments passed in are wrapped in the AppSettings root element so that together
            // they form the whole stored file.
            File.WriteAllText(file, $"<AppSettings>{settings}</AppSettings>");
            Program.Launch(storage);
            return file;
        }

        /// <summary>The user taps the view: the first tap recognizer on it or inside it gets the tap.</summary>
        private static Task Tap(View view) => Phone.OnUi(() =>
        {
            // The view itself is checked before its descendants, in tree order; First throws when
            // no view has a tap recognizer.
            var target = new[] { view }.Concat(view.Descendants().OfType<View>()).First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
            // Only the first tap recognizer on the chosen view receives the tap.
            target.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(target);
        });

        /// <summary>Signs out as the login dialog's Logout button does; waits until the list is emptied and no load
        /// runs, so that the next start in this process finds no selection and no busy list.</summary>
        private static async Task LogOut()
        {
            var home = PhoneApp.Resolve<HomeViewModel>();
            await Phone.OnUi(() => PhoneApp.Resolve<AppCommands>().LogoutCommand.Execute(null));
            // Logout clears these step by step, so the test waits until all four conditions hold
            // together.
            Assert.True(await Phone.WaitFor(() => home.CurrentUserRole == null && home.SelectedSensor == null && home.Sensors.Count == 0 && !home.IsBusy));
        }

        /// <summary>Signs in through the login dialog, as J04 does, and waits for the sensor list.</summary>
        private static async Task LogIn(string login, string password)
        {
            await Phone.OnUi(() => PhoneApp.Resolve<AppCommands>().OpenLoginDialogCommand.Execute(null));
            Assert.True(await Phone.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 1));
            // The dialog's binding context is the LoginDialogViewModel, which is filled in and
            // passed to LoginCommand the way the dialog's button passes it.
            var dialog = (LoginDialogViewModel)PopupNavigation.Instance.PopupStack[0].BindingContext;
            await Phone.OnUi(() =>
            {
                dialog.Login = login;
                dialog.Password = password;
                dialog.AppCommands.LoginCommand.Execute(dialog);
            });
            var home = PhoneApp.Resolve<HomeViewModel>();
            // A successful login both sets Logined and closes the dialog; waiting for both makes
            // sure the login has finished.
            Assert.True(await Phone.WaitFor(() => PhoneApp.Resolve<IAuthenticationService>().Logined && PopupNavigation.Instance.PopupStack.Count == 0));
            // The user pulls the list down, in case an earlier language's translation load still runs.
            await Phone.OnUi(() => home.RefreshCommand.Execute(null));
            // The sensor list has to be loaded from the server, so this wait gets its own longer
            // limit.
            Assert.True(await Phone.WaitFor(() => home.Sensors.Count > 0, 30000));
        }
    }
}
