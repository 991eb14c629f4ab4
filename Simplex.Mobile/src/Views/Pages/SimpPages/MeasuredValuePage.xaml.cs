/*
 * Code-behind for a XAML content view. Whenever its binding context becomes non-null, it shows
 * dynamicParametersLabel only if at least one of four parameter views is visible. When the scroll
 * view's binding context changes, it forces CommonInfoView to refresh.
 */
using Simplex.Mobile.Models;
using Simplex.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Pages.SimpPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeasuredValuePage : ContentView
    {
        public MeasuredValuePage()
        {
            InitializeComponent();
        }

        private void MeasuredValuePage_BindingContextChanged(object sender, System.EventArgs e)
        {
            // A null context skips the update, so the label keeps whatever visibility it had
            // before.
            if (BindingContext != null)
            {
                dynamicParametersLabel.IsVisible = (MeasureRange.IsVisible || CalFactor.IsVisible || Sensitivity.IsVisible || SensorCharacteristic.IsVisible);
            }
        }

        private void ScrollViewOnBindingContextChanged(object sender, System.EventArgs e)
        {
            CommonInfoView.ForceUpdate();
        }
    }
}
