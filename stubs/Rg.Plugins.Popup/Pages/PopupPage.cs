// Stand-in for Rg.Plugins.Popup.Pages.PopupPage: a content page shown on the popup stack over the app's pages.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}
