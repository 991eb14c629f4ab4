namespace Simplex.Mobile.Views.Regions
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class SearchBarView : Xamarin.Forms.ContentView
    {
        /// <summary>
        /// Layout, triggers and press effects are all defined in SearchBarView.xaml; this class
        /// adds no logic.
        /// </summary>
        public SearchBarView()
        {
            // Must run first, since it builds the XAML tree that the bindings and effects attach
            // to.
            InitializeComponent();
        }
    }
}
