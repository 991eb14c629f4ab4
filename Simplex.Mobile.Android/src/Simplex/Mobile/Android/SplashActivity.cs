/*
 * Launcher activity that shows the splash theme, opens MainActivity after a short pause and then
 * finishes itself. It also receives NDEF discovery intents of its own MIME type and passes their
 * extras on to MainActivity.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;

namespace Simplex.Mobile.Android
{
    /// <summary>
    /// NoHistory keeps this activity out of the back stack, so pressing Back in MainActivity does
    /// not return here.
    /// </summary>
    [Activity(
        Name = "Simplex.Mobile.Android.SplashActivity",
        Theme = "@style/MainTheme.Splash",
        NoHistory = true,
        MainLauncher = true)]
    [IntentFilter(new[] { "android.nfc.action.NDEF_DISCOVERED" }, Categories = new[] { "android.intent.category.DEFAULT" }, DataMimeType = "application/com.zalvero.simplex.mobile")]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The work runs off the UI thread, so the 350 ms sleep does not block the splash from
            // drawing.
            Task.Run(() =>
            {
                Intent intent = new Intent(this, typeof(MainActivity));
                if (Intent.Extras != null)
                {
                    intent.PutExtras(this.Intent.Extras);
                }
                // SingleTop reuses a MainActivity that is already on top of the stack instead of
                // starting a second one.
                intent.SetFlags(ActivityFlags.SingleTop);
                System.Threading.Thread.Sleep(350);
                StartActivity(intent);
                Finish();
            });
        }
    }
}
