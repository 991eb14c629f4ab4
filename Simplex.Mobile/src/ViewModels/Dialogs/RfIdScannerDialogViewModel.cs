/*
 * Holds one bindable message string for the RFID scanner dialog and is the base that the RFID
 * editor dialog view model extends.
 */
using Senticode.Xamarin.Tools.MVVM.Attributes;
using Simplex.Mobile.ViewModels.Abstractions;
using Simplex.Mobile.Views.Pages.Dialogs;

namespace Simplex.Mobile.ViewModels.Dialogs
{
    [RequiredView(typeof(RfIdScannerDialog))]
    internal class RfIdScannerDialogViewModel : DialogViewModelBase
    {
        private string _rfidMessage;

        public string RfidMessage
        {
            get => _rfidMessage;
            set => SetProperty(ref _rfidMessage, value);
        }
    }
}
