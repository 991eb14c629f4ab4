/*
 * Hands out Entity Framework contexts over the current user's SQLite file. The path comes from the
 * connection-string factory's file name, passed through the resolved file helper. Each
 * GetDbContext call returns a fresh context. Initialize builds one context and caches it, so
 * GetDbStrongContext keeps returning that same object until Release clears the cache.
 */
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Senticode.Base.Interfaces;
using Senticode.Base.Services;
using Simplex.Common.Database.Infrastructure.Interfaces;
using Simplex.Common.Entities;
using Simplex.Common.Interfaces.Services.Core;
using Simplex.Common.Interfaces.Services.Data;
using Simplex.Mobile.Database.Context;
using Unity;

namespace Simplex.Mobile.Database.Services.Internal
{
    internal class SqLiteConnectionManager : ServiceBase, ISqLiteConnectionManager
    {
        private readonly IUnityContainer _container;
        private readonly IConnectionStringFactory _connectionStringFactory;
        /// <summary>
        /// Once Initialize has run, Default and MainDataBase both map to the same context instance.
        /// </summary>
        private readonly Dictionary<DbConfig, DbContext> _contexts = new Dictionary<DbConfig, DbContext>();

        public SqLiteConnectionManager(IUnityContainer container, IConnectionStringFactory connectionStringFactory)
        {
            // Replaces the container's type mapping with this object, so later resolves of
            // ISqLiteConnectionManager share it and its cache.
            container.RegisterInstance<ISqLiteConnectionManager>(this);

            _container = container;
            _connectionStringFactory = connectionStringFactory;
        }

        public DbContext GetDbContext(DbConfig config)
        {
            // The file name changes with the user set on the factory, so the path is rebuilt on
            // every call.
            var fileHelper = _container.Resolve<IFileHelper>();
            var databasePath = fileHelper.GetDatabasePath(_connectionStringFactory.GetConnectionString());

            return new MobileLocalDataBaseContext(databasePath);
        }

        public DbContext GetDbContext()
        {
            var fileHelper = _container.Resolve<IFileHelper>();
            var databasePath = fileHelper.GetDatabasePath(_connectionStringFactory.GetConnectionString());

            return new MobileLocalDataBaseContext(databasePath);
        }

        /// <summary>
        /// Unlike GetDbContext, this returns the cached context created at initialization, which
        /// stays bound to the file of whichever user was current then. Only Default and
        /// MainDataBase are cached; any other config throws KeyNotFoundException.
        /// </summary>
        public DbContext GetDbStrongContext(DbConfig config)
        {
            if (IsInitialized == false)
            {
                Initialize();
            }

            return _contexts[config];
        }

        public override IResult Initialize()
        {
            return Initialize(() =>
            {
                var context = GetDbContext(DbConfig.MainDataBase);
                // Dictionary.Add throws on a duplicate key, so this step can only succeed again
                // after Release has emptied the map.
                _contexts.Add(DbConfig.Default, context);
                _contexts.Add(DbConfig.MainDataBase, context);
            });
        }

        public override IResult Release()
        {
            return Release(() =>
            {
                _contexts.Clear();
            });
        }
    }
}
