// Stand-in for Xamarin.Forms.Forms (Xamarin.Forms.Platform.Android): Init installs a headless platform -
// Device.PlatformServices over the phone's one UI thread (posted work in order, timers, a ticker), the system
// resources, the registrations of exported effects and renderers, Forms alerts put to the phone's user, and Back
// closing an open side menu as the platform's master-detail renderer does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Xamarin.Forms.Internals;
using Log = Android.Util.Log;

namespace Xamarin.Forms
{
    public static class Forms
    {
        private static readonly object Owner = new object();

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// The activity and bundle are not kept here; Forms on Android keeps the activity as its
        /// context.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            if (IsInitialized) return;
            IsInitialized = true;
            // Fixed to phone here; Forms on Android chooses the idiom from the device's screen and
            // type.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.Info = new PhoneInfo();
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            // Only exported renderers are registered here; Forms on Android also registers
            // exported cells, image source handlers and fonts.
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            MessagingCenter.Subscribe<Page, AlertArguments>(Owner, Page.AlertSignalName, (page, a) => Show(a.Title, a.Message,
                a.Accept == null ? new[] { a.Cancel } : new[] { a.Accept, a.Cancel }, i => a.SetResult(a.Accept != null && i == 0), () => a.SetResult(false)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Owner, Page.ActionSheetSignalName, (page, a) =>
            {
                var buttons = new[] { a.Destruction }.Concat(a.Buttons ?? Enumerable.Empty<string>()).Append(a.Cancel).Where(b => b != null).ToArray();
                Show(a.Title, null, buttons, i => a.SetResult(buttons[i]), () => a.SetResult(a.Cancel));
            });
        }

        /// <summary>A Forms alert is an Android alert dialog.</summary>
        private static void Show(string title, string message, string[] buttons, Action<int> clicked, Action canceled) =>
            new AlertDialog { Title = title, Message = message, Buttons = buttons.Where(b => b != null).ToArray(), Clicked = clicked, Canceled = canceled }.Show();

        private sealed class PhoneInfo : DeviceInfo
        {
            /// <summary>
            /// Fixed figures here; Forms on Android reads the screen size and density from the
            /// display.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 2340);
            public override Size ScaledScreenSize => new Size(411.43, 891.43);
            public override double ScalingFactor => 2.625;
        }

        /// <summary>Asked by each new Application: the platform takes that application's pages from then on.</summary>
        private sealed class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                if (Application.Current != null) Enable(Application.Current);
                return new ResourceDictionary();
            }
        }

        /// <summary>Pages and views in the application's tree count as shown (a renderer would enable them):
        /// alerts and other work they queue until then goes ahead.</summary>
        internal static void Enable(Application application)
        {
            application.DescendantAdded -= Added;
            application.DescendantAdded += Added;
            application.PropertyChanged -= MainPageSet;
            application.PropertyChanged += MainPageSet;
            if (application.MainPage != null) Enable(application.MainPage);
        }

        private static void Added(object sender, ElementEventArgs e) => Enable(e.Element);

        private static void MainPageSet(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage) && ((Application)sender).MainPage is Page page) Enable(page);
        }

        private static void Enable(Element element)
        {
            if (element is VisualElement v) v.IsPlatformEnabled = true;
            if (element is IFlyoutPageController flyout)
            {
                flyout.BackButtonPressed -= CloseFlyout;
                flyout.BackButtonPressed += CloseFlyout;
            }
            foreach (var child in ((IElementController)element).LogicalChildren) Enable(child);
        }

        /// <summary>As the platform's master-detail renderer does: Back closes an open side menu and is taken.</summary>
        private static void CloseFlyout(object sender, BackButtonPressedEventArgs e)
        {
            var page = (FlyoutPage)sender;
            if (!page.IsPresented || !((IFlyoutPageController)page).CanChangeIsPresented) return;
            page.IsPresented = false;
            e.Handled = true;
        }

        private sealed class PlatformServices : IPlatformServices
        {
            private static readonly HttpClient Http = new HttpClient();
            private static readonly HashSet<Timer> Timers = new HashSet<Timer>();

            public bool IsInvokeRequired => !UiThread.IsCurrent;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// Always light here; Forms on Android follows the phone's night-mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => UiThread.Post(action);
            public Ticker CreateTicker() => new PhoneTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);
            public IIsolatedStorageFile GetUserStoreForApplication() => new Storage();
            /// <summary>
            /// Always zero here; Forms on Android measures the view's native control.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
            /// <summary>
            /// Only a log line is written here; Forms on Android starts an activity to view the
            /// address.
            /// </summary>
            public void OpenUriAction(Uri uri) => Log.Write('I', "ActivityTaskManager", "START u0 act=android.intent.action.VIEW dat=" + uri);
            public void QuitApplication() => Activity.Foreground?.Finish();

            /// <summary>Named sizes in sp as Android's platform gives them.</summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Small => 14,
                NamedSize.Medium => 17,
                NamedSize.Large => 22,
                NamedSize.Body => 16,
                NamedSize.Caption => 12,
                NamedSize.Header => 96,
                NamedSize.Title => 24,
                NamedSize.Subtitle => 16,
                _ => 14,
            };

            /// <summary>The callback runs on the UI thread after each interval while it returns true.</summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => UiThread.Post(() =>
                {
                    if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else lock (Timers) Timers.Remove(timer);
                }), null, Timeout.Infinite, Timeout.Infinite);
                lock (Timers) Timers.Add(timer);
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }
        }

        /// <summary>Animation frames every 16 ms on the UI thread while animations run.</summary>
        private sealed class PhoneTicker : Ticker
        {
            private Timer _timer;
            protected override void EnableTimer() => _timer = new Timer(_ => UiThread.Post(() => SendSignals()), null, 0, 16);
            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        /// <summary>The app's isolated storage: a folder in its private storage.</summary>
        private sealed class Storage : IIsolatedStorageFile
        {
            private static string Full(string path) => Path.Combine(Phone.StorageFolder, ".isolated", path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
                return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
            }
        }
    }

    /// <summary>Registers a renderer for an element type (read by Registrar.RegisterAll).</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}
