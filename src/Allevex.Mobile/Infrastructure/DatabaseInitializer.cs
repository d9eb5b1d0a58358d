using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Allevex.Mobile.Service.Location.Model;
using Microsoft.AppCenter.Crashes;
using SQLite;
using Xamarin.Essentials;

namespace Allevex.Mobile.Infrastructure
{
    public interface IDatabaseInitializer
    {
        /// <summary>
        /// The method to create the database, create tabls, etc.
        /// </summary>
        Task InitializeAsync();
    }

    public class DatabaseInitializer : IDatabaseInitializer
    {
        /// <summary>
        /// Static, so every instance shares one lock and table creation never runs twice at once.
        /// </summary>
        protected static readonly SemaphoreLocker LockerAsync = new SemaphoreLocker();

        private readonly ISqLiteConnectionBuilder _sqlite;

        public DatabaseInitializer(ISqLiteConnectionBuilder sqlite)
        {
            _sqlite = sqlite;
        }

        public async Task InitializeAsync()
        {
            // Runs on the first launch of each app version, and on later launches until the table
            // has been created for that version.
            if (VersionTracking.IsFirstLaunchForCurrentVersion == false && Preferences.Get(nameof(DatabaseInitializer), string.Empty) == VersionTracking.CurrentVersion)
            {
                return;
            }

            try
            {
                await LockerAsync.LockAsync(async () =>
                    {
                        await _sqlite.GetAsyncConnection()
                                     .CreateTableAsync<LocationsTable>()
                            ;
                        Preferences.Set(nameof(DatabaseInitializer), VersionTracking.CurrentVersion);
                    }
                );
            }
            catch (Exception ex)
            {
                // Errors are sent to App Center and not rethrown; the next launch tries again.
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Where", nameof(DatabaseInitializer) } });
            }
        }
    }
}
