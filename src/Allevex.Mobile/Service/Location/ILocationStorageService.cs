/*
 * Contract for a store of location readings that covers inserting, counting, listing, deleting by
 * time and marking rows as sent.
 */
using Allevex.Mobile.Service.Location.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Allevex.Mobile.Service.Location
{
    public interface ILocationStorageService
    {
        Task<int> CountAsync();
        Task ClearAllAsync();
        Task<IEnumerable<LocationsLatLngModel>> GetAllAsync();
        /// <summary>
        /// Returns table rows instead of models, so the same rows can then be passed to
        /// MarkSentAsync.
        /// </summary>
        Task<IEnumerable<LocationsTable>> GetNotSentEntitiesAsync();
        Task<int> InsertAsync(LocationsLatLngModel model);
        Task DeleteOlderThenAsync(DateTime lastSendTime);
        Task MarkSentAsync(IEnumerable<LocationsTable> locations);

        /// <summary>
        /// Synchronous, unlike the other members; the panic popup passes its result straight into
        /// SendPanicAlert.
        /// </summary>
        LocationsLatLngModel LatestLocation();
    }
}
