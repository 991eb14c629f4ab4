// Stands in for the Senticode.Xamarin.Tools.MVVM library: a dialog view (a popup page) and a page, each telling
// its view model when it gets it.
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Senticode.Xamarin.Tools.MVVM.Abstractions
{
    public class ViewBase : PopupPage
    {
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            (BindingContext as ViewModelBase)?.OnInitializedAsync(this, new ViewBaseEventArgs());
        }
    }

    public class PageBase : ContentPage
    {
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            (BindingContext as ViewModelBase)?.OnInitializedAsync(this, new ViewBaseEventArgs());
        }
    }
}
