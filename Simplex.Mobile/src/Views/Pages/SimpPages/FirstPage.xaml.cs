/*
 * Loads the XAML-defined view, then removes from _grid the refresh controls meant for the other
 * platform; other platforms keep both sets.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Pages.SimpPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirstPage : ContentView
    {
        public FirstPage()
        {
            // Must run first, because it creates _grid and the refresh fields that the removals
            // below use.
            InitializeComponent();
            
#pragma warning disable 612
            //Here will be removed spinner or RefreshView
            if (Device.RuntimePlatform == Device.iOS)
            {
                _grid.Children.Remove(_androidRefreshView);
                _androidRefreshView = null;
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                _grid.Children.Remove(_iOSRefreshView);
                _grid.Children.Remove(_iOSActivityIndicator);
                // The removed controls' fields are set to null, so later code must check them for
                // null.
                _iOSRefreshView = null;
                _iOSActivityIndicator = null;
            }
#pragma warning restore 612
        }
    }
}
