/*
 * Lets a MultiLineLabel show a fixed number of lines on Android by taking the native TextView out
 * of single-line mode and setting its line count.
 */
using Android.Content;
using Simplex.Mobile.Staff.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(MultiLineLabel), typeof(Simplex.Mobile.Android.Renderers.MultiLineLabelRenderer))]

namespace Simplex.Mobile.Android.Renderers
{
    public class MultiLineLabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            var multiLineLabel = (MultiLineLabel)Element;
            // Element can be null here, and a Lines value of -1 leaves the native view as
            // LabelRenderer set it up.
            if (multiLineLabel != null && multiLineLabel.Lines != -1)
            {
                Control.SetSingleLine(false);
                Control.SetLines(multiLineLabel.Lines);
            }
        }
    }
}
