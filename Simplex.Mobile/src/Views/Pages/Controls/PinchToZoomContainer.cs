using System;
using Xamarin.Forms;

namespace Simplex.Mobile.Views.Pages.Controls
{
    /// <summary>
    /// Lets the user zoom its content with a pinch, around the point pinched, never below the
    /// content's own size.
    /// </summary>
    public class PinchToZoomContainer : ContentView
    {
        private double _startScale = 1;

        public PinchToZoomContainer()
        {
            var pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinch);
        }

        private void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            switch (e.Status)
            {
                case GestureStatus.Started:
                    _startScale = Content.Scale;
                    Content.AnchorX = e.ScaleOrigin.X;
                    Content.AnchorY = e.ScaleOrigin.Y;
                    break;
                case GestureStatus.Running:
                    Content.Scale = Math.Max(1, Content.Scale + (e.Scale - 1) * _startScale);
                    break;
            }
        }
    }
}
