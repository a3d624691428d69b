/*
 * Fills an intention from a CSV row: id, name, intro, a skill from columns 3–4, then the story.
 */
using UnityEngine;

public class IntentionData : CsvData
{
    public string name;
    public string intro;
    public MySkill[] skill;
    public string story;
    public override void Init(string[] strs)
    {
        id = strs[0].ToInt();

        name = strs[1];
        intro = strs[2];
        SetSkills(strs[3],strs[4], out skill);
        story = strs[5];
    }
}
