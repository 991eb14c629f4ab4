// Stands in for the Senticode.Xamarin.Tools.Core library: a command that switches itself off while it runs.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Senticode.Xamarin.Tools.Core.Abstractions.Staff
{
    public abstract class CommandBase : ICommand
    {
        private bool _isEnabled = true;

        public event EventHandler CanExecuteChanged;

        public virtual bool CanExecute(object parameter) => _isEnabled;

        public abstract void Execute(object parameter);

        protected void Disable() => SetEnabled(false);

        protected void Enable() => SetEnabled(true);

        private void SetEnabled(bool isEnabled)
        {
            _isEnabled = isEnabled;
            // Bound controls are told on the UI thread; Enable often runs after an await elsewhere.
            if (CanExecuteChanged != null)
            {
                Device.BeginInvokeOnMainThread(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
            }
        }
    }
}
