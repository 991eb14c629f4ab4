/*
 * Defines the home page and its bindable SelectedPage property, which holds a TabPageKind and
 * defaults to Main. Each constructed page registers itself as an instance in the shared container.
 */
using FFImageLoading.Forms;
using Senticode.Xamarin.Tools.Core;
using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Simplex.Common.Interfaces.Enums;
using Simplex.Common.Strings;
using Simplex.Mobile.Commands.Login;
using Simplex.Mobile.Staff.Converters;
using Simplex.Mobile.Views.Regions;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Unity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : PageBase
    {
        /// <summary>
        /// OneWay mode takes values from the binding source onto the page. Main applies until a
        /// binding or setter supplies another value.
        /// </summary>
        public static readonly BindableProperty SelectedPageProperty =
            BindableProperty.Create(
                nameof(SelectedPage),
                typeof(TabPageKind),
                typeof(HomePage),
                TabPageKind.Main,
                BindingMode.OneWay);


        public TabPageKind SelectedPage
        {
            get => (TabPageKind)GetValue(SelectedPageProperty);
            set => SetValue(SelectedPageProperty, value);
        }
        public HomePage()
        {
            InitializeComponent();
            // Registration follows InitializeComponent, so anything that resolves the page from
            // the container gets its XAML-built content.
            ServiceLocator.Container.RegisterInstance(this);
        }
    }
}
