using System;
using UnityEngine;

//you have to do this because Unity can't serialize nested generic types
[Serializable]
public class MyClass
{
    public GameObject i;
    public Transform str;
}

/// <summary>
/// Fixing the generic arguments here lets Unity serialize string keys mapped to MyClass values.
/// </summary>
[Serializable]
public class QuaternionMyClassDictionary : SerializableDictionary<string, MyClass>
{
}
