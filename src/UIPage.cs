/*
 * Base UI page, loaded from Resources/Prefab/UI and placed under /Canvas/UIPages by default. Show
 * activates the page, and FadeIn and FadeOut tween a CanvasGroup, adding one if the page lacks it.
 * Close runs every registered close callback once, clears them and destroys the page. FadeOut ends
 * by calling Close.
 */
using DG.Tweening;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.Events;

public class UIPage : MonoBehaviour
{
    protected UnityAction m_closeCallback;

    public static GameObject LoadUIPrefab(string filename)
    {
        // A missing prefab is logged and null is returned, so callers must check the result.
        GameObject prefab = Resources.Load<GameObject>("Prefab/UI/" + filename);
        if (prefab == null)
        {
            Debug.LogError("没找到Prefab");
        }

        return prefab;
    }

    /// <summary>
    /// 从路径创建组件
    /// </summary>
    public static UIPage CreateFromPrefab(string strPrefab, Transform parent = null)
    {
        GameObject prefab = LoadUIPrefab(strPrefab);
        if (prefab == null) return null;
        
        if (parent == null)
        {
            GameObject uiPages = GameObject.Find("/Canvas/UIPages");
            if (uiPages == null) return null;
            parent = uiPages.transform;
        }

        GameObject page = Instantiate(prefab, parent);
        return page.GetComponent<UIPage>();
    }

    public void SetCloseCallback(UnityAction func)
    {
        // Callbacks are added rather than replaced, so several can be registered and all run on
        // Close.
        m_closeCallback += func;
    }

    public virtual void Show()
    {
        if (gameObject.activeSelf == false)
        {
            gameObject.SetActive(true);
        }
    }

    public virtual void FadeIn(float duration = 0.5f)
    {
        if ( !TryGetComponent(out CanvasGroup canvasGroup) )
        {
            // AddComponent on a Transform comes from the Unity.VisualScripting extensions.
            canvasGroup = transform.AddComponent<CanvasGroup>();
        }

        Show();
        // Alpha is reset to 0 after Show so the page starts invisible whatever its earlier state.
        canvasGroup.alpha = 0;
        
        canvasGroup.DOFade(1, duration);
    }

    public virtual void FadeOut(float duration = 0.5f)
    {
        if ( !TryGetComponent(out CanvasGroup canvasGroup) )
        {
            canvasGroup = transform.AddComponent<CanvasGroup>();
        }

        canvasGroup.DOFade(0, duration).OnComplete(Close);
    }
    
    public virtual void Close()
    {
        m_closeCallback?.Invoke();
        // Clearing the callbacks keeps them from running twice if Close is called again before the
        // destroy takes effect.
        m_closeCallback = null;
        
        Destroy(gameObject);
    }
}
