/*
 * Non-generic root for serializable hash sets, with a nested HashSet subclass that exposes the
 * protected serialization constructor publicly.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

public abstract class SerializableHashSetBase
{
    protected SerializableHashSetBase() { }

    public abstract class Storage { }

    protected class HashSet<TValue> : System.Collections.Generic.HashSet<TValue>
    {
        public HashSet() { }
        public HashSet(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
