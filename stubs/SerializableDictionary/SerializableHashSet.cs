// Stand-in for the SerializableHashSet part of the SerializableDictionary helper: a HashSet that also keeps its items as an array, the form Unity serializes.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public abstract class SerializableHashSet<T> : HashSet<T>
{
    [SerializeField]
    T[] m_keys;

    public SerializableHashSet()
    {
    }

    /// <summary>Copies the items into the array (before the object is saved).</summary>
    public void OnBeforeSerialize()
    {
        m_keys = new T[Count];
        CopyTo(m_keys);
    }

    /// <summary>Rebuilds the set from the array (after the object is loaded).</summary>
    public void OnAfterDeserialize()
    {
        if (m_keys != null)
        {
            Clear();
            foreach (T key in m_keys)
            {
                Add(key);
            }
        }
        m_keys = null;
    }
}
