/*
 * Performs the app's HTTP calls: the public Get, Post, Put, Patch and Delete wrappers all go
 * through HttpRequest, which creates a client for the call, adds caller headers plus gzip and the
 * current UI language, serializes any body to JSON and picks the verb. A successful response
 * becomes the raw body when the result type is string, or is deserialized from the stream
 * otherwise. A failed one carries a message taken from an error JSON body or from the reason
 * phrase. The non-generic wrappers request string, so their body stays text.
 */
using Allevex.Mobile.i18n;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Allevex.Mobile.Services.Http
{
    /// <summary>
    /// Sends over one shared HttpClientHandler and turns every outcome, including thrown exceptions,
    /// into an ApiResponse, so callers check Status and Message instead of catching.
    /// </summary>
    public class HttpService : IHttpService
    {
        public const string ContentStringJson = "application/json";
        private static HttpClientHandler _handler;
        /// <summary>
        /// One serializer per service instance, reused by DeserializeFromHttpContent for every
        /// successful response that is not read as a string.
        /// </summary>
        private readonly JsonSerializer _jsonSerializer = new JsonSerializer();

        public HttpService()
        {
            // The handler is static and shared by all instances; only the first constructor call
            // creates it, so later instances reuse the same connection pool and gzip handling.
            if (_handler == null)
            {
                _handler = new HttpClientHandler()
                {
                    AutomaticDecompression = DecompressionMethods.GZip
                };
            }
        }

        /// <summary>
        /// HttpMethod in this signature is the project's own enum matched by the switch below;
        /// System.Net.Http.HttpMethod is written out in full where a request message is built.
        /// </summary>
        private async Task<ApiResponse<T>> HttpRequest<T>(string url, HttpMethod method, string contentType, object postData, IDictionary<string, string> headers = null)
        {
            // Each request has its own client over the shared handler, so overlapping requests keep
            // their own headers.
            using var client = new HttpClient(_handler, false);
            if (headers != null)
            {
                foreach (var h in headers)
                {
                    // This runs before the try block, so an exception thrown by Add, for example
                    // for an invalid header name, is not caught by the handlers below.
                    client.DefaultRequestHeaders.Add(h.Key, h.Value);
                }
            }
            // Accept-Encoding and Accept-Language are sent even when the caller passes no headers.
            client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
            // Only the two-letter language code is sent, e.g. "de" for a de-AT UI culture.
            client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName));

            HttpContent content = null;
            if (postData != null)
            {
                // A string body is sent as-is with the given content type; any other object is
                // serialized with JsonConvert and labelled application/json whatever contentType
                // says. Every public wrapper passes application/json here anyway.
                if (postData is string stringContent)
                {
                    content = new StringContent(stringContent, System.Text.Encoding.UTF8, contentType);
                }
                else
                {
                    content = new StringContent(JsonConvert.SerializeObject(postData), System.Text.Encoding.UTF8, ContentStringJson);
                }
            }

            try
            {
                HttpResponseMessage response = null;
                switch (method)
                {
                    case HttpMethod.Get:
                        response = await client.GetAsync(url);
                        break;
                    case HttpMethod.Post:
                        response = await client.PostAsync(url, content);
                        break;
                    case HttpMethod.Put:
                        response = await client.PutAsync(url, content);
                        break;
                    case HttpMethod.Delete:
                        // DeleteAsync takes no content, so a DELETE with data is built as a
                        // request message carrying the body.
                        if (postData == null)
                        {
                            response = await client.DeleteAsync(url);
                        }
                        else
                        {
                            var request = new HttpRequestMessage(new System.Net.Http.HttpMethod("DELETE"), url) { Content = content };
                            response = await client.SendAsync(request);
                        }
                        break;
                    case HttpMethod.Patch:
                        // PATCH has no convenience method on HttpClient, so it is sent as a
                        // request message; its content is null when no patch data was given.
                        var patchRequest = new HttpRequestMessage(new System.Net.Http.HttpMethod("PATCH"), url) { Content = content };
                        response = await client.SendAsync(patchRequest);
                        break;
                }
                if (response != null)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        // For T = string the body is returned as raw text without JSON parsing, so
                        // plain-text responses work; the cast through object is what lets a string
                        // become the generic T.
                        if (typeof(T) == typeof(string))
                        {
                            return new ApiResponse<T>
                            {
                                Status = response.StatusCode,
                                Data = (T)(object)(await response.Content.ReadAsStringAsync())
                            };
                        }
                        else
                        {
                            return new ApiResponse<T>
                            {
                                Status = response.StatusCode,
                                Data = await DeserializeFromHttpContent<T>(response.Content)
                            };
                        }
                    }
                    else
                    {
                        string message = await response.Content.ReadAsStringAsync();

                        // The substring test only looks for a body of the form {"error":"..."}
                        // with no space after the colon; then its error property becomes the
                        // message, otherwise the reason phrase is used, e.g. "Not Found" for 404.
                        // If that body fails to parse, the general catch below returns the generic
                        // failure instead.
                        if (message.Contains("{\"error\":\""))
                        {
                            message = JsonConvert.DeserializeObject<ErrorMessage>(message).Error;
                        }
                        else
                        {
                            message = response.ReasonPhrase;
                        }

                        return new ApiResponse<T> { Status = response.StatusCode, Message = message };

                    }
                }

                // A null response means the switch matched none of its five cases, since the
                // HttpClient calls always return a response or throw.
                return new ApiResponse<T>
                {
                    Status = HttpStatusCode.NotImplemented,
                    Message = "Response is null"
                };
            }
            catch (OperationCanceledException)
            {
                // HttpClient reports its timeout as a TaskCanceledException, which derives from
                // OperationCanceledException, so timeouts land here with the localized
                // slow-connection message.
                return new ApiResponse<T> { Message = Global.HttpConnectionSlow, Status = HttpStatusCode.RequestTimeout };
            }
            catch (Exception e)
            {
                // Any other failure, such as a network or JSON error, is reported to App Center
                // with the URL. Its status is also RequestTimeout, so callers can tell it from a
                // timeout only by Message.
                Crashes.TrackError(e, new Dictionary<string, string>
                {
                    {"Where", "HttpService" },
                    {"Url", url }
                });
                return new ApiResponse<T> { Message = Global.HttpSomethingWentWrong, Status = HttpStatusCode.RequestTimeout };
            }
        }
        public async Task<ApiResponse> PatchJson(string url, object patchData, IDictionary<string, string> headers = null)
        {
            // Uses T = string so the response body is kept as text rather than parsed.
            return await PatchJson<string>(url, patchData, headers);
        }

        public async Task<ApiResponse<T>> PatchJson<T>(string url, object patchData, IDictionary<string, string> headers = null)
        {
            return await HttpRequest<T>(url, HttpMethod.Patch, ContentStringJson, patchData, headers);
        }

        public async Task<ApiResponse> PostJson(string url, object postData, IDictionary<string, string> headers = null)
        {
            return await PostJson<string>(url, postData, headers);
        }

        public async Task<ApiResponse<T>> PostJson<T>(string url, object postData, IDictionary<string, string> headers = null)
        {
            return await HttpRequest<T>(url, HttpMethod.Post, ContentStringJson, postData, headers);
        }

        public async Task<ApiResponse<T>> GetJson<T>(string url, IDictionary<string, string> headers = null)
        {
            return await HttpRequest<T>(url, HttpMethod.Get, ContentStringJson, null, headers);
        }

        public async Task<ApiResponse> PutJson(string url, object putData, IDictionary<string, string> headers = null)
        {
            return await HttpRequest<string>(url, HttpMethod.Put, ContentStringJson, putData, headers);
        }
        /// <summary>
        /// A null postData sends a DELETE without a body.
        /// </summary>
        public async Task<ApiResponse> Delete(string url, object postData, IDictionary<string, string> headers = null)
        {
            return await HttpRequest<string>(url, HttpMethod.Delete, ContentStringJson, postData, headers);
        }

        /// <summary>
        /// Shape of the error body detected above; Json.NET matches the lower-case "error" key to
        /// this property without regard to case.
        /// </summary>
        private class ErrorMessage
        {
            public string Error { get; set; }
        }

        private async Task<T> DeserializeFromHttpContent<T>(HttpContent content)
        {
            // Deserializes directly from the response stream instead of reading the whole body
            // into a string first; the readers are disposed when deserialization returns or
            // throws.
            using (var stream = await content.ReadAsStreamAsync())
            using (var sr = new StreamReader(stream))
            using (var reader = new JsonTextReader(sr))
            {
                return _jsonSerializer.Deserialize<T>(reader);
            }
        }
    }
}
