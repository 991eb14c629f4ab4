// Stand-in for the part of Xamarin.Forms.Platform.Android that 005 uses: the Forms activity (its application starts
// on the activity's start, sleeps on its stop, resumes on a restart, and gets the Back key), the effect and renderer
// bases (nothing renders: they only hold an element and a native view) and the colour conversion.
using Android.Content;
using Android.Widget;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private Application _application;
        private bool _started;

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application)
        {
            Application.SetCurrentApplication(application);
            _application = application;
            Forms.Enable(application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_started) _application?.SendResume();
            else _application?.SendStart();
            _started = true;
        }

        protected override void OnStop()
        {
            base.OnStop();
            _application?.SendSleep();
        }

        /// <summary>The Forms page gets Back first; the activity only when the page does not take it.</summary>
        public override void OnBackPressed()
        {
            if (_application?.MainPage?.SendBackButtonPressed() == true) return;
            base.OnBackPressed();
        }
    }

    public abstract class PlatformEffect : PlatformEffect<AViewGroup, AView>
    {
    }

    public class ElementChangedEventArgs<TElement> : System.EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public abstract class VisualElementRenderer<TElement> : AViewGroup where TElement : VisualElement
    {
        public TElement Element { get; protected set; }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        public TNativeView Control { get; protected set; }
    }

    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        public LabelRenderer() => Control = new TextView();
        public LabelRenderer(Context context) : this() { }
    }

    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        public WebViewRenderer(Context context) => Control = new global::Android.Webkit.WebView(context);
    }

    public class FormsEditText : EditText
    {
        public FormsEditText(Context context) : base(context)
        {
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) =>
            new global::Android.Graphics.Color((int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255), (int)(self.A * 255));
    }
}
