using Allevex.Mobile.Service.Http.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Allevex.Mobile.Service.Http
{
    public interface IHttpService
    {
        /// <summary>
        /// Optional parameter defaults are compiled into callers, so changing a default needs the
        /// callers rebuilt.
        /// </summary>
        Task<string> GetJson(string url, IDictionary<string, string> headers = null);
        Task<string> HttpRequest(HttpModel model);
        Task<string> HttpRequest(string url, HttpMethod method, string contentType, object postData, IDictionary<string, string> headers = null);
        Task<string> PostJson(string url, object postData, IDictionary<string, string> headers = null);

        /// <summary>
        /// Get a bearer token
        /// </summary>
        /// <param name="url">The full url which returns the API token for login</param>
        /// <param name="username">Username / UserId</param>
        /// <param name="password">password</param>
        /// <param name="headers">Value for the HTTP Header field\Authorization. E.g. "Basic B81234085008777ABC";</param>
        /// <returns>bearer token</returns>
        Task<string> GetOAuthTokenAsync(string url, string username, string password, IDictionary<string, string> headers = null);
    }
}
