/*
 * Exercises Android-side services: work run in background mode under a wake lock, the dynamic
 * alert shown through the activity's fragment manager, and the text watcher behind an entry's
 * clear icon. The first two start the phone app and check its log or its fragments; the last works
 * on a bare EditText.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.StandIn;
using Android.Widget;
using Simplex.Common.Interfaces.Services.Core;
using Simplex.Mobile.Android.Effects;
using Xunit;

namespace Simplex.Tests
{
    /// <summary>
    /// The Android head (issue 24): background work under a wake lock, the dynamic alert, the clear icon of an entry.
    /// </summary>
    public class Issue24_AndroidHeadTests
    {
        [Fact]
        public async Task BackgroundWork_EndsWithTheAction_AndAFailureReachesTheCaller_WithTheLockReleased()
        {
            PhoneApp.Start();
            var background = PhoneApp.Resolve<IBackgroundService>();
            var done = false;
            // done is set only after the delay, so a true value proves the call awaited the
            // action.
            await background.RunInBackgroundMode(async () => { await Task.Delay(300); done = true; });
            Assert.True(done);

            // Clearing the log first means the release found below comes from the failing run.
            lock (Phone.Logcat) Phone.Logcat.Clear();
            await Assert.ThrowsAsync<InvalidOperationException>(() => background.RunInBackgroundMode(async () =>
            {
                await Task.Delay(10);
                throw new InvalidOperationException("upload failed");
            }));
            // The wake lock has to be released even though the action threw.
            Assert.True(PhoneApp.Logged("releaseWakeLock tag=SimplexBackgroundTask"));
        }

        [Fact]
        public async Task DynamicAlert_ANewOneReplacesTheOld_AndBackClosesIt_WithoutItsTimeout()
        {
            var activity = PhoneApp.Start();
            var service = new AlertDialogService(activity);
            var ran = new List<string>();
            // Two alerts are created one after the other, each with a 1 second and a 100 ms span;
            // only the second may report anything.
            foreach (var n in new[] { 1, 2 })
                await Phone.OnUi(() => service.CreateDynamic(string.Empty, t => "alert " + n, () => ran.Add("timeout " + n),
                    () => ran.Add("dismiss " + n), TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(100)));

            await Phone.Back();
            // Waiting 1500 ms, past the 1 second span, lets any pending timeout callback run
            // before the check.
            await Task.Delay(1500);
            // Only the back press's dismiss of alert 2 may appear: the replaced alert reports
            // nothing and neither alert times out.
            lock (ran) Assert.Equal(new[] { "dismiss 2" }, ran);
            Assert.Null(activity.FragmentManager.FindFragmentByTag("DynamicAlert_Fragment"));
        }

        [Fact]
        public void ClearIcon_StaysWhileTextRemains_WhenTheKeyboardDeletesACharacter()
        {
            var field = new EditText();
            var watcher = new OnTextChangedListener(field);
            // The arguments are text, start, before and count: three characters typed, then one
            // deleted leaving "S-", then two deleted leaving nothing.
            watcher.OnTextChanged(new Java.Lang.String("S-1"), 0, 0, 3);
            watcher.OnTextChanged(new Java.Lang.String("S-"), 2, 1, 0);
            // Index 2 of the compound drawables is the end (right) drawable, where the clear icon
            // sits.
            Assert.NotNull(field.GetCompoundDrawables()[2]);
            watcher.OnTextChanged(new Java.Lang.String(string.Empty), 0, 2, 0);
            Assert.Null(field.GetCompoundDrawables()[2]);
        }
    }
}
