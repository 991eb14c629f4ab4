/*
 * Runs one barcode scan in a popup with a 30-second timeout and feeds the read value into the home
 * view model's tag filter. Execute pushes the popup, subscribes OnRecognized, starts the timer
 * task and then the scanner. Whichever of OnRecognized or StartTimerAsync acts first pops the
 * popup. Page_Disappearing then stops the scanner, clears _isScanning, and either applies the
 * value or reports a wrong tag. The flags _recognized and _timerElapsed carry the outcome to
 * Page_Disappearing, and background NFC reads stay blocked from Execute until Page_Disappearing's
 * finally.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Simplex.Common.Interfaces.Services.Scanner;
using Simplex.Mobile.Services.Factories;
using Simplex.Mobile.ViewModels;
using Simplex.Mobile.ViewModels.Dialogs;
using Simplex.Mobile.Views;
using Simplex.Mobile.WebClientModule.Services;
using Unity;
using Xamarin.Forms;

namespace Simplex.Mobile.Commands.ScanCommands
{
    public class ScanQrCodeCommand : CommandBase
    {
        private readonly IUnityContainer _container;
        private readonly EventBusService _eventBusService;
        private readonly IBarCodeScannerService<View> _scanner;

        /// <summary>
        /// Created anew for each scan in Execute, and cancelled by OnRecognized or
        /// Page_Disappearing so that a finished scan's timeout does nothing.
        /// </summary>
        private CancellationTokenSource _ctsTimeoutTimer;
        /// <summary>
        /// Set when a scan starts and cleared in Page_Disappearing, or in Execute's catch when the
        /// scan fails to start. CanExecute returns false while it is set, so a second scan cannot
        /// start over an open popup.
        /// </summary>
        private bool _isScanning;
        private PopupPage _page;
        private bool _recognized;
        private string _recognizedValue = string.Empty;
        private bool _timerElapsed;

        public ScanQrCodeCommand(IUnityContainer container, EventBusService eventBusService)
        {
            _container = container;
            _eventBusService = eventBusService;
            container.RegisterInstance(this);
            _scanner = _container.Resolve<IBarCodeScannerService<View>>();
        }

        public override async void Execute(object parameter)
        {
            Disable();
            try
            {
                _isScanning = true;
                _page = _container.Resolve<DialogFactory>().ComposeDialog<BarScannerDialogViewModel>();
                _page.Disappearing += Page_Disappearing;
                _scanner.Recognized += OnRecognized;
                _container.Resolve<HomeViewModel>().BlockNFCBackgroundScanning();
                await _container.Resolve<INavigation>().PushPopupAsync(_page);
                // Both flags are reset for each scan, so a previous scan's outcome cannot decide
                // how this popup's close is handled.
                _recognized = false;
                _timerElapsed = false;
                _ctsTimeoutTimer = new CancellationTokenSource();
                // Not awaited. The token given to Task.Run only stops the task from starting,
                // while the delay inside reads the same field to be cancelled.
                _ = Task.Run(async () => { await StartTimerAsync(); }, _ctsTimeoutTimer.Token);
                await _scanner.StartScanAsync();
            }
            catch (Exception exc)
            {
                _scanner.Recognized -= OnRecognized;
                _isScanning = false;
                _container.Resolve<HomeViewModel>().ReleaseNFCBackgroundScanning();
            }
            finally
            {
                // This runs while _isScanning is still true, so CanExecute keeps returning false
                // until Page_Disappearing clears it.
                Enable();
            }
        }

        public override bool CanExecute(object parameter)
        {
            return !_isScanning && base.CanExecute(parameter);
        }

        private async Task StartTimerAsync()
        {
            try
            {
                await Task.Delay(TimeSpan.FromSeconds(30), _ctsTimeoutTimer.Token);
                // Checks again after the delay, because a read may land just as the delay
                // finishes. A cancel during the delay throws into the empty catch instead.
                if (_recognized || _ctsTimeoutTimer == null || _ctsTimeoutTimer.IsCancellationRequested) return;
                _scanner.Recognized -= OnRecognized;
                _recognized = false;
                _timerElapsed = true;
                // Popping the popup raises Page_Disappearing, which finds _timerElapsed set and no
                // read, so it reports a wrong tag.
                await _container.Resolve<INavigation>().PopPopupAsync();
            }
            catch (Exception exc)
            {
            }
        }

        private async void Page_Disappearing(object sender, EventArgs e)
        {
            Console.WriteLine("Page_Disappearing");
            try
            {
                _scanner.Recognized -= OnRecognized;
                _ctsTimeoutTimer?.Cancel();
                await _scanner.StopScanAsync();
                _page.Disappearing -= Page_Disappearing;
                _isScanning = false;
                // Tells bound controls that the command can run again.
                Enable();
                // A read takes precedence over a timeout, because _recognized is checked first.
                if (_recognized)
                {
                    _container.Resolve<HomeViewModel>().ApplyFilterWithTagAdding(_recognizedValue);
                }
                else if (_timerElapsed)
                {
                    await _container.Resolve<MainPage>().ProcessWrongTag();
                }
            }
            catch (Exception exc)
            {
            }
            finally
            {
                _container.Resolve<HomeViewModel>().ReleaseNFCBackgroundScanning();
            }
        }

        private async void OnRecognized(object sender, ScannerEventArgs e)
        {
            Console.WriteLine("OnRecognized");
            try
            {
                _scanner.Recognized -= OnRecognized;
                _recognized = true;
                // Stored before the popup is popped, because Page_Disappearing reads it to apply
                // the filter.
                _recognizedValue = e.Title;
                _ctsTimeoutTimer?.Cancel();
                await _scanner.StopScanAsync();
                _recognized = true;
                await _eventBusService.PublishAsync("sensors.qrcoderecognized.notify", _recognizedValue,
                                                    CancellationToken.None);
            }
            catch (Exception exc)
            {
            }
            finally
            {
                // Popping in finally closes the popup even when stopping or publishing throws, and
                // the close runs Page_Disappearing.
                await _container.Resolve<INavigation>().PopPopupAsync();
            }
        }
    }
}
