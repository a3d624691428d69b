using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The three story slots plus a confirm button that appears with a scale animation.
/// </summary>
public class CardSpace : MonoBehaviour
{
    [SerializeField] GameObject m_btnObj;
    [SerializeField] CardSlotItem[] m_slotItems;

    private bool m_isBtnActive;

    public CardSlotItem[] SlotItems => m_slotItems;

    public void Init()
    {
        m_btnObj.SetActive(false);

        foreach (var item in m_slotItems)
		{
			item.Init(true, new Vector3(0f, 1200f, 0f), 4f * Vector3.one);
		}
    }

    public void SetBtnActive(bool isTrue)
	{
		// Acts only when the requested state differs from the last one requested, so repeated calls
		// don't restart the tween.
		if (!m_isBtnActive && isTrue)
		{
			m_isBtnActive = true;
			m_btnObj.SetActive(isTrue);
			m_btnObj.transform.localScale = Vector3.zero;
			m_btnObj.transform.DOScale(1f, 0.5f).SetEase(Ease.InBack);
			return;
		}

		if (m_isBtnActive && !isTrue)
		{
			m_isBtnActive = false;
			// The button is deactivated only after its shrink tween finishes, unless it was asked
			// for again meanwhile.
			m_btnObj.transform.DOScale(0f, 0.5f).SetEase(Ease.InBack).OnComplete(() => 
			{
				m_btnObj.SetActive(m_isBtnActive);
			});
		}
	}

	public void On_ClickBtn()
	{
		var isCompleted = true;
		// The story can go on only when every slot holds a card; otherwise a warning is played and
		// shown.
		foreach (var item in m_slotItems)
		{
			if (!item.CardItem.gameObject.activeSelf)
			{
				isCompleted = false;
				break;
			}
		}

		if (!isCompleted)
		{
			AudioManager.Play("警告声");
			MessageTip.Show("故事逻辑不完整");
		}
		else
		{
			GamePage.Continue();
		}
	}
}
