using System.IO;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Simplex.Common.Entities;

namespace Simplex.Mobile.Database.Context
{
    internal sealed class MobileLocalDataBaseContext : DbContext
    {
        private readonly string _databasePath;
        /// <summary>
        /// Static, so the create-and-check runs once per process, for the first path seen. Files
        /// opened later for other users skip it.
        /// </summary>
        private static bool _isInitialized;

        public MobileLocalDataBaseContext(string databasePath)
        {
            _databasePath = databasePath;

            if (_isInitialized == false)
            {
                // Set before the work, so a failure is not retried by later contexts.
                _isInitialized = true;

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
        /// Any exception from reading the table is taken as a mismatch, including errors unrelated
        /// to the schema.
        /// </summary>
        private bool ModelMatchesEntities()
        {
            try
            {
                // Try basic model access - if model doesn't match DB structure, this will fail
                DatabaseInformations.ToList();
                return true;
            }
            catch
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
