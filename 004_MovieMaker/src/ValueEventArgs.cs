using System;

namespace MovieMaker
{
    /// <summary>
    /// Event data carrying one value, e.g. a progress percentage or an upload result.
    /// </summary>
    public class ValueEventArgs<T> : EventArgs
    {
        public ValueEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
