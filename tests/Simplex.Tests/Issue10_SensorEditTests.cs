/*
 * Drives the app's P tab through its real Xamarin.Forms controls to test a sensor's signal name,
 * comments and picture. Every test starts a server, signs in, selects a sensor and opens the P
 * tab. Actions then run on the UI thread through Phone.OnUi, followed by Phone.Settle. Results are
 * checked twice: once in the controls, and once on the server through admin HTTP calls that bypass
 * the app. The app's objects live for the whole test process, so Dispose resets them, and SignIn
 * calls Dispose as well. Alert answers are queued in Phone.Answers before the action that raises
 * the alert, and shown alerts are recorded in Phone.Alerts as "title | message | buttons".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using FFImageLoading.Forms;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Simplex.Common.Interfaces.Enums;
using Simplex.Common.Interfaces.Services.Data;
using Simplex.Mobile;
using Simplex.Mobile.Staff.Converters;
using Simplex.Mobile.ViewModels;
using Simplex.Mobile.ViewModels.Dialogs;
using Simplex.Mobile.Views;
using Simplex.Mobile.Views.Pages.Controls;
using Simplex.Mobile.Views.Pages.Dialogs;
using Simplex.Mobile.Views.Pages.SimpPages;
using Simplex.Mobile.Views.Regions;
using Xamarin.Forms;
using Xunit;
using static Simplex.Common.Web.Infrastructure.API.WebApi;

namespace Simplex.Tests
{
    /// <summary>The P tab's jobs (J22-J27): a sensor's signal name, comments and picture, against the server stand-in.</summary>
    public class Issue10_SensorEditTests : IDisposable
    {
        /// <summary>
        /// Sensor ids in the server's data. Beam starts with signal name SG_Beam_01, first comment
        /// "Beam top" and a picture; Oven is the sensor that gets new pictures.
        /// </summary>
        private const string Beam = "11111111-0000-4000-8000-000000000001", Oven = "11111111-0000-4000-8000-000000000002";

        [Fact]
        public async Task J22_EditedNameAndComment_AreCleanedCheckedAndSaved()
        {
            using var server = new ServerStandIn();
            var page = await OpenPTab(server, "editor", Beam);
            // Names are normalized on save, turning spaces and dots into underscores: "SG Beam
            // 01.top" is stored and shown as SG_Beam_01_top.
            await Type(page, "SignalName", "SG Beam 01.top");
            await Type(page, "Comment1", "Top flange");
            await Click(page, "OK");

            var sensor = await Sensor(server, Beam);
            Assert.Equal("SG_Beam_01_top", (string)sensor["SignalName"]);
            Assert.Equal("Top flange", (string)sensor["TestObjectCommentI"]);
            Assert.Equal("SG_Beam_01_top", Editor(page, "SignalName").Text);
            // A successful save also leaves edit mode.
            Assert.False(PhoneApp.Resolve<HomeViewModel>().EditMode);
        }

        [Fact]
        public async Task J23_SelectingASensor_ShowsItsHeaderAndPicture_AndEnablesThePictureButtonsForAnEditor()
        {
            using var server = new ServerStandIn();
            var page = await OpenPTab(server, "editor", Beam);
            // Header labels are read by position in the info view: index 1 must read SG-1001 and
            // index 5 the signal name, so a layout change in that view shifts these indexes.
            var header = page.FindByName<SensorCommonInfoView>("CommonInfoView").Descendants().OfType<Label>().Select(l => l.Text).ToList();
            Assert.Equal(new[] { "SG-1001", "SG_Beam_01" }, new[] { header[1], header[5] });
            Assert.Equal(await Picture(server, Beam), await Shown(page));
            // For an editor, all three picture buttons are enabled.
            Assert.All(new[] { "AddPictureFrame", "SelectPictureFrame", "DeletePictureFrame" }, f => Assert.True(page.FindByName<Frame>(f).IsEnabled));
        }

        [Fact]
        public async Task J24_PhotoTaken_IsUploadedAndShown()
        {
            using var server = new ServerStandIn();
            var page = await OpenPTab(server, "editor", Oven);
            // The camera returns this file; after the tap, the same bytes must come back from both
            // the server and the image shown.
            Phone.CameraPhotoPath = Photo(7);
            await Tap(page.FindByName<Frame>("AddPictureFrame"));

            Assert.Equal(File.ReadAllBytes(Phone.CameraPhotoPath), await Picture(server, Oven));
            Assert.Equal(File.ReadAllBytes(Phone.CameraPhotoPath), await Shown(page));
        }

        [Fact]
        public async Task J25_PictureFromTheGallery_IsUploadedAndShown()
        {
            using var server = new ServerStandIn();
            var page = await OpenPTab(server, "editor", Oven);
            Phone.GalleryPhotoPath = Photo(5);
            await Tap(page.FindByName<Frame>("SelectPictureFrame"));

            Assert.Equal(File.ReadAllBytes(Phone.GalleryPhotoPath), await Picture(server, Oven));
            Assert.Equal(File.ReadAllBytes(Phone.GalleryPhotoPath), await Shown(page));
        }

        [Fact]
        public async Task J26_PictureDeletedAfterYes_IsGoneOnTheServerAndTheTab()
        {
            using var server = new ServerStandIn();
            var page = await OpenPTab(server, "editor", Beam);
            // The answer is queued before the tap so the delete confirmation is answered "Yes".
            Phone.Answers.Enqueue("Yes");
            await Tap(page.FindByName<Frame>("DeletePictureFrame"));

            // The recorded alert lists its title, its message and its buttons, comma-separated.
            Assert.Contains("Confirmation | Do you want to delete the picture? | Yes, Cancel", Phone.Alerts);
            Assert.Null(await Picture(server, Beam));
            Assert.Null(await Shown(page));
        }

        [Fact]
        public async Task J27_TapOnThePicture_OpensItLargeFromTheServer_ToZoomByPinching()
        {
            using var server = new ServerStandIn();
            var page = await OpenPTab(server, "editor", Beam);
            await Tap(page.FindByName<CachedImage>("SensorImage"));

            // The large picture opens as the top popup, and its bytes are fetched again from the
            // server.
            var dialog = Assert.IsType<LargeImageDialog>(PopupNavigation.Instance.PopupStack.Last());
            Assert.Equal(await Picture(server, Beam), await Bytes(((LargeImageDialogViewModel)dialog.BindingContext).LargeImage));
            var image = dialog.FindByName<Image>("SensorImage");
            // The pinch recognizer sits on the image's parent, so the gesture is sent there and
            // read back from the image.
            await Phone.OnUi(() =>
            {
                var pinch = (IPinchGestureController)((View)image.Parent).GestureRecognizers.OfType<PinchGestureRecognizer>().Single();
                pinch.SendPinchStarted(image.Parent, new Point(0.3, 0.6));
                pinch.SendPinch(image.Parent, 2.5, new Point(0.3, 0.6));
                pinch.SendPinchEnded(image.Parent);
            });
            // A pinch of 2.5 around (0.3, 0.6) must leave Scale at 2.5 and the anchor at that same
            // point.
            Assert.Equal((2.5, 0.3, 0.6), (image.Scale, image.AnchorX, image.AnchorY));
        }

        [Fact]
        public async Task TakenNameOrCancel_RevertAllFields_AndSaveNothing()
        {
            using var server = new ServerStandIn();
            var page = await OpenPTab(server, "editor", Beam);
            // "tc oven 01" normalizes to tc_oven_01, a name already in use, so the save is refused
            // with a warning that the queued OK closes.
            await Type(page, "SignalName", "tc oven 01");
            await Type(page, "Comment2", "Web");
            Phone.Answers.Enqueue("OK");
            await Click(page, "OK");
            Assert.Contains("Warning | This signal name is already in use:" + Environment.NewLine + "tc_oven_01 | OK", Phone.Alerts);

            // Cancel reverts every field to the stored values, including the earlier refused
            // edits.
            await Type(page, "Comment3", "Flange");
            await Click(page, "Cancel");
            Assert.Equal(new[] { "SG_Beam_01", "Beam top", "", "" }, new[] { "SignalName", "Comment1", "Comment2", "Comment3" }.Select(f => Editor(page, f).Text));
            var sensor = await Sensor(server, Beam);
            Assert.Equal("SG_Beam_01", (string)sensor["SignalName"]);
            // The second comment stays empty on the server, so the refused save stored nothing.
            Assert.Equal("", (string)sensor["TestObjectCommentII"]);
        }

        [Fact]
        public async Task AViewer_GetsThePictureButtonsOff_AndAnEditRefusedAndReverted()
        {
            using var server = new ServerStandIn();
            // For a viewer, the picture buttons are disabled.
            var page = await OpenPTab(server, "viewer", Beam);
            Assert.All(new[] { "AddPictureFrame", "SelectPictureFrame", "DeletePictureFrame" }, f => Assert.False(page.FindByName<Frame>(f).IsEnabled));

            await Type(page, "Comment1", "Top flange");
            Phone.Answers.Enqueue("OK");
            await Click(page, "OK");
            // The viewer's save is refused with a rights warning, and the field goes back to the
            // stored comment.
            Assert.Contains("Warning | You are not logged in or do not have the rights for this. | OK", Phone.Alerts);
            Assert.Equal(new[] { "SG_Beam_01", "Beam top" }, new[] { Editor(page, "SignalName").Text, Editor(page, "Comment1").Text });
            Assert.Equal("Beam top", (string)(await Sensor(server, Beam))["TestObjectCommentI"]);
        }

        [Fact]
        public async Task DeleteCancelled_OrPickNotSupported_LeaveThePicture()
        {
            using var server = new ServerStandIn();
            var page = await OpenPTab(server, "editor", Beam);
            var picture = await Picture(server, Beam);
            // "Cancel" on the delete confirmation keeps the picture.
            Phone.Answers.Enqueue("Cancel");
            await Tap(page.FindByName<Frame>("DeletePictureFrame"));

            // With picking unsupported, the gallery tap shows a warning instead of uploading; the
            // finally block restores the flag because Phone is shared by later tests.
            Phone.PickPhotoSupported = false;
            Phone.GalleryPhotoPath = Photo(3);
            Phone.Answers.Enqueue("OK");
            try
            {
                await Tap(page.FindByName<Frame>("SelectPictureFrame"));
            }
            finally
            {
                Phone.PickPhotoSupported = true;
            }
            Assert.Contains("Warning | Selecting a picture is not permitted. | OK", Phone.Alerts);
            Assert.Equal(picture, await Picture(server, Beam));
            Assert.Equal(picture, await Shown(page));
            // The select button stays enabled after the refusal.
            Assert.True(page.FindByName<Frame>("SelectPictureFrame").IsEnabled);
        }

        [Fact]
        public async Task PictureChangesTheServerRefuses_ShowTheirAlerts_AndKeepThePicture()
        {
            using var server = new ServerStandIn();
            var page = await OpenPTab(server, "editor", Beam);
            var picture = await Picture(server, Beam);
            // An invalid token makes the server refuse both the upload and the delete. The queue
            // holds OK for the upload warning, then Yes for the confirmation and OK for the delete
            // warning.
            PhoneApp.Resolve<AppSettings>().Token = "ended-session";
            Phone.CameraPhotoPath = Photo(9);
            Phone.Answers.Enqueue("OK");
            await Tap(page.FindByName<Frame>("AddPictureFrame"));
            Phone.Answers.Enqueue("Yes");
            Phone.Answers.Enqueue("OK");
            await Tap(page.FindByName<Frame>("DeletePictureFrame"));

            Assert.Contains("Warning | The sensor picture could not be saved. | OK", Phone.Alerts);
            Assert.Contains("Warning | The sensor picture could not be deleted. | OK", Phone.Alerts);
            Assert.Equal(picture, await Picture(server, Beam));
            Assert.Equal(picture, await Shown(page));
        }

        [Fact]
        public async Task LargeImageGoneFromTheServer_ShowsTheAlert_AndTagsAreReadAgain()
        {
            using var server = new ServerStandIn();
            var home = await SignIn(server, "editor");
            // The picture is removed through the admin API behind the app's back, so the
            // large-picture request for Beam finds nothing.
            await AsAdmin(server, AddSensorSourceApiController.DeleteSensorPicture(Beam), HttpMethod.Delete);
            Phone.Answers.Enqueue("OK");
            await Phone.OnUi(() =>
            {
                // Finds Beam's row in the Main tab's list and taps its preview, the way a user
                // opens the large picture from the list.
                var grid = ((ScrollView)((FirstPage)Tabs().Main).FindByName<RefreshView>("_androidRefreshView").Content).Content;
                var list = grid.FindByName<ListView>("SensorsListView");
                var row = (ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems[home.Sensors.IndexOf(home.Sensors.First(s => s.Id == Guid.Parse(Beam)))];
                var preview = row.View.FindByName<CachedImage>("SensorPreview");
                preview.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(preview);
            });
            await Phone.Settle();

            Assert.Contains("Warning | The sensor picture could not be loaded. | OK", Phone.Alerts);
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            // After the alert, a tag sent to the app still reaches the search bar, which shows tag
            // reading resumed.
            await Launcher.Program.Send("tag QR-0002");
            Assert.True(await Phone.WaitFor(() => home.SearchBarViewModel.ScanValue == "QR-0002"));
        }

        /// <summary>A relaunch in this test process keeps the app's objects: the phone is put back to a new process's
        /// state (no popup, signed out, no sensors, no search, the list tab), before a test and after it.</summary>
        public void Dispose()
        {
            // Dispose is synchronous, so it blocks on the UI-thread reset and on Settle.
            Phone.OnUi(async () =>
            {
                await PopupNavigation.Instance.PopAllAsync();
                await PhoneApp.Resolve<IAuthenticationService>().Logout();
                PhoneApp.Resolve<ModelController>().Sensors.Clear();
                var home = PhoneApp.Resolve<HomeViewModel>();
                home.ClearSensors();
                home.SearchBarViewModel.ScanValue = string.Empty;
                home.SelectedPage = TabPageKind.Main;
            }).Wait();
            Phone.Settle().Wait();
        }

        /// <summary>
        /// Selects the sensor and switches to the P tab on the UI thread, then waits until the app
        /// is idle before handing back the P page.
        /// </summary>
        private async Task<TestSpecimenPage> OpenPTab(ServerStandIn server, string user, string sensorId)
        {
            var home = await SignIn(server, user);
            await Phone.OnUi(() => home.SelectedSensor = home.Sensors.First(s => s.Id == Guid.Parse(sensorId)));
            await Phone.OnUi(() => PhoneApp.Resolve<TabBarRegion>().SelectedPage = TabPageKind.P);
            await Phone.Settle();
            return (TestSpecimenPage)Tabs().P;
        }

        /// <summary>Starts the app on the server, signs the user in (password = name + "123"); returns once the list shows.</summary>
        private async Task<HomeViewModel> SignIn(ServerStandIn server, string user)
        {
            // The app keeps its objects across starts in this process, so it is reset to the
            // signed-out state before logging in.
            PhoneApp.Start(server.Address);
            Dispose();
            var home = PhoneApp.Resolve<HomeViewModel>();
            await Phone.OnUi(() => home.AppCommands.OpenLoginDialogCommand.Execute(null));
            await Phone.Settle();
            var login = (LoginDialogViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext;
            await Phone.OnUi(() => { login.Login = user; login.Password = user + "123"; login.AppCommands.LoginCommand.Execute(login); });
            // The sensor list filling, within 20 seconds, shows the login has finished.
            Assert.True(await Phone.WaitFor(() => home.Sensors.Count > 0, 20000));
            return home;
        }

        /// <summary>The tab pages of the Home page shown.</summary>
        private static EnumToTabPageConverter Tabs() =>
            (EnumToTabPageConverter)((NavigationPage)((MainPage)Application.Current.MainPage).Detail).CurrentPage.Resources["EnumToTabPageConverter"];

        private static EditorWithButtons Editor(TestSpecimenPage page, string name) => page.FindByName<EditorWithButtons>(name);

        /// <summary>The user focuses the field and types the text.</summary>
        private static Task Type(TestSpecimenPage page, string field, string text) => Phone.OnUi(() =>
        {
            // Focus is set before the text change and cleared after it through the renderer key,
            // which raises the same focus events a user's typing would.
            var editor = Editor(page, field).FindByName<global::Xamarin.Forms.Editor>("FieldEditor");
            editor.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            editor.Text = text;
            editor.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        });

        private static async Task Click(TestSpecimenPage page, string button)
        {
            // The button is found by its text inside EditButtons; Single fails the test if that
            // text is missing or appears twice.
            await Phone.OnUi(() => page.FindByName<StackLayout>("EditButtons").Children.OfType<Button>().Single(b => b.Text == button).SendClicked());
            await Phone.Settle();
        }

        private static async Task Tap(View view)
        {
            // The test fails if the view never becomes enabled, so a tap on a disabled view cannot
            // pass unnoticed.
            Assert.True(await Phone.WaitFor(() => view.IsEnabled));
            await Phone.OnUi(() =>
            {
                view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
            });
            await Phone.Settle();
        }

        /// <summary>A picture file on the phone with the given content.</summary>
        private static string Photo(byte seed)
        {
            var path = Path.Combine(Phone.StorageFolder, $"photo{seed}.jpg");
            // Byte i is i * seed truncated to a byte: seed 7 gives 0, 7, 14, and at i = 37 the
            // product 259 wraps to 3, so different seeds give different files.
            File.WriteAllBytes(path, Enumerable.Range(0, 300).Select(i => (byte)(i * seed)).ToArray());
            return path;
        }

        /// <summary>The bytes of the picture the P tab shows; null when none.</summary>
        private static async Task<byte[]> Shown(TestSpecimenPage page)
        {
            ImageSource source = null;
            // The image source is read on the UI thread.
            await Phone.OnUi(() => source = page.FindByName<CachedImage>("SensorImage").Source);
            return await Bytes(source);
        }

        private static async Task<byte[]> Bytes(ImageSource source)
        {
            if (source == null) return null;
            // Only stream image sources are handled; any other kind of source fails the cast.
            using var stream = await ((StreamImageSource)source).Stream(CancellationToken.None);
            using var copy = new MemoryStream();
            await stream.CopyToAsync(copy);
            return copy.ToArray();
        }

        /// <summary>Sends the request to the server as its admin; a GET returns the reply's "object".</summary>
        private static async Task<JToken> AsAdmin(ServerStandIn server, string path, HttpMethod method = null)
        {
            using var http = new HttpClient { BaseAddress = new Uri(server.Address) };
            // Requests an access token for the admin account using the password grant.
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = "admin", ["password"] = "admin123" });
            var token = JObject.Parse(await (await http.PostAsync(AuthenticateApiController.Token(server.Address + "/connect/token"), form)).Content.ReadAsStringAsync());
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)token["access_token"]);
            var reply = await http.SendAsync(new HttpRequestMessage(method ?? HttpMethod.Get, path));
            // Only GET replies are parsed; for any other method, null is returned and the reply is
            // not checked.
            return method == null ? JObject.Parse(await reply.Content.ReadAsStringAsync())["object"] : null;
        }

        /// <summary>
        /// Picks the sensor whose Id string matches; First throws if the server has no such sensor.
        /// </summary>
        private static async Task<JToken> Sensor(ServerStandIn server, string id) =>
            (await AsAdmin(server, SensorSourceApiController.GetAll())).First(s => (string)s["Id"] == id);

        /// <summary>
        /// The reply's Picture field is converted to bytes, and is null when the sensor has no
        /// picture.
        /// </summary>
        private static async Task<byte[]> Picture(ServerStandIn server, string id) =>
            (await AsAdmin(server, AddSensorSourceApiController.GetSensorPicture(id)))["Picture"].ToObject<byte[]>();
    }
}
