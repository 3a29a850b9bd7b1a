/*
 * Method names whose ToString text is sent as the HTTP verb.
 */
namespace Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Web
{
    public enum PostMethodType
    {
        POST,
        STOR,
        PUT
    }
}
