using Senticode.Xamarin.Tools.Core;
using Senticode.Xamarin.Tools.Core.Interfaces.Base;
using Simplex.Mobile.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        private readonly AppLifeTimeManager _appLifeTimeManager;

        /// <summary>
        /// Fills the one container: the platform's services first, then the modules and app
        /// services, then the life time manager, which brings the settings and app commands.
        /// </summary>
        public App(IPlatformInitializer platformInitializer)
        {
            InitializeComponent();
            // Merged once the colours above are the application's resources, which the
            // StaticResource lookups of ViewsResourceDictionary read.
            Resources.MergedDictionaries.Add(new ViewsResourceDictionary());

            var container = ServiceLocator.Container;
            platformInitializer.Initialize(container);
            AppInitializer.Instance.Initialize(container);
            _appLifeTimeManager = new AppLifeTimeManager(container);
        }

        /// <summary>
        /// Start loads the settings and shows Home; sleep saves the settings.
        /// </summary>
        protected override void OnStart()
        {
            _appLifeTimeManager.OnStart();
        }

        protected override void OnSleep()
        {
            _appLifeTimeManager.OnSleep();
        }

        protected override void OnResume()
        {
            _appLifeTimeManager.OnResume();
        }
    }
}
