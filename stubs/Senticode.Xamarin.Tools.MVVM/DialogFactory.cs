// Stands in for the Senticode.Xamarin.Tools.MVVM library: builds a dialog from its view model's [RequiredView].
using System;
using System.Reflection;
using Senticode.Xamarin.Tools.MVVM.Attributes;
using Unity;
using Xamarin.Forms;

namespace Senticode.Xamarin.Tools.MVVM
{
    public class DialogFactory<TPage, TDialogPage>
        where TPage : Page
        where TDialogPage : Page
    {
        private readonly IUnityContainer _container;

        public DialogFactory(IUnityContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// A new view model and a new view of the type its [RequiredView] names (the dialog page), bound together;
        /// the view model is registered so that later resolves get the one shown.
        /// </summary>
        public TDialogPage ComposeDialog<TViewModel>()
        {
            var viewType = typeof(TViewModel).GetCustomAttribute<RequiredViewAttribute>()?.ViewType
                ?? throw new InvalidOperationException($"{typeof(TViewModel).Name} names no view.");
            _container.RegisterType<TViewModel>();
            var viewModel = _container.Resolve<TViewModel>();
            _container.RegisterInstance(viewModel);
            var page = (TDialogPage)_container.Resolve(viewType);
            page.BindingContext = viewModel;
            return page;
        }
    }
}

namespace Senticode.Xamarin.Tools.MVVM.Attributes
{
    /// <summary>The view that shows the view model it marks.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RequiredViewAttribute : Attribute
    {
        public RequiredViewAttribute(Type viewType)
        {
            ViewType = viewType;
        }

        public Type ViewType { get; }
    }
}
