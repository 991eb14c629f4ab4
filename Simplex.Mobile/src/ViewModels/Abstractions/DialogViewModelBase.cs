using Senticode.Xamarin.Tools.MVVM.Abstractions;

namespace Simplex.Mobile.ViewModels.Abstractions
{
    /// <summary>
    /// Base of the popup dialogs' view models; the dialogs bind the app commands (for example the
    /// close command) through it.
    /// </summary>
    public abstract class DialogViewModelBase : ViewModelBase<AppCommands, AppSettings>
    {
    }
}
