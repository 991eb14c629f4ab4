/*
 * Exercises the SQLite-backed data services end to end. Each test gets its own temp folder and a
 * Unity container; the temp file helper is registered before the mobile database module
 * initializes, and the schema is created up front. The Guid-keyed service is checked for save,
 * overwrite, queries, delete and failed results. The connection manager is checked for its cached
 * context and release, the connection-string factory for per-user file names, and the int-keyed
 * service over its own probe context and file. Dispose clears the SQLite connection pools before
 * deleting the folder, because pooled connections keep the database files open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Senticode.Base.Interfaces;
using Simplex.Common.Database.Infrastructure;
using Simplex.Common.Database.Infrastructure.Interfaces;
using Simplex.Common.Entities;
using Simplex.Common.Interfaces.Models;
using Simplex.Common.Interfaces.Services.Core;
using Simplex.Common.Interfaces.Services.Data;
using Simplex.Mobile.Database;
using Unity;
using Xunit;

namespace Simplex.Tests
{
    /// <summary>
    /// 001's database services over a SQLite file in a temp folder, wired as 002's module registers them.
    /// </summary>
    public class DatabaseServicesTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets a fresh folder and a fresh
        /// container.
        /// </summary>
        private readonly string _dir = Directory.CreateTempSubdirectory("simplex-db").FullName;
        private readonly IUnityContainer _container = new UnityContainer();

        public DatabaseServicesTests()
        {
            // Registered before Initialize runs, so the database paths the module resolves point
            // into the temp folder; the file-exists assertion in the first test depends on this.
            _container.RegisterInstance<IFileHelper>(new TempFileHelper(_dir));
            MobileDataBaseModuleInitializer.Instance.Initialize(_container);
            // The context builds the schema the first time each file is opened; this makes sure of it.
            using var db = _container.Resolve<IConnectionManager>().GetDbContext();
            db.Database.EnsureCreated();
        }

        public void Dispose()
        {
            // Pooled connections hold the database files open, so the pools are cleared before the
            // recursive delete; where open files are locked, the delete would otherwise fail.
            SqliteConnection.ClearAllPools();
            Directory.Delete(_dir, true);
        }

        [Fact]
        public async Task GuidService_SavesUpsertsFindsAndDeletes_InTheUsersFile()
        {
            // The service gets its context from the container's connection manager, so it writes
            // to the default-user file in the temp folder.
            var service = _container.Resolve<IGuidIdDataBaseService<DatabaseInformation>>();

            // The entity has no Id, so the save assigns a non-empty Guid and returns it in
            // saved.Object.
            var saved = await service.SaveAsync(new DatabaseInformation { DatabaseName = "DemoDB", LastDeleteDateTime = "5.3.2024 14:07:09" });
            Assert.True(saved.IsSuccessful);
            var id = saved.Object.Id;
            Assert.NotEqual(Guid.Empty, id);
            // With no user set, the factory names the file user_default.simplex.mobile.db, as
            // ConnectionString_NamesTheFileAfterTheUser also shows.
            Assert.True(File.Exists(Path.Combine(_dir, "user_default.simplex.mobile.db")));

            // A known id is saved as a full overwrite: the missing LastDeleteDateTime becomes null.
            Assert.True((await service.SaveAsync(new DatabaseInformation { Id = id, DatabaseName = "Other" })).IsSuccessful);
            // There is still exactly one row with the same id, so the second save replaced the row
            // rather than adding one.
            var all = (await service.GetAsync()).Object.ToList();
            Assert.Equal(id, Assert.Single(all).Id);
            Assert.Equal("Other", all[0].DatabaseName);
            Assert.Null(all[0].LastDeleteDateTime);
            Assert.Single((await service.FindAsync(d => d.DatabaseName == "Other")).Object);
            Assert.Equal(new[] { id }, (await service.GetAllIdsAsync()).Object);

            // A missing row found by id is still a successful result with a null Object, while
            // deleting an unknown id fails, as the next test shows.
            Assert.True((await service.DeleteAsync(id)).IsSuccessful);
            var gone = await service.FindAsync(id);
            Assert.True(gone.IsSuccessful);
            Assert.Null(gone.Object);
        }

        [Fact]
        public async Task GuidService_ReturnsFailedResults_ForNullMissingAndDuplicateRows()
        {
            var service = _container.Resolve<IGuidIdDataBaseService<DatabaseInformation>>();

            // The null does not throw out of the call; the exception is carried in the result.
            Assert.IsType<ArgumentNullException>((await service.SaveAsync((DatabaseInformation)null)).Exception);
            // Updating or deleting an id that was never stored returns an unsuccessful result
            // rather than throwing.
            Assert.False((await service.UpdateAsync(new DatabaseInformation { Id = Guid.NewGuid() })).IsSuccessful);
            Assert.False((await service.DeleteAsync(Guid.NewGuid())).IsSuccessful);

            // The batch save inserts only, in one transaction: a duplicate key stores nothing.
            var id = Guid.NewGuid();
            // Two entities that share one Guid key in a single batch.
            var batch = new List<DatabaseInformation> { new DatabaseInformation { Id = id }, new DatabaseInformation { Id = id } };
            Assert.False((await service.SaveAsync(batch)).IsSuccessful);
            // The table is empty, so the first entity of the failed batch was rolled back as well.
            Assert.Empty((await service.GetAsync()).Object);
        }

        [Fact]
        public void ConnectionManager_CachesOneContextForBothConfigs_UntilReleased()
        {
            // Default and MainDataBase resolve to the same cached strong context until Release is
            // called.
            var manager = _container.Resolve<ISqLiteConnectionManager>();

            var cached = manager.GetDbStrongContext(DbConfig.Default);
            Assert.True(manager.IsInitialized);
            Assert.Same(cached, manager.GetDbStrongContext(DbConfig.MainDataBase));

            // Release clears the cache, so IsInitialized turns false and the next call builds a
            // new context even for a config seen before.
            Assert.True(manager.Release().IsSuccessful);
            Assert.False(manager.IsInitialized);
            Assert.NotSame(cached, manager.GetDbStrongContext(DbConfig.MainDataBase));
        }

        [Fact]
        public void ConnectionString_NamesTheFileAfterTheUser()
        {
            // The user is set through this resolved factory and read through a second resolve, so
            // both resolves share the same user state.
            var factory = _container.Resolve<IConnectionStringFactory>();
            var user = new User { Id = Guid.NewGuid() };

            factory.SetUser(user);
            // For an id g the file is user_g.simplex.mobile.db; setting the user back to null
            // falls back to user_default.
            Assert.Equal($"user_{user.Id}.simplex.mobile.db", _container.Resolve<IConnectionStringFactory>().GetConnectionString());
            factory.SetUser(null);
            Assert.Equal("user_default.simplex.mobile.db", factory.GetConnectionString());
        }

        [Fact]
        public async Task IntService_SavesUpdatesDeletesAndNumbersIds()
        {
            // The service is built directly over ProbeConnections rather than from the container,
            // so it uses its own probe.db and context.
            IIntIdDataBaseService<Probe> service = new IntIdDatabaseService<Probe>(new ProbeConnections(Path.Combine(_dir, "probe.db")));

            // The next id is 1 on an empty table and 6 after saving id 5, which is one past the
            // largest id (5 + 1) and not the row count plus one (2).
            Assert.Equal(1, (await service.GetNextIdAsync()).Object);
            Assert.True((await service.SaveAsync(new Probe { Id = 5, Name = "a" })).IsSuccessful);
            Assert.Equal(6, (await service.GetNextIdAsync()).Object);

            // A stored id is updated, not inserted again.
            Assert.True((await service.SaveAsync(new Probe { Id = 5, Name = "b" })).IsSuccessful);
            Assert.Equal("b", Assert.Single((await service.GetAsync()).Object).Name);
            Assert.Equal("b", (await service.FindAsync(5)).Object.Name);

            // A second delete of the same id fails because the row is already gone.
            Assert.True((await service.DeleteAsync(5)).IsSuccessful);
            Assert.False((await service.DeleteAsync(5)).IsSuccessful);
            Assert.Null((await service.FindAsync(5)).Object);
            Assert.IsType<ArgumentNullException>((await service.SaveAsync((Probe)null)).Exception);
        }

        /// <summary>
        /// Points every database file and the settings file into the test's temp folder.
        /// </summary>
        internal class TempFileHelper : IFileHelper
        {
            private readonly string _dir;

            public TempFileHelper(string dir) => _dir = dir;

            public string GetDatabasePath(string filename) => Path.Combine(_dir, filename);

            public string GetAppSettingsPath() => Path.Combine(_dir, "settings.xml");
        }

        internal class User : IUserInfo
        {
            public Guid Id { get; set; }
        }

        /// <summary>
        /// Minimal int-keyed entity; EF Core maps Id as its primary key by convention.
        /// </summary>
        public class Probe : IEntity<int>
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Minimal connection manager: each GetDbContext call returns a new ProbeContext on the
        /// same file, and the constructor creates the schema once.
        /// </summary>
        private class ProbeConnections : IConnectionManager
        {
            private readonly string _path;

            public ProbeConnections(string path)
            {
                _path = path;
                using var db = GetDbContext();
                db.Database.EnsureCreated();
            }

            public DbContext GetDbContext() => new ProbeContext(_path);
        }

        private class ProbeContext : DbContext
        {
            private readonly string _path;

            public ProbeContext(string path) => _path = path;

            public DbSet<Probe> Probes { get; set; }

            /// <summary>
            /// Every context opens the given path directly, and Probes is its only table.
            /// </summary>
            protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder) => optionsBuilder.UseSqlite($"FileName={_path}");
        }
    }
}
