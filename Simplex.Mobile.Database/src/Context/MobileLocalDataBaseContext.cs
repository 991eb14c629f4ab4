using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Simplex.Common.Entities;

namespace Simplex.Mobile.Database.Context
{
    internal sealed class MobileLocalDataBaseContext : DbContext
    {
        private readonly string _databasePath;
        /// <summary>
        /// Static, so the create-and-check runs once per process for each path, the first time a
        /// user's file is opened.
        /// </summary>
        private static readonly ConcurrentDictionary<string, bool> _initializedPaths = new ConcurrentDictionary<string, bool>();

        public MobileLocalDataBaseContext(string databasePath)
        {
            _databasePath = databasePath;

            if (_initializedPaths.TryAdd(_databasePath, true))
            {
                // Added before the work, so a failure is not retried by later contexts.
                try
                {
                    if (File.Exists(_databasePath) == false)
                    {
                        File.Create(_databasePath).Dispose();
                    }

                    Database.EnsureCreated();

                    // Check if model matches actual database structure
                    if (!ModelMatchesEntities())
                    {
                        // Deletion drops data when the schema no longer matches the model.
                        // EnsureCreated alone would leave an existing, outdated schema in place.
                        Database.EnsureDeleted();

                        // Recreate file if it was deleted
                        if (File.Exists(_databasePath) == false)
                        {
                            File.Create(_databasePath).Dispose();
                            Database.EnsureCreated();
                        }
                    }
                }
                catch 
                {
                    Database.EnsureCreated();
                }
            }
        }

        /// <summary>
        /// Only SQLite's plain error (such as no such table or column) is taken as a mismatch;
        /// other errors, such as a locked file, are passed on.
        /// </summary>
        private bool ModelMatchesEntities()
        {
            try
            {
                // Try basic model access - if model doesn't match DB structure, this will fail
                DatabaseInformations.ToList();
                return true;
            }
            catch (SqliteException e) when (e.SqliteErrorCode == SQLitePCL.raw.SQLITE_ERROR)
            {
                return false;
            }
        }

        public DbSet<DatabaseInformation> DatabaseInformations { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite($"FileName={_databasePath}");
        }
    }
}
