/*
 * Builds a camera barcode scanner view and passes each decoded result on as a Recognized event.
 * Initialize must run before any other call, since it creates the scanner and the Grid that hosts
 * it under a default overlay. StartScanAsync and StopScanAsync then switch scanning on and off on
 * the UI thread and attach or detach the result handler.
 */
using System;
using System.Threading.Tasks;
using Senticode.Base.Interfaces;
using Senticode.Base.Services;
using Simplex.Common.Interfaces.Services.Scanner;
using Unity;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace Simplex.Mobile.ScannerModule.Services
{
    internal class BarCodeScannerService : ServiceBase, IBarCodeScannerService<View>
    {
        private readonly IUnityContainer _container;

        private ZXingScannerView _scanner;

        public BarCodeScannerService(IUnityContainer container)
        {
            // Registering this object as the container's instance means later resolutions of the
            // interface return this same service, not a new one.
            _container = container.RegisterInstance<IBarCodeScannerService<View>>(this);
        }

        public View View { get; private set; }

        public override IResult Initialize() => base.Initialize(() =>
        {
            _scanner = new ZXingScannerView
            {
                Options =
                {
                    DelayBetweenAnalyzingFrames = 5,
                    DelayBetweenContinuousScans = 5
                }
            };

            var overlayLayout = new ZXingDefaultOverlay();

            View = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = {_scanner, overlayLayout}
            };
        });

        public override IResult Release() => base.Release(async () =>
        {
            // Release stops only a scanner that is currently scanning, and it depends on
            // Initialize having created _scanner.
            if (_scanner.IsScanning)
            {
                await StopScanAsync();
            }
        });

        public event EventHandler<ScannerEventArgs> Recognized;

        public async Task StartScanAsync()
        {
            // The view and its camera are changed on the UI thread.
            await Device.InvokeOnMainThreadAsync(() =>
            {
                // The handler is removed before it is added, so a second start without a stop
                // still raises Recognized once per barcode.
                _scanner.OnScanResult -= OnScanResult;
                _scanner.OnScanResult += OnScanResult;
                _scanner.IsScanning = true;
                _scanner.IsAnalyzing = true;
            });
        }

        private void OnScanResult(Result result)
        {
            // A null result or null text is raised as an empty string, so handlers never receive
            // null.
            Recognized?.Invoke(this, new ScannerEventArgs(result?.Text ?? string.Empty));
        } 

        public async Task StopScanAsync()
        {
            await Device.InvokeOnMainThreadAsync(() =>
            {
                _scanner.IsScanning = false;
                // Stopping leaves IsAnalyzing unchanged; the next start sets it to true again.
                _scanner.OnScanResult -= OnScanResult;
            });
        }
    }
}
