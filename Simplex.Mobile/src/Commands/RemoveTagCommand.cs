/*
 * Opens a popup dialog asking to remove a tag and hands the tag string to the dialog's view model.
 * While the dialog is open, background NFC reads on the home view model are paused. Execute blocks
 * those reads just before pushing the page. OnPageDisappearing releases them when the page closes,
 * and the catch releases them if composing or pushing throws.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Simplex.Mobile.Services.Factories;
using Simplex.Mobile.ViewModels;
using Simplex.Mobile.ViewModels.Dialogs;
using Unity;
using Xamarin.Forms;

namespace Simplex.Mobile.Commands
{
    public class RemoveTagCommand : CommandBase
    {
        private readonly IUnityContainer _container;

        public RemoveTagCommand(IUnityContainer container)
        {
            _container = container;
            container.RegisterInstance(this);
        }

        public override async void Execute(object parameter)
        {
            Disable();

            try
            {
                // A null, non-string or empty parameter ends here before any block is taken; the
                // finally still re-enables the command.
                if (string.IsNullOrEmpty(parameter as string)) return;

                var page = _container.Resolve<DialogFactory>().ComposeDialog<RemoveTagDialogViewModel>();
                if (page.BindingContext is RemoveTagDialogViewModel vm)
                {
                    _container.Resolve<HomeViewModel>().BlockNFCBackgroundScanning();
                    // Subscribed before the push, so the release in OnPageDisappearing pairs with
                    // the block just taken.
                    page.Disappearing += OnPageDisappearing;

                    vm.TagValue = parameter as string;
                    await _container.Resolve<INavigation>().PushPopupAsync(page);
                }
            }
            catch (Exception exc)
            {
                _container.Resolve<HomeViewModel>().ReleaseNFCBackgroundScanning();
            }
            finally
            {
                Enable();
            }
        }
        private void OnPageDisappearing(object sender, EventArgs args)
        {
            Page page = sender as Page;
            if (page != null)
            {
                // Unsubscribing keeps a later Disappearing of the same page instance from
                // releasing again.
                page.Disappearing -= OnPageDisappearing;
            }
            _container.Resolve<HomeViewModel>().ReleaseNFCBackgroundScanning();

        }
    }
}
