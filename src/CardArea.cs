/*
 * Holds the draggable hand slots and animates a newly drawn card flying from the deck button into
 * its slot. Init must run before DrawCard, because it stores the deck button's world position that
 * every drawn card starts from.
 */
using DG.Tweening;
using UnityEngine;

public class CardArea : MonoBehaviour
{
	[SerializeField] CardSlotItem[] m_slotItems;

	private Vector3 m_cardDeckBtnPos;

	public CardSlotItem[] SlotItems => m_slotItems;

	public void Init(Vector3 cardDeckBtnPos)
	{
		m_cardDeckBtnPos = cardDeckBtnPos;
		foreach (var item in m_slotItems)
		{
			item.Init(true, new Vector3(0f, 1200f, 0f), 4f * Vector3.one);
		}
	}

	public void DrawCard(int index, CardData data)
	{
		AudioManager.Play("抽牌声");

		var slotItem = m_slotItems[index];
		slotItem.gameObject.SetActive(true);
		slotItem.SetCard(data);

		var cardItem = slotItem.CardItem;
		// The card starts at the deck button at zero scale, then tweens to its slot's local origin
		// at full scale over 0.5 s.
		cardItem.transform.position = m_cardDeckBtnPos;
		cardItem.transform.localScale = Vector3.zero;

		cardItem.transform.DOLocalMove(Vector3.zero, 0.5f);
		cardItem.transform.DOScale(1f, 0.5f);
	}
}
