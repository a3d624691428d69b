using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game afresh as the host does: scene 0 on the stand-in engine, with seeded draws.
/// </summary>
public abstract class GameTest
{
    protected const string Page = "Canvas/GamePage/";
    protected const string Pages = "Canvas/UIPages/";
    protected const string StoryClose = Pages + "StoryDialog(Clone)/Dialog/CloseButton";
    protected readonly StringWriter Log = new StringWriter();

    protected GameTest()
    {
        // Console output is redirected before the engine reset and scene load, so messages written
        // while the scene loads also land in Log.
        Console.SetOut(Log);
        Engine.Reset();
        CsvReader.Clear();
        AudioManager.ClearAll();
        UnityEngine.Random.InitState(7);
        SceneManager.LoadScene(0);
        Run(0.5f);
    }

    protected static void Run(float seconds)
    {
        // The loop runs whole 1/30 s frames until the float sum reaches seconds: 0.5 gives about
        // 15 frames, and rounding in the sum can add one.
        for (float t = 0; t < seconds; t += 1 / 30f) Engine.RunFrame(1 / 30f);
    }

    /// <summary>
    /// GameObject.Find gives null when no active object matches the path, so a wrong or inactive
    /// path throws NullReferenceException here rather than returning null.
    /// </summary>
    protected static T Find<T>(string path) => GameObject.Find(path).GetComponent<T>();
    protected static string TextOf(string path) => Find<Text>(path).text;
    protected static CardData Card(int id) => CsvReader.GetItem<CardData>(id);
    protected static CardData SlotCard(string path) => Find<CardSlotItem>(path).CardItem.Data;

    protected static void Click(string path)
    {
        var go = GameObject.Find(path);
        // Press and release land on the same object with no frame between them, then one frame
        // runs.
        EventSystem.Press(go);
        EventSystem.Release(go);
        Engine.RunFrame(1 / 30f);
    }

    protected static void Drag(string from, string to)
    {
        // Unlike Click, one frame runs between the press on the source and the release over the
        // target.
        EventSystem.Press(GameObject.Find(from));
        Engine.RunFrame(1 / 30f);
        EventSystem.Release(GameObject.Find(to));
        Run(0.3f);
    }

    /// <summary>The cover's start button, then the given stage, its deck if given, up to GamePage.Init.</summary>
    protected static GamePage StartStage(int stage = 1, params CardData[] deck)
    {
        Click("Canvas/CoverPage/StartButton");
        GlobalStatus.Stage = stage;
        if (deck.Length > 0) GlobalStatus.CardsDeck = deck;
        Run(0.2f);
        return Find<GamePage>("Canvas/GamePage");
    }

    /// <summary>Through the intro and the story to the first turn's choice of cards.</summary>
    protected static GamePage InBattle(int stage = 1, params CardData[] deck)
    {
        var page = StartStage(stage, deck);
        Run(6);
        Click(StoryClose);
        Run(5);
        Assert.True(GamePage.IsBattle);
        return page;
    }

    protected static void PlaceThree()
    {
        // Card area slot i goes to card space slot i, for i from 0 to 2.
        for (int i = 0; i < 3; i++) Drag(Page + "CardArea/Slot" + i, Page + "CardSpace/Slot" + i);
    }

    protected static void Confirm() => Click(Page + "CardSpace/ConfirmButton");

    protected static void SetSpace(GamePage page, params int[] ids)
    {
        // The ids fill SpaceSlotItems in order from index 0.
        for (int i = 0; i < ids.Length; i++) page.SpaceSlotItems[i].SetCard(Card(ids[i]));
    }
}
