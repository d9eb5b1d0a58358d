/*
 * Contract for starting and stopping location management, with no arguments or results.
 */
namespace Allevex.Mobile.Service.Location
{
    public interface ILocationManagerService
    {
        void Start();
        void Stop();
    }
}
