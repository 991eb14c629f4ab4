/*
 * Edits one of HomeViewModel's three RFID/barcode tag slots in place. Save replaces the slot
 * holding OldRfidValue with RfidValue, and Delete does the same with an empty string.
 */
using Senticode.Xamarin.Tools.MVVM.Attributes;
using Simplex.Mobile.Views.Pages.Dialogs;
using Unity;
using Xamarin.Forms;

namespace Simplex.Mobile.ViewModels.Dialogs
{
    [RequiredView(typeof(RfIdEditorDialog))]
    internal class RfIdEditorDialogViewModel : RfIdScannerDialogViewModel
    {
        private readonly IUnityContainer _container;

        private string _rfidValue;
        private string _oldRfidValue;

        public RfIdEditorDialogViewModel(IUnityContainer container)
        {
            _container = container;

            Save = new Command(UpdateValue);
            Delete = new Command(() => 
            {
                RfidValue = string.Empty;
                UpdateValue();
            });
        }

        public System.Windows.Input.ICommand Save { get; set; }
        public System.Windows.Input.ICommand Delete { get; set; }

        /// <summary>
        /// Slots are checked in the order I, II, III, and only the first match changes. For
        /// example, slots A, B, A with old value A and new value C become C, B, A. If no slot
        /// matches, nothing changes, and the method neither saves nor closes the popup.
        /// </summary>
        private void UpdateValue()
        {
            var homeVm = _container.Resolve<HomeViewModel>();

            if (homeVm.TagRFIDBarCodeI == OldRfidValue)
            {
                homeVm.TagRFIDBarCodeI = RfidValue;
            }
            else if (homeVm.TagRFIDBarCodeII == OldRfidValue)
            {
                homeVm.TagRFIDBarCodeII = RfidValue;
            }
            else if (homeVm.TagRFIDBarCodeIII == OldRfidValue)
            {
                homeVm.TagRFIDBarCodeIII = RfidValue;
            }
        }

        public string RfidValue
        {
            get => _rfidValue;
            set => SetProperty(ref _rfidValue, value);
        }

        public string OldRfidValue
        {
            get => _oldRfidValue;
            set => SetProperty(ref _oldRfidValue, value);
        }
    }
}
