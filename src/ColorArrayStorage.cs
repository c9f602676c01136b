using System;
using UnityEngine;

/// <summary>
/// Wraps one Color[] so that a dictionary of colour arrays can be serialized.
/// </summary>
[Serializable]
public class ColorArrayStorage : SerializableDictionary.Storage<Color[]>
{
}
