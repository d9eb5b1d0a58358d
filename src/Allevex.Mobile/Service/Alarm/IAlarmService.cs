/*
 * Contract for starting and stopping an alarm, with no arguments or results.
 */
namespace Allevex.Mobile.Service.Alarm
{
    public interface IAlarmService
    {
        void Start();
        void Stop();
    }
}
