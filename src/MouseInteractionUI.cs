/*
 * Forwards UI pointer events to every IMouse component on the same object. Enter and exit become
 * MouseOver(true) and MouseOver(false), and a left click becomes MouseClick. The click fires on a
 * completed click rather than on press.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MouseInteractionUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    IMouse[] m_mouses;
    void Awake()
    {
        m_mouses = GetComponents<IMouse>();
        if (m_mouses.Length == 0)
        {
            Debug.LogError(gameObject.name + "没有挂接口");
        }
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        foreach (var mouse in m_mouses)
        {
            mouse.MouseOver(true);
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        foreach (var mouse in m_mouses)
        {
            mouse.MouseOver(false);
        }
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            foreach (var mouse in m_mouses)
            {
                mouse.MouseClick();
            }
        }
    }
    /// <summary>
    /// Clears hover on destruction, so listeners are not left in a hover state.
    /// </summary>
    private void OnDestroy()
    {
        foreach (var mouse in m_mouses)
        {
            mouse.MouseOver(false);
        }
    }
}
