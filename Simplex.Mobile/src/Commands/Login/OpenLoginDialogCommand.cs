/*
 * Builds the login dialog through DialogFactory and tells its view model whether the user is
 * already logged in. It then pushes the dialog as a popup. If the page's binding context is not a
 * LoginDialogViewModel, nothing is shown.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Simplex.Common.Interfaces.Services.Data;
using Simplex.Mobile.Services.Factories;
using Simplex.Mobile.ViewModels.Dialogs;
using Unity;
using Xamarin.Forms;

namespace Simplex.Mobile.Commands.Login
{
    public class OpenLoginDialogCommand : CommandBase
    {
        private readonly IUnityContainer _container;

        public OpenLoginDialogCommand(IUnityContainer container)
        {
            _container = container;

            _container.RegisterInstance(this);
        }

        public override async void Execute(object parameter)
        {
            Disable();

            try
            {
                var page = _container.Resolve<DialogFactory>().ComposeDialog<LoginDialogViewModel>();

                if (page.BindingContext is LoginDialogViewModel viewModel)
                {
                    // Set from the authentication service before the push, so the value is already
                    // in place when the page first appears.
                    viewModel.LoggedIn = _container.Resolve<IAuthenticationService>().Logined;
                    await _container.Resolve<INavigation>().PushPopupAsync(page);
                }
            }
            catch (Exception e)
            {
                // ignored
            }
            finally
            {
                Enable();
            }
        }
    }
}
