/*
 * Runs one NFC tag read whose value is published on the event bus and applied to the home view
 * model's tag filter, while background NFC reads are paused. Outside iOS, or when NFC is not
 * available, Execute shows a status popup, and closing it runs Page_Disappearing to tear the scan
 * down and resume background reads. On iOS with NFC available, no popup is shown, and the
 * scanner's IOSCancelled event runs iOS_Disappearing instead. OnRecognized, the timeout in
 * StartTimerAsync and both disappearing handlers share _recognized, _timerElapsed and
 * _ctsTimeoutTimer. Each event handler unsubscribes itself, so a scan's events are handled once.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Senticode.Xamarin.Tools.Core.Localize;
using Senticode.Xamarin.Tools.MVVM.Services.Dialogs;
using Simplex.Common.Interfaces.Services.Scanner;
using Simplex.Common.Strings;
using Simplex.Mobile.Services.Factories;
using Simplex.Mobile.ViewModels;
using Simplex.Mobile.ViewModels.Dialogs;
using Simplex.Mobile.Views;
using Simplex.Mobile.WebClientModule.Services;
using Unity;
using Xamarin.Forms;

namespace Simplex.Mobile.Commands.ScanCommands
{
    public class ScanRfIdCodeCommand : CommandBase
    {
        private readonly IUnityContainer _container;
        private readonly EventBusService _eventBusService;
        private readonly INfcScannerService _scanner;

        /// <summary>
        /// Created in Execute only for an Available status, and cancelled when a tag is read or the
        /// popup closes.
        /// </summary>
        private CancellationTokenSource _ctsTimeoutTimer;
        private PopupPage _page;
        private bool _recognized;
        private string _recognizedValue = string.Empty;
        private bool _timerElapsed;

        public ScanRfIdCodeCommand(IUnityContainer container, EventBusService eventBusService)
        {
            _container = container;
            _eventBusService = eventBusService;
            container.RegisterInstance(this);
            _scanner = _container.Resolve<INfcScannerService>();
        }

        public override async void Execute(object parameter)
        {
            Disable();
            try
            {
                var status = _scanner.CheckNfcAvailability();
                // On iOS with status Available, no popup is pushed and nothing is blocked
                // here, and the scan starts directly. Every other platform or status shows the
                // popup with a status message.
                if (Device.RuntimePlatform != Device.iOS || status != NfcStatus.Available)
                {
                    var homeVm = _container.Resolve<HomeViewModel>();
                    // This block and the deactivation below are undone together, by Release and
                    // Activate, in Page_Disappearing's finally and in Execute's catch.
                    homeVm.BlockNFCBackgroundScanning();

                    homeVm.DeactivateNfcBackgroundScanning();

                    _page = _container.Resolve<DialogFactory>().ComposeDialog<RfIdScannerDialogViewModel>();
                    // A binding context of another type leaves scannerVm null; the popup is still
                    // pushed, only without a status message.
                    var scannerVm = _page.BindingContext as RfIdScannerDialogViewModel;

                    _page.Disappearing += Page_Disappearing;

                    switch (status)
                    {
                        case NfcStatus.Unsupported:
                        {
                            if (scannerVm != null)
                                scannerVm.RfidMessage =
                                    LocalizeCodeExtension.L(ResourceKeys.NfcNotSupportedMessage);
                            break;
                        }
                        case NfcStatus.Disabled:
                        {
                            if (scannerVm != null)
                                scannerVm.RfidMessage = LocalizeCodeExtension.L(ResourceKeys.NfcDisabledMessage);
                            break;
                        }
                        case NfcStatus.Available:
                        {
                            if (scannerVm != null)
                                scannerVm.RfidMessage = LocalizeCodeExtension.L(ResourceKeys.NfcOkMessage);
                            break;
                        }
                    }

                    await _container.Resolve<INavigation>().PushPopupAsync(_page);
                }

                // Subscribed on every path, so a close by either Page_Disappearing or
                // iOS_Disappearing removes it.
                _scanner.IOSCancelled += iOS_Disappearing;
                _scanner.Recognized += OnRecognized;
                _recognized = false;
                _timerElapsed = false;

                // The 30-second timeout runs only for Available. For Unsupported or
                // Disabled, the popup stays until it is closed some other way.
                if (status == NfcStatus.Available)
                {
                    _ctsTimeoutTimer = new CancellationTokenSource();
                    // The token is read from the field when the lambda runs. A cancel while the
                    // task waits in Task.Delay throws into StartTimerAsync's empty catch.
                    _ = Task.Run(async () => { await StartTimerAsync(_ctsTimeoutTimer.Token); });
                }

                await _scanner.StartScanAsync();
            }
            catch (Exception exc)
            {
                // Resumes background reads on any failure, on every platform, including iOS with
                // Available, where Execute took no block.
                var homeVm = _container.Resolve<HomeViewModel>();
                homeVm.ReleaseNFCBackgroundScanning();
                homeVm.ActivateNfcBackgroundScanning();
            }
            finally
            {
                Enable();
            }
        }

        private async Task StartTimerAsync(CancellationToken cancellationToken)
        {
            try
            {
                await Task.Delay(TimeSpan.FromSeconds(30), cancellationToken);
                // A read that lands just as the delay ends is caught by this check. An earlier
                // cancel throws out of Task.Delay before it is reached.
                if (_recognized || cancellationToken.IsCancellationRequested) return;
                _scanner.Recognized -= OnRecognized;
                _recognized = false;
                _timerElapsed = true;
                // On iOS with Available no popup was pushed, so the wrong tag is reported here.
                if (Device.RuntimePlatform != Device.iOS) await _container.Resolve<INavigation>().PopPopupAsync();
                else Device.BeginInvokeOnMainThread(async () => await _container.Resolve<MainPage>().ProcessWrongTag());
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// A teardown step that throws is dropped, and the finally block still restores background
        /// NFC reads.
        /// </summary>
        private async void Page_Disappearing(object sender, EventArgs e)
        {
            try
            {
                Console.WriteLine("Page_Disappearing");
                _scanner.Recognized -= OnRecognized;
                _ctsTimeoutTimer?.Cancel();
                await _scanner.StopScanAsync();
                _page.Disappearing -= Page_Disappearing;
                _scanner.IOSCancelled -= iOS_Disappearing;

                // A recognized value is applied once, by OnRecognized after the popup has closed;
                // a timeout reports a wrong tag only when nothing was read.
                if (!_recognized && _timerElapsed)
                {
                    // Reported here only outside iOS with Available, because the timer reports it
                    // directly when no popup exists.
                    await _container.Resolve<MainPage>().ProcessWrongTag();
                }
            }
            catch (Exception exc)
            {
            }
            finally
            {
                // Runs even when a teardown step throws, so background reads resume on every popup
                // close.
                var homeVm = _container.Resolve<HomeViewModel>();
                homeVm.ReleaseNFCBackgroundScanning();
                homeVm.ActivateNfcBackgroundScanning();
            }
        }

        /// <summary>
        /// Handles the scanner's iOS cancel event. It only stops the scanner and drops both
        /// subscriptions, because there is no popup to close and no background-read block to undo.
        /// </summary>
        private async void iOS_Disappearing(object sender, EventArgs e)
        {
            Console.WriteLine("iOS_Disappearing");
            _scanner.Recognized -= OnRecognized;
            await _scanner.StopScanAsync();
            _scanner.IOSCancelled -= iOS_Disappearing;
        }

        private async void OnRecognized(object sender, ScannerEventArgs e)
        {
            try
            {
                Console.WriteLine("OnRecognized");
                _scanner.Recognized -= OnRecognized;
                _recognizedValue = e.Title;
                // Cancelling before StopScanAsync makes a pending timeout throw out of its delay
                // instead of popping the popup as a wrong tag.
                _ctsTimeoutTimer?.Cancel();
                await _scanner.StopScanAsync();
                // Set only after the scanner has stopped; Page_Disappearing reads it to skip the
                // wrong-tag report.
                _recognized = true;
                await _eventBusService.PublishAsync("sensors.rfidrecognized.notify", _recognizedValue,
                                                    CancellationToken.None);
            }
            catch (Exception exc)
            {
            }
            finally
            {
                // Outside iOS, the popup closes here, which runs Page_Disappearing; with
                // _recognized set, it reports no wrong tag.
                if (Device.RuntimePlatform != Device.iOS) await _container.Resolve<INavigation>().PopPopupAsync();
                // It is necessary cause:
                // When the applications are in the queue and flipped twice -> two PopPopupAsync are invoked -> extra page is visible!!!
                // When the page is animated -> two PopPopupAsync are invoked -> extra page is visible!!!
                _ = Task.Delay(500).ContinueWith(prev =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // BeginInvokeOnMainThread moves the filter change from the delayed
                        // continuation onto the UI thread, using the value stored above.
                        _container.Resolve<HomeViewModel>().ApplyFilterWithTagAdding(_recognizedValue);
                    });
                });
            }
        }
    }
}
