/*
 * Builds a card from one split CSV row: columns 0–5 give id, name, laugh, pressure, types and
 * intro, and columns 6–7 and 8–9 fill the pre-skills and skills.
 */
using UnityEngine;

public class CardData : CsvData
{
    public string name;
    public int laugh;
    public int pressure;
    public int[] types;

    public string intro;
    
    public MySkill[] preSkills;
    public MySkill[] skills;

    public override void Init(string[] strs)
    {
        id = strs[0].ToInt();
        
        name = strs[1];
        laugh = strs[2].ToInt();
        pressure = strs[3].ToInt();
        types = strs[4].ToIntArray();

        intro = strs[5];
        
        SetSkills(strs[6],strs[7],out preSkills);
        SetSkills(strs[8],strs[9],out skills);
    }
}
