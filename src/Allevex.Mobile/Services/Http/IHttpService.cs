/*
 * A contract for JSON HTTP calls, one method per verb, each answering with an ApiResponse; the
 * generic overloads answer with ApiResponse<T> for the type the caller names.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Allevex.Mobile.Services.Http
{
    public interface IHttpService
    {
        Task<ApiResponse<T>> GetJson<T>(string url, IDictionary<string, string> headers = null);
        Task<ApiResponse> PostJson(string url, object postData, IDictionary<string, string> headers = null);
        Task<ApiResponse<T>> PostJson<T>(string url, object postData, IDictionary<string, string> headers = null);
        Task<ApiResponse> PatchJson(string url, object patchData, IDictionary<string, string> headers = null);
        Task<ApiResponse<T>> PatchJson<T>(string url, object patchData, IDictionary<string, string> headers = null);
        Task<ApiResponse> PutJson(string url, object putData, IDictionary<string, string> headers = null);
        /// <summary>
        /// Delete is the only method here that takes a body, and that body is optional (null by
        /// default).
        /// </summary>
        Task<ApiResponse> Delete(string url, object postData = null, IDictionary<string, string> headers = null);
    }
}
