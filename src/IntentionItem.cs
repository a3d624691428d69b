/*
 * Shows one dice face: an intention's name and intro, a turn counter when positive, and an intro
 * panel on hover. IntentionDice flags rotation so hovering during a spin opens nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class IntentionItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private Text m_nameText;
    [SerializeField]
    private Text m_intoText;
    [SerializeField]
    private GameObject m_timesObj;
    [SerializeField]
    private Text m_timesText;
    [SerializeField]
    private GameObject m_introObj;

    private bool m_isRotating;
    /// <summary>
    /// At times 0 the counter object is hidden and its old text is left as is.
    /// </summary>
    public void Init(IntentionData data,int times)
    {
        m_nameText.text = data.name;
        m_intoText.text = data.intro;
        m_timesObj.SetActive(times>0);
        if (times > 0) 
        {
            m_timesText.text=times.ToString();
        }
    }

    /// <summary>
    /// Starting a spin also closes an open panel, and pointer exit closes it regardless of
    /// rotation.
    /// </summary>
    public void SetIsRotating(bool isTrue)
    {
        m_isRotating = isTrue;
        if(isTrue && m_introObj.activeSelf)
        {
            m_introObj.SetActive(false);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if(!m_isRotating)
        {
            m_introObj.SetActive(true);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if(m_introObj.activeSelf)
        {
            m_introObj.SetActive(false);
        }
    }
}
