/*
 * Manages one card slot. Hovering enlarges the card into a tip pose, and pressing during battle
 * starts a drag that moves or swaps the card into whichever slot it is dropped on. The slot counts
 * as empty while its card object is inactive, and the handlers check this before acting.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class CardSlotItem : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerExitHandler, IPointerClickHandler
{
	[SerializeField] GameCardItem m_cardItem;

	private bool m_canDrag;
	private Vector3 m_tipLocalPos, m_tipScale;
	private UnityAction m_clickAction;

	public GameCardItem CardItem => m_cardItem;

	/// <summary>
	/// The slot starts empty; the tip position and scale are the pose used while the card is
	/// hovered.
	/// </summary>
	public void Init(bool canDrag, Vector3 tipLocalPos, Vector3 tipScale)
	{
		m_canDrag = canDrag;
		m_tipLocalPos = tipLocalPos;
		m_tipScale = tipScale;

		m_cardItem.gameObject.SetActive(false);
	}

	/// <summary>
	/// Moves source's card into this slot. If this slot already holds a card, that card goes to
	/// source and slides in from this slot's position, so the two cards swap. Source's data is read
	/// first because source.SetCard overwrites it.
	/// </summary>
	public void SetCard(CardSlotItem source)
	{
		var sourceData = source.CardItem.Data;
		if (m_cardItem.gameObject.activeSelf)
		{
			source.SetCard(m_cardItem.Data);

			var sourceCardItem = source.CardItem;
			sourceCardItem.transform.position = transform.position;
			sourceCardItem.transform.DOLocalMove(Vector3.zero, 0.2f);
		}

		m_cardItem.gameObject.SetActive(true);
		SetCard(sourceData);
	}

	public void SetCard(CardData data)
	{
		m_cardItem.Init(data);
		m_cardItem.gameObject.SetActive(true);
	}

	public void SetClickAction(UnityAction action)
	{
		m_clickAction = action;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (!m_cardItem.gameObject.activeSelf) { return; }
		if (DragItem.IsDragging) { return; }

		AudioManager.Play("卡牌悬停声");

		m_cardItem.transform.localScale = m_tipScale;
		m_cardItem.transform.localPosition = m_tipLocalPos;
		m_cardItem.ShowTip(true);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		// Resets the pose even when the slot is empty; only an active drag blocks it.
		if (DragItem.IsDragging) { return; }
		
		m_cardItem.transform.localScale = Vector3.one;
		m_cardItem.transform.localPosition = Vector3.zero;
		m_cardItem.ShowTip(false);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (!GamePage.IsBattle || !m_canDrag) { return; }
		if (!m_cardItem.gameObject.activeSelf) { return; }

		m_cardItem.transform.localScale = Vector3.one;
		m_cardItem.transform.localPosition = Vector3.zero;
		m_cardItem.ShowTip(false);

		// The original card is hidden while a copy follows the pointer. If the drop target is
		// empty, the original stays hidden and this slot ends up empty.
		var dragItem = DragItem.Create(m_cardItem.gameObject);
		m_cardItem.gameObject.SetActive(false);
		dragItem.SetUpAction(resultList =>
		{
			if (resultList.Count > 0)
			{
				var hasSlot = resultList[0].gameObject.TryGetComponent<CardSlotItem>(out var slot);
				if (hasSlot)
				{
					AudioManager.Play("卡牌放置声");

					slot.SetCard(this);
					var slotCardItem = slot.CardItem;
					slotCardItem.transform.position = dragItem.transform.position;
					slotCardItem.transform.DOLocalMove(Vector3.zero, 0.2f);
					DragItem.DestroyInstance();
					return;
				}
			}

			// The card was dropped on nothing, or on something that is not a slot, so the copy
			// flies back and the card reappears here.
			dragItem.FlyBack(() =>
			{
				m_cardItem.gameObject.SetActive(true);
			});
		});
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		m_clickAction?.Invoke();
	}
}
