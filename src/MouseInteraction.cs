/*
 * Forwards pointer input to every IMouse component on the same object. The event path depends on
 * whether the object has a RectTransform: UI objects use EventSystem pointer callbacks, and others
 * use Unity's OnMouse messages. Hover enter and exit become MouseOver(true) and MouseOver(false).
 * For non-UI objects, a release is a click after a short hold and a press after a longer one,
 * timed across drag frames. OnDestroy sends MouseOver(false), so listeners are not left hovering.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MouseInteraction : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    IMouse[] m_mouses;
    bool m_isUI;
    float m_timer;

    void Awake()
    {
        // Decided once in Awake; each input handler checks this flag, so only one of the two paths
        // acts.
        m_isUI = TryGetComponent(out RectTransform v);
        m_mouses = GetComponents<IMouse>();
        if (m_mouses.Length == 0)
        {
            Debug.LogError(gameObject.name + "没有挂接口");
        }
    }
    protected virtual void OnMouseDown()
    {
        if (m_isUI)
        {
            return;
        }
        m_timer = 0;
    }
    protected virtual void OnMouseDrag()
    {
        if (m_isUI)
        {
            return;
        }
        // OnMouseDrag runs every frame while the button is held, so this totals the hold time
        // since OnMouseDown reset it.
        m_timer += Time.deltaTime;
    }
    protected virtual void OnMouseUpAsButton()
    {
        if (m_isUI)
        {
            return;
        }
        foreach (var mouse in m_mouses)
        {
            // A hold under 0.3 s counts as a click; for example, a 0.5 s hold gives MousePress.
            if (m_timer < 0.3f)
            {
                mouse.MouseClick();
            }
            else
            {
                mouse.MousePress();
            }
        }
    }
    protected virtual void OnMouseEnter()
    {
        if (m_isUI)
        {
            return;
        }
        foreach (var mouse in m_mouses)
        {
            mouse.MouseOver(true);
        }
    }
    protected virtual void OnMouseExit()
    {
        if (m_isUI)
        {
            return;
        }
        foreach (var mouse in m_mouses)
        {
            mouse.MouseOver(false);
        }
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!m_isUI)
        {
            return;
        }
        foreach (var mouse in m_mouses)
        {
            mouse.MouseOver(true);
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (!m_isUI)
        {
            return;
        }
        foreach (var mouse in m_mouses)
        {
            mouse.MouseOver(false);
        }
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        if (!m_isUI)
        {
            return;
        }
        // UI clicks fire on left-button down, with no hold timing.
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            foreach (var mouse in m_mouses)
            {
                mouse.MouseClick();
            }
        }
    }
    private void OnDestroy()
    {
        foreach (var mouse in m_mouses)
        {
            mouse.MouseOver(false);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }

    public void OnDrag(PointerEventData eventData)
    {
    }
}
