// Stands in for the Senticode.Xamarin.Tools.Core library: the platform head's part of the registrations.
namespace Senticode.Xamarin.Tools.Core.Interfaces.Base
{
    public interface IPlatformInitializer : IInitializer
    {
    }
}
