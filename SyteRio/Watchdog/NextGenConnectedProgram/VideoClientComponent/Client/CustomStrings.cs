/*
 * Holds two string constants whose values equal their own names.
 */
namespace Watchdog.NextGenConnectedProgram.VideoClientComponent.Client
{
    static class CustomStrings
    {
        public const string CustomTrigger = "CustomTrigger";
        public const string ConnectionStatus = "ConnectionStatus";
    }
   
}
