/*
 * A Xamarin.Forms tab bar view that holds the selected tab kind as a bindable property and
 * restyles its four tab labels when the view is enabled or disabled. Its tab command writes
 * SelectedPage, and that command can execute only while IsEnabled is true. The constructor builds
 * the XAML and then registers the instance in the service locator container.
 */
using System.ComponentModel;
using Senticode.Xamarin.Tools.Core;
using Simplex.Common.Interfaces.Enums;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Regions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabBarRegion : ContentView
    {
        private Command<TabPageKind> _tabCommand;

        public TabBarRegion()
        {
            InitializeComponent();
            // Registration comes after InitializeComponent, so the registered instance already has
            // its named labels.
            ServiceLocator.Container.RegisterInstance(this);
        }

        #region Properties
        /// <summary>
        /// The default value is the enum's zero member.
        /// </summary>
        public readonly static BindableProperty SelectedPageProperty = BindableProperty.Create(
            nameof(SelectedPage),
            typeof(TabPageKind),
            typeof(TabBarRegion),
            default(TabPageKind),
            BindingMode.OneWay);

        public TabPageKind SelectedPage
        {
            get { return (TabPageKind)GetValue(SelectedPageProperty); }
            set { SetValue(SelectedPageProperty, value); }
        }

        public Command<TabPageKind> TabCommand
        {
            get
            {
                // The command is created on first read and cached, so later reads return the same
                // instance.
                return _tabCommand ?? (_tabCommand = new Command<TabPageKind>(ExecuteTab, CanExecuteTab));
            }
        }
        #endregion

        private void ExecuteTab(TabPageKind parameter)
        {
            SelectedPage = parameter;
        }

        private bool CanExecuteTab(TabPageKind parameter)
        {
            // The parameter is ignored, so every tab is allowed exactly when the view is enabled.
            return IsEnabled;
        }

        private void TabBar_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsEnabled))
            {
                // Enabled picks EnabledStyle; disabled picks DisabledStyle.
                var newStyle = IsEnabled ? (Style)Resources["EnabledStyle"] : (Style)Resources["DisabledStyle"];

                try
                {
                    // Any exception while applying the style is discarded, and the labels may keep
                    // their previous style.
                    SetLabelsStyle(newStyle);
                }
                catch { }
            }
        }

        private void SetLabelsStyle(Style newStyle)
        {
            sTab.Style = newStyle;
            iTab.Style = newStyle;
            mTab.Style = newStyle;
            pTab.Style = newStyle;
        }
    }
}
