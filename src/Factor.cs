/*
 * Scales and then offsets a count by named modifiers. Each reason stores an optional multiplier
 * and an optional additive bonus, and a neutral value removes that reason's entry instead of
 * storing it.
 */
using System;

[Serializable]
public class Factor
{
    private void SetMulti(string reason, float value)
    {
        // A multiplier of 0 is dropped along with 1, so no reason can zero the count.
        if (value == 1f || value == 0f)
        {
            multi.Remove(reason);
        }
        else
        {
            multi[reason] = value;
        }
    }
    private void SetAdd(string reason, int value)
    {
        if (value == 0)
        {
            add.Remove(reason);
        }
        else
        {
            add[reason] = value;
        }
    }

    public void Set(string reason, float multi, int add)
    {
        SetMulti(reason, multi);
        SetAdd(reason, add);
    }
    /// <summary>
    /// Multipliers apply first, in dictionary order, with each result rounded up. For example,
    /// count 3 with 1.5 then 2 gives ceil(4.5)=5, then 10, and the adds follow.
    /// </summary>
    public int CalcActualCount(int count)
    {
        foreach (var x in multi.Values)
        {
            count = UnityEngine.Mathf.CeilToInt(count * x);
        }
        foreach (var x in add.Values)
        {
            count += x;
        }
        return count;
    }
    public SerializableDictionary<string, float> multi = new();
    public SerializableDictionary<string, int> add = new();
}
