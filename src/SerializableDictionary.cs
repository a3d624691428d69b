using UnityEngine;

public class SerializableDictionary
{
}
