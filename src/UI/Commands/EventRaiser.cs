/*
 * Extension methods that raise an event only when it has subscribers. They pass the sender with
 * EventArgs.Empty, a new EventArgs<T> wrapping a value, or an arguments object given by the
 * caller.
 */
using System;

namespace DorvaTra.UI.Commands
{
    public static class EventRaiser
    {
        public static void Raise(this EventHandler handler, object sender)
        {
            // The handler parameter holds its own copy of the delegate reference, so it cannot
            // turn null between the check and the call.
            if (handler != null)
                handler(sender, EventArgs.Empty);
        }

        public static void Raise<T>(this EventHandler<EventArgs<T>> handler, object sender, T value)
        {
            if (handler != null)
                handler(sender, new EventArgs<T>(value));
        }

        public static void Raise<T>(this EventHandler<T> handler, object sender, T value)
            where T : EventArgs
        {
            if (handler != null)
                handler(sender, value);
        }

        public static void Raise<T>(this EventHandler<EventArgs<T>> handler, object sender, EventArgs<T> value)
        {
            if (handler != null)
                handler(sender, value);
        }
    }
}
