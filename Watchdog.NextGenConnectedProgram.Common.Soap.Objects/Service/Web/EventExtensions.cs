/*
 * Generic event arguments carrying one value, plus a Fire extension that raises an EventHandler
 * with that value wrapped.
 */
namespace Watchdog.NextGenConnectedProgram.Common.Soap.Objects.Service.Web
{
    using System;

    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T instance)
        {
            this.Instance = instance;
        }

        public T Instance { get; private set; }
    }
    
    public static class EventExtensions
    {
        public static void Fire<T>(this EventHandler<EventArgs<T>> handler, object sender, T typeInstance)
        {
            // A null handler means nobody subscribed, and firing then does nothing.
            if (handler != null)
            {
                handler(sender, new EventArgs<T>(typeInstance));
            }
        }
    }
}
