/*
 * Event arguments that carry one typed value to handlers.
 */
using System;

namespace DALRITRO.App2.Helpers
{
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        /// <summary>
        /// Only the constructor assigns this value.
        /// </summary>
        public T Value { get; private set; }
    }
}
