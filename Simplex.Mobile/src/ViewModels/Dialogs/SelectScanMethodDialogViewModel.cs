/*
 * Lets the user switch the search bar between RFID and barcode scanning from a popup. Both
 * commands go through ChangeSearchMethod, which disables the dialog, queues the new method onto
 * SearchBarViewModel on the main thread and closes the popup.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Senticode.Xamarin.Tools.MVVM.Attributes;
using Simplex.Common.Interfaces.Enums;
using Simplex.Mobile.ViewModels.Abstractions;
using Simplex.Mobile.Views.Pages.Dialogs;
using Unity;
using Xamarin.Forms;

namespace Simplex.Mobile.ViewModels.Dialogs
{
    [RequiredView(typeof(SelectSearchMethodDialog))]
    internal class SelectScanMethodDialogViewModel : DialogViewModelBase
    {
        private readonly IUnityContainer _container;

        private ScanMethod _scanMethod;

        private bool _isEnabled;

        public SelectScanMethodDialogViewModel(IUnityContainer container)
        {
            _container = container;

            IsEnabled = true;
            
            SetRfIdSearchCommand = new Command(SetRfIdSearch);

            SetBarcodeSearchCommand = new Command(SetBarcodeSearch);
        }

        public System.Windows.Input.ICommand SetRfIdSearchCommand { get; set; }
        
        public System.Windows.Input.ICommand SetBarcodeSearchCommand { get; set; }

        /// <summary>
        /// These are async void wrappers because Command expects a plain action.
        /// </summary>
        private async void SetBarcodeSearch()
        {
            await ChangeSearchMethod(ScanMethod.Barcode);
        }

        private async void SetRfIdSearch()
        {
            await ChangeSearchMethod(ScanMethod.Rfid);
        }

        private async System.Threading.Tasks.Task ChangeSearchMethod(ScanMethod scanMethod)
        {
            try
            {
                IsEnabled = false;

                // BeginInvokeOnMainThread only queues the work, so exceptions from SetScanMethod
                // escape this try block, and the popup may close before the method has changed.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _container.Resolve<SearchBarViewModel>().SetScanMethod(scanMethod);
                });
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on every path and closes the popup without animation.
                await _container.Resolve<INavigation>().PopPopupAsync(false);
            }
        }

        /// <summary>
        /// Neither command writes this property; the chosen method goes straight to
        /// SearchBarViewModel.
        /// </summary>
        public ScanMethod ScanMethod
        {
            get => _scanMethod;
            set => SetProperty(ref _scanMethod, value);
        }

        public bool IsEnabled 
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }
    }
}
