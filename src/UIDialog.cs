/*
 * A dialog page that animates when it opens and closes. Show fades the canvas group in, pops the
 * dialog panel up from 80% scale and fades its text in after a delay. Close plays the reverse and
 * leaves destruction to the base class once the shrink finishes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIDialog : UIPage
{
    [SerializeField] protected Image m_mask;
    [SerializeField] protected GameObject m_dialog;
    [SerializeField] protected CanvasGroup m_canvasGroup;
    [SerializeField] protected Text m_text;
    /// <summary>
    /// 从路径创建组件
    /// </summary>
    public static UIDialog CreateFromPrefab(string strPrefab, Transform parent = null)
    {
        // Same loading as UIPage.CreateFromPrefab, but the dialog component is returned; this
        // gives null if the prefab or the default parent is missing.
        GameObject prefab = LoadUIPrefab(strPrefab);
        if (prefab == null) return null;
        
        if (parent == null)
        {
            GameObject uiPages = GameObject.Find("/Canvas/UIPages");
            if (uiPages == null) return null;
            parent = uiPages.transform;
        }

        GameObject page = Instantiate(prefab, parent);
        return page.GetComponent<UIDialog>();
    }

    public override void Show()
    {
        base.Show();
        
        m_canvasGroup.alpha = 0;
        m_canvasGroup.DOFade(1, 0.3f);

        if (m_dialog != null)
        {
            Vector3 currentScale = m_dialog.transform.localScale;
            m_dialog.transform.localScale = currentScale * 0.8f;
            // OutBack with overshoot 2 makes the panel grow slightly past its size before
            // settling.
            m_dialog.transform.DOScale(currentScale, 0.3f).SetEase(Ease.OutBack, 2f);
        }

        if (m_text != null)
        {
            // The text is forced to transparent white and reaches full white after a 0.5 s delay
            // plus a 1 s fade.
            m_text.color = new Color(1, 1, 1, 0f);
            m_text.DOFade(1f, 1f).SetDelay(0.5f);
        }
    }
    
    public override void Close()
    {
        if (m_dialog != null)
        {
            m_canvasGroup.DOFade(0, 0.3f);
            
            if (m_dialog != null)
            {
                Vector3 currentScale = m_dialog.transform.localScale;
                // base.Close, which destroys the page, runs only when the 0.2 s shrink completes.
                m_dialog.transform.DOScale(currentScale * 0.8f, 0.2f).SetEase(Ease.InBack).OnComplete(base.Close);
            }
        }
        else
        {
            base.Close();
        }
    }


    public void SetText(string text)
    {
        // Non-breaking spaces stop Text from wrapping at spaces. Literal backslash-n pairs become
        // real line breaks.
        text = text.Replace(" ","\u00A0");
        text = text.Replace("\\n","\n");

        m_text.text = text;
    }
    

    
    public virtual void On_ClickX()
    {
        Close();
    }
}
