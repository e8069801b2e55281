/*
 * Sets up an Entity Framework Core context over a password-encrypted SQLite file kept in a
 * per-user folder. The constructor stores the password and registers the cipher-capable native
 * provider. OnConfiguring builds the connection string from that password and makes sure the
 * folder exists. If the file is already there, it deletes channels that have no device before
 * handing the string to EF.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using ZenbeTra.Logging;
using ZenbeTra.Models;
using SQLitePCL;

namespace ZenbeTra.Data
{
    public class ZenbeTraDbContext : DbContext
    {
        /// <summary>
        /// Kept only so OnConfiguring can put it into the connection string as the encryption key.
        /// </summary>
        private string _password;

        public DbSet<User> Users { get; set; }
        public DbSet<Device> Devices { get; set; }
        public DbSet<Channel> Channels { get; set; }
        public DbSet<FavoriteView> FavoriteViews { get; set; }
        public DbSet<FavoriteViewItem> FavoriteViewItems { get; set; }
        public DbSet<UserSettings> UserSettings { get; set; }
        public DbSet<UserCredentials> UserCredentials { get; set; }

        public ZenbeTraDbContext(string password)
        {
            _password = password;

            // Related entities are then loaded only when a query asks for them, never on property
            // access.
            ChangeTracker.LazyLoadingEnabled = false;

            // The encrypting provider (SQLite3 Multiple Ciphers; SQLCipher is not served) must be
            // registered before any connection opens, or the Password in the connection string
            // cannot be applied as the encryption key.
            raw.SetProvider(new SQLite3Provider_sqlite3mc());
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            var folder = Path.Combine(GetPlaformFolder(), "Callazo ZenbeTra");
            var dbPath = Path.Combine(folder, "Database.db");

            // This does nothing when the folder already exists, and ReadWriteCreate needs the
            // folder in place to create the file.
            Directory.CreateDirectory(folder);

            var builder = new SqliteConnectionStringBuilder($"Data Source={dbPath}");
            builder.Password = _password;
            builder.Mode = SqliteOpenMode.ReadWriteCreate;

            var connectionString = builder.ToString();

            // Delete old channels
            if (File.Exists(dbPath))
            {
                // A missing Channels table or a wrong password makes Open or the DELETE throw
                // SqliteException, which is caught below.
                using (var conn = new SqliteConnection(connectionString))
                {
                    try
                    {
                        conn.Open();
                        var command = conn.CreateCommand();
                        // Table and column names come from nameof, so this SQL assumes the table
                        // is named after the DbSet property.
                        command.CommandText = $"DELETE FROM {nameof(Channels)} WHERE {nameof(Channel.DeviceId)} IS NULL";

                        var deletedCount = command.ExecuteNonQuery();
                        if (deletedCount > 1)
                            Log.Warning($"Migration: {deletedCount} channels with no device were deleted.");
                    }
                    catch (SqliteException exc)
                    {
                        // The error is logged and not rethrown, so EF configuration still goes
                        // ahead.
                        Log.Warning(exc, "Could not delete old channels - SQL Exception happened");
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }

            var assembly = Assembly.GetExecutingAssembly().FullName;
            // Migrations are looked up in the assembly that contains this context.
            optionsBuilder.UseSqlite(connectionString, options => options.MigrationsAssembly(assembly));

            base.OnConfiguring(optionsBuilder);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
        }

        /// <summary>
        /// On macOS this gives ~/Library/Preferences, and on other platforms the local application
        /// data folder.
        /// </summary>
        private string GetPlaformFolder()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Preferences");

            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        }
    }
}
