using System.Collections.Generic;
using UnityEngine;

public class SerializableDictionary
{
}

/// <summary>
/// Dictionary used by Factor and MyRandom; serialization needs no members beyond Dictionary's own.
/// </summary>
[System.Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
