using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenu : ContentView
    {
        /// <summary>
        /// The root side menu; its bindings expect a MainMenuViewModel.
        /// </summary>
        public MainMenu()
        {
            InitializeComponent();
        }
    }
}
