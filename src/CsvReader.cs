using System.Collections.Generic;
using UnityEngine;
using System.Reflection;
using System;
using System.Collections;

[Serializable]
public struct MySkill
{
    public string str;
    public float[] param;
    public MySkill(string str, string param)
    {
        this.str = str;
        this.param = param.ToFloatArray('/');
    }

    public MySkill(string str, float[] param)
    {
        this.str = str;
        this.param = param;
    }
}

public class CsvData
{
    public int id;
	public virtual void Init(string[] strs) { }

    protected void SetSkills(string skillStr, string paramStr, out MySkill[] skills)
    {
        if (string.IsNullOrEmpty(skillStr))
        {
            skills = null;
            return;
        }
        var skillNames = skillStr.Split("#");
        var paramStrs = paramStr.Split("#");
        skills = new MySkill[skillNames.Length];
        for (int i = 0; i < skills.Length; i++)
        {
            skills[i] = new MySkill(skillNames[i], paramStrs[i]);
        }

    }
}

public class CsvReader
{
    static Dictionary<string, IDictionary> m_dicdic = new Dictionary<string, IDictionary>();

#if UNITY_EDITOR
    [UnityEditor.MenuItem("Tools/LoadCsv")]
#endif
    public static void LoadGame()
    {
		LoadCsv<StageData>("StageData");
		LoadCsv<IntentionData>("IntentionData");
        LoadCsv<CardData>("CardData");
    }

	public static void Clear()
	{
		m_dicdic.Clear();
	}

    private static void LoadCsv<T>(string fileName) where T : CsvData
    {
        Assembly assembly = Assembly.GetExecutingAssembly();
        var localDic = new Dictionary<int, T>();
        var tStr = typeof(T).Name;
		var text = Resources.Load<TextAsset>("CsvData/" + fileName).text.Split('\n');
        foreach (var line in text)
        {
            string[] strs = line.Split(',');
			var tag = strs[0];
			if (tag == "*")
				break;
			if (tag == "#" || string.IsNullOrEmpty(tag))
				continue;
            T item = (T)assembly.CreateInstance(tStr);
            item.Init(strs);
            localDic.Add(item.id, item);
            Debug.Log(string.Format("导入{0}：{1}", fileName, item.id));
        }
        m_dicdic.Add(tStr, localDic);
    }

    public static Dictionary<int, T> GetConfig<T>()
    {
        IDictionary dic;
        if (m_dicdic.TryGetValue(typeof(T).Name, out dic))
        {
            return (Dictionary<int, T>)dic;
        }
        Debug.LogError("找不到Config：" + typeof(T).Name);
        return null;
    }

    public static IDictionary GetConfig(string typeName)
    {
        IDictionary dic;
        if (m_dicdic.TryGetValue(typeName, out dic))
            return dic;
        Debug.LogError("找不到Config：" + typeName);
        return null;
    }

    public static T GetItem<T>(int id)
    {
        T t;
        if (GetConfig<T>().TryGetValue(id, out t))
            return t;
        return default(T);
    }

    public static void SaveItem<T>(T item) where T : CsvData
    {
        var dic = GetConfig<T>();
        int id = item.id;
        if (dic.ContainsKey(id))
        {
            Debug.Log(string.Format("{0}已经有了{1}", item, id));
            return;
        }
        dic.Add(id, item);
    }
}
