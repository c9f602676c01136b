/*
 * Support types for dictionaries that Unity can serialize. The two-argument SerializableDictionary
 * keeps values directly in its storage array, while the three-argument form wraps each value in a
 * TValueStorage object. Both supply only the GetValue and SetValue accessors for that storage.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

public abstract class SerializableDictionaryBase
{
    protected SerializableDictionaryBase() { }

    public abstract class Storage { }

    /// <summary>
    /// Nested subclass that republishes the protected serialization constructor of
    /// System.Collections.Generic.Dictionary as public, making it callable through this type.
    /// </summary>
    protected class Dictionary<TKey, TValue> : System.Collections.Generic.Dictionary<TKey, TValue>
    {
        public Dictionary() { }
        public Dictionary(IDictionary<TKey, TValue> dict) : base(dict) { }
        public Dictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

// Example usage for string->int dictionary:
//
// [Serializable] public class StringIntDictionary : SerializableDictionary<string, int> {}
// [SerializeField] public StringIntDictionary DictionaryToSerialize
[Serializable]
public class SerializableDictionary<TKey, TValue> : SerializableDictionaryBase<TKey, TValue, TValue>
{
    public SerializableDictionary() { }
    public SerializableDictionary(IDictionary<TKey, TValue> dict) : base(dict) { }
    protected SerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }

    /// <summary>
    /// Plain storage: slot i holds the value itself, so reading and writing are direct array
    /// access.
    /// </summary>
    protected override TValue GetValue(TValue[] storage, int i)
    {
        return storage[i];
    }

    protected override void SetValue(TValue[] storage, int i, TValue value)
    {
        storage[i] = value;
    }
}

//Stores Values that can be serialized
[Serializable]
public class SerializableDictionary<TKey, TValue, TValueStorage> : SerializableDictionaryBase<TKey, TValue, TValueStorage>
    where TValueStorage : SerializableDictionary.Storage<TValue>, new()
{
    public SerializableDictionary() { }
    public SerializableDictionary(IDictionary<TKey, TValue> dict) : base(dict) { }
    protected SerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }

    protected override TValue GetValue(TValueStorage[] storage, int i)
    {
        return storage[i].data;
    }

    protected override void SetValue(TValueStorage[] storage, int i, TValue value)
    {
        // Each write allocates a fresh wrapper rather than reusing the slot's old one, so an empty
        // slot needs no special handling.
        storage[i] = new TValueStorage();
        storage[i].data = value;
    }
}
