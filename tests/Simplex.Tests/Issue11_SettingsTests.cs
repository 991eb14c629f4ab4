/*
 * Runs the Settings menu and the start-up network check end to end: each test starts the phone
 * app, works the real view models and views on the UI thread, and then reads back alerts, stored
 * settings and the loaded sensor data. Alerts are counted before and after each action rather than
 * matched outright, because Phone.Alerts keeps the alerts of earlier starts in the same process.
 * SignIn and EnterAndSave post their work through Phone.OnUi and then await Phone.Settle, so the
 * assertions that follow see a settled UI.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.StandIn;
using Rg.Plugins.Popup.Services;
using Simplex.Common.Strings;
using Simplex.Mobile;
using Simplex.Mobile.AppStateMachine.Strategies;
using Simplex.Mobile.ViewModels.Dialogs;
using Simplex.Mobile.ViewModels.Menu;
using Simplex.Mobile.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Simplex.Tests
{
    /// <summary>Issue 11: the Settings menu changes the server address (J34); the network status check (J35).</summary>
    public class Issue11_SettingsTests
    {
        [Fact]
        public async Task J34_SettingsMenu_SavesTheConfirmedAddress_AndTheDataReloadsFromIt()
        {
            // The server is disposed when the test ends, by the using declaration.
            using var server = new ServerStandIn();
            PhoneApp.Start(server.Address);
            // SignIn returns only after the login popup has closed, so the data load has begun by
            // the next line.
            await SignIn("viewer", "viewer123");
            // The loaded data (the list shows it through the search filter, which a relaunch here may keep).
            var data = PhoneApp.Resolve<ModelController>().Sensors;
            Assert.True(await Phone.WaitFor(() => data.Count > 0, 20000));
            // A baseline count, so the assertions below look for exactly one new warning.
            var shown = Count("Warning | No data could be loaded from the given address.");

            // Queues the answer for the prompt that a save raises before it connects; an invalid
            // address never asks it, as the next test checks.
            Phone.Answers.Enqueue("OK");
            // FreePort yields a port with nothing listening on it, so loading from this address
            // fails.
            await EnterAndSave("http://127.0.0.1:" + PhoneApp.FreePort());
            Assert.True(await Phone.WaitFor(() => Count("Warning | No data could be loaded from the given address.") == shown + 1, 30000));
            Assert.Empty(data);
            // Dismisses the warning so it does not stay open during the next save.
            Phone.Answer("OK");

            Phone.Answers.Enqueue("OK");
            // Saving the server's address again has to reload the list that the failed save
            // emptied.
            await EnterAndSave(server.Address);
            Assert.True(await Phone.WaitFor(() => data.Count > 0, 20000));
            Assert.Equal(server.Address, PhoneApp.Resolve<AppSettings>().WebServiceAddressString);
            // The address must reach the AppSettings.xml file in the phone's storage folder, not
            // only the settings object.
            Assert.Contains(server.Address, File.ReadAllText(Path.Combine(Phone.StorageFolder, "AppSettings.xml")));
        }

        [Fact]
        public async Task InvalidAddress_ShowsTheRulesMessage_AndIsNotSaved()
        {
            PhoneApp.Start();
            var stored = PhoneApp.Resolve<AppSettings>().WebServiceAddressString;
            var asked = Count("Save the address and connect?");

            // "no address" is not a valid address, so the save stops at validation.
            var menu = await EnterAndSave("no address");

            Assert.Contains(Tree(menu).OfType<Label>(), l => l.IsVisible && l.Text == "The address is not valid.");
            Assert.Equal(stored, PhoneApp.Resolve<AppSettings>().WebServiceAddressString);
            // An unchanged question count shows that nothing was offered for saving.
            Assert.Equal(asked, Count("Save the address and connect?"));
        }

        [Fact]
        public void J35_TheAppStartsInStepWithThisMachinesNetwork_AndAlertsOnlyWithoutInternet()
        {
            // The count is taken before Start, because any alert is raised during the start
            // itself.
            var alerted = Count("There is no internet connection.");
            PhoneApp.Start();

            var state = PhoneApp.Resolve<InternetConnectionStrategy>().StateMachine.State;
            Assert.Equal(Connectivity.NetworkAccess, state.NetworkAccess);
            Assert.Equal(Connectivity.ConnectionProfiles.FirstOrDefault(), state.NetworkProfile);
            Assert.Equal(Connectivity.NetworkAccess, PhoneApp.Resolve<AppSettings>().NetworkAccess);
            // Both Internet and ConstrainedInternet count as online; any other access level must
            // raise exactly one alert.
            var online = Connectivity.NetworkAccess is NetworkAccess.Internet or NetworkAccess.ConstrainedInternet;
            Assert.Equal(online ? alerted : alerted + 1, Count("There is no internet connection."));
            // Answers the alert only when one was shown.
            if (!online) Phone.Answer("OK");
        }

        private static async Task SignIn(string login, string password)
        {
            await Phone.OnUi(() => PhoneApp.Resolve<AppCommands>().OpenLoginDialogCommand.Execute(null));
            await Phone.Settle();
            await Phone.OnUi(() =>
            {
                // The login dialog is the newest popup, so it is the last on the stack.
                var dialog = (LoginDialogViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext;
                dialog.Login = login;
                dialog.Password = password;
                dialog.AppCommands.LoginCommand.Execute(dialog);
            });
            // A successful login closes the dialog and empties the popup stack.
            Assert.True(await Phone.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0));
        }

        /// <summary>Opens the side menu's Settings, types the address into its entry and taps Save.</summary>
        private static async Task<View> EnterAndSave(string address)
        {
            View menu = null;
            await Phone.OnUi(() =>
            {
                // Single throws unless exactly one menu item has the Settings title.
                var item = PhoneApp.Resolve<MainMenuViewModel>().MenuItems.Single(i => i.Title == ResourceKeys.Settings);
                item.Command.Execute(item.Parameter);
                // Running the item's command puts the settings view into the master page's
                // content.
                menu = ((ContentPage)((MainPage)Application.Current.MainPage).Master).Content;
                Assert.IsType<SettingsMenuViewModel>(menu.BindingContext);
                // Single fails the test if the view has any entry or button besides these.
                Tree(menu).OfType<Entry>().Single().Text = address;
                ((IButtonController)Tree(menu).OfType<Button>().Single()).SendClicked();
            });
            await Phone.Settle();
            return menu;
        }

        /// <summary>
        /// A depth-first walk over logical children that yields each element before its children,
        /// starting with the element itself.
        /// </summary>
        private static IEnumerable<Element> Tree(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Tree));

        private static int Count(string alert)
        {
            // Counts entries that contain the text, so a message inside a longer alert string such
            // as "Warning | ..." is still found; the list is read under its lock.
            lock (Phone.Alerts) return Phone.Alerts.FindAll(a => a.Contains(alert)).Count;
        }
    }
}
