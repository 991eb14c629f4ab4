// Stands in for the Senticode.Xamarin.Tools.Core library: the one application container, also what
// Xamarin.Forms' DependencyService hands out.
using Senticode.Xamarin.Tools.Core.Interfaces.Base;
using Unity;
using Xamarin.Forms.Internals;

namespace Senticode.Xamarin.Tools.Core
{
    public static class ServiceLocator
    {
        public static IUnityContainer Container { get; } = CreateContainer();

        private static IUnityContainer CreateContainer()
        {
            var container = new UnityContainer();
            // DependencyService.Resolve<T>() asks this first: the container itself and whatever is registered in it.
            DependencyResolver.ResolveUsing(type =>
                type == typeof(IUnityContainer) || container.IsRegistered(type) ? container.Resolve(type) : null);
            return container;
        }
    }

    public abstract class PlatformInitializerBase : IPlatformInitializer
    {
        protected IUnityContainer Container => ServiceLocator.Container;

        public abstract IUnityContainer Initialize(IUnityContainer container);
    }
}
