/*
 * Pressure meter: a slider with value/max text. A new value updates the text at once and eases the
 * bar over 0.3 seconds.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PressureValue : MonoBehaviour
{
    [SerializeField]
    private Slider m_slider;
    [SerializeField]
    private Text m_text;

    public void Init(int max)
    {
        m_slider.value = 0;
        m_slider.maxValue = max;
        m_text.text = string.Format("0/{0}", max);
    }

    public void SetValue(int value)
    {
        if(m_slider.value != value)
        {
            m_slider.DOValue(value, 0.3f).SetEase(Ease.OutBack);
            m_text.text = string.Format("{0}/{1}", value, m_slider.maxValue);
        }
    }
}
