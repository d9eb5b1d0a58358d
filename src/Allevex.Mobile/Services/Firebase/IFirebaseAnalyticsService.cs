/*
 * Records analytics events, with or without string parameters, and names the current screen
 * together with its class. LocationHistoryViewModel does this when it appears.
 */
using System.Collections.Generic;

namespace Allevex.Mobile.Services.Firebase
{
    public interface IFirebaseAnalyticsService
    {
        void SendEvent(string eventId);
        void SendEvent(string eventId, IDictionary<string, string> parameters);
        void SetCurrentScreen(string screenName, string className);
    }
}
