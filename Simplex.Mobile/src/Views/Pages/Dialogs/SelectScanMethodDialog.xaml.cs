/*
 * Popup dialog that closes itself when tapped, by resolving INavigation from the service locator
 * and popping the top popup.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Senticode.Xamarin.Tools.Core;
using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Simplex.Mobile.ViewModels.Dialogs;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Pages.Dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectSearchMethodDialog : ViewBase
    {
        public SelectSearchMethodDialog()
        {
            InitializeComponent();
        }

        private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // Passing false pops the popup without an animation.
            await ServiceLocator.Container.Resolve<INavigation>().PopPopupAsync(false);
        }
    }
}
