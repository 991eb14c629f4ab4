/*
 * Shows a bar-code scanner in a dialog by exposing the scanner service's view as Scanner. On
 * initialization the service is resolved and initialized if it reports that it is not yet
 * initialized, and then its view is taken. Scanner is filled only while it is still null, so a
 * repeated initialization keeps the view it already has.
 */
using System.Threading.Tasks;

using Senticode.Base.Interfaces;
using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Senticode.Xamarin.Tools.MVVM.Attributes;
using Senticode.Xamarin.Tools.MVVM.Extensions;

using Simplex.Common.Interfaces.Services.Scanner;
using Simplex.Mobile.Models;
using Simplex.Mobile.ViewModels.Abstractions;
using Simplex.Mobile.Views.Pages.Dialogs;

using Unity;

using Xamarin.Forms;

namespace Simplex.Mobile.ViewModels.Dialogs
{
    [RequiredView(typeof(BarScannerDialog))]
    internal class BarScannerDialogViewModel : DialogViewModelBase
    {
        private IBarCodeScannerService<View> _scannerService;
        public override async Task OnInitializedAsync(object sender, ViewBaseEventArgs eventArgs)
        {
            await base.OnInitializedAsync(sender, eventArgs);
            _scannerService = Container.Resolve<IBarCodeScannerService<View>>();
            if (Scanner == null)
            {
                if (!_scannerService.IsInitialized)
                {
                    _scannerService.Initialize();
                }

                Scanner = _scannerService.View;
            }
        }

        private View _scanner;

        public View Scanner
        {
            get => _scanner;
            set => SetProperty(ref _scanner, value);
        }
    }
}
