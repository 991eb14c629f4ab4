/*
 * Each test writes a fresh settings file and launches the app, then signs in through the login
 * dialog. It drives the Home page's sensor list the way a user would: it types into the search
 * entry, taps rows, column headers and tab labels, and reads back view-model state and label
 * texts. Every view access runs through Phone.OnUi, followed by Phone.Settle, so the UI thread
 * applies the change and the work it starts finishes before anything is asserted. Views are found
 * by walking the logical tree with Tree, starting from the HomePage inside MainPage's Detail
 * navigation page. DisposeAsync calls Leave because the app's container is shared across starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.StandIn;
using Rg.Plugins.Popup.Services;
using Simplex.Common.Interfaces.Enums;
using Simplex.Common.Interfaces.Services.Data;
using Simplex.Mobile.Models;
using Simplex.Mobile.Services.Data;
using Simplex.Mobile.ViewModels;
using Simplex.Mobile.Views;
using Simplex.Mobile.Views.Pages;
using Simplex.Mobile.Views.Pages.Controls;
using Simplex.Mobile.Views.Pages.SimpPages;
using Simplex.Mobile.Views.Regions;
using Xamarin.Forms;
using Xunit;

namespace Simplex.Tests
{
    /// <summary>
    /// The sensor list (J08-J12), signed in at the server stand-in, driven through the views' bindings and taps.
    /// </summary>
    public class Issue8_ListTests : IAsyncLifetime
    {
        /// <summary>
        /// Nothing to prepare here, because every test's SignedIn call launches the app and signs
        /// in itself.
        /// </summary>
        public Task InitializeAsync() => Task.CompletedTask;

        /// <summary>Leaves the phone as the next test's start expects it: list tab, no search text, signed out.</summary>
        public Task DisposeAsync() => Leave();

        [Fact]
        public async Task J08_TypingInTheSearchBar_FiltersTheList_AndSelectsASingleHit()
        {
            using var server = new ServerStandIn();
            // An editor is used because an editor's selection enables the tab bar, which later
            // steps rely on.
            var home = await SignedIn(server, "editor", "editor123");

            await Type("acme");
            // The ids are sorted before comparing, so the assertion checks which three sensors
            // pass the filter and not the order the list shows them in.
            Assert.Equal(new[] { "Z-0001", "Z-0002", "Z-0005" }, home.Sensors.Select(s => s.ZalveroId).OrderBy(z => z));

            await Type("tc-2002");
            Assert.Equal("TC_Oven_01", Assert.Single(home.Sensors).SignalName);
            // A filter that leaves exactly one row selects that row in the view model, and the
            // list view's SelectedItem follows; the list view is read on the UI thread.
            Assert.Same(home.Sensors[0], home.SelectedSensor);
            await Phone.OnUi(() => Assert.Same(home.Sensors[0], Grid().SelectedItem));
        }

        [Fact]
        public async Task J09_TappingARow_SelectsItsSensor_AndAnEditorMayOpenTheTabs()
        {
            using var server = new ServerStandIn();
            var home = await SignedIn(server, "editor", "editor123");

            // TapRow(2) taps the third realized row, and its BindingContext is the sensor the row
            // shows.
            var row = await TapRow(2);
            var tapped = (SensorObject)row.BindingContext;
            Assert.Same(tapped, home.SelectedSensor);
            Assert.True(tapped.IsSelected);
            await Phone.OnUi(() =>
            {
                Assert.Same(tapped, Grid().SelectedItem);
                // A selected row is coloured with the app resource "SelectionYellow", read from
                // the running application's resources.
                Assert.Equal(Application.Current.Resources["SelectionYellow"], row.BackgroundColor);
                Assert.True(PhoneApp.Resolve<TabBarRegion>().IsEnabled);
            });
        }

        [Fact]
        public async Task J10_TappingAColumnHeader_SortsDescendingThenAscending()
        {
            using var server = new ServerStandIn();
            var home = await SignedIn(server, "editor", "editor123");
            // The serials are sorted ascending here; the first header tap is expected to give the
            // reverse of this list.
            var serials = home.Sensors.Select(s => s.SensorSerialNo).OrderBy(s => s).ToList();

            var header = await Ui(() => Header("SensorSerialNo"));
            await TapAndSettle(header);
            // WaitFor polls because the re-sorted list may be published after the tap has settled.
            Assert.True(await Phone.WaitFor(() => home.Sensors.Select(s => s.SensorSerialNo).SequenceEqual(Enumerable.Reverse(serials))));
            Assert.True(header.IsSorted);
            await TapAndSettle(header);
            Assert.True(await Phone.WaitFor(() => home.Sensors.Select(s => s.SensorSerialNo).SequenceEqual(serials)));
        }

        [Fact]
        public async Task J11_J12_TheSIMTabs_ShowTheSelectedSensor()
        {
            using var server = new ServerStandIn();
            var home = await SignedIn(server, "admin", "admin123");
            await Type("SG-1001");

            // In the S tab's label order, positions 1, 3 and 5 hold the serial, the signal type
            // and the signal name, as the assertion below expects.
            var s = await TabTexts("S");
            Assert.IsType<SensorInformationPage>(await Ui(() => Content()));
            Assert.Equal(new[] { "SG-1001", "Voltage", "SG_Beam_01" }, new[] { s[1], s[3], s[5] });
            Assert.Contains("LY11-6/120", s);
            Assert.Contains("Calibration overdue", s);
            var i = await TabTexts("I");
            Assert.Contains("2.4 kHz", i);
            Assert.Contains("Bridge amplifier BA-4", await Ui(() => Tree(Content()).OfType<ListView>().Single().ItemsSource.Cast<string>().ToList()));
            var m = await TabTexts("M");
            Assert.Contains("mV/V", m);
            Assert.Contains("10", m);
            Assert.DoesNotContain(s.Concat(m), t => t.Contains(nameof(SensorObject)));

            // Signed out and in again from the title while the tab shows; back at the list another sensor is chosen.
            await TabTexts("S");
            // With nothing filled in, the only visible button belongs to the signed-in user and
            // signs them out; the second pass fills both entries and signs in again.
            await InLoginDialog(_ => { });
            await InLoginDialog(entries => (entries[0].Text, entries[1].Text) = ("admin", "admin123"));
            // Only one sensor is expected because the search text "SG-1001" is still in the bar
            // after signing in again.
            Assert.True(await Phone.WaitFor(() => home.Sensors.Count == 1 && home.CurrentUserRole == "Admin"));
            // The "back" command clears the search text and returns to the list tab, as J33 in
            // PhoneJobsTests checks.
            await Launcher.Program.Send("back");
            await Type("TC-2002");
            s = await TabTexts("S");
            Assert.Equal(new[] { "TC-2002", "Voltage", "TC_Oven_01" }, new[] { s[1], s[3], s[5] });
        }

        [Fact]
        public async Task TheFilter_MatchesItsElevenFieldsIgnoringCase_AndNoOther_AndDropsASelectionItHides()
        {
            using var server = new ServerStandIn();
            var home = await SignedIn(server, "editor", "editor123");
            // For each search text, hits records the ids of the visible sensors joined with "+",
            // so a miss is an empty string.
            var hits = new List<string>();
            // Zalvero id, supplier, serial, type, sensor name, signal name and type, filter, order no., TEDS tag,
            // tags; then a comment and a unit, which are not searched.
            foreach (var text in new[] { "z-0004", "VIBRA", "pt-4004", "thermo", "va-10", "acc_axle", "current", "highpass", "tk-200-k", "teds-ac", "nfc-04d5", "beam top", "mv/v" })
            {
                await Type(text);
                hits.Add(string.Join("+", home.Sensors.Select(x => x.ZalveroId)));
            }
            // Each of the eleven searched fields gives exactly one sensor; the comment and unit
            // texts give nothing, which leaves the two empty entries at the end, ",,".
            Assert.Equal("Z-0004,Z-0003,Z-0004,Z-0002,Z-0003,Z-0003,Z-0004,Z-0003,Z-0002,Z-0003,Z-0005,,", string.Join(",", hits));

            await Type("SG-1001");
            Assert.NotNull(home.SelectedSensor);
            // Type replaces the entry's whole text, so the filter becomes "-2"; that hides
            // SG-1001, and its selection is dropped.
            await Type("-2");
            Assert.Null(home.SelectedSensor);
            await Phone.OnUi(() => Assert.Null(Grid().SelectedItem));
        }

        [Fact]
        public async Task AViewer_MaySelectARow_ButTheTabsStayShut()
        {
            using var server = new ServerStandIn();
            var home = await SignedIn(server, "viewer", "viewer123");
            // The role shown is the login with its first letter upper-cased, as SignedIn also
            // expects.
            Assert.Equal("Viewer", home.CurrentUserRole);

            Assert.Same((await TapRow(0)).BindingContext, home.SelectedSensor);
            // For a viewer the tab bar stays disabled even though a row is selected.
            Assert.False(await Ui(() => PhoneApp.Resolve<TabBarRegion>().IsEnabled));
            // Tapping the S label does nothing for a viewer, so the content is still the list's
            // FirstPage.
            await TabTexts("S");
            Assert.IsType<FirstPage>(await Ui(() => Content()));
        }

        [Fact]
        public async Task Sorting_MarksOnlyTheTappedHeader_KeepsTheFilter_AndAReloadResetsIt()
        {
            using var server = new ServerStandIn();
            var home = await SignedIn(server, "editor", "editor123");
            await Type("acme");
            var name = await Ui(() => Header("SignalName"));
            var serial = await Ui(() => Header("SensorSerialNo"));

            // The serial header is tapped first, so the assertions below show that tapping the
            // name header takes the sorted mark away from the serial header.
            await TapAndSettle(serial);
            await TapAndSettle(name);
            // One tap sorts descending, so the three filtered signal names come back in reverse
            // alphabetical order.
            Assert.True(await Phone.WaitFor(() => home.Sensors.Select(x => x.SignalName).SequenceEqual(new[] { "TC_Oven_01", "SG_Beam_02", "SG_Beam_01" })));
            Assert.True(name.IsSorted);
            Assert.False(serial.IsSorted);

            // What the Settings menu runs for a new server address (J34).
            await Phone.OnUi(() => ((SensorDataSourceScheduler)PhoneApp.Resolve<ISensorDataSourceScheduler>()).GetAllFromNewAddressAsync());
            // After the reload the sort mark is cleared, but the filter stays, and the ids return
            // in their unsorted order.
            await Phone.Settle();
            Assert.False(name.IsSorted);
            Assert.Equal(new[] { "Z-0001", "Z-0002", "Z-0005" }, home.Sensors.Select(x => x.ZalveroId));
        }

        // Helpers: the phone's user at the Home page.

        /// <summary>
        /// Starts the app in English, signed out, at the server; signs in through the title's login label and dialog.
        /// The phone's one container outlives an app start, so the user first leaves what an earlier test left.
        /// </summary>
        private static async Task<HomeViewModel> SignedIn(ServerStandIn server, string login, string password)
        {
            // A new temporary folder for each start means no settings or database from an earlier
            // test are read.
            var storage = Directory.CreateTempSubdirectory("simplex-phone").FullName;
            // An empty Token and TokenType start the app signed out, pointed at this test's server
            // address.
            File.WriteAllText(Path.Combine(storage, "AppSettings.xml"), "<AppSettings><Language>en</Language><Token></Token><TokenType></TokenType>" +
                $"<WebServiceAddressString>{server.Address}</WebServiceAddressString></AppSettings>");
            Launcher.Program.Launch(storage);
            var home = PhoneApp.Resolve<HomeViewModel>();
            // The shared container may still hold an earlier test's sign-in and tab, so Leave
            // resets them before signing in.
            await Leave();
            await InLoginDialog(entries =>
            {
                entries[0].Text = login;
                entries[1].Text = password;
            });
            // Capitalizing the first letter gives the expected role: "editor" gives "Editor" and
            // "viewer" gives "Viewer".
            var role = char.ToUpper(login[0]) + login.Substring(1);
            // The first load is given up to 20 seconds; the test fails here if no sensors arrive
            // or the role differs.
            Assert.True(await Phone.WaitFor(() => home.Sensors.Count > 0 && home.CurrentUserRole == role, 20000));
            await Phone.Settle();
            return home;
        }

        /// <summary>Goes to the list tab, empties the search bar and signs out with the dialog's Logout button.</summary>
        private static async Task Leave()
        {
            var home = PhoneApp.Resolve<HomeViewModel>();
            await Phone.OnUi(() => home.SelectedPage = TabPageKind.Main);
            await Type(string.Empty);
            // When nobody is signed in, the dialog would offer sign-in rather than Logout, so it
            // is not opened.
            if (!PhoneApp.Resolve<IAuthenticationService>().Logined) return;
            await InLoginDialog(_ => { });
            // Signing out is complete once the role is cleared, the list is empty and no load is
            // still running.
            Assert.True(await Phone.WaitFor(() => home.CurrentUserRole == null && home.Sensors.Count == 0 && !home.IsBusy));
        }

        /// <summary>Opens the login dialog, fills its visible entries and presses its visible button.</summary>
        private static async Task InLoginDialog(Action<List<Entry>> fill)
        {
            // The login label is the last Label in the HomePage's navigation title view; tapping
            // it opens the login popup.
            await Phone.OnUi(() => Tap(Tree((Element)NavigationPage.GetTitleView(HomePage())).OfType<Label>().Last()));
            await Phone.Settle();
            await Phone.OnUi(() =>
            {
                // Views under a hidden parent are skipped, so fill sees only the visible entries;
                // Single then requires exactly one visible button.
                var shown = Tree(PopupNavigation.Instance.PopupStack.Last()).OfType<View>().Where(v => ((VisualElement)v.Parent).IsVisible).ToList();
                fill(shown.OfType<Entry>().ToList());
                shown.OfType<Button>().Single().SendClicked();
            });
            await Phone.Settle();
        }

        /// <summary>
        /// The value is assigned inside the UI-thread callback and returned after OnUi's task
        /// completes; it stays default(T) only if read is never run.
        /// </summary>
        private static async Task<T> Ui<T>(Func<T> read)
        {
            var value = default(T);
            await Phone.OnUi(() => { value = read(); });
            return value;
        }

        /// <summary>
        /// The HomePage is the current page of the navigation page that is MainPage's Detail; the
        /// cast fails if the main page is anything else.
        /// </summary>
        private static HomePage HomePage() => (HomePage)((NavigationPage)((MainPage)Application.Current.MainPage).Detail).CurrentPage;

        /// <summary>
        /// The tab content is the first non-empty ContentView whose parent is a Grid, excluding the
        /// TabBarRegion; its Content is the page for the selected tab.
        /// </summary>
        private static View Content() => Tree(HomePage()).OfType<ContentView>().First(v => v.Parent is Grid && v.Content != null && !(v is TabBarRegion)).Content;

        /// <summary>
        /// The sensor list is the ListView named "SensorsListView" inside the last DataGridView
        /// under the HomePage.
        /// </summary>
        private static ListView Grid() => Tree(HomePage()).OfType<DataGridView>().Last().FindByName<ListView>("SensorsListView");

        /// <summary>
        /// The header holds one HeaderButtonView per column, and Single fails unless exactly one is
        /// bound to the given property.
        /// </summary>
        private static HeaderButtonView Header(string property) =>
            Tree((Element)Grid().Header).OfType<HeaderButtonView>().Single(h => h.PropertyName == property);

        /// <summary>
        /// Tree yields the element and then its logical descendants depth-first, each parent before
        /// its children.
        /// </summary>
        private static IEnumerable<Element> Tree(Element e) =>
            new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Tree));

        private static void Tap(View view)
        {
            // Every tap recognizer on the view is fired, whatever number of taps it requires.
            foreach (var g in view.GestureRecognizers.OfType<TapGestureRecognizer>()) g.SendTapped(view);
        }

        private static async Task TapAndSettle(View view)
        {
            await Phone.OnUi(() => Tap(view));
            await Phone.Settle();
        }

        private static async Task Type(string text)
        {
            // The first SearchBarView must contain exactly one Entry; setting its Text replaces
            // the search text, and an empty string clears the filter.
            await Phone.OnUi(() => Tree(Tree(HomePage()).OfType<SearchBarView>().First()).OfType<Entry>().Single().Text = text);
            await Phone.Settle();
        }

        private static async Task<RowView> TapRow(int index)
        {
            // The cell is taken from the list's TemplatedItems, so index counts the rows in their
            // current shown order.
            var row = await Ui(() => (RowView)((ViewCell)Grid().TemplatedItems[index]).View);
            await TapAndSettle(row);
            return row;
        }

        private static async Task<List<string>> TabTexts(string tab)
        {
            // The tab is chosen by tapping the tab bar label whose text is exactly the tab's
            // letter; null texts are dropped from the result.
            await TapAndSettle(await Ui(() => Tree(PhoneApp.Resolve<TabBarRegion>()).OfType<Label>().Single(l => l.Text == tab)));
            return await Ui(() => Tree(Content()).OfType<Label>().Select(l => l.Text).Where(t => t != null).ToList());
        }
    }
}
