/*
 * Keeps this list's selection and a yellow row highlight in step with a HomeViewModel's selected
 * sensor. When the binding context becomes a HomeViewModel, the view subscribes to SensorsFiltered
 * and, on each filter, finds the selected sensor by Id in Sensors, then selects it and scrolls to
 * it on the main thread. Taps on rows go through MarkSelectedSensor, which restores the previous
 * row's saved background, remembers the new row, its color and its sensor, then paints it. Size
 * changes re-mark a different row that now shows the last tapped sensor.
 */
using System;
using System.Linq;
using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Simplex.Mobile.Models;
using Simplex.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Pages.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataGridView : ContentView
    {
        /// <summary>
        /// The view model currently subscribed to, kept so its SensorsFiltered handler can be
        /// detached when the binding context changes.
        /// </summary>
        HomeViewModel _homeViewModel;
        
        /// <summary>
        /// The painted row and its color before painting, restored whenever another row is marked.
        /// </summary>
        private RowView _lastTappedRowView;
        private Color _lastTappedBackgroundColor;

        /// <summary>
        /// Sensor of the last marked row, compared by Id in OnSizeChanged to move the highlight to
        /// another row showing it.
        /// </summary>
        private SensorObject _lastTappedSensor;

        public DataGridView()
        {
            InitializeComponent();
        }

        private void ListView_OnBindingContextChanged(object sender, EventArgs e)
        {
            // Unsubscribe from the previous view model so a replaced or cleared context no longer
            // drives this list.
            if (_homeViewModel != null)
            {
                _homeViewModel.SensorsFiltered -= HomeViewModelOnSensorsFiltered;
            }

            if (!(BindingContext is HomeViewModel homeViewModel))
                return;

            _homeViewModel = homeViewModel;
            _homeViewModel.SensorsFiltered += HomeViewModelOnSensorsFiltered;

            UpdateSelectedSensor();
        }

        private void HomeViewModelOnSensorsFiltered(object sender, EventArgs e)
        {
            UpdateSelectedSensor();
        }

        private void UpdateSelectedSensor()
        {
            if (_homeViewModel == null)
                return;

            if (_homeViewModel.SelectedSensor == null)
            {
                SensorsListView.SelectedItem = null;
                return;
            }
            
            // Matches by Id, so the item given to the list is the instance held in Sensors; null
            // when the filtered list no longer holds that sensor, which clears the selection
            // below.
            var selected = _homeViewModel.Sensors.FirstOrDefault(s => s.Id == _homeViewModel.SelectedSensor.Id);

            Device.BeginInvokeOnMainThread(() =>
            {
                SensorsListView.SelectedItem = selected;
                if (selected != null)
                {
                    SensorsListView.ScrollTo(selected, ScrollToPosition.MakeVisible, true);
                    
                    // Re-highlights using the last tapped row view, since the row for the selected
                    // item is not known here; a recycled row now showing another sensor is cleared.
                    if ((_lastTappedRowView?.BindingContext as SensorObject)?.Id == selected.Id)
                        MarkSelectedSensor(_lastTappedRowView, selected);
                    else if (_lastTappedRowView != null)
                        _lastTappedRowView.BackgroundColor = _lastTappedBackgroundColor;
                }
            });
        }

        private void OnTapped(object sender, EventArgs e)
        {
            // The sensor comes from either a gesture's TappedEventArgs or a ClickedEventArgs
            // parameter; any other type leaves it null, and MarkSelectedSensor then returns with
            // nothing changed.
            SensorObject sensor = (e as TappedEventArgs)?.Parameter as SensorObject;
            if (sensor == null)
            {
                sensor = (e as ClickedEventArgs)?.Parameter as SensorObject;
            }

            MarkSelectedSensor(sender as RowView, sensor);
        }
        private void MarkSelectedSensor(RowView rowView, SensorObject sensor)
        {
            if (rowView == null)
                return;

            if (sensor == null)
                return;

            
            if (_lastTappedRowView != null)
            {
                _lastTappedRowView.BackgroundColor = _lastTappedBackgroundColor;
            }

            _lastTappedRowView = rowView;
            // Saved before painting, so re-tapping the same row still stores its original color,
            // because the line above has just restored it.
            _lastTappedBackgroundColor = rowView.BackgroundColor;
            
            _lastTappedSensor = sensor;

            // The "SelectionYellow" key must be present in the application resources for this
            // lookup and cast.
            rowView.BackgroundColor = (Color)Application.Current.Resources["SelectionYellow"];

            Device.BeginInvokeOnMainThread(() =>
            {
                SensorsListView.SelectedItem = sensor;
            });
        }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            if (sender is RowView rowView)
            {
                // Hash codes stand in for row identity: the same sensor Id on a different row
                // means the list has moved the sensor to another row, so the highlight follows it.
                if (rowView.BindingContext is SensorObject sensor && _lastTappedSensor?.Id == sensor.Id && _lastTappedRowView?.GetHashCode() != rowView?.GetHashCode())
                {
                    MarkSelectedSensor(rowView, _lastTappedSensor);
                }
            }
        }
    }
}
