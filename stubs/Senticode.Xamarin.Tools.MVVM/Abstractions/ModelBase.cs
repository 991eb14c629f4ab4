// Stands in for the Senticode.Xamarin.Tools.MVVM library: models and view models that notify their changes.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Senticode.Xamarin.Tools.Core;
using Unity;
using Xamarin.Forms;

namespace Senticode.Xamarin.Tools.MVVM.Abstractions
{
    public abstract class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// On a new value: onChanging (field still old), the assignment, onChanged, then the change notice.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, Action onChanged = null, Action onChanging = null,
            [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            onChanging?.Invoke();
            field = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public abstract class ViewModelBase : ModelBase
    {
        private string _title;
        private bool _isBusy;

        protected IUnityContainer Container => ServiceLocator.Container;

        public virtual string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        /// <summary>Called when a view or page gets this view model as its binding context.</summary>
        public virtual Task OnInitializedAsync(object sender, ViewBaseEventArgs eventArgs) => Task.CompletedTask;
    }

    public abstract class ViewModelBase<TCommands, TSettings> : ViewModelBase
    {
        public TCommands AppCommands => Container.Resolve<TCommands>();

        public TSettings AppSettings => Container.Resolve<TSettings>();
    }

    public class ViewBaseEventArgs : EventArgs
    {
    }

    public class ViewViewModelPair
    {
        public ViewViewModelPair(View view, object viewModel)
        {
            View = view;
            ViewModel = viewModel;
        }

        public View View { get; }

        public object ViewModel { get; }
    }
}
