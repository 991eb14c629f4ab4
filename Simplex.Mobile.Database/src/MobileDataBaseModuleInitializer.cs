/*
 * Registers the mobile database services in a Unity container: the connection-string factory, the
 * SQLite connection manager under both of its interfaces, and one shared data service for
 * DatabaseInformation records.
 */
using Senticode.Xamarin.Tools.Core.Interfaces.Base;
using Simplex.Common.Database.Infrastructure;
using Simplex.Common.Database.Infrastructure.Interfaces;
using Simplex.Common.Entities;
using Simplex.Common.Interfaces.Services.Data;
using Simplex.Mobile.Database.Services;
using Simplex.Mobile.Database.Services.Internal;
using Unity;

namespace Simplex.Mobile.Database
{
    public class MobileDataBaseModuleInitializer : IInitializer
    {
        public static MobileDataBaseModuleInitializer Instance { get; } = new MobileDataBaseModuleInitializer();

        public IUnityContainer Initialize(IUnityContainer container)
        {
            // The factory and manager constructors also register themselves as instances of
            // IConnectionStringFactory and ISqLiteConnectionManager, so later resolves of those
            // two interfaces return that first object.
            container.RegisterType<IConnectionStringFactory, SqLiteConnectionStringFactory>()
                .RegisterType<ISqLiteConnectionManager, SqLiteConnectionManager>()
                .RegisterType<IConnectionManager, SqLiteConnectionManager>()
                .RegisterSingleton<IGuidIdDataBaseService<DatabaseInformation>, GuidIdDataBaseService<DatabaseInformation>>();

            return container;
        }
    }
}
