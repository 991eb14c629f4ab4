/*
 * Sets up a view whose code-behind reacts to binding-context changes. One handler shows the
 * dynamic-parameters heading only when at least one of the named parameter views is visible. The
 * other asks the common-info view to refresh when the scroll view gets a new context.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Pages.SimpPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZalveroMeasurementPage : ContentView
    {
        public ZalveroMeasurementPage()
        {
            // Creates the XAML-named elements, so it has to run before either handler reads them.
            InitializeComponent();
        }

        private void ZalveroMeasurementPage_BindingContextChanged(object sender, EventArgs e)
        {
            // A null context leaves the heading as it was last set. The OR reads each element's
            // visibility at the moment the context changes, so the heading is hidden only when
            // every listed element is hidden.
            if (BindingContext != null)
                dynamicParametersLabel.IsVisible = sensorType.IsVisible || sensorCharacteristic.IsVisible ||
                                                   measurementRange.IsVisible ||
                                                   measurementRangeEI.IsVisible || offset.IsVisible ||
                                                   sensorSupplyVoltage.IsVisible || isolation.IsVisible ||
                                                   coupling.IsVisible ||
                                                   bridgeType.IsVisible || bridgeSupplyVoltage.IsVisible ||
                                                   kFactor.IsVisible || elasticModulus.IsVisible ||
                                                   poissonRatio.IsVisible || bridgeCompletionResistor.IsVisible ||
                                                   eNCMaxRange.IsVisible ||
                                                   eNCNoOfPulses.IsVisible || eNCSignalType.IsVisible ||
                                                   eNCMode.IsVisible || eNCStartEdge.IsVisible ||
                                                   eNCThreshold.IsVisible
                                                   || eNCHystheresis.IsVisible || linearization.IsVisible ||
                                                   shuntResistance.IsVisible;
        }

        private void ScrollViewOnBindingContextChanged(object sender, EventArgs e)
        {
            CommonInfoView.ForceUpdate();
        }
    }
}
