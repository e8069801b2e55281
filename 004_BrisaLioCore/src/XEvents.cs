/*
 * Extension methods that raise an EventHandler<T>. Raise does nothing when there are no
 * subscribers. RaiseIgnoreExceptions calls each subscriber in turn and discards any exception, so
 * one that throws does not stop the rest.
 */
using System;
using System.Linq;

namespace BrisaLio.Core
{
    public static class XEvents
    {
        public static void Raise<T>(this EventHandler<T> handler, object sender, T args)
            where T : EventArgs
            => handler?.Invoke(sender, args);

        public static void RaiseIgnoreExceptions<T>(this EventHandler<T> handler, object sender, T args) where T : EventArgs
        {
            if (handler == null)
            {
                return;
            }

            foreach (var eventDelegate in handler.GetInvocationList().Cast<EventHandler<T>>())
            {
                try
                {
                    eventDelegate(sender, args);
                }
                catch
                {
                    // ignored
                }
            }
        }
    }
}
