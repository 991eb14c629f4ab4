// Stands in for the Senticode.Xamarin.Tools.MVVM library: namespaces the project imports without using any of their members.
namespace Senticode.Xamarin.Tools.MVVM.Extensions
{
    public static class MvvmExtensionsPlaceholder { }
}

namespace Senticode.Xamarin.Tools.MVVM.Services.Dialogs
{
    public abstract class DialogsPlaceholder { }
}
