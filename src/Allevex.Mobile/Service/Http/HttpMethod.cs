/*
 * Names the three HTTP verbs that IHttpService.HttpRequest accepts, each with a fixed number.
 */
namespace Allevex.Mobile.Service.Http
{
    public enum HttpMethod
    {
        Post = 0,
        Get = 1,
        Put = 2
    }
}
