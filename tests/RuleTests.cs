/*
 * Checks the rules play is built on, mostly by calling them directly on a stage 3 page instead of
 * playing a full turn. Use wraps a skill name and a parameter string in a MySkill and passes it to
 * Skiller.Use for one space slot. Temp reads back the per-turn laugh and pressure held by that
 * slot's card item. SetSpace is given card ids for the three space slots, so each expected number
 * depends on those cards' data as well as on the skill.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules that play rests on: skills, blocked turns, slots, milestones, clamps and dragging.</summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// The slot is the space slot the skill acts from. The parameter defaults to "0" for skills
    /// that take none.
    /// </summary>
    static void Use(GamePage page, int slot, string skill, string param = "0") => Skiller.Use(page, slot, new MySkill(skill, param));

    /// <summary>
    /// Returns the temporary (laugh, pressure) of the card item in one space slot.
    /// </summary>
    static (int, int) Temp(GamePage page, int slot) => (page.SpaceSlotItems[slot].CardItem.TempLaugh, page.SpaceSlotItems[slot].CardItem.TempPressure);

    [Fact]
    public void RightSkills_HandOverOrDoubleTheValuesOfTheCardsOnTheRight()
    {
        var page = StartStage(3);
        SetSpace(page, 14, 1, 2);
        // Slot 0 is expected to end at (0, 0). Slot 1's expected values are written as its own
        // value plus another value times the parameter 2.
        Use(page, 0, "RevertToRight", "2");
        Assert.Equal((0, 0), Temp(page, 0));
        Assert.Equal((2 + 3 * 2, 1 + 1 * 2), Temp(page, 1));
        // Doubling from slot 1 reaches only slot 2, giving (2, 4). The All variants used from slot
        // 0 then double both slots to the right: slot 1 from (8, 3) to (16, 6) and slot 2 from (2,
        // 4) to (4, 8).
        Use(page, 1, "DoubleRightLaugh");
        Use(page, 1, "DoubleRightPressure");
        Assert.Equal((2, 4), Temp(page, 2));
        Use(page, 0, "DoubleRightAllLaugh");
        Use(page, 0, "DoubleRightAllPressure");
        Assert.Equal((16, 6), Temp(page, 1));
        Assert.Equal((4, 8), Temp(page, 2));
    }

    [Fact]
    public void LeftSkills_AddThePrintedOrCurrentValuesOfTheCardsOnTheLeft()
    {
        var page = StartStage(3);
        SetSpace(page, 1, 2, 13);
        // Setting slot 0's temporary laugh to 5 separates printed values from current ones.
        // GetLeftValue adds slot 0's current (5, 1), so slot 1 goes from (3, 3) to (8, 4).
        // GetLeftAllValue on slot 2 adds both left slots, (5, 1) and (8, 4), to its own (1, 1).
        page.SpaceSlotItems[0].CardItem.TempLaugh = 5;
        Use(page, 1, "GetLeftInitValue");
        Assert.Equal((3, 3), Temp(page, 1));
        Use(page, 1, "GetLeftValue");
        Assert.Equal((8, 4), Temp(page, 1));
        Use(page, 2, "GetLeftAllValue");
        Assert.Equal((1 + 5 + 8, 1 + 1 + 4), Temp(page, 2));
    }

    [Fact]
    public void PreSkillRepeats_FireTheRightCardsPreSkills_OnlyInTheirTypeSlots()
    {
        var page = StartStage(3);
        SetSpace(page, 15, 4, 1);
        // Slot 0 repeats the pre-skills of the cards to its right.
        Use(page, 0, "UseRightPre", "2");
        Assert.Equal((8, 1), Temp(page, 2));

        SetSpace(page, 16, 4, 3);
        Use(page, 0, "UseRightAllPre", "1");
        Assert.Equal((10, 0), Temp(page, 2));
        // Along with slot 2's values, UseRightAllPre leaves page pressure at 3.
        Assert.Equal(3, page.Pressure);

        // With card 15 moved to slot 1, the repeat leaves slot 2 at (2, 1) and logs no error.
        SetSpace(page, 1, 15, 4);
        Use(page, 1, "UseRightPre", "1");
        Assert.Equal((2, 1), Temp(page, 2));
        Assert.DoesNotContain("Error", Log.ToString());
    }

    [Fact]
    public void ScoringRepeats_ScoreTheCardsAgainHalfASecondApart_ThenContinueOnce()
    {
        var page = StartStage(3);
        // Pressure starts at 20 so that drops are visible. The page moves from (0, 20) to (2, 19)
        // by 0.6 seconds and to (3, 17) by 1.2 seconds, and IsContinue is set only after the last
        // step.
        page.AddPressure(20);
        SetSpace(page, 17, 1, 2);
        Use(page, 0, "UseRightAll", "1");
        Run(0.6f);
        Assert.Equal((2, 19), (page.Laugh, page.Pressure));
        Assert.False(GamePage.IsContinue);
        Run(0.6f);
        Assert.Equal((3, 17), (page.Laugh, page.Pressure));
        Assert.True(GamePage.IsContinue);

        // IsContinue is cleared by hand so each skill's own continue signal can be checked.
        GamePage.IsContinue = false;
        Use(page, 0, "UseRight", "2");
        Run(1.2f);
        Assert.Equal((7, 15), (page.Laugh, page.Pressure));
        Assert.True(GamePage.IsContinue);

        GamePage.IsContinue = false;
        // With two happy faces, UseThisX from slot 2 moves the page from (7, 15) to (9, 11), a
        // change of (+2, -4).
        page.IntentionDice.SetRandomHappy();
        page.IntentionDice.SetRandomHappy();
        Use(page, 2, "UseThisX");
        Run(1.2f);
        Assert.Equal((9, 11), (page.Laugh, page.Pressure));
        Assert.True(GamePage.IsContinue);
    }

    [Fact]
    public void PressureAndLaughSkills_AndBlockedTurns_AndClamps()
    {
        var page = StartStage(3);
        // On stage 3, ReplacePressure takes pressure from 10 to 50, and PressureToHalfMax sets it
        // to 30, half of the maximum 60 checked below.
        Use(page, 0, "AddPressure", "10");
        Use(page, 0, "ReplacePressure");
        Assert.Equal(50, page.Pressure);
        Use(page, 0, "PressureToHalfMax");
        Assert.Equal(30, page.Pressure);
        Use(page, 0, "AddLaugh", "5");
        Assert.Equal(5, page.Laugh);

        // Each Next block stops one direction of change. The pressure drop and the laugh gain are
        // ignored, while the pressure rise and the laugh drop apply, taking (5, 30) to (3, 35).
        Use(page, 0, "CantReducePressureNext");
        Use(page, 0, "CantAddLaughNext");
        page.AddPressure(-5);
        page.AddLaugh(3);
        Assert.Equal((5, 30), (page.Laugh, page.Pressure));
        page.AddPressure(5);
        page.AddLaugh(-2);
        Assert.Equal((3, 35), (page.Laugh, page.Pressure));

        // After NoLaugh(-1) a laugh gain applies again. After NoPressure(-3) and then
        // NoPressure(1), a pressure drop is still refused. One more NoPressure(-1) lets the next
        // drop through.
        page.NoLaugh(-1);
        page.NoPressure(-3);
        page.NoPressure(1);
        page.AddLaugh(1);
        page.AddPressure(-5);
        Assert.Equal((4, 35), (page.Laugh, page.Pressure));
        page.NoPressure(-1);
        // Values clamp at 0 from below and at 40 laugh and 60 pressure from above on stage 3. The
        // label shows the clamped laugh over the 40 target.
        page.AddPressure(-100);
        page.AddLaugh(-100);
        Assert.Equal((0, 0), (page.Laugh, page.Pressure));
        page.AddLaugh(1000);
        page.AddPressure(1000);
        Assert.Equal((40, 60), (page.Laugh, page.Pressure));
        Assert.Equal("40/40", TextOf(Page + "LaughValue/Text"));
    }

    [Fact]
    public void HappySkills_TurnFacesHappy_ExtendThem_AndContinueAtOnce()
    {
        var page = StartStage(3);
        // ReplaceHappy 2 leaves two faces with count 2 each and sets IsContinue straight away.
        // ExtendHappy 1 then raises one count to 3.
        Use(page, 0, "ReplaceHappy", "2");
        Assert.True(GamePage.IsContinue);
        Assert.Equal(new[] { 2, 2 }, page.IntentionDice.HappyDic.Values);
        Use(page, 0, "ExtendHappy", "1");
        var face = page.IntentionDice.HappyDic.Keys.First();
        Assert.Equal("开心", TextOf(Page + "IntentionDice/Faces/Face" + face + "/Name"));
        Assert.Equal("3", TextOf(Page + "IntentionDice/Faces/Face" + face + "/Times/Text"));

        // Lowering every count by 3 takes 3 and 2 to zero or below, which empties HappyDic and
        // restores all six face names.
        page.IntentionDice.ExtendAllHappy(-3);
        Assert.Empty(page.IntentionDice.HappyDic);
        Assert.All(Enumerable.Range(0, 6), i => Assert.NotEqual("开心", TextOf(Page + "IntentionDice/Faces/Face" + i + "/Name")));
        // Seven requests against six faces fill all six and log a message instead of adding a
        // seventh.
        for (int i = 0; i < 7; i++) page.IntentionDice.SetRandomHappy();
        Assert.Equal(6, page.IntentionDice.HappyDic.Count);
        Assert.Contains("全都是乐了", Log.ToString());

        // An unknown skill name is reported in the log rather than thrown.
        Use(page, 0, "NoSuchSkill");
        Assert.Contains("找不到方法NoSuchSkill", Log.ToString());
    }

    [Fact]
    public void PreSkills_FireOnlyInTheirCardsTypeSlots_DuringATurn()
    {
        var page = InBattle(3);
        // In a full turn, the expected laugh is written as 1 + 2 + 2 * 2 with card 12's pre-skill
        // in effect, and no error may be logged.
        SetSpace(page, 12, 4, 1);
        Confirm();
        Run(5);
        Assert.Equal(1 + 2 + 2 * 2, page.Laugh);
        Assert.DoesNotContain("Error", Log.ToString());
    }

    [Fact]
    public void Milestones_AtFifthsOfTheTarget_OneCardCanCrossTwo()
    {
        var page = InBattle(1);
        // On stage 1 the target is 20, so milestones fall at 4, 8, 12 and 16. Three laugh added
        // beforehand plus the cards' 5 gives 8, which crosses two milestones in one turn.
        SetSpace(page, 3, 2, 2);
        page.AddLaugh(3);
        Confirm();
        Run(2);
        Assert.Equal(8, page.Laugh);
        // Each round picks offer slot 0, replaces deck entry i and waits for the next offer. After
        // two rounds the second reward icon is filled, the third is not, and no offer remains.
        for (int i = 0; i < 2; i++)
        {
            Click(Pages + "SelectCardDialog(Clone)/Dialog/Slot0");
            Click(Pages + "CardDeckDialog(Clone)/Dialog/Slot" + i);
            Run(1);
        }
        Assert.NotNull(Find<Image>(Page + "LaughValue/Rewards/Reward1").sprite);
        Assert.Null(Find<Image>(Page + "LaughValue/Rewards/Reward2").sprite);
        Assert.Null(GameObject.Find(Pages + "SelectCardDialog(Clone)"));
    }

    [Fact]
    public void Dragging_OnlyInBattle_AndADropOutsideAnySlotFliesBack()
    {
        var page = InBattle();
        var card = SlotCard(Page + "CardArea/Slot3");
        // A drop on the background sends the card back to its hand slot. No space slot shows a
        // card, the hand slot's card is visible again and the drag item is gone.
        Drag(Page + "CardArea/Slot3", Page + "Bg");
        Assert.Same(card, SlotCard(Page + "CardArea/Slot3"));
        Assert.True(page.SpaceSlotItems.All(s => !s.CardItem.gameObject.activeSelf));
        Assert.True(Find<CardSlotItem>(Page + "CardArea/Slot3").CardItem.gameObject.activeSelf);
        Assert.True(DragItem.Instance == null);

        // After Confirm the battle is off, so pressing a hand slot must not start a drag.
        PlaceThree();
        Confirm();
        EventSystem.Press(GameObject.Find(Page + "CardArea/Slot3"));
        Assert.True(DragItem.Instance == null);
    }
}
