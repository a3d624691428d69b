/*
 * Provides seeded randomness from an 8-character code. Each Range call reseeds Unity's global
 * generator from the seed, a caller-given key and that key's call count, so each key draws its own
 * sequence tied to the seed. SetSeed or GenerateSeed sets the code and resets the counts.
 */
using UnityEngine;

public class MyRandom
{
    public static string seedStr;
    public static SerializableDictionary<string, int> seedDic = new();
    // 移除了I、O、0、1
    const string legalChars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
    public static bool IsLegal(string str)
    {
        // Uppercased first, so lowercase codes pass the check.
        str = str.ToUpper();
        if (str.Length != 8)
        {
            return false;
        }
        foreach (var c in str)
        {
            if (!legalChars.Contains(c))
            {
                return false;
            }
        }
        return true;
    }
    public static void SetSeed(string str)
    {
        seedStr = str.ToUpper();
        seedDic = new SerializableDictionary<string, int>();
    }
    public static void GenerateSeed()
    {
        string content = string.Empty;
        for (int i = 0; i < 8; i++)
        {
            int x = UnityEngine.Random.Range(0, legalChars.Length);
            content += legalChars[x];
        }
        SetSeed(content);
    }
    public static int Range(int min, int max, string content)
    {
        if (seedDic.ContainsKey(content))
        {
            seedDic[content]++;
        }
        else
        {
            // A key's first use gets count 0, so its draws use suffixes 0, 1, 2 in turn.
            seedDic.Add(content, 0);
        }
        UnityEngine.Random.InitState(string.Concat(seedStr, content, seedDic[content]).GetHashCode());
        return UnityEngine.Random.Range(min, max);
    }
}
