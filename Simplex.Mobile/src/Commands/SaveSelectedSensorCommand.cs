/*
 * Saves the home view model's selected sensor while marking it busy, then refreshes the common
 * info on the specimen page resolved from the container. A failure in saving or refreshing is
 * swallowed by the empty catch. The finally then clears the busy state and re-enables the command.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Simplex.Mobile.Services;
using Simplex.Mobile.Services.Factories;
using Simplex.Mobile.ViewModels;
using Simplex.Mobile.ViewModels.Dialogs;
using Simplex.Mobile.Views.Pages.SimpPages;
using Unity;
using Xamarin.Forms;

namespace Simplex.Mobile.Commands
{
    public class SaveSelectedSensorCommand : CommandBase
    {
        private readonly IUnityContainer _container;

        public SaveSelectedSensorCommand(IUnityContainer container)
        {
            _container = container;
            container.RegisterInstance(this);
        }

        public override async void Execute(object parameter)
        {
            Disable();
            HomeViewModel homeVm = _container.Resolve<HomeViewModel>();
            try
            {
                homeVm.SetIsBusy(true);
                await homeVm.SaveSelectedSensor();
                // Runs only after the save has completed, so a save that throws also skips the
                // refresh.
                _container.Resolve<TestSpecimenPage>().UpdateCommonInfo();
            }
            catch (Exception)
            {
            }
            finally
            {
                homeVm.SetIsBusy(false);
                Enable();
            }
        }
    }
}
