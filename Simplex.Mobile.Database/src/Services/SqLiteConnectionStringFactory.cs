/*
 * Builds the per-user SQLite file name that the connection manager turns into a database path. It
 * combines the id of the user last passed to SetUser with a database name that all instances
 * share.
 */
using System;
using Simplex.Common.Interfaces.Models;
using Simplex.Common.Interfaces.Services.Data;
using Unity;

namespace Simplex.Mobile.Database.Services
{
    internal class SqLiteConnectionStringFactory : IConnectionStringFactory
    {
        private readonly IUnityContainer _container;
        private string _userId = "default";

        public SqLiteConnectionStringFactory(IUnityContainer container)
        {
            _container = container.RegisterInstance<IConnectionStringFactory>(this);
        }

        /// <summary>
        /// Static and writable, so SetDatabaseName changes the name for every factory at once.
        /// </summary>
        public static string LocalDbName = "simplex.mobile.db";

        private string UserInfo => $"user_{_userId}";

        public void SetUser(IUserInfo user)
        {
            // A null user maps back to default.
            var newUserId = user?.Id.ToString() ?? "default";

            if (_userId != newUserId)
            {
                _userId = newUserId;
            }
        }

        public string GetConnectionString()
        {
            // For example, user id 42 with the default name gives user_42.simplex.mobile.db, and
            // with no user set the result is user_default.simplex.mobile.db.
            return $"{UserInfo}.{LocalDbName}";
        }

        public void SetDatabaseName(string name)
        {
            LocalDbName = name;
        }

        public string GetUsersConnectionString()
        {
            throw new NotImplementedException();
        }
        public string GetModulesConnectionString()
        {
            throw new NotImplementedException();
        }

        public string GetSystemsConnectionString()
        {
            throw new NotImplementedException();
        }
    }
}
