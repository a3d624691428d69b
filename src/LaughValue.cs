/*
 * Laugh meter: a slider with value/max text, plus one reward image per threshold, set by reward
 * order.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LaughValue : MonoBehaviour
{
    [SerializeField]
    private Slider m_slider;
    [SerializeField]
    private Text m_text;
    [SerializeField]
    private Image[] m_rewardsImg;

    public void Init(int target)
    {
        m_slider.value = 0;
        m_slider.maxValue = target;
        m_text.text = string.Format("0/{0}", target);
    }

    public void SetValue(int value)
    {
        // Compares against the slider's current, possibly mid-tween, value; the text updates at
        // once while the bar eases over 0.3 seconds.
        if (m_slider.value != value)
        {
            m_slider.DOValue(value, 0.3f).SetEase(Ease.OutBack);
            m_text.text = string.Format("{0}/{1}", value, m_slider.maxValue);
        }
    }

    public void SetReward(int index,Sprite sprite)
    {
        m_rewardsImg[index].sprite = sprite;
    }
}
