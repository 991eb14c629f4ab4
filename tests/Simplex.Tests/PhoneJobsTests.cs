/*
 * Each test starts the Android head with PhoneApp.Start and then acts as the system or the user
 * would. It sends command lines such as "tag", "back" and "launch" through Program.Send, presses
 * Home or Back on Phone, or calls a service resolved from the app's container. Outcomes are read
 * from Phone's recorded state (the foreground activity, reader mode, the killed flag, alerts, the
 * storage folder) and from PhoneApp.Logged, which finds text in the recorded log. Phone.Alerts and
 * Phone.Logcat are shared lists and are touched only under their locks. Phone settings a test
 * changes, such as the home screen, are restored in finally blocks.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.StandIn;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Simplex.Common.Database.Infrastructure.Interfaces;
using Simplex.Common.Entities;
using Simplex.Common.Interfaces.Enums;
using Simplex.Common.Interfaces.Services.Core;
using Simplex.Common.Interfaces.Services.Data;
using Simplex.Mobile;
using Simplex.Mobile.Android;
using Simplex.Mobile.ViewModels;
using Simplex.Mobile.Views;
using Simplex.Mobile.Views.Pages;
using Simplex.Mobile.Views.Regions;
using Simplex.Xamarin.Tools.Abstractions.Interfaces;
using Xamarin.Forms;
using Xunit;
using Color = Android.Graphics.Color;
using Program = Launcher.Program;

namespace Simplex.Tests
{
    /// <summary>
    /// The Android head's jobs (J01, J02, J15, J16, J33, J36-J40) and the local database, on the phone stand-in,
    /// each with the program started as the launcher starts it.
    /// </summary>
    public class PhoneJobsTests
    {
        [Fact]
        public async Task J01_Launch_ShowsHome_WithTheStoredSettings()
        {
            // FreePort supplies an unused local port, so the address is unique to this start and
            // can be recognized in the settings afterwards.
            var address = "http://127.0.0.1:" + PhoneApp.FreePort();
            var activity = PhoneApp.Start(address);

            Assert.IsType<MainActivity>(activity);
            // The launch goes through SplashActivity, whose start the log records, before
            // MainActivity is shown.
            Assert.True(PhoneApp.Logged("cmp=Simplex.Mobile.Android.SplashActivity"));
            await Phone.OnUi(() =>
            {
                var detail = (NavigationPage)Assert.IsType<MainPage>(Application.Current.MainPage).Detail;
                Assert.IsType<HomeViewModel>(Assert.IsType<HomePage>(detail.CurrentPage).BindingContext);
                Assert.Equal(address, PhoneApp.Resolve<AppSettings>().WebServiceAddressString);
            });
        }

        [Fact]
        public async Task J02_ResumeAndPause_GrantPermissions_ColourTheStatusBar_AndSwitchTheReader()
        {
            var activity = PhoneApp.Start();
            // Resuming grants the camera permission.
            Assert.Equal(Android.Content.PM.Permission.Granted, activity.CheckSelfPermission(Android.Manifest.Permission.Camera));
            Assert.Equal(new Color(0, 70, 135), activity.Window.StatusBarColor);
            // While the activity is in front, the NFC reader mode is on.
            Assert.True(Phone.ReaderMode);

            await Phone.Home();
            Assert.False(Phone.ReaderMode);
            // The log is cleared so that the permission check after relaunching sees only lines
            // written by the relaunch.
            lock (Phone.Logcat) Phone.Logcat.Clear();
            await Program.Send("launch");
            // Launching again brings back the same activity instance rather than a new one, and
            // does not ask for permissions again.
            Assert.Same(activity, Phone.ForegroundActivity);
            Assert.True(Phone.ReaderMode);
            Assert.False(PhoneApp.Logged("GrantPermissionsActivity"));
        }

        [Fact]
        public async Task J15_TagHeldToThePhone_FiltersTheListByItsText()
        {
            PhoneApp.Start();
            await Program.Send("tag Sensor-7");
            // A tag's text becomes the search bar's scan value, which filters the list.
            Assert.True(await Phone.WaitFor(() => PhoneApp.Resolve<HomeViewModel>().SearchBarViewModel.ScanValue == "Sensor-7"));
        }

        [Fact]
        public async Task TagWithoutText_FiltersByItsHexId_AndTagsAreNotReadWhileTheAppIsAway()
        {
            PhoneApp.Start();
            var search = PhoneApp.Resolve<HomeViewModel>().SearchBarViewModel;
            // A tag without text is matched by its id, written as the same hex string.
            await Program.Send("tagid 04A1B2C3D4E5F6");
            Assert.True(await Phone.WaitFor(() => search.ScanValue == "04A1B2C3D4E5F6"));

            await Phone.Home();
            await Program.Send("tag Sensor-8");
            // With the app in the background, a tag held to the phone leaves the scan value
            // unchanged.
            Assert.Equal("04A1B2C3D4E5F6", search.ScanValue);
        }

        [Fact]
        public async Task J16_TheAppsOwnTag_BringsTheAppToTheFront()
        {
            var activity = PhoneApp.Start();
            await Phone.Home();
            Assert.Null(Phone.ForegroundActivity);

            // A tag carrying the app's own record type starts an NDEF_DISCOVERED intent that
            // brings the existing activity to the front.
            await Program.Send("apptag Sensor-7");
            Assert.True(await Phone.WaitFor(() => Phone.ForegroundActivity == activity));
            Assert.True(PhoneApp.Logged("act=android.nfc.action.NDEF_DISCOVERED typ=application/com.zalvero.simplex.mobile cmp= "));
        }

        [Fact]
        public async Task J33_Back_ClearsTheFilter_GoesToTheListTab_ThenAsksOnceMore_ThenEndsTheApp()
        {
            PhoneApp.Start();
            var tabs = PhoneApp.Resolve<TabBarRegion>();
            var search = PhoneApp.Resolve<HomeViewModel>().SearchBarViewModel;
            await Program.Send("tag Sensor-7");
            await Phone.OnUi(() => tabs.SelectedPage = TabPageKind.S);

            // The first back clears the filter and returns from the S tab to the list tab without
            // asking anything.
            await Program.Send("back");
            Assert.Equal(string.Empty, search.ScanValue);
            Assert.Equal(TabPageKind.Main, tabs.SelectedPage);
            // Alerts are counted before and after, because earlier tests may have left the same
            // prompt in the list.
            var asked = Count("Press once more to close the app in 3...");
            await Phone.Back();
            Assert.True(await Phone.WaitFor(() => Count("Press once more to close the app in 3...") == asked + 1));
            // The first back at the list tab only asks; the second back within the countdown ends
            // the app.
            Assert.False(Phone.Killed);
            await Phone.Back();
            Assert.True(Phone.Killed);
        }

        [Fact]
        public async Task AfterBackClearedTheFilter_TheAppIsNotLeftBusy_AndReadsTagsAgain()
        {
            PhoneApp.Start();
            var home = PhoneApp.Resolve<HomeViewModel>();
            await Program.Send("tag Sensor-7");
            await Program.Send("back");
            Assert.Equal(string.Empty, home.SearchBarViewModel.ScanValue);
            // Clearing by back must not leave IsBusy set, or the next tag would not be read.
            Assert.False(home.IsBusy);

            await Program.Send("tag Sensor-8");
            Assert.True(await Phone.WaitFor(() => home.SearchBarViewModel.ScanValue == "Sensor-8"));
        }

        [Fact]
        public async Task Back_ClosesAnOpenPopupOnly_AndAfterTheCountdownAsksAgain()
        {
            var activity = PhoneApp.Start();
            await Phone.OnUi(() => PhoneApp.Resolve<TabBarRegion>().SelectedPage = TabPageKind.Main);
            var asked = Count("Press once more");
            await PopupNavigation.Instance.PushAsync(new PopupPage());
            await Program.Send("back");
            // With a popup open, back only closes the popup and shows no close prompt.
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            Assert.Equal(asked, Count("Press once more"));

            await Phone.Back();
            Assert.True(await Phone.WaitFor(() => Count("Press once more") == asked + 1));
            // Waiting 5 seconds lets the countdown from the prompt run out, so the next back asks
            // again instead of closing the app.
            await Task.Delay(5000);
            await Phone.Back();
            Assert.True(await Phone.WaitFor(() => Count("Press once more") == asked + 2));
            Assert.False(Phone.Killed);
            Assert.Same(activity, Phone.ForegroundActivity);
        }

        [Fact]
        public async Task J36_Notification_IsShown_AndATapBringsTheAppBack()
        {
            var activity = PhoneApp.Start();
            // The notification id returned here is the one that appears in the log and is passed
            // to TapNotification.
            var id = PhoneApp.Resolve<INotificationService>().ShowNotification("Sensor due", "Calibrate S-1");
            Assert.True(PhoneApp.Logged($"enqueueNotification id={id} channel=default title=Sensor due text=Calibrate S-1"));

            await Phone.Home();
            Assert.True(await Phone.TapNotification(id));
            Assert.True(await Phone.WaitFor(() => Phone.ForegroundActivity == activity));
        }

        [Fact]
        public void J37_Badge_IsSentToTheHomeScreenInUse()
        {
            PhoneApp.Start();
            var badge = PhoneApp.Resolve<IAppIconBadgeService>();
            badge.Push(4);
            badge.IncrementPush();
            // Push(4) followed by IncrementPush gives a badge of 5, which is broadcast with the
            // app's package and SplashActivity.
            Assert.Equal(5, badge.CurrentBadgeNumber);
            Assert.True(PhoneApp.Logged("act=android.intent.action.BADGE_COUNT_UPDATE typ= cmp= extras={badge_count_package_name=com.zalvero.simplex.mobile, badge_count_class_name=Simplex.Mobile.Android.SplashActivity, badge_count=5}"));

            // A different home screen makes the badge go out with that launcher's own action and
            // extras; the finally block restores the default for later tests.
            Phone.HomeScreen = "org.adw.launcher";
            try
            {
                badge.Clear();
            }
            finally
            {
                Phone.HomeScreen = "com.android.launcher3";
            }
            Assert.True(PhoneApp.Logged("act=org.adw.launcher.counter.SEND typ= cmp= extras={PNAME=com.zalvero.simplex.mobile, CNAME=Simplex.Mobile.Android.SplashActivity, COUNT=0}"));
        }

        [Fact]
        public async Task J38_BackgroundWork_RunsUnderAPartialWakeLock()
        {
            PhoneApp.Start();
            var heldDuringWork = false;
            await PhoneApp.Resolve<IBackgroundService>().RunInBackgroundMode(async () =>
            {
                await Task.Delay(10);
                // Inside the work the partial wake lock is already held and has not yet been
                // released.
                heldDuringWork = PhoneApp.Logged("acquireWakeLock flags=Partial tag=SimplexBackgroundTask") && !PhoneApp.Logged("releaseWakeLock");
            });
            // The lock is released after the work ends, so the release line is waited for.
            Assert.True(await Phone.WaitFor(() => PhoneApp.Logged("releaseWakeLock tag=SimplexBackgroundTask")));
            Assert.True(heldDuringWork);
        }

        [Fact]
        public async Task J39_Exit_EndsTheApp()
        {
            PhoneApp.Start();
            await Phone.OnUi(() => PhoneApp.Resolve<IXamarinAppLifeCycleService>().Exit());
            Assert.True(Phone.Killed);
            Assert.Null(Phone.ForegroundActivity);
        }

        [Fact]
        public async Task J40_AnExceptionOnTheUiThread_IsLogged_AndTheAppGoesOn()
        {
            var activity = PhoneApp.Start();
            // The exception is thrown inside a callback posted to the UI thread, not on the test's
            // thread.
            Device.BeginInvokeOnMainThread(() => throw new InvalidOperationException("sensor list broke"));
            // The exception's message is logged as a debug line with the "TEST" tag, and the
            // activity stays in front.
            Assert.True(await Phone.WaitFor(() => PhoneApp.Logged("D TEST: sensor list broke")));
            Assert.False(Phone.Killed);
            Assert.Same(activity, Phone.ForegroundActivity);
        }

        [Fact]
        public async Task LocalDatabase_StoresReadsUpdatesAndDeletes_InThePrivateStorage()
        {
            PhoneApp.Start();
            // The schema is built the first time each file is opened; this makes sure of it.
            using (var db = PhoneApp.Resolve<IConnectionManager>().GetDbContext()) db.Database.EnsureCreated();
            var service = PhoneApp.Resolve<IGuidIdDataBaseService<DatabaseInformation>>();

            // SaveAsync returns a result whose Object is the stored entity, including the Id it
            // was given.
            var saved = (await service.SaveAsync(new DatabaseInformation { DatabaseName = "DemoDB" })).Object;
            // The database file lives in the app's private storage folder.
            Assert.True(File.Exists(Path.Combine(Phone.StorageFolder, "user_default.simplex.mobile.db")));
            Assert.Equal("DemoDB", (await service.FindAsync(saved.Id)).Object.DatabaseName);
            saved.DatabaseName = "Other";
            // Saving an entity that already has an Id updates the stored row, and FindAsync then
            // returns the new name.
            Assert.True((await service.SaveAsync(saved)).IsSuccessful);
            Assert.Equal("Other", (await service.FindAsync(saved.Id)).Object.DatabaseName);
            Assert.True((await service.DeleteAsync(saved.Id)).IsSuccessful);
            // After the delete, GetAsync returns no entities.
            Assert.Empty((await service.GetAsync()).Object);
        }

        private static int Count(string alert)
        {
            // An alert counts when it contains the text anywhere, so a prefix such as "Press once
            // more" matches every countdown prompt.
            lock (Phone.Alerts) return Phone.Alerts.FindAll(a => a.Contains(alert)).Count;
        }
    }
}
