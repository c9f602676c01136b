// Stand-in for the generic base of the SerializableDictionary helper: a Dictionary that also keeps its entries as key and value-storage arrays, the form Unity serializes.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public abstract class SerializableDictionaryBase<TKey, TValue, TValueStorage> : Dictionary<TKey, TValue>
{
    [SerializeField]
    TKey[] m_keys;

    [SerializeField]
    TValueStorage[] m_values;

    public SerializableDictionaryBase()
    {
    }

    public SerializableDictionaryBase(IDictionary<TKey, TValue> dict) : base(dict)
    {
    }

#pragma warning disable SYSLIB0051
    protected SerializableDictionaryBase(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
#pragma warning restore SYSLIB0051

    /// <summary>Reads the value held in storage slot i.</summary>
    protected abstract TValue GetValue(TValueStorage[] storage, int i);

    /// <summary>Puts a value into storage slot i.</summary>
    protected abstract void SetValue(TValueStorage[] storage, int i, TValue value);

    /// <summary>Copies the entries into the key and storage arrays (before the object is saved).</summary>
    public void OnBeforeSerialize()
    {
        int n = Count;
        m_keys = new TKey[n];
        m_values = new TValueStorage[n];
        int i = 0;
        foreach (KeyValuePair<TKey, TValue> pair in this)
        {
            m_keys[i] = pair.Key;
            SetValue(m_values, i, pair.Value);
            i++;
        }
    }

    /// <summary>Rebuilds the entries from the key and storage arrays (after the object is loaded).</summary>
    public void OnAfterDeserialize()
    {
        if (m_keys != null && m_values != null && m_keys.Length == m_values.Length)
        {
            Clear();
            for (int i = 0; i < m_keys.Length; i++)
            {
                this[m_keys[i]] = GetValue(m_values, i);
            }
        }
        m_keys = null;
        m_values = null;
    }
}

/// <summary>Holder of the value-storage type that SerializableDictionary&lt;TKey, TValue, TValueStorage&gt; wraps values in.</summary>
public static class SerializableDictionary
{
    /// <summary>One wrapped value, for value types Unity cannot serialize directly (such as arrays of arrays).</summary>
    [Serializable]
    public class Storage<T>
    {
        public T data;
    }
}
