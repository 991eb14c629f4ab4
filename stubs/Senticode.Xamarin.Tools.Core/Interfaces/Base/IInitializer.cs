// Stands in for the Senticode.Xamarin.Tools.Core library: a module or app part that registers its services in the container.
using Unity;

namespace Senticode.Xamarin.Tools.Core.Interfaces.Base
{
    public interface IInitializer
    {
        IUnityContainer Initialize(IUnityContainer container);
    }
}
