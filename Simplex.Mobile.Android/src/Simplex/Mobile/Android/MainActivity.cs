/*
 * Hosts the Xamarin.Forms app on Android and acts as its NFC tag reader. OnCreate sets up the
 * plugins, loads App and hooks global exception logging. It also registers an activation service
 * in the Unity container, so that shared code can switch NFC reader mode on or off through its
 * events. Reader mode for NfcA and NfcB tags is turned on in OnResume, unless shared code switched
 * it off, and turned off in OnPause. Each discovered tag is read on the UI thread, as NDEF text if
 * there is any and otherwise as its hex ID, and handed to a lazily resolved INfcDataService. Back
 * presses go through a sequence of popup, tab switch and exit countdown, and missing permissions
 * are requested once from OnResume.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Nfc;
using Android.Nfc.Tech;
using Android.OS;
using Android.Runtime;
using Android.Util;
using FFImageLoading.Forms.Platform;
using FFImageLoading.Svg.Forms;
using Java.Security;
using Rg.Plugins.Popup;
using Senticode.Xamarin.Tools.Core.Interfaces.Base;
using Senticode.Xamarin.Tools.Core.Localize;
using Simplex.Common.Interfaces.Enums;
using Simplex.Common.Interfaces.Services.Scanner;
using Simplex.Common.Strings;
using Simplex.Mobile.Android.Services;
using Simplex.Mobile.Views.Regions;
using Unity;
using Xamarin.Forms;
using Plugin.NFC;
using Xamarin.Forms.Platform.Android;
using Xamarin.Tools;
using Xamarin.Tools.SharedServices;

namespace Simplex.Mobile.Android
{
    /// <summary>
    /// With SingleTask, a new launch reuses the running instance and delivers its intent through
    /// OnNewIntent. Declaring the orientation and screen size changes keeps rotation from
    /// recreating the activity, so fields such as _permissionsRequested and _nfcDeactivated keep
    /// their values across a turn of the device.
    /// </summary>
    [Activity(
        Name = "Simplex.Mobile.Android.MainActivity",
        Label = "Simplex.Mobile",
        Icon = "@mipmap/ic_launcher",
        Theme = "@style/MainTheme",
        MainLauncher = false,
        LaunchMode = LaunchMode.SingleTask,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : FormsAppCompatActivity,
                                NfcAdapter.IReaderCallback
    {
        /// <summary>
        /// Request code sent with RequestPermissions; OnRequestPermissionsResult compares against
        /// it to pick out the answer to this activity's own request.
        /// </summary>
        private readonly int PERMISSIONS_REQUEST = 101;
        /// <summary>
        /// Becomes true on the first request and is never reset, so the activity shows at most one
        /// permission prompt per instance.
        /// </summary>
        private bool _permissionsRequested;

        /// <summary>
        /// Every use goes through a null-conditional call, so a device without an NFC adapter
        /// simply skips the reader-mode calls.
        /// </summary>
        private NfcAdapter _nfcAdapter;
        /// <summary>
        /// Stays null until the first tag arrives; TransmitNfcData then resolves and caches it.
        /// </summary>
        private INfcDataService _nfcDataService;
        private INfcActivationService _nfcActivationService;
        /// <summary>
        /// True after shared code deactivated NFC, which keeps OnResume from enabling reader mode
        /// again; OnNfcActivated clears it.
        /// </summary>
        private bool _nfcDeactivated;

        #region BackCatcher

        /// <summary>
        /// Set when the exit countdown starts. One dialog callback clears it, and the other kills
        /// the process if it is still set and younger than the wait period. While it holds a value,
        /// another back press at the Main root skips the countdown branch and reaches
        /// base.OnBackPressed.
        /// </summary>
        private DateTime? LastBackPress;

        /// <summary>
        /// True when there is somewhere to go back to: the detail stack is deeper than its root, or
        /// the master menu is open. It is also true when the main page is not a MasterDetailPage,
        /// so in that case the back press always goes to the base behaviour.
        /// </summary>
        private bool CanBack
        {
            get
            {
                var mainPage = global::Xamarin.Forms.Application.Current.MainPage as MasterDetailPage;
                if (mainPage != null)
                {
                    var result = mainPage.Detail.Navigation.NavigationStack.Count > 1 || mainPage.IsPresented;

                    if (!result) return false;

                    return true;
                }

                return true;
            }
        }

        /// <summary>
        /// A back press is used first by an open popup. When the detail stack is at its root and
        /// the menu is closed, it switches to the Main tab. On Main it shows a three-second
        /// countdown, and a second back press inside that window kills the process.
        /// </summary>
        public override void OnBackPressed()
        {
            // The open popup gets the first chance; a true result means it consumed the press and
            // nothing else runs.
            var back = Rg.Plugins.Popup.Popup.SendBackPressed(base.OnBackPressed);

            if (back) return;

            if (!CanBack)
            {
                // The tab region is resolved on each press from the Unity container that
                // DependencyService holds.
                var tabBarRegion = UnityContainerExtensions.Resolve<TabBarRegion>(global::Xamarin.Forms.DependencyService.Resolve<IUnityContainer>());
                if (tabBarRegion.SelectedPage != TabPageKind.Main)
                {
                    tabBarRegion.SelectedPage = TabPageKind.Main;
                    return;
                }
                if (!LastBackPress.HasValue)
                {
                    var waitPeriod = TimeSpan.FromSeconds(3);
                    var service = new AlertDialogService(this);
                    LastBackPress = DateTime.Now;
                    // The text is rebuilt every 200 ms from the elapsed time t. At t = 1.2 s, (3 s
                    // − 1.2 s).Seconds is 1, so the dialog reads "... in 1...".
                    service.CreateDynamic(string.Empty, t => $"{ResourceKeys.PushOnceMoreToCloseTheApp.L()} in {(waitPeriod - t).Seconds}...", 
                        () =>
                        {
                            LastBackPress = null;
                        }, 
                        () =>
                        {
                            // The kill happens only if the press is still recorded and newer than
                            // the window. For example, a countdown started at 10:00:00 and checked
                            // at 10:00:02.5 compares 10:00:00 > 09:59:59.5 and ends the process.
                            if (LastBackPress.HasValue)
                            {
                                if (LastBackPress.Value > DateTime.Now.Subtract(waitPeriod))
                                {
                                    Process.KillProcess(Process.MyPid());
                                }
                            }
                        }
                        , waitPeriod, TimeSpan.FromMilliseconds(200));
                    return;
                }
            }
            // This is reached on every press that no popup consumed, except the ones that
            // switched the tab or started the countdown.
            base.OnBackPressed();
        }

        #endregion

        /// <summary>
        /// The layout resources are assigned before base.OnCreate, and the plugins and Forms are
        /// initialized before LoadApplication builds App. ActivityLocator.Current is set right
        /// after base.OnCreate so that other code can reach this activity.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            SvgCachedImage.Init();
            TabLayoutResource = Resource.Layout.tabs;
            ToolbarResource = Resource.Layout.toolbar;
            base.OnCreate(savedInstanceState);
            ActivityLocator.Current = this;

            Popup.Init(this);
            CachedImageRenderer.Init(true);
            UserDialogs.Init(this);
            global::Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);

            global::ZXing.Net.Mobile.Forms.Android.Platform.Init();
            CrossNFC.Init(this);

            // The activation service is registered only if the container resolved after this point
            // is non-null. Otherwise shared code cannot toggle reader mode, and reader mode
            // follows only pause and resume.
            LoadApplication(new App(AndroidInitializer.Instance));

            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironmentOnUnhandledExceptionRaiser;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;

            _nfcAdapter = NfcAdapter.GetDefaultAdapter(this);
            // The service is created once per activity and its events drive reader mode.
            // Registering the instance gives shared code the same object these handlers listen to.
            _nfcActivationService = new Services.NfcActivationService();
            _nfcActivationService.Activated += OnNfcActivated;
            _nfcActivationService.Deactivated += OnNfcDeactivated;

            IUnityContainer container = global::Xamarin.Forms.DependencyService.Resolve<IUnityContainer>();
            if (container != null)
            {
                container.RegisterInstance<INfcActivationService>(_nfcActivationService);
            }
            GetHashKey(this);
        }

        /// <summary>
        /// Removes the three handlers added in OnCreate, so the static events stop calling into a
        /// destroyed activity.
        /// </summary>
        protected override void OnDestroy()
        {
            AndroidEnvironment.UnhandledExceptionRaiser -= AndroidEnvironmentOnUnhandledExceptionRaiser;
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomainOnUnhandledException;
            TaskScheduler.UnobservedTaskException -= TaskSchedulerOnUnobservedTaskException;
            base.OnDestroy();
        }

        #region Nfc Reader

        /// <summary>
        /// The flag is set before reader mode is turned off, so a later OnResume leaves it off.
        /// </summary>
        private void OnNfcDeactivated(object sender, EventArgs e)
        {
            _nfcDeactivated = true;
            _nfcAdapter?.DisableReaderMode(this);

        }

        /// <summary>
        /// Both the activity and the reader callback are this instance, so OnTagDiscovered receives
        /// NfcA and NfcB tags. No extras bundle is passed.
        /// </summary>
        private void OnNfcActivated(object sender, EventArgs e)
        {
            _nfcDeactivated = false;
            _nfcAdapter?.EnableReaderMode(
               this,
               this,
               NfcReaderFlags.NfcA | NfcReaderFlags.NfcB,
               null
               );
        }

        /// <summary>
        /// Reads this package's signatures through the application context and returns the SHA
        /// digest of the first one; the loop returns on its first pass. It returns null when there
        /// are no signatures or when the lookup or digest throws.
        /// </summary>
        public static byte[] GetHashKey(Context pContext)
        {
            try
            {
                var info = global::Android.App.Application.Context.PackageManager.GetPackageInfo(global::Android.App.Application.Context.PackageName, PackageInfoFlags.Signatures);
                foreach (global::Android.Content.PM.Signature s in info.Signatures)
                {
                    var md = MessageDigest.GetInstance("SHA");
                    md.Update(s.ToByteArray());
                    return md.Digest();
                }
            }
            catch (Java.Security.NoSuchAlgorithmException)
            {
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Logs only the message under the tag "TEST" and marks the exception observed, so the task
        /// system does not escalate it.
        /// </summary>
        private void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Log.Debug("TEST", e.Exception.Message);
            e.SetObserved();
        }

        /// <summary>
        /// Returns early when ExceptionObject is not an Exception; otherwise it logs its full
        /// ToString under "TEST".
        /// </summary>
        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = e.ExceptionObject as Exception;
            if (exception == null)
                return;
            var stackTrace = exception.StackTrace;
            var message = exception.Message;
            var innerException = exception.InnerException;
            while (innerException != null)
            {
                stackTrace += Environment.NewLine + innerException.StackTrace;
                message += Environment.NewLine + innerException.Message;
                innerException = innerException.InnerException;
            }

            Log.Debug("TEST", e.ExceptionObject.ToString());
        }

        /// <summary>
        /// Logs the top-level message under "TEST" and marks the exception handled.
        /// </summary>
        private void AndroidEnvironmentOnUnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
        {
            var exception = e.Exception;
            if (exception == null)
                return;
            var stackTrace = exception.StackTrace;
            var message = exception.Message;
            var innerException = exception.InnerException;
            while (innerException != null)
            {
                stackTrace += Environment.NewLine + innerException.StackTrace;
                message += Environment.NewLine + innerException.Message;
                innerException = innerException.InnerException;
            }

            Log.Debug("TEST", e.Exception.Message);
            e.Handled = true;
        }

        #region Nfc

        /// <summary>
        /// Only forwards to the base implementation; no request code is handled here.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

        }

        /// <summary>
        /// Reader mode calls this on a background thread, so the work moves to the UI thread. Any
        /// exception from reading the tag or sending its data is swallowed, so one bad tag does not
        /// end the app.
        /// </summary>
        public void OnTagDiscovered(Tag tag)
        {
            if (tag == null) return;
            RunOnUiThread(() =>
            {
                try
                {
                    HandleTagData(tag);
                }
                catch
                {
                    // ignore
                }
            });
        }

        private void HandleTagData(Tag tag)
        {
            string nfcData = ExtractTagData(tag);
            TransmitNfcData(nfcData);
        }


        /// <summary>
        /// NDEF text is preferred; the hex ID is used when the tag has no NDEF support, no message,
        /// or no non-empty text record. Connect or the message read may throw, and that goes up to
        /// OnTagDiscovered's catch. The finally block closes the connection whether the method
        /// returns or throws.
        /// </summary>
        private string ExtractTagData(Tag tag)
        {
            Ndef ndef = Ndef.Get(tag);
            try
            {
                if (ndef != null)
                {
                    ndef.Connect();
                    var ndefMsg = ndef.NdefMessage;

                    if (ndefMsg != null)
                    {
                        string data = ParseNdefRecords(ndefMsg.GetRecords());
                        if (!string.IsNullOrEmpty(data))
                        {
                            return data;
                        }
                    }
                }

                // Fallback: Extract raw Tag ID if not NDEF
                return ReadTagId(tag);
            }
            finally
            {
                if (ndef != null && ndef.IsConnected)
                {
                    ndef.Close();
                }
            }
        }

        /// <summary>
        /// Returns the text of the first Well-known Text record whose text is non-empty, and skips
        /// records of other types. A record that throws while parsing is skipped. The result is
        /// empty for an empty array or when no record qualifies.
        /// </summary>
        private string ParseNdefRecords(NdefRecord[] records)
        {
            string nfcData = string.Empty;

            for (int i = 0; i < records.Length; i++)
            {
                try
                {
                    var record = records[i];
                    var payload = record.GetPayload();

                    if (record.Tnf == NdefRecord.TnfWellKnown && record.GetTypeInfo().SequenceEqual(NdefRecord.RtdText))
                    {
                        nfcData = ExtractTextContent(payload);
                    }

                    if (!string.IsNullOrEmpty(nfcData)) break;
                }
                catch
                {
                    // ignore
                }
            }

            return nfcData;
        }

        private string ExtractTextContent(byte[] payload)
        {
            // The low six bits of the first payload byte are the length of the language code that
            // follows it, and its high bit marks UTF-16 text; the text starts right after that code.
            // For example, the payload {2, 'e', 'n', 'H', 'i'} gives the code "en" and the text "Hi".
            string languageCode = System.Text.Encoding.UTF8.GetString(payload, 1, payload[0] & 0x3F);
            return ((payload[0] & 0x80) == 0 ? System.Text.Encoding.UTF8 : System.Text.Encoding.BigEndianUnicode).GetString(payload, 1 + languageCode.Length, payload.Length - 1 - languageCode.Length);
        }
        /// <summary>
        /// Example: ID bytes {0x04, 0xA1, 0x3F} become "04-A1-3F" from BitConverter and then
        /// "04A13F". A missing ID gives an empty string.
        /// </summary>
        private string ReadTagId(Tag tag)
        {
            var tagId = tag?.GetId();
            return tagId != null ? BitConverter.ToString(tagId).Replace("-", "") : string.Empty;
        }

        /// <summary>
        /// The service is resolved again on each call until it succeeds; while it is still null,
        /// the data is dropped without notice.
        /// </summary>
        private void TransmitNfcData(string nfcData)
        {
            if (_nfcDataService is null)
            {
                _nfcDataService = UnityContainerExtensions.Resolve<INfcDataService>(global::Xamarin.Forms.DependencyService.Resolve<IUnityContainer>());
            }

            _nfcDataService?.TransmitNfcData(nfcData);
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Reader mode can only stay active while the activity is in the foreground. It is
            // turned off on pause and turned on again in OnResume, unless shared code switched it off.
            _nfcAdapter?.DisableReaderMode(this);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // This runs on every resume, but the user is asked only once while this activity
            // lives, so a denial does not bring the request back as the activity resumes.
            CheckAndRequestPermissions();
            StatusBarColorManager.Instance.SetStatusBarColor(Color.FromRgb(0, 70, 135));
            if (!_nfcDeactivated)
                _nfcAdapter?.EnableReaderMode(
               this,
               this,
               NfcReaderFlags.NfcA | NfcReaderFlags.NfcB,
               null
               );
        }

        /// <summary>
        /// Forwards the intent that SingleTask delivers to CrossNFC, which was initialized with
        /// this activity in OnCreate.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            CrossNFC.OnNewIntent(intent);
        }

        #endregion

        private void CheckAndRequestPermissions()
        {
            // Check for Marshmellow - SDK 23 or later
            if (int.Parse(Build.VERSION.Sdk) >= 23)
            {
                // Only permissions that are not yet granted go into the list, so a fully granted
                // app never sees a prompt.
                var permissionList = new System.Collections.Generic.List<string>();
                // Check if we have camera permission
                if (CheckSelfPermission(Manifest.Permission.Camera) != global::Android.Content.PM.Permission.Granted)
                {
                    permissionList.Add(Manifest.Permission.Camera);
                }
                // Check if we have Storage read permission
                if (CheckSelfPermission(Manifest.Permission.ReadExternalStorage) != global::Android.Content.PM.Permission.Granted)
                {
                    permissionList.Add(Manifest.Permission.ReadExternalStorage);
                }
                // Check if we have Storage write permission
                if (CheckSelfPermission(Manifest.Permission.WriteExternalStorage) != global::Android.Content.PM.Permission.Granted)
                {
                    permissionList.Add(Manifest.Permission.WriteExternalStorage);
                }
                // Check if we have wake lock permission
                if (CheckSelfPermission(Manifest.Permission.WakeLock) != global::Android.Content.PM.Permission.Granted)
                {
                    permissionList.Add(Manifest.Permission.WakeLock);
                }
                // If any permissions are needed we request them here
                if (permissionList.Count > 0 && !_permissionsRequested)
                {
                    _permissionsRequested = true;
                    RequestPermissions(permissionList.ToArray(), PERMISSIONS_REQUEST);
                }
            }
        }

        /// <summary>
        /// Results go to Xamarin.Essentials first so that its pending permission requests complete.
        /// For this activity's own request code, each permission is logged with the grantResults
        /// entry at the same index.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode,
            string[] permissions, [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
        {
            global::Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            if (requestCode == PERMISSIONS_REQUEST)
            {
                int i = 0;
                foreach (var permission in permissions)
                {
                    Log.Info("Simplex", "Permission " + permission + " : " + grantResults[i]);
                    i++;
                }
            }

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        #endregion
    }
}
