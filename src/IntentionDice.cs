/*
 * Rolls a six-face dice of audience intentions. Init labels each face from stage data and loads
 * the shared happy intention (id 12). HappyDic maps a face index to its turns left as happy.
 * GetIntention chooses a face at once, using the happy data for marked faces, then spins the dice
 * to it. SetRandomHappy marks an unmarked face for two turns, and ExtendAllHappy, called by
 * GamePage with -1 each turn, counts marks down and restores a face's own data at zero.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class IntentionDice : MonoBehaviour
{
    [SerializeField]
    private Transform m_intentionParent;
    [SerializeField]
    private Text m_intentionText;
    [SerializeField]
    private IntentionItem[] m_intentionItems;

    private int m_currentIndex;
    private Dictionary<int, int> m_happyDic = new Dictionary<int, int>();
    private IntentionData[] m_intentionDatas;
    private IntentionData m_currentData;
    private IntentionData m_happyData;

    public Dictionary<int, int> HappyDic => m_happyDic;
    public IntentionData CurrentData => m_currentData;

    public void Init(IntentionData[] datas)
    {
        m_intentionDatas = datas;

        for (int i = 0; i < m_intentionItems.Length; i++)
        {
            IntentionItem item = m_intentionItems[i];
            IntentionData data= datas[i];
            item.Init(data, 0);
        }

        SetText("");
        m_happyData = CsvReader.GetItem<IntentionData>(12);
    }

    public void GetIntention(float duration)
    {
        AudioManager.Play("扔骰子声");

        // Random.Range with int bounds excludes the maximum, giving faces 0 to 5.
        m_currentIndex = UnityEngine.Random.Range(0, 6);
        if (m_happyDic.ContainsKey(m_currentIndex))
        {
            m_currentData = m_happyData;
        }
        else 
        {
            m_currentData = m_intentionDatas[m_currentIndex];
        }
        // Ten full turns plus 60 degrees per face: face 2 gives 60 × 62 = 3720 degrees, ending at
        // 120. FastBeyond360 makes the full turns actually spin.
        int angle = 60 * (60 + m_currentIndex);
        foreach (var item in m_intentionItems)
        {
            item.SetIsRotating(true);
        }

        m_intentionParent.DORotate(new Vector3(0, 0, angle), duration, RotateMode.FastBeyond360).SetEase(Ease.InOutBack, 0.3f).OnUpdate(() =>
        {
            foreach (var item in m_intentionItems)
            {
                // Each frame, items are reset to point up so their labels stay upright while the
                // parent turns.
                item.transform.up = Vector3.up;
            }
        }).OnComplete(() =>
        {
            foreach (var item in m_intentionItems)
            {
                item.SetIsRotating(false);
            }
        });
    }

    public void SetRandomHappy()
    {
        // Once all faces are marked, the retry loop below could never end, so it must not be
        // reached.
        if(m_happyDic.Count>= m_intentionItems.Length)
        {
            Debug.Log("全都是乐了");
            return;
        }

        int index;
        do
        {
            index = UnityEngine.Random.Range(0, 6);
        } while (m_happyDic.Keys.Contains(index));

        m_happyDic.Add(index, 2);
        m_intentionItems[index].Init(m_happyData, 2);

        // If the rolled face turns happy mid-turn, the current intention and its text switch as
        // well.
        if(m_currentIndex == index)
        {
            m_currentData = m_happyData;
            SetText("观众们似乎想要<color=red>" + m_currentData.name + "</color>\n" + m_currentData.intro);
        }
    }

    public void ExtendAllHappy(int turns)
    {
        // Walks backward by position so removals don't shift entries still to visit. A face with
        // one turn left, given -1, reaches zero and reverts to its own data.
        for (int i = m_happyDic.Count - 1; i >= 0; i--)
        {
            var item = m_happyDic.ElementAt(i);
            var key = item.Key;
            int value = m_happyDic[key] = item.Value + turns;

            if (value<=0)
            {
                m_happyDic.Remove(key);
                m_intentionItems[key].Init(m_intentionDatas[key], 0);
                continue;
            }

            m_intentionItems[key].Init(m_happyData, value);
        }
    }

    public void PopIntention()
    {
        var item = m_intentionItems[m_currentIndex];
        item.transform.DOScale(1.5f, 0.2f);
        item.transform.DOScale(1f, 0.2f).SetDelay(0.2f);
    }

    public void SetText(string text)
    {
        m_intentionText.text = text;
    }
}
