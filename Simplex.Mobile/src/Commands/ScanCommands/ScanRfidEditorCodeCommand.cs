/*
 * Opens the RFID editor and starts an NFC scan whose results are written into the editor's value.
 * Except on iOS with NFC available, it first pauses the home screen's background NFC scanning and
 * pushes the editor popup. The popup shows the passed value and an NFC status message, and the
 * command listens for the page disappearing. On iOS with NFC available it skips the popup and only
 * starts the scan. Scan handlers are attached before StartScanAsync and removed when the page
 * disappears or the iOS scan is cancelled.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Senticode.Xamarin.Tools.Core.Localize;
using Simplex.Common.Interfaces.Services.Scanner;
using Simplex.Common.Strings;
using Simplex.Mobile.Services.Factories;
using Simplex.Mobile.ViewModels;
using Simplex.Mobile.ViewModels.Dialogs;
using Unity;
using Xamarin.Forms;

namespace Simplex.Mobile.Commands.ScanCommands
{
    public class ScanRfidEditorCodeCommand : CommandBase
    {
        private readonly IUnityContainer _container;
        private readonly INfcScannerService _scanner;

        /// <summary>
        /// Holds the editor page from the latest Execute; Page_Disappearing uses it to remove its
        /// own handler.
        /// </summary>
        private PopupPage _page;

        public ScanRfidEditorCodeCommand(IUnityContainer container)
        {
            _container = container;

            _container.RegisterInstance(this);

            _scanner = container.Resolve<INfcScannerService>();
        }

        public override async void Execute(object parameter)
        {
            Disable();

            try
            {
                var nfcStatus = _scanner.CheckNfcAvailability();

                // Example: Android with NFC available enters this block, iOS with NFC available
                // skips it and only starts the scan, and iOS with NFC disabled shows the editor
                // with the disabled message.
                if (Device.RuntimePlatform != Device.iOS || nfcStatus != NfcStatus.Available)
                {
                    // Home screen background NFC scanning is blocked, and the reader mode that would
                    // take the tags off this scan is off, while the editor is open. Page_Disappearing
                    // undoes both, and so does the catch below if setup fails.
                    _container.Resolve<HomeViewModel>().BlockNFCBackgroundScanning();
                    _container.Resolve<HomeViewModel>().DeactivateNfcBackgroundScanning();

                    _page = _container.Resolve<DialogFactory>().ComposeDialog<RfIdEditorDialogViewModel>();

                    if (_page.BindingContext is RfIdEditorDialogViewModel viewModel)
                    {
                        viewModel.RfidValue = parameter as string;
                        // OldRfidValue keeps the value the editor opened with, before any scan
                        // overwrites RfidValue.
                        viewModel.OldRfidValue = viewModel.RfidValue;

                        _page.Disappearing += Page_Disappearing;

                        // Any status not listed here leaves RfidMessage unset.
                        switch (nfcStatus)
                        {
                            case NfcStatus.Unsupported:
                                viewModel.RfidMessage = ResourceKeys.NfcNotSupportedMessage.L();
                                break;
                            case NfcStatus.Disabled:
                                viewModel.RfidMessage = ResourceKeys.NfcDisabledMessage.L();
                                break;
                            case NfcStatus.Available:
                                viewModel.RfidMessage = ResourceKeys.NfcOkMessage.L();
                                break;
                        }
                    }

                    await _container.Resolve<INavigation>().PushPopupAsync(_page);
                }

                // These handlers are removed only in Page_Disappearing and iOS_Disappearing.
                _scanner.IOSCancelled += iOS_Disappearing;
                _scanner.Recognized += OnRecognized;

                await _scanner.StartScanAsync();
            }
            catch (Exception)
            {
                _container.Resolve<HomeViewModel>().ReleaseNFCBackgroundScanning();
                _container.Resolve<HomeViewModel>().ActivateNfcBackgroundScanning();
            }
            finally
            {
                Enable();
            }
        }

        /// <summary>
        /// A failure to stop the scan is dropped, and the finally still releases and reactivates
        /// background scanning.
        /// </summary>
        private async void Page_Disappearing(object sender, EventArgs e)
        {
            try
            {
                // Recognized is removed before the scan stops, so a tag read while the scan is
                // stopping is not written to the editor.
                _scanner.Recognized -= OnRecognized;
                await _scanner.StopScanAsync();

                _page.Disappearing -= Page_Disappearing;
                _scanner.IOSCancelled -= iOS_Disappearing;
            }
            catch (Exception)
            {
            }
            finally
            {
                _container.Resolve<HomeViewModel>().ReleaseNFCBackgroundScanning();
                _container.Resolve<HomeViewModel>().ActivateNfcBackgroundScanning();
            }
        }

        /// <summary>
        /// Runs when the iOS scan is cancelled. It stops the scan and removes its own handler, and
        /// it leaves background scanning as it is.
        /// </summary>
        private async void iOS_Disappearing(object sender, EventArgs e)
        {
            _scanner.Recognized -= OnRecognized;
            await _scanner.StopScanAsync();

            _scanner.IOSCancelled -= iOS_Disappearing;
        }

        private async void OnRecognized(object sender, ScannerEventArgs e)
        {
            // The view model comes from the container, not from _page, so the tag reaches the open
            // editor only if the container returns the instance that dialog is bound to.
            _container.Resolve<RfIdEditorDialogViewModel>().RfidValue = e.Title;
        }
    }
}
