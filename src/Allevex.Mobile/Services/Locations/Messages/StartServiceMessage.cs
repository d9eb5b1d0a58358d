namespace Allevex.Mobile.Services.Locations.Messages
{
    /// <summary>
    /// Sent as "ServiceStarted" to ask the platform to start background tracking.
    /// </summary>
    public class StartServiceMessage
    {
    }
}
