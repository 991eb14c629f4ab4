/*
 * Opens a popup dialog for removing a tag's TEDS value and pauses background NFC reads on the home
 * view model while it is open. Here the block is taken before the dialog is composed, so the catch
 * releases it if composing or pushing throws. On a normal close, OnPageDisappearing releases it
 * and removes itself from the page.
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
    public class RemoveTagTedsCommand : CommandBase
    {
        private readonly IUnityContainer _container;

        public RemoveTagTedsCommand(IUnityContainer container)
        {
            _container = container;
            container.RegisterInstance(this);
        }

        public override async void Execute(object parameter)
        {
            Disable();
            try
            {
                // A null, non-string or empty parameter returns before anything is blocked.
                if (string.IsNullOrEmpty(parameter as string)) return;

                _container.Resolve<HomeViewModel>().BlockNFCBackgroundScanning();

                var dialogPage = _container.Resolve<DialogFactory>().ComposeDialog<RemoveTagTedsDialogViewModel>();

                if (dialogPage.BindingContext is RemoveTagTedsDialogViewModel dialogViewModel)
                {
                    dialogPage.Disappearing += OnPageDisappearing;
                    // The direct cast cannot fail, because the check above already ended Execute
                    // for anything that is not a non-empty string.
                    dialogViewModel.TagTedsValue = (string)parameter;
                    await _container.Resolve<INavigation>().PushPopupAsync(dialogPage);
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
                // Removing the handler keeps a later Disappearing of this page from releasing a
                // second time.
                page.Disappearing -= OnPageDisappearing;
            }
            _container.Resolve<HomeViewModel>().ReleaseNFCBackgroundScanning();
        }
    }
}
