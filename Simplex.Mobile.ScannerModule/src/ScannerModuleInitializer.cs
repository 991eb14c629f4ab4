/*
 * Registers the module's barcode and NFC scanner services as the container's mappings for their
 * interfaces, and returns that same container so callers can chain further registrations.
 */
using Senticode.Xamarin.Tools.Core.Interfaces.Base;
using Simplex.Common.Interfaces.Services.Scanner;
using Simplex.Mobile.ScannerModule.Services;
using Unity;

namespace Simplex.Mobile.ScannerModule
{
    public class ScannerModuleInitializer : IInitializer
    {
        public static ScannerModuleInitializer Instance { get; } = new ScannerModuleInitializer();

        public IUnityContainer Initialize(IUnityContainer container) =>
            container
                .RegisterType<IBarCodeScannerService<Xamarin.Forms.View>, BarCodeScannerService>()
                .RegisterType<INfcScannerService, NfcScannerService>();
    }
}
