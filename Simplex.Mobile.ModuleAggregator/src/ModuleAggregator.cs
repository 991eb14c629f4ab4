/*
 * Registers the database, web client and scanner modules into a Unity container once, through one
 * static instance, and returns the same container.
 */
using Senticode.Xamarin.Tools.Core.Interfaces.Base;
using Simplex.Mobile.Database;
using Simplex.Mobile.ScannerModule;
using Simplex.Mobile.WebClientModule;
using Unity;

namespace Simplex.Mobile.ModuleAggregator
{
    public class ModuleAggregator : IInitializer
    {
        public static ModuleAggregator Instance { get; } = new ModuleAggregator();
        public bool IsRegistered { get; private set; }

        public IUnityContainer Initialize(IUnityContainer container)
        {
            if (!IsRegistered)
            {
                MobileDataBaseModuleInitializer.Instance.Initialize(container);
                WebClientModuleInitializer.Instance.Initialize(container);
                ScannerModuleInitializer.Instance.Initialize(container);
                // The flag is set only after all three initializers return, so a throw leaves it
                // false and a later call runs them all again.
                IsRegistered = true;
            }
            return container;
        }
    }
}
