/*
 * Registers itself in the container when built and uses the Main resource key as its title; each
 * menu view model is resolved from the container every time it is read.
 */
using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Simplex.Mobile.ViewModels.Menu;
using Simplex.Common.Strings;
using Unity;

namespace Simplex.Mobile.ViewModels
{
    internal class MainViewModel : ViewModelBase<AppCommands, AppSettings>
    {
        public MainViewModel()
        {
            Container.RegisterInstance(this);
            Title = ResourceKeys.Main;
        }

        public MainMenuViewModel MainMenuViewModel => Container.Resolve<MainMenuViewModel>();

        public LicenseMenuViewModel LicenseMenuViewModel => Container.Resolve<LicenseMenuViewModel>();
    }
}
