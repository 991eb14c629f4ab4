using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Simplex.Mobile.Models;
using Simplex.Mobile.ViewModels;
using Senticode.Xamarin.Tools.MVVM;

namespace Simplex.Mobile.Views.Regions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorCommonInfoView
    {
        public SensorCommonInfoView()
        {
            InitializeComponent();
            // The pages give this view their own context after the selected sensor's, so it updates again then.
            BindingContextChanged += (sender, args) => ForceUpdate();
        }

        public void ForceUpdate()
        {
            // Returns quietly when the context isn't a HomeViewModel.
            var model = BindingContext as HomeViewModel;
            if (model == null)
                return;
            // Sets the label directly, overriding the binding, so SignalName shows its current
            // value even without a change notification; a null sensor yields blank text.
            SignalNameLabel.Text = model.SelectedSensor == null
                                       ? string.Empty
                                       : model.SelectedSensor.SignalName;
        }
    }
}
