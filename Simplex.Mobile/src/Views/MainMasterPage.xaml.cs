/*
 * Menu page that sets its icon from an embedded resource. On iOS it pads itself by the safe-area
 * insets, with the top inset scaled down.
 */
using Simplex.Mobile.Resources;
using Simplex.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace Simplex.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMasterPage
    {
        public MainMasterPage()
        {
            InitializeComponent();
            
            this.IconImageSource = ImageSource.FromResource(SvgKeys.Menu);
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Device.RuntimePlatform == Device.iOS)
            {
                var safeInsets = Page.SafeAreaInsets(this.On<iOS>());
                // The double cast matters because 32 / 59 in integers is 0, which would zero the
                // top padding. With it, a top inset of 59 becomes 32.
                safeInsets.Top = safeInsets.Top * (32 / (double)59);
                this.Padding = safeInsets;
            }
        }
    }
}
