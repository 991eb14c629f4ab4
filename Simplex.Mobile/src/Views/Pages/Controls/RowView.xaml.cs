/*
 * A data-grid row that, when tapped, asks the resolved ShowLargeImageCommand to show a sensor's
 * image by passing the sensor's Id, and exposes a bindable SelectionColor.
 */
using System;
using FFImageLoading.Forms;
using Simplex.Common.Interfaces.Enums;
using Simplex.Mobile.Commands;
using Simplex.Mobile.Commands.DataGridCommands;
using Simplex.Mobile.Models;
using Simplex.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Senticode.Xamarin.Tools.Core;
using Unity;

namespace Simplex.Mobile.Views.Pages.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RowView : ContentView
    {
        public static readonly BindableProperty SelectionColorProperty = BindableProperty.Create(nameof(SelectionColor),
            typeof(Color), typeof(RowView));

        public Color SelectionColor 
        { 
            get => (Color)GetValue(SelectionColorProperty);
            set => SetValue(SelectionColorProperty, value);
        }

        private readonly ShowLargeImageCommand _command;
        
        public RowView()
        {
            InitializeComponent();
            // Resolved once in the constructor, so every tap on this row reuses the same command
            // instance.
            _command = ServiceLocator.Container.Resolve<ShowLargeImageCommand>();
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // Taps on rows whose context is not a SensorObject do nothing.
            if (!(BindingContext is SensorObject sensor))
                return;

            // Null or empty SensorPreviewPicture skips the command, so it only runs for sensors
            // that have a preview.
            if (string.IsNullOrEmpty(sensor.SensorPreviewPicture)) return;

            _command.Execute(sensor.Id);
        }
    }
}
