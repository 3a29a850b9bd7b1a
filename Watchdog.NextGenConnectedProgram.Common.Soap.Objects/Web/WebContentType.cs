/*
 * Selects which fixed header set SetupContentType applies before each request.
 */
namespace Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Web
{
    public enum WebContentType
    {
        Default,
        Json,
        Deflate
    }
}
