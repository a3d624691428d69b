/*
 * Plays the game end to end from the cover scene or a stage, the way a player would. Each test
 * clicks, drags and confirms, lets time pass with Run, and then checks objects by path, texts and
 * sprite names. GlobalStatus holds the stage number and the deck across scene loads, so a test
 * sets it before loading scene 1 to start at a given stage. The times passed to Run must cover the
 * animations and delays the game waits on, or the objects and texts being checked do not exist
 * yet.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each part of play, played through the scenes, prefabs and data.</summary>
public class PlayTests : GameTest
{
    [Fact]
    public void Boot_ReadsTheData_PlaysOp_AndKeepsOneOfEachManagerAcrossLoads()
    {
        // These counts are the rows in each loaded table, so adding or removing a data row means
        // updating them.
        Assert.Equal(4, CsvReader.GetConfig<StageData>().Count);
        Assert.Equal(12, CsvReader.GetConfig<IntentionData>().Count);
        Assert.Equal(22, CsvReader.GetConfig<CardData>().Count);
        // The op track is expected to be playing on the BgmShot source as soon as the cover boots.
        var bgm = Find<AudioSource>("AudioManager/BgmShot");
        Assert.Equal("op", bgm.clip.name);
        Assert.True(bgm.isPlaying);

        // Holding the instance from before the reload lets Assert.Same show the manager was
        // carried over rather than created again.
        var manager = GameManager.Instance;
        StartStage();
        SceneManager.LoadScene(0);
        Run(0.5f);
        Assert.Same(manager, GameManager.Instance);
        // Counting over every scene object catches a duplicate manager brought in by the reloaded
        // cover scene.
        Assert.Single(Engine.SceneObjects, o => o.GetComponent<GameManager>() != null);
        Assert.Single(Engine.SceneObjects, o => o.GetComponent<AudioManager>() != null);
    }

    [Fact]
    public void Cover_StartBeginsStageOneWithTheStartingDeck_AndEndQuits()
    {
        // Start must switch to build index 1 at stage 1, with a starting deck of five id 1 cards
        // followed by five id 2 cards, in that order.
        Click("Canvas/CoverPage/StartButton");
        Run(0.1f);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(1, GlobalStatus.Stage);
        Assert.Equal(new[] { 1, 1, 1, 1, 1, 2, 2, 2, 2, 2 }, GlobalStatus.CardsDeck.Select(c => c.id));

        // The Start click left the cover, so it is loaded again before the End button can be
        // clicked.
        SceneManager.LoadScene(0);
        Run(0.1f);
        Click("Canvas/CoverPage/EndButton");
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void StageIntro_ShowsActAndName_ThenTheStory_AndPlayGoesOnOnlyAfterItCloses()
    {
        // After 2 seconds the announce shows the act title, the stage name and background sprite
        // 2. After 6 seconds in all it is gone, and the story dialog shows the stage's opening
        // text.
        StartStage(2);
        Run(2);
        Assert.Equal("第二幕", TextOf(Page + "Announce/Title"));
        Assert.Equal("巡回演出", TextOf(Page + "Announce/Text"));
        Assert.Equal("2", Find<Image>(Page + "Bg").sprite.name);
        Run(4);
        Assert.Null(GameObject.Find(Page + "Announce"));
        Assert.StartsWith("小丑的名声传开了。\n", TextOf(Pages + "StoryDialog(Clone)/Dialog/Text"));

        // Ten more seconds with the story still open leave the intention text empty, so the turn
        // must not begin while the dialog is up. After closing it, the intention rolls within 5
        // seconds.
        Run(10);
        Assert.Equal("", TextOf(Page + "IntentionDice/Text"));
        Click(StoryClose);
        Run(5);
        Assert.StartsWith("观众们似乎想要<color=red>", TextOf(Page + "IntentionDice/Text"));
    }

    [Fact]
    public void Turn_RollsAnIntention_DrawsFiveDistinctEntries_PlacesAndSwaps_AndScores()
    {
        // There are ten distinct card objects that share id 2 but have different names, so the
        // hand can be checked by reference even though the ids repeat. Each card has laugh 1,
        // pressure 2 and type 0.
        var deck = Enumerable.Range(0, 10).Select(i => new CardData { id = 2, name = "牌" + i, laugh = 1, pressure = 2, types = new[] { 0 } }).ToArray();
        var page = InBattle(1, deck);
        var intention = page.IntentionDice.CurrentData;
        Assert.Equal("观众们似乎想要<color=red>" + intention.name + "</color>\n" + intention.intro, TextOf(Page + "IntentionDice/Text"));
        // Five slots holding five different entries means a draw never hands out the same deck
        // object twice.
        var hand = Enumerable.Range(0, 5).Select(i => SlotCard(Page + "CardArea/Slot" + i)).ToArray();
        Assert.Equal(5, hand.Distinct().Count());
        Assert.All(hand, c => Assert.Contains(c, deck));

        // The confirm button is hidden and shown again within 0.2 seconds, and it must still be at
        // full scale 0.6 seconds later. An interrupted hide must not leave it shrunk.
        var space = Find<CardSpace>(Page + "CardSpace");
        space.SetBtnActive(false);
        Run(0.2f);
        space.SetBtnActive(true);
        Run(0.6f);
        Assert.Equal(Vector3.one, GameObject.Find(Page + "CardSpace/ConfirmButton").transform.localScale);

        // Confirming with an empty space shows a tip and keeps the battle going instead of
        // scoring.
        Confirm();
        Assert.Equal("故事逻辑不完整", TextOf(Pages + "MessageTip(Clone)/Text"));
        Assert.True(GamePage.IsBattle);

        // Hand slot 2 is dropped on the filled space slot 0, which is a swap. The incoming card
        // takes the space slot, and the displaced card lands in hand slot 2, from where it is
        // dragged to space slot 2.
        Drag(Page + "CardArea/Slot0", Page + "CardSpace/Slot0");
        Drag(Page + "CardArea/Slot1", Page + "CardSpace/Slot1");
        Drag(Page + "CardArea/Slot2", Page + "CardSpace/Slot0");
        Assert.Same(hand[2], SlotCard(Page + "CardSpace/Slot0"));
        Assert.Same(hand[0], SlotCard(Page + "CardArea/Slot2"));
        Drag(Page + "CardArea/Slot2", Page + "CardSpace/Slot2");
        Assert.Same(hand[0], SlotCard(Page + "CardSpace/Slot2"));

        // Three cards of laugh 1 give laugh 3 out of a target of 20. Pressure starts at 10, and
        // the expected end value is 4 plus the first parameter of the intention's first skill, so
        // the reaction is part of the result. IsBattle turns off at once on Confirm, and scoring
        // plays out over the next 6 seconds.
        page.AddPressure(10);
        Confirm();
        Assert.False(GamePage.IsBattle);
        Run(6);
        Assert.Equal(3, page.Laugh);
        Assert.Equal("3/20", TextOf(Page + "LaughValue/Text"));
        Assert.Equal(4 + (int)intention.skill[0].param[0], page.Pressure);
    }

    [Fact]
    public void Milestone_OffersThreePoolCardsTheDeckHoldsFewerThanThreeOf_AndSwapsOneIn()
    {
        var page = InBattle();
        PlaceThree();
        // After this the deck holds five id 1 cards, two id 2 cards and three id 3 cards, and the
        // offer is expected to draw only from ids 4 to 9.
        for (int i = 7; i < 10; i++) GlobalStatus.CardsDeck[i] = Card(3);
        // With the three placed cards, this extra laugh crosses a milestone during the turn, which
        // opens the three-card offer.
        page.AddLaugh(3);
        Confirm();
        Run(2);
        var offered = Enumerable.Range(0, 3).Select(i => SlotCard(Pages + "SelectCardDialog(Clone)/Dialog/Slot" + i)).ToArray();
        Assert.Equal(3, offered.Distinct().Count());
        Assert.All(offered, c => Assert.InRange(c.id, 4, 9));

        // Choosing offer slot 1 opens the deck dialog in replace mode. Clicking deck slot 4, a
        // starting id 1 card, replaces it with the offered card, shows a tip naming both cards,
        // and sets the first reward icon to the new card's id.
        Click(Pages + "SelectCardDialog(Clone)/Dialog/Slot1");
        Run(0.5f);
        Assert.NotNull(GameObject.Find(Pages + "CardDeckDialog(Clone)/Dialog/Replace"));
        Click(Pages + "CardDeckDialog(Clone)/Dialog/Slot4");
        Assert.Same(offered[1], GlobalStatus.CardsDeck[4]);
        Assert.Equal("将<color=red>老套笑话</color>替换为了<color=red>" + offered[1].name + "</color>", TextOf(Pages + "MessageTip(Clone)/Text"));
        Assert.Equal(offered[1].id.ToString(), Find<Image>(Page + "LaughValue/Rewards/Reward0").sprite.name);
        Run(0.5f);
        // The offer closes within half a second, and the audience reaction tip appears about 3
        // seconds later.
        Assert.Null(GameObject.Find(Pages + "SelectCardDialog(Clone)"));
        Run(3);
        Assert.Equal("观众们有所反应", TextOf(Pages + "MessageTip(Clone)/Text"));
    }

    [Fact]
    public void Reaction_AppliesTheIntentionSkill_AndHappyFacesCountDown()
    {
        // Stage 3 with ten id 2 cards. SetRandomHappy marks exactly one face happy, with a count
        // of 2.
        var page = InBattle(3, Enumerable.Repeat(2, 10).Select(Card).ToArray());
        page.IntentionDice.SetRandomHappy();
        var face = page.IntentionDice.HappyDic.Keys.Single();
        var times = Page + "IntentionDice/Faces/Face" + face + "/Times/Text";
        Assert.Equal("2", TextOf(times));
        var intention = page.IntentionDice.CurrentData;
        PlaceThree();
        Confirm();
        Run(4.5f);
        // After the turn the dice shows the intention's story text and its first skill has been
        // applied. For AddPressure, pressure equals the parameter; otherwise laugh is that much
        // above the 3 scored by the placed cards.
        Assert.Equal(intention.story, TextOf(Page + "IntentionDice/Text"));
        Assert.Equal((int)intention.skill[0].param[0], intention.skill[0].str == "AddPressure" ? page.Pressure : page.Laugh - 3);
        // Each completed turn lowers the happy count by one. Here it goes from 2 to 1, and after
        // the second turn the face leaves HappyDic, its counter object is removed and its name
        // changes back.
        Assert.Equal("1", TextOf(times));

        Run(6.5f);
        PlaceThree();
        Confirm();
        Run(8);
        Assert.Empty(page.IntentionDice.HappyDic);
        Assert.Null(GameObject.Find(Page + "IntentionDice/Faces/Face" + face + "/Times"));
        Assert.NotEqual("开心", TextOf(Page + "IntentionDice/Faces/Face" + face + "/Name"));
    }

    [Fact]
    public void Settle_WinGoesToTheNextStage_LossRetries_AndStageThreeEndsOnTheCover()
    {
        // The target is reached and then pressure hits its maximum within the same 1.5 seconds.
        // Only one settle dialog appears, the win, and the stage has already moved to 2.
        var page = StartStage();
        page.AddLaugh(page.TargetLaugh);
        page.AddLaugh(1);
        page.AddPressure(page.MaxPressure);
        Run(1.5f);
        Assert.Single(Engine.SceneObjects, o => o.name == "MessageDialog(Clone)");
        Assert.Equal("完成关卡", TextOf(Pages + "MessageDialog(Clone)/Dialog/Text"));
        Assert.Equal(2, GlobalStatus.Stage);
        Click(Pages + "MessageDialog(Clone)/Dialog/Button");
        Run(0.5f);
        Assert.Equal("2", Find<Image>(Page + "Bg").sprite.name);

        // The page is looked up again after the stage change instead of reusing the earlier
        // reference.
        page = Find<GamePage>("Canvas/GamePage");
        // Maximum pressure on its own is a loss: the clown plays die, and retrying keeps stage 2
        // and resets pressure to 0.
        page.AddPressure(page.MaxPressure);
        Run(1.5f);
        Assert.Equal("关卡失败", TextOf(Pages + "MessageDialog(Clone)/Dialog/Text"));
        Assert.Equal("die", Find<Spine.Unity.SkeletonGraphic>(Page + "Clown").AnimationState.GetCurrent(0).Animation.Name);
        Click(Pages + "MessageDialog(Clone)/Dialog/Button");
        Run(0.5f);
        Assert.Equal(2, GlobalStatus.Stage);
        Assert.Equal(0, Find<GamePage>("Canvas/GamePage").Pressure);

        // Setting Stage to 3 and loading scene 1 jumps to the last stage. Winning there shows the
        // end story and switches the music back to op, and closing the story returns to the cover
        // scene.
        GlobalStatus.Stage = 3;
        SceneManager.LoadScene(1);
        Run(0.5f);
        page = Find<GamePage>("Canvas/GamePage");
        page.AddLaugh(page.TargetLaugh);
        Run(1.5f);
        Assert.StartsWith("掌声久久没有停下。", TextOf(Pages + "EndStoryDialog(Clone)/Dialog/Text"));
        Assert.Equal("op", Find<AudioSource>("AudioManager/BgmShot").clip.name);
        Click(Pages + "EndStoryDialog(Clone)/Dialog/CloseButton");
        Run(0.5f);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(GameObject.Find("Canvas/CoverPage/StartButton"));
    }

    [Fact]
    public void DeckView_ShowsTheWholeDeck_WithoutReplace_AndCloses()
    {
        StartStage();
        // Deck entry 9 is set to id 7 so the dialog's slot 9 can be checked against a known card,
        // which has laugh text 2. When the dialog is opened from the deck button it has no Replace
        // object.
        GlobalStatus.CardsDeck[9] = Card(7);
        Click(Page + "DeckButton");
        Assert.Equal(7, SlotCard(Pages + "CardDeckDialog(Clone)/Dialog/Slot9").id);
        Assert.Equal("2", TextOf(Pages + "CardDeckDialog(Clone)/Dialog/Slot9/Card/Laugh"));
        Assert.Null(GameObject.Find(Pages + "CardDeckDialog(Clone)/Dialog/Replace"));
        Click(Pages + "CardDeckDialog(Clone)/Dialog/CloseButton");
        Run(0.5f);
        Assert.Null(GameObject.Find(Pages + "CardDeckDialog(Clone)"));
    }
}
