/*
 * Shows the deck, one card per slot, in slots that cannot be dragged. SetClickAction then makes
 * each slot report its own index when clicked and reveals the replace object.
 */
using UnityEngine;
using UnityEngine.Events;

public class CardDeckDialog : UIDialog
{
	[SerializeField] CardSlotItem[] m_slotItems;
	[SerializeField] GameObject m_replaceObj;

	public void Init()
	{
		for (int i = 0; i < m_slotItems.Length; i++)
		{
			var slotItem = m_slotItems[i];
			// Slot i shows CardsDeck[i], so the deck needs at least as many entries as there are
			// slots.
			var data = GlobalStatus.CardsDeck[i];
			slotItem.Init(false, Vector3.zero, 2f * Vector3.one);
			slotItem.SetCard(data);
		}

		
		m_replaceObj.SetActive(false);
	}

	public void SetClickAction(UnityAction<int> action)
	{
		for (int i = 0; i < m_slotItems.Length; i++)
		{
			var slotItem = m_slotItems[i];
			// Copied so that each closure keeps its own index rather than the loop's final value.
			var index = i;
			slotItem.SetClickAction(() => action?.Invoke(index));
		}

		m_replaceObj.SetActive(true);
	}
}
