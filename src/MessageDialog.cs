/*
 * A dialog with one optional button, hidden on Awake and shown by SetButton with a label and click
 * action.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MessageDialog : UIDialog
{
    [SerializeField] private RectTransform m_rt;
    [SerializeField] private Button m_button;
    [SerializeField] private Text m_btnText;

    private void Awake()
    {
        m_button.gameObject.SetActive(false);
    }
    /// <summary>
    /// Each call adds another listener without removing earlier ones.
    /// </summary>
    public void SetButton(string text, UnityAction action)
    {
        m_button.gameObject.SetActive(true);
        m_btnText.text = text;
        m_button.onClick.AddListener(action);
    }
}
