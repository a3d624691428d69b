/*
 * Runs card skills by name. Use finds a public Skiller method whose name matches the skill string
 * and whose signature is (GamePage, int, float[]), caches it, and invokes it with the slot index
 * and the skill's parameters. Skill methods change the page's totals or the TempLaugh and
 * TempPressure of cards in the three space slots. UseRight, UseRightAll, UseThisX, ReplaceHappy
 * and ExtendHappy call GamePage.Continue themselves, the coroutine ones only after their delays.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Skiller
{
	private static readonly Dictionary<string, System.Reflection.MethodInfo> m_skillDic = new Dictionary<string, System.Reflection.MethodInfo>();

	public static void OnUse(GamePage page, int space, MySkill[] skills)
	{
		foreach (var skill in skills.CheckNull())
		{
			Use(page, space, skill);
		}
	}

	public static void Use(GamePage page, int space, MySkill skill)
	{
    	var skillName = skill.str;
		System.Reflection.MethodInfo methodInfo;

		if (m_skillDic.ContainsKey(skillName))
		{
			methodInfo = m_skillDic[skillName];
		}
		else 
		{
			var types = new System.Type[] { typeof(GamePage), typeof(int), typeof(float[]) };
			// The lookup matches on parameter types, so a method with this name but a different
			// signature is not found.
			methodInfo = typeof(Skiller).GetMethod(skillName, types);
			if (methodInfo == null)
			{
				// An unknown name is logged and skipped. Because it is never cached, it is looked
				// up again on every call.
				Debug.LogError("找不到方法" + skillName);
				return;
			}

			m_skillDic.Add(skillName, methodInfo);
		}

		// The target is null because the skill methods are static; param is passed through as the
		// float array.
		methodInfo.Invoke(null, new object[] {page, space, skill.param});
	}

	public static void AddPressure(GamePage page, int space, float[] param)
	{
		page.AddPressure((int)param[0]);
	}

	public static void AddLaugh(GamePage page, int space, float[] param)
	{
		page.AddLaugh((int)param[0]);
	}

	public static void ReplacePressure(GamePage page, int space, float[] param)
	{
		var toFillPressure = page.MaxPressure - page.Pressure;
		toFillPressure = Mathf.Min(toFillPressure, page.MaxPressure - 1);
		page.AddPressure(toFillPressure - page.Pressure);
	}

	public static void CantReducePressureNext(GamePage page, int space, float[] param)
	{
		page.NoPressure(1);
	}

	public static void CantAddLaughNext(GamePage page, int space, float[] param)
	{
		page.NoLaugh(1);
	}

	public static void PressureToHalfMax(GamePage page, int space, float[] param)
	{
		// Integer division: a MaxPressure of 9 gives a target of 4. The amount added is the gap
		// from the current pressure, for example 4 - 7 = -3.
		var halfMax = page.MaxPressure / 2;
		page.AddPressure(halfMax - page.Pressure);
	}

	// 将本牌的数值叠加于右侧卡牌发动N次
	public static void RevertToRight(GamePage page, int space, float[] param)
	{
		// Example: if this card's TempLaugh is 2 and times is 3, the right card's TempLaugh gains
		// 6, and then this card's own values drop to 0. This needs a slot to the right of space.
		var times = (int)param[0];
		var thisSlot = page.SpaceSlotItems[space];
		var thisCard = thisSlot.CardItem;
		var rightSlot = page.SpaceSlotItems[space+1];
		var rightCard = rightSlot.CardItem;
		rightCard.TempLaugh += thisCard.TempLaugh * times;
		rightCard.TempPressure += thisCard.TempPressure * times;
		thisCard.TempLaugh = 0;
		thisCard.TempPressure = 0;
	}

	public static void DoubleRightLaugh(GamePage page, int space, float[] param)
	{
		var rightSlot = page.SpaceSlotItems[space+1];
		var rightCard = rightSlot.CardItem;
		rightCard.TempLaugh *= 2;
	}

	public static void DoubleRightPressure(GamePage page, int space, float[] param)
	{
		var rightSlot = page.SpaceSlotItems[space+1];
		var rightCard = rightSlot.CardItem;
		rightCard.TempPressure *= 2;
	}

	public static void DoubleRightAllLaugh(GamePage page, int space, float[] param)
	{
		// Slot indices run from 0 to 2, so from space 0 this doubles slots 1 and 2, and from space
		// 2 it does nothing.
		for (int i = space+1; i < 3; i++)
		{			
			var rightSlot = page.SpaceSlotItems[i];
			var rightCard = rightSlot.CardItem;
			rightCard.TempLaugh *= 2;
		}
	}

	public static void DoubleRightAllPressure(GamePage page, int space, float[] param)
	{
		for (int i = space+1; i < 3; i++)
		{			
			var rightSlot = page.SpaceSlotItems[i];
			var rightCard = rightSlot.CardItem;
			rightCard.TempPressure *= 2;
		}
	}

	/// <summary>
	/// Adds the left card's printed values, ignoring changes made by earlier skills, whereas
	/// GetLeftValue adds the current Temp values. For example, if a printed laugh of 3 was doubled
	/// to 6, this adds 3 and GetLeftValue adds 6. Requires space of at least 1.
	/// </summary>
	public static void GetLeftInitValue(GamePage page, int space, float[] param)
	{
		var thisSlot = page.SpaceSlotItems[space];
		var thisCard = thisSlot.CardItem;
		var leftSlot = page.SpaceSlotItems[space-1];
		var leftCard = leftSlot.CardItem;
		thisCard.TempLaugh += leftCard.Data.laugh;
		thisCard.TempPressure += leftCard.Data.pressure;
	}

	public static void GetLeftValue(GamePage page, int space, float[] param)
	{
		var thisSlot = page.SpaceSlotItems[space];
		var thisCard = thisSlot.CardItem;
		var leftSlot = page.SpaceSlotItems[space-1];
		var leftCard = leftSlot.CardItem;
		thisCard.TempLaugh += leftCard.TempLaugh;
		thisCard.TempPressure += leftCard.TempPressure;
	}

	public static void GetLeftAllValue(GamePage page, int space, float[] param)
	{
		var thisSlot = page.SpaceSlotItems[space];
		var thisCard = thisSlot.CardItem;
		// Sums every card to the left of this slot; at space 0 the loop does not run.
		for (int i = 0; i < space; i++)
		{
			var leftSlot = page.SpaceSlotItems[i];
			var leftCard = leftSlot.CardItem;
			thisCard.TempLaugh += leftCard.TempLaugh;
			thisCard.TempPressure += leftCard.TempPressure;
		}
	}

	public static void UseRightPre(GamePage page, int space, float[] param)
	{
		var times = (int)param[0];
		var rightSlot = page.SpaceSlotItems[space+1];
		var rightCard = rightSlot.CardItem;
		// A card's skills fire only when its types include the index of the slot it sits in, here
		// space+1.
		if (rightCard.Data.types.Contains(space+1))
		{
			for (int i = 0; i < times; i++)
			{
				OnUse(page, space+1, rightCard.Data.preSkills);
			}
		}
	}

	public static void UseRight(GamePage page, int space, float[] param)
	{
		var times = (int)param[0];
		var rightSlot = page.SpaceSlotItems[space+1];
		var rightCard = rightSlot.CardItem;
		Coroutiner.StartCoroutine(UseRightIE());

		// Waits 0.5 s before each repetition, then reads the right card's current Temp values.
		// With times 2, GamePage.Continue runs after about 1 s.
		IEnumerator UseRightIE()
		{
			for (int i = 0; i < times; i++)
			{
				yield return new WaitForSeconds(0.5f);
				page.AddLaugh(rightCard.TempLaugh);
				// TempPressure is passed to AddPressure negated.
				page.AddPressure(-rightCard.TempPressure);
				if (rightCard.Data.types.Contains(space+1))
				{
					OnUse(page, space+1, rightCard.Data.skills);				
				}
			}

			GamePage.Continue();
		}
	}

	public static void UseRightAllPre(GamePage page, int space, float[] param)
	{
		var times = (int)param[0];
		for (int i = space+1; i < 3; i++)
		{
			var rightSlot = page.SpaceSlotItems[i];
			var rightCard = rightSlot.CardItem;
			// Each slot to the right is checked against its own index i.
			if (rightCard.Data.types.Contains(i))
			{
				for (int j = 0; j < times; j++)
				{
					OnUse(page, i, rightCard.Data.preSkills);
				}
			}		
		}
	}

	// 强制将右侧的牌发动N次
	public static void UseRightAll(GamePage page, int space, float[] param)
	{
		var times = (int)param[0];
		Coroutiner.StartCoroutine(UseRightAllIE());

		IEnumerator UseRightAllIE()
		{
			for (int y = space+1; y < 3; y++)
			{
				// There is one 0.5 s wait per slot, not per repetition, so all the uses of one
				// slot happen together.
				yield return new WaitForSeconds(0.5f);
				var card = page.SpaceSlotItems[y].CardItem;
				for (int i = 0; i < times; i++)
				{
					page.AddLaugh(card.TempLaugh);
					page.AddPressure(-card.TempPressure);
					if (card.Data.types.Contains(y))
					{
						OnUse(page, y, card.Data.skills);
					}
				}
			}

			GamePage.Continue();
		}
	}

	// 这张牌应该发动的次数作为发动次数卡牌发动N次
	public static void UseThisX(GamePage page, int space, float[] param)
	{
		// The repeat count is the number of entries in the dice's HappyDic, read when the skill
		// starts; this card's skills are not fired again.
		var times = page.IntentionDice.HappyDic.Count;
		var card = page.SpaceSlotItems[space].CardItem;
		Coroutiner.StartCoroutine(UseThisIE());

		IEnumerator UseThisIE()
		{
			for (int i = 0; i < times; i++)
			{
				yield return new WaitForSeconds(0.5f);
				page.AddLaugh(card.TempLaugh);
				page.AddPressure(-card.TempPressure);
			}

			GamePage.Continue();
		}
	}

	// 重摇每个意图收获骰子
	public static void ReplaceHappy(GamePage page, int space, float[] param)
	{
		var times = (int)param[0];
		for (int i = 0; i < times; i++)
		{
			page.IntentionDice.SetRandomHappy();
		}

		// Play resumes immediately after the rerolls, with no delay.
		GamePage.Continue();
	}

	// 将所有意图收获骰子的次数扩展N次（譬如你的结果是1，用了这张牌后变成1+N次）
	public static void ExtendHappy(GamePage page, int space, float[] param)
	{
		var times = (int)param[0];
		page.IntentionDice.ExtendAllHappy(times);
		GamePage.Continue();
	}
}
