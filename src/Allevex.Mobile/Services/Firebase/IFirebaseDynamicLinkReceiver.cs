/*
 * Resolves an incoming link into a UserAttributionModel, asynchronously.
 */
using System;
using System.Threading.Tasks;

namespace Allevex.Mobile.Services.Firebase
{
    public interface IFirebaseDynamicLinkReceiver
    {
        Task<UserAttributionModel> GetDeeplink(Uri sourceLink);
    }
}
