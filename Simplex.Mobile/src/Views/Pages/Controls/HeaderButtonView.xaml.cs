using System;
using Simplex.Common.Interfaces.Enums;
using Simplex.Mobile.Commands.DataGridCommands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Senticode.Xamarin.Tools.Core;
using Unity;

namespace Simplex.Mobile.Views.Pages.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeaderButtonView : ContentView
    {
        public static readonly BindableProperty CaptionProperty = BindableProperty.Create(nameof(Caption),
            typeof(string), typeof(HeaderButtonView));

        public string Caption 
        { 
            get => (string)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        public static readonly BindableProperty OrderProperty = BindableProperty.Create(nameof(Order), typeof(Order), typeof(HeaderButtonView), Order.Ascending);

        public Order Order
        {
            get => (Order) GetValue(OrderProperty);
            set => SetValue(OrderProperty, value);
        }

        public static readonly BindableProperty IsSortedProperty = BindableProperty.Create(nameof(IsSorted),
            typeof(bool), typeof(HeaderButtonView), false);

        public bool IsSorted 
        { 
            get => (bool)GetValue(IsSortedProperty);
            set => SetValue(IsSortedProperty, value);
        }

        public static readonly BindableProperty PropertyNameProperty = BindableProperty.Create(nameof(PropertyName),
            typeof(string), typeof(HeaderButtonView));

        public string PropertyName 
        { 
            get => (string)GetValue(PropertyNameProperty);
            set => SetValue(PropertyNameProperty, value);
        }

        private readonly SortDataGridCommand _command;
        
        public HeaderButtonView()
        {
            InitializeComponent();
            _command = ServiceLocator.Container.Resolve<SortDataGridCommand>();
        }

        /// <summary>
        /// Subscribed while the header has a context, so its mark updates whichever header
        /// triggered the sort, and a header taken out of the list is let go by the shared command.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            _command.Executed -= CommandOnExecuted;
            if (BindingContext != null)
                _command.Executed += CommandOnExecuted;
        }

        /// <summary>
        /// Marks only the header whose PropertyName matches the sorted column, so every other
        /// listening header clears its mark.
        /// </summary>
        private void CommandOnExecuted(object sender, SortDataGridCommand.Parameter e)
        {
            IsSorted = e.PropertyName == PropertyName;
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // Flipped before executing so the parameter carries the new direction. Order defaults
            // to Ascending, so the first tap on a header sorts Descending, and each header keeps its
            // own last direction.
            Order = Order == Order.Ascending ? Order.Descending : Order.Ascending;
            
            _command.Execute(new SortDataGridCommand.Parameter(Order, PropertyName));
        }
    }
}
