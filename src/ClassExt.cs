/*
 * String parsing, joining, shuffling and layout helpers, written as extension methods. Parsing
 * never throws on bad text: each failed number becomes a default. The array parsers split on a
 * separator and parse each piece with ToInt or ToFloat.
 */
using System.Collections.Generic;
using System.Text;
using System;
using UnityEngine;

public static class ClassExt
{
    public static int ToInt(this string s, int defVal = 0)
    {
        int nRet;
        if (int.TryParse(s, out nRet))
            return nRet;

        return defVal;
    }

    public static float ToFloat(this string s, float defVal = 0f)
    {
        float nRet;
        if (float.TryParse(s, out nRet))
            return nRet;

        return defVal;
    }

    public static int[] ToIntArray(this string s, char inter = '#')
    {
        // Null or empty input gives a one-element array holding 0, not an empty array. "3##x"
        // gives {3, 0, 0}, since empty and unparsable pieces fall back to 0.
        if (string.IsNullOrEmpty(s))
            return new int[1];
        string[] strs = s.Split(inter);
        int[] arr = new int[strs.Length];
        for (int i = 0; i < strs.Length; i++)
        {
            arr[i] = ToInt(strs[i]);
        }
        return arr;
    }

    public static float[] ToFloatArray(this string s, char inter = '#')
    {
        // The same null and empty rule as ToIntArray applies: the result is a one-element array
        // holding 0.
        if (string.IsNullOrEmpty(s))
            return new float[1];
        var strs = s.Split(inter);
        var arr = new float[strs.Length];
        for (var i = 0; i < strs.Length; i++)
        {
            arr[i] = ToFloat(strs[i]);
        }
        return arr;
    }

    public static T[] ToIntArray<T>(this string s, char inter = '#') where T : System.Enum
    {
        // Unlike the int version, null or empty input returns null. A piece that fails to parse
        // becomes the enum value 0, whether or not a member has that value.
        if (string.IsNullOrEmpty(s))
            return null;
        string[] strs = s.Split(inter);
        T[] arr = new T[strs.Length];
        for (int i = 0; i < strs.Length; i++)
        {
            arr[i] = (T)System.Enum.ToObject(typeof(T), ToInt(strs[i]));
        }
        return arr;
    }

    public static float[] ToParam(this int value)
    {
        return new float[] { value };
    }

    /// <summary>
    /// The separator goes only between items, so [1, 2, 3] with ',' gives "1,2,3", and an empty
    /// list gives an empty string.
    /// </summary>
    public static string ToString<T>(this List<T> list, char inter)
    {
        var sb = new System.Text.StringBuilder();
        for (var i = 0; i < list.Count; i++)
        {
            var v = list[i];
            sb.Append(v.ToString());
            if (i < list.Count - 1)
                sb.Append(inter);
        }
        return sb.ToString();
    }


    /// <summary>
    /// Lets callers iterate a sequence that may be null: null becomes a new empty list, and
    /// anything else is returned as it is.
    /// </summary>
    public static IEnumerable<T> CheckNull<T>(this IEnumerable<T> list)
    {
        if (list == null)
        {
            var emptyList = new List<T>(0);
            return emptyList;
        }
        else
        {
            return list;
        }
    }

    public static string ToString<T>(this T[] array, char inter)
    {
        var sb = new System.Text.StringBuilder();
        for (var i = 0; i < array.Length; i++)
        {
            var v = array[i];
            sb.Append(v.ToString());
            if (i < array.Length - 1)
                sb.Append(inter);
        }
        return sb.ToString();
    }

    /// <summary>
    /// One generator is shared by both Shuffle overloads.
    /// </summary>
    private static System.Random m_rand = new System.Random();

    /// <summary>
    /// k is in 0..n, so the element at n may stay in place. Three full passes are run over the list.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (var i = 0; i < 3; i++)
        {
            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = m_rand.Next(n + 1);
                T value = list[n];
                list[n] = list[k];
                list[k] = value;
            }
        }
    }

    /// <summary>
    /// Makes the same swaps as the IList overload, in place on the array.
    /// </summary>
    public static void Shuffle<T>(this T[] array)
    {
        for (var i = 0; i < 3; i++)
        {
            int n = array.Length;
            while (n > 1)
            {
                n--;
                int k = m_rand.Next(n + 1);
                var value = array[n];
                array[n] = array[k];
                array[k] = value;
            }
        }
    }

    public static void GridLayoutGroup(this Transform parent, float interval)
    {
        int n = parent.childCount;
        // Children are centred on the parent in one row. For 3 children and interval 2, offsetX is
        // -2, giving x at -2, 0 and 2, with y and z set to 0.
        float offsetX = -(n - 1) * interval / 2f;
        for (int i = 0; i < n; i++)
        {
            parent.GetChild(i).localPosition = Vector3.right * (offsetX + interval * i);
        }
    }
}
