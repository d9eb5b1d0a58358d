namespace Allevex.Mobile.Service.Http.Model
{
    /// <summary>
    /// Request description taken by IHttpService.HttpRequest(HttpModel); no caller builds one.
    /// </summary>
    public class HttpModel
    {
    }
}
