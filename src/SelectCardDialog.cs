/*
 * Reward dialog that offers three distinct cards from the stage's pool, skipping any the deck
 * already holds three times. Clicking one opens the deck dialog, and the deck card picked there is
 * replaced, the swap is announced, and the new card is shown as the reward image at this reward's
 * order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SelectCardDialog : UIDialog
{
    [SerializeField]
    private CardSlotItem[] m_slotItems;

    public void Init(int[] cardsId,int order,LaughValue laughValue)
    {
        CardData[] deck = GlobalStatus.CardsDeck;
        // Counts copies of each card in the deck by CardData equality, for the three-copy limit.
        Dictionary<CardData, int> dic = new Dictionary<CardData, int>();
        foreach (CardData card in deck)
        {
            if (!dic.ContainsKey(card))
            {
                dic.Add(card, 1);
                continue;
            }
            dic[card]+=1;
        }

        Dictionary<int, CardData> idCards = CsvReader.GetConfig<CardData>();
        List<CardData> targets = new List<CardData>();
        int times = 0;
        
        int found = 0;
        // Draws at random until three eligible cards are found. After about a hundred draws it
        // logs and returns with no slots filled, as happens when the pool has fewer than three
        // eligible cards.
        while (found < 3)
        {

            int randomIndex = Random.Range(0, cardsId.Length);
            CardData data = idCards[cardsId[randomIndex]];

            if (!targets.Contains(data) && (!dic.TryGetValue(data, out var count) || count < 3))
            {
                targets.Add(data);
                found++;
            }

            if (times++ > 100)
            {
                Debug.LogError("循环超过100次");
                return;
            }
        }

        // Expects at most three slots, matching the three targets.
        for (int i = 0; i < m_slotItems.Length; i++)
        {
            CardSlotItem slotItem = m_slotItems[i];
            CardData data = targets[i];
            
            slotItem.Init(false,Vector2.zero,2*Vector3.one);
            slotItem.SetCard(data);
            // data is declared inside the loop, so each slot's click swaps in its own card.
            slotItem.SetClickAction(() =>
            {
                CardDeckDialog dlg = UIDialog.CreateFromPrefab("CardDeckDialog").GetComponent<CardDeckDialog>();
                dlg.Init();
                dlg.SetClickAction((int index) =>
                {
                    // The replaced card leaves the deck, and both dialogs close after the swap.
                    CardData past = GlobalStatus.CardsDeck[index];
                    GlobalStatus.CardsDeck[index] = data;
                    MessageTip.Show("将<color=red>" + past.name + "</color>替换为了<color=red>" + data.name + "</color>");
                    laughValue.SetReward(order, ResManager<Sprite>.GetResource(string.Format("card/{0}",data.id)));
                    dlg.Close();
                    this.Close();
                });
                dlg.Show();
            });
        }
    }
}
