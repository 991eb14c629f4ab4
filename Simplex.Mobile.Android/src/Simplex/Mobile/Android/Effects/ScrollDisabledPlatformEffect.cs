/*
 * Makes a Forms WebView grow to the height of its content instead of scrolling inside itself.
 * While attached, the effect hides the vertical scrollbar. Whenever the WebView's size changes, it
 * measures the page's content height several times and copies it into HeightRequest. Elements that
 * are not a WebView shown by a WebViewRenderer are left alone.
 */
using System;
using System.Threading.Tasks;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportEffect(typeof(Simplex.Mobile.Android.Effects.ScrollDisabledPlatformEffect), "ScrollDisabledEffect")]

namespace Simplex.Mobile.Android.Effects
{
    class ScrollDisabledPlatformEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
           if( Element is WebView webView )
            {
                var platformView = Container as WebViewRenderer;
                if(platformView != null)
                {
                    platformView.VerticalScrollBarEnabled = false;
                    webView.SizeChanged += OnSizeChanged;
                }
            }
        }

        private async void OnSizeChanged(object sender, EventArgs e)
        {

            if (Element is WebView webView)
            {
                if (Container is WebViewRenderer render)
                {
                    // Measures four times, after waits of 200, 150, 100 and 50 ms (500 ms in all),
                    // because the page may still be laying out after the size change.
                    for(var time = 200; time >=50; time -= 50)
                    {
                        await Task.Delay(time);
                        SetContentSizeToFit(render, webView);
                    }
                }
            }
        }

        private void SetContentSizeToFit(WebViewRenderer webViewRenderer, WebView webView)
        {
            // Updates only when the heights differ by more than 0.05; each change to HeightRequest
            // can raise SizeChanged again and start another round.
            if (Math.Abs(webView.HeightRequest - webViewRenderer.Control.ContentHeight) > 0.05)
            {
                webView.HeightRequest = webViewRenderer.Control.ContentHeight;
                webViewRenderer.VerticalScrollBarEnabled = false;
            }
        }

        protected override void OnDetached()
        {
            if( Element is WebView webView)
            {
                var platformView = Container as WebViewRenderer;
                if(platformView != null)
                {
                    platformView.VerticalScrollBarEnabled = true;
                    webView.SizeChanged -= OnSizeChanged;
                }
            }
        }
    }
}
