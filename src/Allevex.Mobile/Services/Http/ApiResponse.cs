/*
 * The outcome of a server call: its HTTP status and message, plus typed Data in the generic form.
 */
using System.Net;

namespace Allevex.Mobile.Services.Http
{
    public class ApiResponse
    {
        /// <summary>
        /// When unset this stays at the default 0, which IsSuccess counts as failure.
        /// </summary>
        public HttpStatusCode Status { get; set; }
        public string Message { get; set; }

        /// <summary>
        /// True for any 2xx status.
        /// </summary>
        public bool IsSuccess => (int)Status >= 200 && (int)Status <= 299;
    }

    public class ApiResponse<T> : ApiResponse
    {
        public T Data { get; set; }
    }
}
