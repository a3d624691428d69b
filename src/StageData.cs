/*
 * Fills a stage from a CSV row: name, story, laugh target and intention ids, plus an inclusive
 * card-id range.
 */
using UnityEngine;

public class StageData : CsvData
{
    public string name;
    public string story;
    public int laughTarget;
    public int[] intentions;
    public int[] cardsId;
    public override void Init(string[] strs)
    {
        id = strs[0].ToInt();
        name = strs[1];
        story = strs[2];
        
        laughTarget = strs[3].ToInt();
        intentions = strs[4].ToIntArray();

        int[] range = strs[5].ToIntArray();
        // A two-number range such as [3, 6] expands to 3, 4, 5, 6. end must not be below begin.
        // Any other count leaves cardsId null.
        if (range.Length == 2)
        {
            int begin = range[0];
            int end = range[1];
            cardsId = new int[end - begin + 1];
            for (int i = 0; i < cardsId.Length; i++)
            {
                cardsId[i] = begin++;
            }
        }
        else
        {
            cardsId = null;
        }
    }
}
