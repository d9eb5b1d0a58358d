/*
 * Actions a push notification can request; AlarmOn is fixed at 5, so 3 and 4 have no name.
 */
namespace Allevex.Mobile.Services.PushNotification
{
    public enum NotificationAction
    {
        None,

        GetLocations,

        UpdateMap,

        AlarmOn = 5,
    }
}
