/*
 * Closes the topmost popup on the navigation stack resolved from the container. Any exception from
 * the pop is dropped, and the command is enabled again.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Unity;
using Xamarin.Forms;

namespace Simplex.Mobile.Commands.Navigation
{
    public class CloseDialogCommand : CommandBase
    {
        private readonly IUnityContainer _container;

        public CloseDialogCommand(IUnityContainer container)
        {
            _container = container;

            _container.RegisterInstance(this);
        }

        public override async void Execute(object parameter)
        {
            Disable();

            try
            {
                // LoginCommand and LogoutCommand reach this through AppCommands to dismiss their
                // dialog after they succeed.
                await _container.Resolve<INavigation>().PopPopupAsync();
            }
            catch (Exception)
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
