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
            // Runs only on the first launch of each app version; later launches return at once.
            if (VersionTracking.IsFirstLaunchForCurrentVersion == false)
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
                    }
                );
            }
            catch (Exception ex)
            {
                // Errors are sent to App Center and not rethrown. Later launches of the same
                // version skip creation because of the version check above.
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Where", nameof(DatabaseInitializer) } });
            }
        }
    }
}
