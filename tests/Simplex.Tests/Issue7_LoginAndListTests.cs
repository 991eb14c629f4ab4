/*
 * End-to-end tests of signing in and out, the sensor list and the server's translations against a
 * local test server, with every step run through bound commands on the UI thread. The app's
 * objects live on across starts in one process, so Start signs out and clears the sensors after
 * each launch and Dispose does the same after each test; no test inherits a login or a list.
 * OpenLoginDialog, LogIn and SetLanguage each await Phone.Settle after posting their work, and
 * tests then poll with Phone.WaitFor for loads that run in the background. Alerts counts matching
 * messages, so a test compares with a count taken before its action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.StandIn;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Simplex.Common.Interfaces.Services.Data;
using Simplex.Mobile;
using Simplex.Mobile.ViewModels;
using Simplex.Mobile.ViewModels.Dialogs;
using Simplex.Mobile.ViewModels.Menu;
using Xamarin.Forms;
using Xunit;

namespace Simplex.Tests
{
    /// <summary>
    /// Log in and out, the sensor list and the server's translations (J04-J07, J41), with the program started as the
    /// launcher starts it against the server stand-in, driven through the views' bound commands.
    /// </summary>
    public class Issue7_LoginAndListTests : IDisposable
    {
        /// <summary>
        /// The text of the alert shown when the server refuses the token.
        /// </summary>
        private const string Refused = "You are not logged in or do not have the rights for this.";

        [Fact]
        public async Task J04_LogIn_ClosesTheDialog_AndFillsTheList()
        {
            using var server = new ServerStandIn();
            var home = Start(server.Address);

            var dialog = await OpenLoginDialog();
            await LogIn(dialog, "admin", "admin123");

            // Both the five sensors and the Admin role must appear within 20 seconds.
            Assert.True(await Phone.WaitFor(() => home.Sensors.Count == 5 && home.CurrentUserRole == "Admin", 20000));
            // The login dialog must no longer be on the popup stack.
            Assert.DoesNotContain(PopupNavigation.Instance.PopupStack, p => p.BindingContext == dialog);
            Assert.Equal("Bearer", PhoneApp.Resolve<AppSettings>().TokenType);
        }

        [Fact]
        public async Task J04_AnEmptyFieldSendsNothing_AndAWrongPasswordShowsTheFailure()
        {
            using var server = new ServerStandIn();
            Start(server.Address);
            var dialog = await OpenLoginDialog();

            // With a null password the failure flag is already set once the command has run, and
            // no token is stored.
            await LogIn(dialog, "admin", null);
            Assert.True(dialog.LoginFailed);
            Assert.Null(PhoneApp.Resolve<AppSettings>().Token);

            await LogIn(dialog, "admin", "wrong");
            // A wrong password fails only after the server answers, hence the wait; the dialog
            // stays on top.
            Assert.True(await Phone.WaitFor(() => dialog.LoginFailed));
            Assert.Same(dialog, PopupNavigation.Instance.PopupStack.Last().BindingContext);
            Assert.Null(PhoneApp.Resolve<AppSettings>().Token);
        }

        [Fact]
        public async Task J05_LogOut_EmptiesTheList_AndTheTitlesName_AndTheNextLoginFillsItAgain()
        {
            using var server = new ServerStandIn();
            var home = Start(server.Address);
            await LogIn(await OpenLoginDialog(), "viewer", "viewer123");
            Assert.True(await Phone.WaitFor(() => home.Sensors.Count == 5 && TitleUser() == "Vera Viewer", 20000));

            // Reopening the dialog while signed in shows its logged-in state, from which logout
            // runs.
            var dialog = await OpenLoginDialog();
            Assert.True(dialog.LoggedIn);
            await Phone.OnUi(() => dialog.AppCommands.LogoutCommand.Execute(dialog));
            await Phone.Settle();

            // Logout empties both the home list and the model controller's list, clears the token
            // and role, and resets the title's name.
            Assert.Empty(home.Sensors);
            Assert.Empty(PhoneApp.Resolve<ModelController>().Sensors);
            Assert.DoesNotContain(PopupNavigation.Instance.PopupStack, p => p.BindingContext == dialog);
            Assert.Null(PhoneApp.Resolve<AppSettings>().Token);
            Assert.Null(home.CurrentUserRole);
            Assert.Equal("Not logged in", TitleUser());

            // A fresh login afterwards must fill the list again.
            await LogIn(await OpenLoginDialog(), "viewer", "viewer123");
            Assert.True(await Phone.WaitFor(() => home.Sensors.Count == 5, 20000));
        }

        [Fact]
        public async Task J06_TheListLoads_WithDatabaseTypesAndModules_AndARefreshWithTheServerDown_ShowsTheAlert()
        {
            HomeViewModel home;
            // The server is disposed when this block ends, so the refresh below has no server.
            using (var server = new ServerStandIn())
            {
                home = Start(server.Address);
                await LogIn(await OpenLoginDialog(), "editor", "editor123");
                Assert.True(await Phone.WaitFor(() => home.Sensors.Count == 5, 20000));
                await Phone.Settle();

                Assert.Equal("Test bench A", home.SelectedDatabase);
                var gauge = home.Sensors.First(s => s.SignalName == "SG_Beam_01");
                Assert.Equal("µm/m", gauge.SecondaryUnit);
                // The gauge lists these modules in this order.
                Assert.Equal(new[] { "Bridge amplifier BA-4", "Data recorder system DR-1", "Universal amplifier UA-8" }, gauge.CompatibleModules);
                // The sensor named LC_Press_Old must not be in the list.
                Assert.DoesNotContain(home.Sensors, s => s.SignalName == "LC_Press_Old");
            }

            // A baseline, so only an alert raised by this refresh counts.
            var alerts = Alerts("The sensor data could not be updated.");
            // IsRefreshing is set before the command, as a pull-to-refresh sets it.
            await Phone.OnUi(() => { home.IsRefreshing = true; home.RefreshCommand.Execute(null); });
            Assert.True(await Phone.WaitFor(() => Alerts("The sensor data could not be updated.") > alerts, 30000));
            Phone.Answer("OK");
            Assert.True(await Phone.WaitFor(() => !home.IsRefreshing && !home.IsBusy));
            // A failed refresh keeps the five sensors it already had.
            Assert.Equal(5, home.Sensors.Count);
        }

        [Fact]
        public async Task J07_ServerTranslations_AreUsedInTheList_AfterLogin_AndAfterAChangeOfLanguage()
        {
            using var server = new ServerStandIn();
            var home = Start(server.Address);
            await LogIn(await OpenLoginDialog(), "viewer", "viewer123");
            Assert.True(await Phone.WaitFor(() => home.Sensors.Count == 5, 20000));
            // The filter's first word is what is translated.
            Assert.Equal("Lowpass", home.Sensors.First(s => s.SignalName == "SG_Beam_01").FilterType);

            var languages = PhoneApp.Resolve<LanguageMenuViewModel>();
            // The finally block puts the language back to English even when an assertion fails,
            // since the setting outlives the test in this process.
            try
            {
                await SetLanguage(languages, "de");
                Assert.True(await Phone.WaitFor(() => home.Sensors.Any(s => s.SensorType == "Dehnungsmessstreifen"), 20000));
                await Phone.Settle();
                var gauge = home.Sensors.First(s => s.SignalName == "SG_Beam_01");
                // The tuple compares all three translated fields in one assertion.
                Assert.Equal(("Spannung", "Tiefpass", "µm/m"), (gauge.SignalType, gauge.FilterType, gauge.SecondaryUnit));
            }
            finally
            {
                await SetLanguage(languages, "en");
            }
            Assert.True(await Phone.WaitFor(() => home.Sensors.Any(s => s.SensorType == "Strain gauge"), 20000));
        }

        [Fact]
        public async Task J04_TheStoredTokenPair_SignsInAtTheNextStart_AndFillsTheList()
        {
            using var server = new ServerStandIn();
            Start(server.Address);
            // The token comes from the password grant, without the app.
            var token = await SignInInTheBrowser(server, "editor", "editor123");
            var storage = System.IO.Directory.CreateTempSubdirectory("simplex-phone").FullName;
            // The settings file holds the address, the token and its type, so the next launch can
            // sign in from it alone.
            System.IO.File.WriteAllText(System.IO.Path.Combine(storage, "AppSettings.xml"), "<AppSettings><WebServiceAddressString>" +
                server.Address + $"</WebServiceAddressString><Token>{token}</Token><TokenType>Bearer</TokenType></AppSettings>");

            // Launch reads the settings from this storage folder and signs in with the stored
            // token.
            Launcher.Program.Launch(storage);

            var home = PhoneApp.Resolve<HomeViewModel>();
            Assert.True(await Phone.WaitFor(() => home.Sensors.Count == 5 && home.CurrentUserRole == "Editor", 20000));
        }

        [Fact]
        public async Task J41_TheTokenOfASignInRedirect_LogsIn_AndFillsTheList()
        {
            using var server = new ServerStandIn();
            var home = Start(server.Address);
            var token = await SignInInTheBrowser(server, "editor", "editor123");

            // The redirect URL carries the token in its access_token and token_type query
            // parameters.
            await Phone.OnUi(() => AuthenticationHelper.ObtainTokenFromUrlAndLogin(
                $"imcauth://com.zalvero.simplex.mobile?access_token={token}&token_type=Bearer"));

            Assert.True(await Phone.WaitFor(() => home.Sensors.Count == 5 && home.CurrentUserRole == "Editor", 20000));
            Assert.Equal(token, PhoneApp.Resolve<AppSettings>().Token);
        }

        [Fact]
        public async Task FirstLoad_WithATokenTheServerRefuses_ShowsTheRightsAlert_AndWithTheServerDown_TheLoadAlert()
        {
            HomeViewModel home;
            // The baseline is taken before the server starts.
            var failed = Alerts("The sensor data could not be loaded.");
            using (var server = new ServerStandIn())
            {
                home = Start(server.Address);
                // The server refuses this token, so the first load ends with the rights alert.
                await Phone.OnUi(() => AuthenticationHelper.ObtainTokenFromUrlAndLogin("imcauth://com.zalvero.simplex.mobile?access_token=expired&token_type=Bearer"));
                var refused = Alerts(Refused);

                await Phone.OnUi(() => home.RefreshCommand.Execute(null));
                Assert.True(await Phone.WaitFor(() => Alerts(Refused) > refused));
                Phone.Answer("OK");
            }

            // The server is disposed now, so this load fails with the load alert.
            await Phone.OnUi(() => home.RefreshCommand.Execute(null));
            Assert.True(await Phone.WaitFor(() => Alerts("The sensor data could not be loaded.") > failed, 30000));
            Phone.Answer("OK");
            Assert.Empty(home.Sensors);
            // A failed first load leaves the selected database as an empty string, not null.
            Assert.Equal(string.Empty, home.SelectedDatabase);
        }

        /// <summary>
        /// Runs after every test, so the next one starts signed out with no sensors.
        /// </summary>
        public void Dispose() => SignOut();

        /// <summary>Starts the program as the launcher does. A relaunch in this process keeps the app's objects (as
        /// Android does when it recreates the activity of a living process), so the phone is first put back to a
        /// new process's state: signed out, no sensors held.</summary>
        private static HomeViewModel Start(string address)
        {
            PhoneApp.Start(address);
            // Signing out after the start brings back a new process's state, as the summary
            // describes.
            SignOut();
            return PhoneApp.Resolve<HomeViewModel>();
        }

        private static void SignOut()
        {
            // Blocks until the posted work has run, because Start and Dispose are synchronous.
            Phone.OnUi(async () =>
            {
                await PhoneApp.Resolve<IAuthenticationService>().Logout();
                PhoneApp.Resolve<ModelController>().Sensors.Clear();
                PhoneApp.Resolve<HomeViewModel>().ClearSensors();
            }).Wait();
            Phone.Settle().Wait();
        }

        /// <summary>The first label of Home's title bar: the signed-in user's name.</summary>
        private static string TitleUser() =>
            NavigationPage.GetTitleView(((NavigationPage)((MasterDetailPage)Application.Current.MainPage).Detail).CurrentPage)
                .Descendants().OfType<Label>().First().Text;

        private static async Task<LoginDialogViewModel> OpenLoginDialog()
        {
            await Phone.OnUi(() => PhoneApp.Resolve<AppCommands>().OpenLoginDialogCommand.Execute(null));
            await Phone.Settle();
            // The login dialog is the newest popup, so it is the last on the stack.
            return (LoginDialogViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext;
        }

        private static async Task LogIn(LoginDialogViewModel dialog, string login, string password)
        {
            await Phone.OnUi(() =>
            {
                dialog.Login = login;
                dialog.Password = password;
                // The login command takes the dialog itself as its parameter.
                dialog.AppCommands.LoginCommand.Execute(dialog);
            });
            await Phone.Settle();
        }

        private static async Task SetLanguage(LanguageMenuViewModel languages, string name)
        {
            // Picks the culture by its name; First throws if the menu does not offer it.
            await Phone.OnUi(() => languages.SetLanguageCommand.Execute(languages.Languages.First(l => l.Culture.Name == name).Culture));
            await Phone.Settle();
        }

        /// <summary>The browser's sign-in page: the server hands out a token for the user's password.</summary>
        private static async Task<string> SignInInTheBrowser(ServerStandIn server, string login, string password)
        {
            using var http = new HttpClient();
            // A password grant to the server's token endpoint, sent as form fields.
            var reply = await http.PostAsync(server.Address + "/identity/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
                { ["grant_type"] = "password", ["username"] = login, ["password"] = password }));
            // The token is read from the access_token field of the JSON reply.
            return (string)JObject.Parse(await reply.Content.ReadAsStringAsync())["access_token"];
        }

        private static int Alerts(string message)
        {
            // Counts matching alerts under the list's lock.
            lock (Phone.Alerts) return Phone.Alerts.Count(a => a.Contains(message));
        }
    }
}
