/*
 * Numbers the notification actions from 1 upward, so a value of 0 matches none of them.
 */
namespace Allevex.Mobile.Service.Notification
{
    public enum NotificationMethodEnum
    {
        GetLocation = 1,
        AlarmStart = 2,
        AlarmStop = 3,
        GetConfig = 4,
        StopLocation = 5
    }
}
