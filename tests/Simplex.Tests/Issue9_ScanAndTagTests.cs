/*
 * Each test starts the program from a fresh settings file, signs in through the login dialog's
 * view model and pulls the list down to reload it. It then presses the scan icon through its
 * effect commands, or shows codes and tags with Program.Send lines such as "code …" and "tag …".
 * Results are read from the popup stack, the Home view model, the alerts, the server's printed
 * lines, and the sensor as the server's GetAll returns it. Phone.Alerts and server.Lines are
 * shared with other threads and are read only under their locks. DisposeAsync closes dialogs, sets
 * scanning back to RFID and logs out before the next start, which runs in the same process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.StandIn;
using FFImageLoading.Svg.Forms;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Simplex.Common.Interfaces.Enums;
using Simplex.Mobile;
using Simplex.Mobile.Resources;
using Simplex.Mobile.Staff.Effects;
using Simplex.Mobile.ViewModels;
using Simplex.Mobile.ViewModels.Dialogs;
using Simplex.Mobile.Views.Pages.Dialogs;
using Simplex.Mobile.Views.Regions;
using Xamarin.Forms;
using Xunit;
using static Simplex.Common.Web.Infrastructure.API.WebApi;
using Program = Launcher.Program;

namespace Simplex.Tests
{
    /// <summary>
    /// Scanning and tags (J13, J14, J17-J21): the program started as the launcher starts it, signed in to the server
    /// stand-in, a code shown to the camera or a tag held to the phone, the views' gestures and buttons.
    /// </summary>
    public class Issue9_ScanAndTagTests : IAsyncLifetime
    {
        /// <summary>
        /// Nothing to prepare here, because every test signs in through SignedIn or Selected.
        /// </summary>
        public Task InitializeAsync() => Task.CompletedTask;

        /// <summary>The user leaves the phone as found: dialogs closed, RFID scanning, signed out (list and selection
        /// emptied), since the next start runs in the same process.</summary>
        public async Task DisposeAsync()
        {
            await PopupNavigation.Instance.PopAllAsync();
            var home = PhoneApp.Resolve<HomeViewModel>();
            // RFID scanning is restored to match what SignedIn writes into the next test's
            // settings.
            await Phone.OnUi(() => home.SearchBarViewModel.SetScanMethod(ScanMethod.Rfid));
            await Phone.OnUi(() => home.AppCommands.LogoutCommand.Execute(null));
            await Phone.Settle();
        }

        [Fact]
        public async Task J13_ACodeShownToTheCamera_IsPublished_AndFiltersTheList()
        {
            using var server = new ServerStandIn();
            var home = await SignedIn(server);
            await Phone.OnUi(() => home.SearchBarViewModel.SetScanMethod(ScanMethod.Barcode));
            await Press();
            // In barcode mode, a short press opens the camera dialog, and it is the only popup.
            Assert.IsType<BarScannerDialog>(Assert.Single(PopupNavigation.Instance.PopupStack));

            await Program.Send("code QR-0002");
            // The recognized code becomes the scan value and filters the list to the one sensor
            // carrying it, which is selected.
            Assert.True(await Phone.WaitFor(() => home.SearchBarViewModel.ScanValue == "QR-0002" && home.Sensors.Count == 1));
            Assert.Equal("TC_Oven_01", home.SelectedSensor.SignalName);
            // The camera dialog closes itself once a code has been read.
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            // The server prints a notify event naming the code and the signed-in user, and Printed
            // waits for that line.
            Assert.True(await Printed(server, "event sensors.qrcoderecognized.notify: QR-0002 (from editor)"));
        }

        [Fact]
        public async Task TheScanner_ClosesAfter30sWithNoCode_WithTheWrongTagAlert()
        {
            using var server = new ServerStandIn();
            var home = await SignedIn(server);
            await Phone.OnUi(() => home.SearchBarViewModel.SetScanMethod(ScanMethod.Barcode));
            await Press();
            // The timeout of 40 seconds leaves room for the 30-second wait before the scanner
            // gives up.
            Assert.True(await Alerted("Warning | No tag was recognised. | OK", 40000));
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }

        [Fact]
        public async Task J14_ATagHeldInTheScanDialog_IsPublished_AndOffersToAddItOnce()
        {
            using var server = new ServerStandIn();
            var home = await Selected(server, "TC_Oven_01");
            await Press();
            var dialog = Assert.IsType<RfIdScannerDialog>(Assert.Single(PopupNavigation.Instance.PopupStack));
            // With NFC present and on, the scan dialog asks the user to hold a tag.
            Assert.Equal("Hold the tag to the phone.", ((RfIdScannerDialogViewModel)dialog.BindingContext).RfidMessage);

            await Program.Send("tag NFC-NEW-1");
            Assert.True(await Phone.WaitFor(() => PopupNavigation.Instance.PopupStack.Any(p => p is AddTagDialog)));
            // The test waits and settles before Single, so the stack is checked only after the
            // scan dialog has gone and the offer alone is left.
            await Task.Delay(600);
            await Phone.Settle();
            Assert.Equal("NFC-NEW-1", ((AddTagDialogViewModel)Assert.IsType<AddTagDialog>(Assert.Single(PopupNavigation.Instance.PopupStack)).BindingContext).TagValue);
            Assert.True(await Printed(server, "event sensors.rfidrecognized.notify: NFC-NEW-1 (from editor)"));
        }

        [Fact]
        public async Task J17_ALongPress_OffersBothMethods_TheChoiceIsSaved_AndTheIconFollows()
        {
            using var server = new ServerStandIn();
            await SignedIn(server);
            // A long press runs the LongPressedEffect command, which opens the dialog that offers
            // both scan methods.
            await Press(longPress: true);
            await Click("Search by QR code");

            Assert.True(await Phone.WaitFor(() => IconIs(SvgKeys.Qr_code_search)));
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            // The choice is applied to AppSettings at once, while the file write is polled because
            // Stored returns an empty string during a save.
            Assert.Equal(ScanMethod.Barcode, PhoneApp.Resolve<AppSettings>().ScanMethod);
            Assert.True(await Phone.WaitFor(() => Stored().Contains("<ScanMethod>Barcode</ScanMethod>")));

            await Press(longPress: true);
            await Click("Search by RFID tag");
            Assert.True(await Phone.WaitFor(() => IconIs(SvgKeys.RFID_search)));
        }

        [Fact]
        public async Task J18_AddTag_PutsTheTagInTheFirstFreeSlot_AndSavesTheSensorOnTheServer()
        {
            using var server = new ServerStandIn();
            var home = await Selected(server, "TC_Oven_01");
            await Offered("NFC-NEW-2");
            // The Add button's text holds a line break followed by the selected sensor's signal
            // name.
            await Click("Add tag\nto TC_Oven_01");

            // TC_Oven_01 already has QR-0002 in its first tag slot, so the new tag goes into slot
            // II, and the S tab is shown.
            Assert.True(await Phone.WaitFor(() => home.TagRFIDBarCodeII == "NFC-NEW-2" && home.SelectedPage == TabPageKind.S));
            // After adding, the scan value is set to the new tag, so the list is filtered to that
            // one sensor.
            Assert.True(await Phone.WaitFor(() => home.SearchBarViewModel.ScanValue == "NFC-NEW-2" && home.Sensors.Count == 1));
            // The server keeps a sensor's tags as one comma-joined string, first slot first.
            Assert.Equal("QR-0002,NFC-NEW-2", (string)(await OnServer(server, "TC_Oven_01"))["Tags"]);
        }

        [Fact]
        public async Task J19_TappingATag_OffersToRemoveIt_AndTheSensorIsSavedWithoutIt()
        {
            using var server = new ServerStandIn();
            var home = await Selected(server, "SG_Beam_01", tab: TabPageKind.S);
            await Tap("NFC-04A1B2C3");
            Assert.Equal("NFC-04A1B2C3", ((RemoveTagDialogViewModel)Assert.IsType<RemoveTagDialog>(Assert.Single(PopupNavigation.Instance.PopupStack)).BindingContext).TagValue);

            await Click("Remove tag");
            // SG_Beam_01 holds the NFC tag in its second slot, so removing it empties
            // TagRFIDBarCodeII and closes the dialog.
            Assert.True(await Phone.WaitFor(() => home.TagRFIDBarCodeII == string.Empty && PopupNavigation.Instance.PopupStack.Count == 0));
            // OnServerWhen polls because the save reaches the server after the dialog closes.
            Assert.True(await OnServerWhen(server, "SG_Beam_01", s => (string)s["Tags"] == "QR-0001"));
        }

        [Fact]
        public async Task J20_TappingTheTedsTag_OffersToRemoveIt_AndTheSensorIsSavedWithoutIt()
        {
            using var server = new ServerStandIn();
            var home = await Selected(server, "ACC_Axle_X", tab: TabPageKind.S);
            await Tap("TEDS-AC-3003");
            Assert.IsType<RemoveTagTedsDialog>(Assert.Single(PopupNavigation.Instance.PopupStack));

            await Click("Remove TEDS tag");
            Assert.True(await Phone.WaitFor(() => home.TagTeds == string.Empty));
            Assert.True(await OnServerWhen(server, "ACC_Axle_X", s => (string)s["TagTEDS"] == string.Empty));
        }

        [Fact]
        public async Task J21_DoubleTappingATag_RewritesItWithTheNextTagHeld()
        {
            using var server = new ServerStandIn();
            var home = await Selected(server, "SG_Beam_01", tab: TabPageKind.S);
            // The label has separate one-tap and two-tap recognizers; Tap fires the one needing
            // two taps, which opens the editor.
            await Tap("QR-0001", 2);
            var editor = (RfIdEditorDialogViewModel)Assert.IsType<RfIdEditorDialog>(Assert.Single(PopupNavigation.Instance.PopupStack)).BindingContext;
            Assert.Equal("QR-0001", editor.RfidValue);

            await Program.Send("tag NFC-REWRITTEN");
            Assert.True(await Phone.WaitFor(() => editor.RfidValue == "NFC-REWRITTEN"));
            await Click("Save");
            // The tag rewrites slot I, and a tappable label showing the new value appears.
            Assert.True(await Phone.WaitFor(() => home.TagRFIDBarCodeI == "NFC-REWRITTEN" && Text("NFC-REWRITTEN") != null));
        }

        [Fact]
        public async Task ScanDialog_SaysWhenNfcIsOffOrAbsent_AndCloses()
        {
            using var server = new ServerStandIn();
            await SignedIn(server);
            try
            {
                // Phone is shared by every test, so the finally block turns NFC back on and
                // present whatever fails.
                Phone.NfcEnabled = false;
                Assert.Equal("NFC is turned off. Turn it on in the settings of the phone.", await ScanMessage());
                Phone.NfcPresent = false;
                Assert.Equal("This phone does not support NFC.", await ScanMessage());
            }
            finally
            {
                Phone.NfcEnabled = Phone.NfcPresent = true;
            }
        }

        [Fact]
        public async Task AddingATag_IsRefusedForAViewer_WhenTheSensorHasItAlready_AndOffline()
        {
            using (var viewerServer = new ServerStandIn())
            {
                // The first server is signed into as a viewer, who may select a sensor but not
                // change it.
                var home = await Selected(viewerServer, "TC_Oven_01", "viewer");
                await Offered("NFC-NEW-3");
                await Click("Add tag\nto TC_Oven_01");
                Assert.True(await Alerted("Warning | You are not logged in or do not have the rights for this. | OK"));
                // A refused add leaves the second slot as it was.
                Assert.Equal(string.Empty, home.TagRFIDBarCodeII);
            }

            using (var server = new ServerStandIn())
            {
                var home = await Selected(server, "TC_Oven_01");
                await Offered("NFC-NEW-4");
                // The tag reaches the sensor while the offer is open (as an earlier offer's Add puts it there).
                await Phone.OnUi(() => home.TagRFIDBarCodeII = "NFC-NEW-4");
                await Click("Add tag\nto TC_Oven_01");
                Assert.True(await Alerted("Warning | The sensor already has this tag. | OK"));
                // A new offer is opened while this server still runs; leaving the using block
                // stops the server, so the next click cannot reach it.
                await Offered("NFC-NEW-5");
            }
            await Click("Add tag\nto TC_Oven_01");
            // The connection probe is tried four times (waits of 2, 4 and 8 s) before the app gives up.
            Assert.True(await Alerted("Warning | There is no connection to the server.\nThe sensor data could not be updated. | OK", 30000));
        }

        // ---- the user's steps ----

        /// <summary>Started signed out on a fresh storage (English, RFID scanning), signed in through the login dialog,
        /// the list loaded anew from the server (a start in a process that still runs keeps the earlier list a while).</summary>
        private static async Task<HomeViewModel> SignedIn(ServerStandIn server, string user = "editor")
        {
            var storage = Directory.CreateTempSubdirectory("simplex-phone").FullName;
            // The Token and TokenType elements are empty, so the app starts signed out, with RFID
            // scanning and this server's address.
            File.WriteAllText(Path.Combine(storage, "AppSettings.xml"), "<AppSettings><Language>en</Language><ScanMethod>Rfid</ScanMethod>" +
                $"<WebServiceAddressString>{server.Address}</WebServiceAddressString><Token></Token><TokenType></TokenType></AppSettings>");
            Program.Launch(storage);
            await Program.Send("code");
            // Earlier alerts are dropped so that Alerted matches only this test's messages.
            lock (Phone.Alerts) Phone.Alerts.Clear();
            var home = PhoneApp.Resolve<HomeViewModel>();
            // The current list is kept so the wait below can tell a fresh load from the earlier
            // start's list.
            var earlier = home.Sensors.ToList();
            // The scan value is cleared so that no filter left from a previous test narrows the
            // new list.
            await Phone.OnUi(() => home.SearchBarViewModel.ScanValue = string.Empty);
            await Phone.OnUi(() => home.AppCommands.OpenLoginDialogCommand.Execute(null));
            Assert.True(await Phone.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 1));
            var login = (LoginDialogViewModel)PopupNavigation.Instance.PopupStack[0].BindingContext;
            // Every test account's password is its user name followed by "123", for example
            // "editor123".
            await Phone.OnUi(() => { login.Login = user; login.Password = user + "123"; login.AppCommands.LoginCommand.Execute(login); });
            // Signing in is complete once the login popup has closed and a role is set.
            Assert.True(await Phone.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0 && home.CurrentUserRole != null));
            // The user pulls the list down, in case an earlier start's load still runs.
            await Phone.OnUi(() => home.RefreshCommand.Execute(null));
            // A list still holding any object of the earlier list counts as not reloaded yet; the
            // wait allows up to 30 seconds.
            Assert.True(await Phone.WaitFor(() => home.Sensors.Count > 0 && !home.Sensors.Intersect(earlier).Any(), 30000));
            await Phone.OnUi(() => PhoneApp.Resolve<TabBarRegion>().SelectedPage = TabPageKind.Main);
            await Phone.Settle();
            return home;
        }

        /// <summary>Signed in and the sensor selected in the list; with <paramref name="tab"/>, that tab shown.</summary>
        private static async Task<HomeViewModel> Selected(ServerStandIn server, string signalName, string user = "editor", TabPageKind tab = TabPageKind.Main)
        {
            var home = await SignedIn(server, user);
            // Single fails unless exactly one loaded sensor has the signal name.
            await Phone.OnUi(() => home.SelectedSensor = home.Sensors.Single(s => s.SignalName == signalName));
            await Phone.OnUi(() => PhoneApp.Resolve<TabBarRegion>().SelectedPage = tab);
            await Phone.Settle();
            return home;
        }

        /// <summary>A tag that no sensor has, read in the scan dialog: the add-tag dialog opens.</summary>
        private static async Task Offered(string tag)
        {
            await Press();
            await Program.Send("tag " + tag);
            Assert.True(await Phone.WaitFor(() => PopupNavigation.Instance.PopupStack.Any(p => p is AddTagDialog)));
        }

        private static async Task<string> ScanMessage()
        {
            await Press();
            // The message is read while the dialog is open, then Back closes it, and the test
            // waits until no popup remains.
            var message = ((RfIdScannerDialogViewModel)Assert.IsType<RfIdScannerDialog>(Assert.Single(PopupNavigation.Instance.PopupStack)).BindingContext).RfidMessage;
            await Phone.Back();
            Assert.True(await Phone.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0));
            return message;
        }

        /// <summary>A short or long press on the scan icon: its effect runs the command bound to it.</summary>
        private static async Task Press(bool longPress = false)
        {
            await Phone.OnUi(() =>
            {
                var icon = ScanIcon();
                // The effects keep their command and parameter as attached properties on the icon,
                // so running them here does what the press gesture would.
                var command = (ICommand)icon.GetValue(longPress ? LongPressedEffect.CommandProperty : ShortPressedEffect.CommandProperty);
                command.Execute(icon.GetValue(longPress ? LongPressedEffect.CommandParameterProperty : ShortPressedEffect.CommandParameterProperty));
            });
            await Phone.Settle();
        }

        private static async Task Tap(string text, int taps = 1)
        {
            await Phone.OnUi(() =>
            {
                var label = Text(text);
                // Single requires exactly one recognizer with the requested tap count on the
                // label.
                label.GestureRecognizers.OfType<TapGestureRecognizer>().Single(g => g.NumberOfTapsRequired == taps).SendTapped(label);
            });
            await Phone.Settle();
        }

        /// <summary>The user presses a button of the dialog on top.</summary>
        private static async Task Click(string text)
        {
            // Only the topmost popup is searched, and exactly one enabled button with this exact
            // text must be in it.
            await Phone.OnUi(() => All(PopupNavigation.Instance.PopupStack.Last()).OfType<Button>().Single(b => b.Text == text && b.IsEnabled).SendClicked());
            await Phone.Settle();
        }

        // ---- what the user and the server see ----

        private static IEnumerable<Element> All(Element e) => new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(All));

        /// <summary>
        /// The scan icon is the only SvgCachedImage in the app that carries a short-press command.
        /// </summary>
        private static SvgCachedImage ScanIcon() => All(Application.Current.MainPage).OfType<SvgCachedImage>().Single(i => ShortPressedEffect.GetCommand(i) != null);

        /// <summary>
        /// The icon matches when its source is a UriImageSource whose original string equals the
        /// SvgKeys entry.
        /// </summary>
        private static bool IconIs(string svg) => ScanIcon().Source is UriImageSource u && u.Uri.OriginalString == svg;

        /// <summary>
        /// Only labels with gesture recognizers count, so plain text with the same value is
        /// skipped; null if none shows.
        /// </summary>
        private static Label Text(string text) => All(Application.Current.MainPage).OfType<Label>().FirstOrDefault(l => l.Text == text && l.GestureRecognizers.Count > 0);

        /// <summary>Waits for the alert; the user reads it and presses OK.</summary>
        private static async Task<bool> Alerted(string alert, int timeoutMs = 10000)
        {
            var shown = await Phone.WaitFor(() => { lock (Phone.Alerts) return Phone.Alerts.Contains(alert); }, timeoutMs);
            // OK is answered even when the alert never came, and the caller asserts on the
            // returned flag.
            Phone.Answer("OK");
            await Phone.Settle();
            return shown;
        }

        /// <summary>The stored settings, or nothing while a save is writing them.</summary>
        private static string Stored()
        {
            try
            {
                // The file is read from the storage folder the running app uses, not the one this
                // test created.
                return File.ReadAllText(Path.Combine(Phone.StorageFolder, "AppSettings.xml"));
            }
            catch (IOException)
            {
                // A read that collides with the app's save returns an empty string, so polling
                // callers simply try again.
                return string.Empty;
            }
        }

        /// <summary>
        /// The server's printed lines are matched whole under its lock until the line shows up or
        /// WaitFor times out.
        /// </summary>
        private static Task<bool> Printed(ServerStandIn server, string line) => Phone.WaitFor(() => { lock (server.Lines) return server.Lines.Contains(line); });

        private static async Task<bool> OnServerWhen(ServerStandIn server, string signalName, Func<JToken, bool> condition)
        {
            // The delay sits in the loop's iterator, so it runs after every failed check: up to
            // 100 checks about 100 milliseconds apart.
            for (var i = 0; i < 100; i++, await Task.Delay(100))
                if (condition(await OnServer(server, signalName))) return true;
            return false;
        }

        /// <summary>The sensor as the server's GetAll gives it now.</summary>
        private static async Task<JToken> OnServer(ServerStandIn server, string signalName)
        {
            using var http = new HttpClient { BaseAddress = new Uri(server.Address) };
            // The request uses the token the app stored at sign-in, so the server answers as the
            // same user.
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", PhoneApp.Resolve<AppSettings>().Token);
            // The sensors come back in the response's "object" member; Single fails unless exactly
            // one has the signal name.
            var all = JObject.Parse(await http.GetStringAsync(SensorSourceApiController.GetAll()))["object"];
            return all.Single(s => (string)s["SignalName"] == signalName);
        }
    }
}
