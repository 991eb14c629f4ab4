/*
 * Code-behind for a sensor information view that shows dynamicParametersLabel only while the
 * sensor type or sensitivity views are visible. When its binding context is a HomeViewModel, it
 * listens for SelectedSensor changes. On each change it rebinds CalibrationOkLabel to the newly
 * selected sensor. When the scroll view's binding context changes, it forces CommonInfoView to
 * refresh.
 */
using System.ComponentModel;
using Simplex.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Pages.SimpPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorInformationPage
    {
        public SensorInformationPage()
        {
            InitializeComponent();
        }

        private void SensorInformationPage_BindingContextChanged(object sender, System.EventArgs e)
        {
            if (BindingContext == null)
                return;

            dynamicParametersLabel.IsVisible = (sensorType.IsVisible || sensitivity.IsVisible);

            // Contexts of any other type get the label update but no property-change subscription.
            if (!(BindingContext is HomeViewModel homeVm))
                return;

            // Removing the handler before adding it leaves one subscription even when the same
            // view model is assigned more than once.
            homeVm.PropertyChanged -= HomeVmOnPropertyChanged;
            homeVm.PropertyChanged += HomeVmOnPropertyChanged;

        }

        private void HomeVmOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!(sender is HomeViewModel homeVm))
                return;

            if (e.PropertyName == nameof(homeVm.SelectedSensor))
            {
                // Only this label follows the selected sensor; the rest of the view stays bound to
                // the view model.
                CalibrationOkLabel.BindingContext = homeVm.SelectedSensor;
            }
        }

        private void ScrollViewOnBindingContextChanged(object sender, System.EventArgs e)
        {
            CommonInfoView.ForceUpdate();
        }
    }
}
