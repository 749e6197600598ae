/*
 * Holds growth tables, each a float array keyed by id, with lookups that read one entry or sum a
 * prefix. Each int overload calls its float overload and truncates the result. The float overloads
 * check that the dictionary and id exist, and log when they do not. Failures return false, with
 * outputs reset to zero except where noted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GrowElement : Element
{
    public float[] Values;

    public GrowElement()
    {
    }
}

public static class GrowElementExtension
{
    public static bool TryGetGrowAt(this Dictionary<string, GrowElement> growDict, string growId, int index, out int indexValue)
    {
        float value;
        bool result = growDict.TryGetGrowAt(growId, index, out value);
        // The cast truncates toward zero, so 2.9 becomes 2 and -2.9 becomes -2. It applies even
        // when the lookup failed and the value is 0.
        indexValue = (int)value;
        return result;
    }

    public static bool TryGetGrowAt(this Dictionary<string, GrowElement> growDict, string growId, int index, out float indexValue)
    {
        indexValue = 0;
        // A missing dictionary, an empty id or an unknown id is only logged as information, and
        // the output stays 0.
        if (growDict == null || string.IsNullOrEmpty(growId) || !growDict.ContainsKey(growId))
        {
            Debug.Log("no grow element for: " + growId);
            return false;
        }

        float[] values = growDict[growId].Values;
        // Index is zero-based. For Values [5, 8], index 1 gives 8 and index 2 fails.
        if (index < 0 || index >= values.Length)
        {
            Debug.LogWarning(string.Format("index not match gorw data, index: {0}, growId: {1}, length: {2}", index, growId, values.Length));
            return false;
        }
        indexValue = values[index];
        return true;
    }

    public static bool TryGetGrowAccumulate(this Dictionary<string, GrowElement> growDict, string growId, int accTimes, out int accValue)
    {
        float value;
        bool result = growDict.TryGetGrowAccumulate(growId, accTimes, out value);
        // The int result truncates the float sum, so a sum of 3.7 gives 3.
        accValue = (int)value;
        return result;
    }

    public static bool TryGetGrowAccumulate(this Dictionary<string, GrowElement> growDict, string growId, int accTimes, out float accValue)
    {
        accValue = 0f;
        if (growDict == null || string.IsNullOrEmpty(growId) || !growDict.ContainsKey(growId))
        {
            Debug.Log("no grow element for: " + growId);
            return false;
        }

        float[] values = growDict[growId].Values;
        // The first accTimes entries are summed, clamped to the array length. A negative count
        // runs no iterations.
        int times = Mathf.Min(values.Length, accTimes);
        for (int i = 0; i < times; ++i)
        {
            accValue += values[i];
        }
        // The range check comes after summing. With Values [1, 2, 4], accTimes 2 gives 3 and true,
        // while accTimes 5 leaves 7 in accValue but returns false.
        if (accTimes < 0 || accTimes > values.Length)
        {
            Debug.LogWarning(string.Format("accTimes not match gorw data, accTimes: {0}, growId: {1}, length: {2}", accTimes, growId, values.Length));
            return false;
        }
        return true;
    }
}
