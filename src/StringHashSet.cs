/*
 * Serializable hash set of strings, a concrete class closing SerializableHashSet over string.
 */
using System;

[Serializable]
public class StringHashSet : SerializableHashSet<string>
{
}
