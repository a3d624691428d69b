/*
 * Exercises the support code directly: sound and music, tips and dialogs, seeded random numbers,
 * factors, delays, coroutine results, coordinate mapping, mouse handling, text fitting, number
 * animation, buttons, extension methods and CSV loading. Most tests create objects or call
 * statics, let frames pass with Engine.RunFrame or Run, and then read the state back from scene
 * objects, texts and the log. Sources gathers the audio sources by object name so pooled players
 * can be counted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The audio manager, the dialogs and the utilities the game is built on.</summary>
public class UtilityTests : GameTest
{
    /// <summary>
    /// Returns every scene AudioSource whose object has the given name, such as Shot0, Shot1,
    /// OneShot or BgmShot.
    /// </summary>
    static AudioSource[] Sources(string name) =>
        Engine.SceneObjects.Select(o => o.GetComponent<AudioSource>()).Where(s => s != null && s.name == name).ToArray();

    [Fact]
    public void AudioManager_PlaysAClipOncePerFrame_ReusesIdleSources_AndCrossFadesMusic()
    {
        // Two requests for the same clip in one frame start just one source, which is expected at
        // volume 0.85.
        AudioManager.Play("笑声");
        AudioManager.Play("笑声", 0.5f);
        Engine.RunFrame(1 / 30f);
        var laugh = Sources("Shot0").Concat(Sources("Shot1")).Where(s => s.isPlaying).ToArray();
        Assert.Single(laugh);
        Assert.Equal(0.85f, laugh[0].volume, 3);

        // Four other clips in one frame leave a single OneShot source. After 0.3 seconds, five
        // more requests reuse it rather than adding a second one.
        foreach (var name in new[] { "嘘声", "大笑声", "抽牌声", "警告声" }) AudioManager.Play(name);
        Engine.RunFrame(1 / 30f);
        Assert.Single(Sources("OneShot"));
        Run(0.3f);
        foreach (var name in new[] { "嘘声", "大笑声", "抽牌声", "警告声", "笑声" }) AudioManager.Play(name);
        Engine.RunFrame(1 / 30f);
        Assert.Single(Sources("OneShot"));
        AudioManager.Play("没有的声音");
        Assert.Contains("未找到音效 没有的声音", Log.ToString());

        // Requesting the op track that is already playing keeps one music source. Switching to
        // humor adds a second source, and after 2.1 seconds the old one is at volume 0 and the new
        // one at 0.7. After a pause, asking for humor again resumes it.
        AudioManager.PlayBGM("op");
        Assert.Single(Sources("BgmShot"));
        AudioManager.PlayBGM("humor");
        Run(2.1f);
        var music = Sources("BgmShot");
        Assert.Equal(new[] { 0f, 0.7f }, music.Select(s => (float)Math.Round(s.volume, 3)));
        Assert.Equal("humor", music[1].clip.name);
        AudioManager.PauseBGM();
        AudioManager.PlayBGM("humor");
        Assert.True(music[1].isPlaying);
    }

    [Fact]
    public void MessageTip_ReplacesTheOlderTip_AndClosesItselfAfterItsTime()
    {
        // A second Show in the same frame replaces the first tip, and the tip removes itself
        // within 2.1 seconds.
        MessageTip.Show("一");
        MessageTip.Show("二");
        Engine.RunFrame(1 / 30f);
        Assert.Single(Engine.SceneObjects, o => o.name == "MessageTip(Clone)");
        Assert.Equal("二", TextOf(Pages + "MessageTip(Clone)/Text"));
        Run(2.1f);
        Assert.Null(GameObject.Find(Pages + "MessageTip(Clone)"));
    }

    [Fact]
    public void Dialogs_ButtonHiddenUntilSet_TextKeepsSpacesAndBreaks_CloseCallbacksRunOnce()
    {
        // The button stays hidden until SetButton is called. SetText turns the two characters
        // backslash n into a line break and spaces into non-breaking spaces.
        var dialog = UIDialog.CreateFromPrefab("MessageDialog").GetComponent<MessageDialog>();
        dialog.Show();
        Assert.Null(GameObject.Find(Pages + "MessageDialog(Clone)/Dialog/Button"));
        dialog.SetText("a b\\nc");
        Assert.Equal("a\u00A0b\nc", TextOf(Pages + "MessageDialog(Clone)/Dialog/Text"));
        int clicks = 0, closed = 0;
        dialog.SetButton("好", () => clicks++);
        Click(Pages + "MessageDialog(Clone)/Dialog/Button");
        Assert.Equal(1, clicks);

        // Both callbacks run once despite the two Close calls, so closed is 1 + 10 = 11. The ==
        // null check relies on Unity's comparison for destroyed objects.
        dialog.SetCloseCallback(() => closed++);
        dialog.SetCloseCallback(() => closed += 10);
        dialog.Close();
        dialog.Close();
        Run(0.5f);
        Assert.Equal(11, closed);
        Assert.True(dialog == null);
    }

    [Fact]
    public void MyRandom_SeedsEachKeyOnItsOwn_AndChecksSeeds()
    {
        // Only the first of these three seeds counts as legal.
        Assert.True(MyRandom.IsLegal("abcd2345"));
        Assert.False(MyRandom.IsLegal("ABCD1234"));
        Assert.False(MyRandom.IsLegal("ABCD234"));
        MyRandom.SetSeed("abcd2345");
        var first = Enumerable.Range(0, 3).Select(_ => MyRandom.Range(0, 1000, "x")).ToArray();
        MyRandom.Range(0, 1000, "y");
        // The uppercase seed gives the same x sequence as the lowercase one, and drawing from key
        // y in between does not shift key x.
        MyRandom.SetSeed("ABCD2345");
        MyRandom.Range(0, 1000, "y");
        Assert.Equal(first, Enumerable.Range(0, 3).Select(_ => MyRandom.Range(0, 1000, "x")));
        MyRandom.GenerateSeed();
        Assert.True(MyRandom.IsLegal(MyRandom.seedStr));
    }

    [Fact]
    public void Factor_MultipliesRoundingUpThenAdds_AndOneAndZeroClearAReason()
    {
        // Worked numbers: 5 × 1.5 = 7.5 rounds up to 8, and adding 2 gives 10. Setting reason a to
        // 0 leaves 5 + 2 = 7.
        var factor = new Factor();
        factor.Set("a", 1.5f, 0);
        factor.Set("b", 1f, 2);
        Assert.Equal(10, factor.CalcActualCount(5));
        factor.Set("a", 0f, 0);
        Assert.Equal(7, factor.CalcActualCount(5));
    }

    [Fact]
    public void Delay_RunsTheActionAfterItsTimeOrTheNextFrame_OnTheCoroutiner()
    {
        int calls = 0;
        // The action with no delay runs on the next frame and the 0.5-second one runs later. A
        // null action is accepted, and the delays run on a created Coroutiner object.
        Delay.Do(() => calls++, 0.5f);
        Delay.Do(() => calls += 10);
        Delay.Do(null);
        Assert.Equal(0, calls);
        Engine.RunFrame(1 / 30f);
        Assert.Equal(10, calls);
        Run(0.5f);
        Assert.Equal(11, calls);
        Assert.NotNull(GameObject.Find("Coroutiner Instance Object"));
    }

    /// <summary>
    /// Yields 1, then either throws or yields the given object, so the wrapper sees a result, an
    /// error or a plain end.
    /// </summary>
    static IEnumerator Steps(object second, bool fail)
    {
        yield return 1;
        if (fail) throw new InvalidOperationException("坏了");
        yield return second;
    }

    [Fact]
    public void CoroutineWrapper_ReportsTheYieldedResult_AnErrorOrTheEnd()
    {
        var results = new List<CoroutineWrapper<int>.CoroutineResult>();
        var result = new CoroutineWrapper<int>.CoroutineResult { result = 5 };
        foreach (var (second, fail) in new[] { ((object)result, false), (null, true), (null, false) })
        {
            // Each run reports one result: the yielded CoroutineResult itself, the exception's
            // message, or a default with result 0 and no message.
            var co = CoroutineWrapper<int>.wrapperCoroutine(Steps(second, fail), results.Add);
            while (co.MoveNext()) { }
        }
        Assert.Same(result, results[0]);
        Assert.Equal("坏了", results[1].strErrMsg);
        Assert.Equal((0, null), (results[2].result, results[2].strErrMsg));
    }

    [Fact]
    public void Coordinates_MapScreenPointsOntoTheWorldPlaneAndTheCanvas_AndClipboardKeepsText()
    {
        // With the camera at (1, 2, -10), screen point (3, 4) maps to world (4, 6, 0) and to (3,
        // 4) on the canvas.
        GameObject.Find("Main Camera").transform.position = new Vector3(1, 2, -10);
        TransformCoordinate.ScreenToWorldPos(new Vector2(3, 4), out var world);
        Assert.Equal(new Vector3(4, 6, 0), world);
        TransformCoordinate.ScreenToUIPos(new Vector2(3, 4), out var ui);
        Assert.Equal(new Vector2(3, 4), ui);
        Clipboard.Copy("种子");
        Assert.Equal("种子", Clipboard.Read());
    }

    /// <summary>
    /// Records the callbacks as characters: + and - for hover in and out, c for click and p for
    /// press.
    /// </summary>
    class Probe : MonoBehaviour, IMouse
    {
        public string Calls = "";
        public void MouseOver(bool isTrue) => Calls += isTrue ? "+" : "-";
        public void MouseClick() => Calls += "c";
        public void MousePress() => Calls += "p";
    }

    [Fact]
    public void MouseInteraction_ClicksOrPressesByHoldTime_UIClicksOnDown_UIVariantOnRelease()
    {
        // A 0.1-second hold counts as a click and a 0.5-second hold counts as a press, giving
        // "+cp-".
        var scene = new GameObject("M", typeof(Probe), typeof(MouseInteraction));
        EventSystem.Hover(scene);
        EventSystem.Press(scene);
        Run(0.1f);
        EventSystem.Release(scene);
        EventSystem.Press(scene);
        Run(0.5f);
        EventSystem.Release(scene);
        EventSystem.Leave(scene);
        Assert.Equal("+cp-", scene.GetComponent<Probe>().Calls);

        // The | written between press and release shows when the click arrives. MouseInteraction
        // on a UI object clicks on press, while MouseInteractionUI clicks on release.
        var ui = new GameObject("U", typeof(RectTransform), typeof(Probe), typeof(MouseInteraction));
        var uiOnly = new GameObject("V", typeof(RectTransform), typeof(Probe), typeof(MouseInteractionUI));
        foreach (var go in new[] { ui, uiOnly })
        {
            EventSystem.Hover(go);
            EventSystem.Press(go);
            go.GetComponent<Probe>().Calls += "|";
            EventSystem.Release(go);
            UnityEngine.Object.Destroy(go);
        }
        Engine.RunFrame(1 / 30f);
        Assert.Equal("+c|-", ui.GetComponent<Probe>().Calls);
        Assert.Equal("+|c-", uiOnly.GetComponent<Probe>().Calls);
        // An object with MouseInteractionUI but no IMouse component logs a message naming it.
        new GameObject("Bare", typeof(MouseInteractionUI));
        Assert.Contains("Bare没有挂接口", Log.ToString());
    }

    [Fact]
    public void ShrinkText_PicksTheLargestSizeAtWhichAllTheTextFits()
    {
        // Two hundred characters fit at the best-fit size over 10 lines. With best fit off, only
        // 15 × 7 = 105 are visible.
        UIDialog.CreateFromPrefab("StoryDialog").SetText(new string('笑', 200));
        Engine.RunFrame(1 / 30f);
        var text = (ShrinkText)Find<Text>(Pages + "StoryDialog(Clone)/Dialog/Text");
        Assert.Equal(200, text.cachedTextGenerator.characterCountVisible);
        Assert.Equal(10, text.VisibleLines);
        text.resizeTextForBestFit = false;
        Engine.RunFrame(1 / 30f);
        Assert.Equal(15 * 7, text.cachedTextGenerator.characterCountVisible);
    }

    [Fact]
    public void AnimatedNumber_StepsToTheTargetAndEndsOnIt_OrJumpsWhenInactive()
    {
        var go = new GameObject("N", typeof(Text), typeof(AnimatedNumber));
        var number = go.GetComponent<AnimatedNumber>();
        // Halfway through a one-second animation from 0 to 100, the value is between 40 and 60.
        // Deactivating the object jumps the text to the target, and so does animating while it is
        // inactive.
        number.Animate(0, 100, 1f);
        Run(0.5f);
        Assert.InRange(number.Value, 40, 60);
        go.SetActive(false);
        Assert.Equal("100", go.GetComponent<Text>().text);
        go.SetActive(true);
        number.Animate(0, 100, 1f);
        Run(1.5f);
        Assert.Equal("100", go.GetComponent<Text>().text);
        number.Animate(95, 1f);
        Run(1.5f);
        Assert.Equal(95, number.Value);
        go.SetActive(false);
        number.Animate(3);
        Assert.Equal("3", go.GetComponent<Text>().text);
    }

    [Fact]
    public void DynamicButton_GrowsOnHover_ShrinksOnPress_AndSpringsBackOnRelease()
    {
        // Hover scales the button to 1.2 and press to 0.9. Releasing over the parent page restores
        // 1 within 0.3 seconds without quitting, yet the button sound still plays.
        var button = GameObject.Find("Canvas/CoverPage/EndButton");
        EventSystem.Hover(button);
        Assert.Equal(Vector3.one * 1.2f, button.transform.localScale);
        EventSystem.Press(button);
        Assert.Equal(Vector3.one * 0.9f, button.transform.localScale);
        EventSystem.Release(GameObject.Find("Canvas/CoverPage"));
        Run(0.3f);
        Assert.Equal(Vector3.one, button.transform.localScale);
        Assert.False(Application.QuitRequested);
        Assert.Contains(Sources("Shot0").Concat(Sources("Shot1")), s => s.clip?.name == "按钮音效");
    }

    [Fact]
    public void ClassExt_ParsesWithDefaults_JoinsAndLaysOutChildren()
    {
        // Parsing falls back to defaults. Bad text gives the supplied 7, an empty entry gives 0,
        // and an empty string gives {0} for ints but null for the enum form, which maps 1 and 5 to
        // Attack and Shield.
        Assert.Equal(7, "x".ToInt(7));
        Assert.Equal(new[] { 1, 0, 2 }, "1##2".ToIntArray());
        Assert.Equal(new[] { 0 }, "".ToIntArray());
        Assert.Equal(new[] { 1.5f, 2f }, "1.5/2".ToFloatArray('/'));
        Assert.Equal(new[] { FactorType.Attack, FactorType.Shield }, "1#5".ToIntArray<FactorType>());
        Assert.Null("".ToIntArray<FactorType>());
        Assert.Equal("1/2/3", new List<int> { 1, 2, 3 }.ToString('/'));
        Assert.Equal("1,2", new[] { 1, 2 }.ToString(','));
        Assert.Empty(((int[])null).CheckNull());
        var list = Enumerable.Range(0, 20).ToList();
        // Shuffle keeps every element. Over 50 shuffles each, a list and an array of {0, 1} must
        // each put 0 first at least once.
        list.Shuffle();
        Assert.Equal(Enumerable.Range(0, 20), list.OrderBy(i => i));
        var pairs = Enumerable.Range(0, 50).Select(_ => { var pair = new List<int> { 0, 1 }; pair.Shuffle(); return pair[0]; }).ToArray();
        Assert.Contains(0, pairs);
        var arrays = Enumerable.Range(0, 50).Select(_ => { var pair = new[] { 0, 1 }; pair.Shuffle(); return pair[0]; }).ToArray();
        Assert.Contains(0, arrays);

        var parent = new GameObject("Row").transform;
        for (int i = 0; i < 3; i++) new GameObject("C" + i).transform.SetParent(parent);
        // Three children laid out with 2 end up at x = -2, 0 and 2, centred on the parent.
        parent.GridLayoutGroup(2);
        Assert.Equal(new[] { -2f, 0f, 2f }, Enumerable.Range(0, 3).Select(i => parent.GetChild(i).localPosition.x));
    }

    [Fact]
    public void CsvReader_SkipsHeaderAndEmptyRows_StopsAtStar_AndReportsMissingConfigs()
    {
        // The CSV files are written to a temporary resources folder. The finally block restores
        // the old folder and deletes the files even if loading throws.
        var folder = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(folder, "CsvData"));
        // The stage file has a header, an empty row, row 1 and then a * row, so row 2 after it is
        // not read. Row 1's final 3#5 becomes cardsId 3, 4, 5.
        File.WriteAllText(Path.Combine(folder, "CsvData/StageData.csv"), "#,名称\n\n1,一,故事,5,1#2,3#5\n*\n2,二,故事,5,1,3#5\n");
        File.WriteAllText(Path.Combine(folder, "CsvData/IntentionData.csv"), "#\n12,开心,介绍,AddLaugh#AddPressure,2#1/3,反应\n");
        File.WriteAllText(Path.Combine(folder, "CsvData/CardData.csv"), "1,牌,2,1,,,,,,\n");
        var old = Engine.ResourcesFolder;
        Engine.ResourcesFolder = folder;
        CsvReader.Clear();
        try { CsvReader.LoadGame(); }
        finally { Engine.ResourcesFolder = old; Directory.Delete(folder, true); }

        Assert.Equal(new[] { 1 }, CsvReader.GetConfig<StageData>().Keys);
        Assert.Equal(new[] { 3, 4, 5 }, CsvReader.GetItem<StageData>(1).cardsId);
        // In the intention row, # separates the skills and / separates one skill's parameters, so
        // the second skill gets 1 and 3. Empty skill fields leave the card's skills null, and an
        // unknown config name returns null and is logged.
        var happy = CsvReader.GetItem<IntentionData>(12);
        Assert.Equal(new[] { 1f, 3f }, happy.skill[1].param);
        Assert.Null(CsvReader.GetItem<CardData>(1).skills);
        Assert.Null(CsvReader.GetConfig("Nothing"));
        Assert.Contains("找不到Config：Nothing", Log.ToString());
    }
}
