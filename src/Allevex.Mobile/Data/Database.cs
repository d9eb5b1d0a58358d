using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using SQLite;
using Xamarin.Essentials;

namespace Allevex.Mobile.Data
{
    /// <summary>
    /// The locations kept on the device, in an SQLite file in the app data folder.
    /// </summary>
    public class Database
    {
        private const string DatabaseName = "allevex.db3";
        private SQLiteAsyncConnection _connection;

        /// <summary>
        /// The file is opened on first use, so creating a Database costs nothing.
        /// </summary>
        private async Task<SQLiteAsyncConnection> GetConnectionAsync()
        {
            if (_connection == null)
            {
                var connection = new SQLiteAsyncConnection(Path.Combine(FileSystem.AppDataDirectory, DatabaseName));
                await connection.CreateTableAsync<Location>();
                _connection = connection;
            }
            return _connection;
        }

        public async Task InsertLocationAsync(Location location)
        {
            var connection = await GetConnectionAsync();
            await connection.InsertAsync(location);
        }

        public async Task<List<Location>> GetUnsentLocationsAsync()
        {
            var connection = await GetConnectionAsync();
            var locations = await connection.Table<Location>()
                .Where(l => !l.Sent)
                .OrderBy(l => l.Timestamp)
                .ToListAsync();

            // Timestamps are kept as ticks of UTC times and come back without a kind.
            locations.ForEach(l => l.Timestamp = DateTime.SpecifyKind(l.Timestamp, DateTimeKind.Utc));
            return locations;
        }

        public async Task MarkSentAsync(IEnumerable<Location> locations)
        {
            var connection = await GetConnectionAsync();
            foreach (var location in locations)
            {
                location.Sent = true;
            }
            await connection.UpdateAllAsync(locations);
        }
    }
}
