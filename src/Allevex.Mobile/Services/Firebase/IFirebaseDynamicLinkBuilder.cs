/*
 * Turns a target uri plus meta and optional utm parameters into a link string, asynchronously.
 */
using System.Threading.Tasks;

namespace Allevex.Mobile.Services.Firebase
{
    public interface IFirebaseDynamicLinkBuilder
    {
        Task<string> Build(string uri, DynamicLinkMetaParameters meta, DynamicLinkUtmParameters utm = null);
    }
}
