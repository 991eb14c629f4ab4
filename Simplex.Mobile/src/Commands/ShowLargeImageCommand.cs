/*
 * Shows an image in a popup, either loaded by a Guid through the dialog view model or given
 * directly as an ImageSource. Background NFC reads on the home view model stay paused while the
 * popup is open. The setter's result decides whether the page is pushed. When it is not pushed,
 * OnPageDisappearing is called by hand, so the block taken before it is still released and the
 * handler removed.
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
    public class ShowLargeImageCommand : CommandBase
    {
        private readonly IUnityContainer _container;

        public ShowLargeImageCommand(IUnityContainer container)
        {
            _container = container;
            container.RegisterInstance(this);
        }

        public override async void Execute(object parameter)
        {
            Disable();
            try
            {
                // Null returns before any block is taken; the finally still re-enables the
                // command.
                if (parameter == null) return;

                var page = _container.Resolve<DialogFactory>().ComposeDialog<LargeImageDialogViewModel>();

                if (page.BindingContext is LargeImageDialogViewModel dialogViewModel)
                {
                    _container.Resolve<HomeViewModel>().BlockNFCBackgroundScanning();
                    // Background NFC reads are released when this page disappears, or at once
                    // when it is not shown.
                    page.Disappearing += OnPageDisappearing;
                    if (parameter is Guid)
                    {
                        // SetImage is awaited before the push, and a false result skips showing
                        // the popup.
                        if (await dialogViewModel.SetImage((Guid)parameter))
                        {
                            await _container.Resolve<INavigation>().PushPopupAsync(page);
                        }
                        else
                        {
                            // Called with the page as sender, so the handler both unsubscribes
                            // itself and releases the block.
                            OnPageDisappearing(page, EventArgs.Empty);
                        }
                    }
                    else if (dialogViewModel.SetImageSource((ImageSource)parameter))
                    {
                        await _container.Resolve<INavigation>().PushPopupAsync(page);
                    }
                    else
                    {
                        OnPageDisappearing(page, EventArgs.Empty);
                    }

                }
            }
            catch (Exception exc)
            {
                // The page is not shown, so its Disappearing never releases background NFC reads.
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
                // Removing the handler keeps a later Disappearing of this page from releasing
                // again.
                page.Disappearing -= OnPageDisappearing;
            }
            _container.Resolve<HomeViewModel>().ReleaseNFCBackgroundScanning();

        }
    }
}
