using System.Threading.Tasks;

namespace Allevex.Mobile.Services.Locations
{
    public interface ILocationSyncService
    {
        /// <summary>
        /// Sends the kept locations not yet sent; the ones that fail stay for the next sync.
        /// </summary>
        Task SyncLocationsAsync();
    }
}
