/*
 * Serializable string to Color array dictionary that stores each array through ColorArrayStorage.
 */
using System;
using UnityEngine;

[Serializable]
public class StringColorArrayDictionary : SerializableDictionary<string, Color[], ColorArrayStorage>
{
}
