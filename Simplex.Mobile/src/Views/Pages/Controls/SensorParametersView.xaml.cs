/*
 * Shows the bound sensor's parameters that have a signal in listView, reading the view's own
 * binding context rather than the sender's.
 */
using Simplex.Common.Interfaces.Models.Sensor.SensorUIObject;
using Simplex.Mobile.Models;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Pages.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorParametersView : ContentView
    {
        public SensorParametersView()
        {
            InitializeComponent();
        }

        private void Collection_BindingContextChanged(object sender, EventArgs e)
        {
            // A null or non-sensor context returns early, leaving the previous ItemsSource in
            // place.
            if (!(BindingContext is SensorObject sensor))
            {
                return;
            }

            // Drops null entries and any with an empty Signal, so three parameters with one blank
            // give two rows.
            var parameters = sensor.Parameters.Where(p => p != null && !string.IsNullOrEmpty(p.Signal)).ToList();
            listView.ItemsSource = parameters;
        }
    }
}
