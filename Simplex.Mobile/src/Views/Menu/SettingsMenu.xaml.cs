using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsMenu
    {
        /// <summary>
        /// Builds the view from SettingsMenu.xaml; the XAML binds the entry to WebAddress.
        /// </summary>
        public SettingsMenu()
        {
            InitializeComponent();
        }
    }
}
