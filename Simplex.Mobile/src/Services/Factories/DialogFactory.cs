/*
 * Fixes the generic dialog factory to content pages and popup pages, and registers the new
 * instance in the Unity container when constructed.
 */
namespace Simplex.Mobile.Services.Factories
{
    using Rg.Plugins.Popup.Pages;
    using Senticode.Xamarin.Tools.MVVM;
    using Unity;
    using Xamarin.Forms;
    public class DialogFactory : DialogFactory<ContentPage, PopupPage>
    {
        public DialogFactory(IUnityContainer container) : base(container)
        {
            container.RegisterInstance(this);
        }
    }
}
