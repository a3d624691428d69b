/*
 * Gives a UI element pointer feedback by scaling a target transform. It grows to 1.2 times on
 * hover and shrinks to 0.9 times while pressed. On release it plays a sound and tweens back to its
 * starting scale with an overshooting ease.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class DynamicButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    Transform m_trans;
    Vector3 m_initScale;
    private void Awake()
    {
        if (m_trans == null)
            m_trans = transform;
        // Every size change multiplies the scale captured here, so a scale set later is
        // overwritten.
        m_initScale = m_trans.localScale;
    }
    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        m_trans.localScale = m_initScale * 0.9f;
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        AudioManager.Play("按钮音效", 1f);
        m_trans.DOScale(m_initScale, 0.2f).SetEase(Ease.OutBack, 2f);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
		AudioManager.Play("悬停按钮音效", 1f);
        m_trans.localScale = m_initScale * 1.2f;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        m_trans.localScale = m_initScale * 1f;
    }
}
