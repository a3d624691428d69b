/*
 * Shows a text tip from a prefab and keeps at most one open. A new tip closes the current one, and
 * each tip schedules its own Close after its duration.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageTip : UIPage
{
    [SerializeField] private Text m_text;
    [SerializeField] private GameObject m_mask;
    private static MessageTip m_currentTip;

    public static void Show(string msg, Vector3 pos = default, float duration = 2f)
    {
        var tip = (MessageTip)UIPage.CreateFromPrefab("MessageTip", null);
        tip.SetText(msg, pos, duration);
    }
    protected void SetText(string text, Vector3 pos, float duration)
    {
        if (m_currentTip != null)
        {
            m_currentTip.Close();
        }
        // This is assigned after closing the old tip, because that Close nulls the shared
        // reference.
        m_currentTip = this;
        m_text.text = text;
        Invoke(nameof(Close), duration);
    }
    public override void Close()
    {
        m_currentTip = null;
        base.Close();
    }
}
