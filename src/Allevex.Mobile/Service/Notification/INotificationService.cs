/*
 * Contract for acting on an incoming notification, with the action chosen by its method value.
 */
namespace Allevex.Mobile.Service.Notification
{
    public interface INotificationService
    {
        void ProcessNotification(NotificationMethodEnum methodId);
    }
}
