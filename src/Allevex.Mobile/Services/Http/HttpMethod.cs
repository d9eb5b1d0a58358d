/*
 * The project's own enum, not the System.Net.Http.HttpMethod class, so a file that imports both
 * must qualify the name.
 */
namespace Allevex.Mobile.Services.Http
{
    public enum HttpMethod
    {
        Get,
        Post,
        Put,
        Delete,
        Patch
    }
}
