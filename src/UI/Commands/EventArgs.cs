/*
 * Carries one value of any type as event arguments, set once at construction.
 */
using System;

namespace DorvaTra.UI.Commands
{
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
