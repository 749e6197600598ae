/*
 * Generic asset base whose only data is the serialized list Content.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScriptableBase<T> : ScriptableObject
{
    public List<T> Content;
}
