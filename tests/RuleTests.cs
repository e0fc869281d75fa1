/*
 * Checks, one at a time, the shared pieces the games rely on. These are the Randomizer and its bag
 * of unused numbers, ArrayUtils shuffling, MainGameScript's answer bookkeeping and single ending,
 * ObjectSequence on prefabs that never woke, LifeHUD, SoundManager layers and playback, mouse
 * event order, and the Ingredient's click and fade. Printed output and engine steps show what a
 * player would hear and wait for.
 */
using System.Collections.Generic;
using System.Linq;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using Scripts.Interface;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the games rest on.
/// </summary>
public class RuleTests : SceneTest
{
    /// <summary>
    /// An empty concrete subclass, so the generic MainGameScript can be added as a component with
    /// string answers.
    /// </summary>
    private class Quiz : MainGameScript<string>
    {
    }

    [Fact]
    public void Randomizer_UniqueDrawsEmptyTheBag_ResetRefillsIt_ADryBagStillDrawsInRange()
    {
        // Unique draws over 3..7 inclusive: five draws return each number once and empty the bag.
        // A sixth draw still stays in range.
        Randomizer random = new Randomizer(3, 7, false);
        int[] draws = Enumerable.Range(0, 5).Select(_ => random.getRandom()).ToArray();
        Assert.Equal(new[] { 3, 4, 5, 6, 7 }, draws.OrderBy(x => x));
        Assert.Equal(draws[4], random.randomRule.getLastBlock());
        Assert.False(random.randomRule.hasNumbersLeft());
        Assert.InRange(random.getRandom(), 3, 7);
        random.randomRule.Reset();
        Assert.True(random.randomRule.hasNumbersLeft());
    }

    [Fact]
    public void Randomizer_OverAnArray_RefillsItselfByDefault_AnyDrawsLeaveTheBagAlone()
    {
        // Over a three-element array, draws are indices 0..2. getRandom(false) leaves the bag
        // untouched, while default draws refill it after three, so each block of three is a
        // permutation.
        Randomizer random = new Randomizer(new GameObject[3]);
        for (int i = 0; i < 20; i++)
        {
            Assert.Equal(random.getRandom(false), random.randomRule.getLastBlock());
            Assert.InRange(random.randomRule.getLastBlock(), 0, 2);
        }
        int[] draws = Enumerable.Range(0, 6).Select(_ => random.getRandom()).ToArray();
        Assert.Equal(new[] { 0, 1, 2 }, draws.Take(3).OrderBy(x => x));
        Assert.Equal(new[] { 0, 1, 2 }, draws.Skip(3).OrderBy(x => x));
    }

    [Fact]
    public void ArrayUtils_RandomizeKeepsEveryElement()
    {
        int[] numbers = Enumerable.Range(0, 10).ToArray();
        ArrayUtils.randomize(ref numbers);
        Assert.Equal(Enumerable.Range(0, 10), numbers.OrderBy(x => x));
    }

    [Fact]
    public void MainGameScript_ABadAnswerIsUniqueOncePerQuestion_DieEndsTheGameOnce()
    {
        Quiz quiz = new GameObject("Quiz").AddComponent<Quiz>();
        quiz.RegisterQuestion();
        quiz.RegisterAnswer(true, "dog");
        quiz.RegisterAnswer(false, "cat");
        // "dog" was registered as a good answer and "cat" as a bad one, so only "cat" is no longer
        // unique. A new question makes it unique again.
        Assert.True(quiz.IsUniqueBadAnswer("dog"));
        Assert.False(quiz.IsUniqueBadAnswer("cat"));
        quiz.RegisterQuestion(false);
        Assert.True(quiz.IsUniqueBadAnswer("cat"));
        // die(1) ends the game. The later die(0) prints nothing, and the summary counts two
        // questions, one good answer and one bad answer.
        quiz.die(1);
        quiz.die(0);
        Assert.True(quiz.gameIsDead);
        string heard = Heard();
        Assert.Contains("die(1): won after 2 questions, 1 good and 1 bad answers", heard);
        Assert.DoesNotContain("die(0)", heard);
    }

    [Fact]
    public void ObjectSequence_WorksOnANeverWokenPrefab_ShowsOneChildAtATime()
    {
        GameObject holder = new GameObject("Prefabs");
        // The inactive holder keeps the prefab from ever waking, yet its children and
        // SavedComponents must already be set up in child order.
        holder.SetActive(false);
        ObjectSequence prefab = new GameObject("Sequence").AddComponent<ObjectSequence>();
        prefab.transform.SetParent(holder.transform);
        foreach (string name in new[] { "a", "b", "c" })
        {
            new GameObject(name).transform.SetParent(prefab.transform);
        }
        prefab.children[2].AddComponent<ObjectSequence>();
        Assert.Equal(new[] { "a", "b", "c" }, prefab.children.Select(x => x.name));
        ObjectSequence copy = Object.Instantiate(prefab);
        Assert.All(copy.children, x => Assert.True(x.activeSelf));
        Assert.Same(copy.children[2].GetComponent<ObjectSequence>(), Assert.Single(copy.SavedComponents));
        // Setting index 1 leaves only "b" active, and a random choice likewise leaves exactly the
        // current child active.
        copy.setCurrentChildIndex(1);
        Assert.Equal("b", copy.CurrentChild.name);
        Assert.Equal(new[] { false, true, false }, copy.children.Select(x => x.activeSelf));
        copy.setRandomCurrentChildIndex();
        Assert.Equal(new[] { copy.CurrentChild }, copy.children.Where(x => x.activeSelf));
    }

    [Fact]
    public void LifeHUD_HidesOneLifeAtATime_DownToNone()
    {
        LifeHUD hud = new GameObject("Lives").AddComponent<LifeHUD>();
        new GameObject("Life").transform.SetParent(hud.transform);
        new GameObject("Life").transform.SetParent(hud.transform);
        // With two Life children, decreaseLifes returns the remaining count 1, then 0, and stays
        // at 0 once none remain.
        Assert.Equal(new[] { 1, 0, 0 }, new[] { hud.decreaseLifes(), hud.decreaseLifes(), hud.decreaseLifes() });
        Assert.False(hud.transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void SoundManager_FindsSoundsByLayerAndName_KnowsWhatPlays()
    {
        // Resetting the singleton first keeps sounds from earlier tests out of this one.
        SoundManager.reset();
        SoundManager sounds = SoundManager.getInstance();
        SoundClip cat = sounds.addSound(AudioClip.Create("cat", 44100, 1, 44100, false), "VOICE");
        sounds.addSounds(new[] { AudioClip.Create("dog", 44100, 1, 44100, false) }, "VOICE");
        Assert.Same(cat, sounds.getLayerByName("VOICE").getSoundByName("cat"));
        Assert.Equal("dog", sounds.getLayerByName("VOICE").getSoundByName("dog").clip.name);
        // A name the layer lacks, or a layer without that name, gives null.
        Assert.Null(sounds.getLayerByName("VOICE").getSoundByName("cow"));
        Assert.Null(sounds.getLayerByName("SFX").getSoundByName("cat"));
        Assert.False(sounds.IsPlaying(cat));
        sounds.Play(cat);
        Assert.Contains("[sound] cat", Heard());
        Assert.True(sounds.IsPlaying(cat));
        sounds.StopAll();
        Assert.False(sounds.IsPlaying(cat));
        sounds.Play(cat);
        // 44100 samples at 44100 Hz last one second, so the clip has stopped after a 1.1-second
        // step.
        Engine.Step(1.1f);
        Assert.False(sounds.IsPlaying(cat));
        sounds.CleanUp();
        Engine.Step(0.1f);
        Assert.Empty(Object.FindObjectsOfType<AudioSource>());
        SoundManager.reset();
        // After reset, the new instance no longer knows "cat".
        Assert.Null(SoundManager.getInstance().getLayerByName("VOICE").getSoundByName("cat"));
    }

    [Fact]
    public void MouseEventSystem_ReportsDownClickStartAndClick_MovesOnlyWhileCaptured()
    {
        GameObject button = new GameObject("Button");
        List<MouseEventType> events = new List<MouseEventType>();
        button.AddComponent<MouseEventSystem>().MouseEvent += (target, type) => events.Add(type);
        // A click reports MOUSE_DOWN, OnClickStart and CLICK. Moving to another object reports
        // EXIT only once move capture is on.
        Host.Click(button);
        MouseEventProccessor.Instance.captureMouseMouveEvents = true;
        Host.Hover(new GameObject("Elsewhere"));
        Assert.Equal(new[] { MouseEventType.MOUSE_DOWN, MouseEventType.OnClickStart, MouseEventType.CLICK, MouseEventType.EXIT }, events);
    }

    [Fact]
    public void Ingredient_AClickTellsItsType_DoFadeTogglesThePickAtOnce()
    {
        GameObject obj = new GameObject("egg");
        SpriteRenderer sprite = obj.AddComponent<SpriteRenderer>();
        Ingredient egg = obj.AddComponent<Ingredient>();
        egg.ingredientType = Ingredient.Type.CAN_BE_FRIED;
        List<Ingredient.Type> clicks = new List<Ingredient.Type>();
        egg.DispatchIngredientClick += (type, ingredient) => clicks.Add(type);
        Host.Click(obj);
        Assert.Equal(new[] { Ingredient.Type.CAN_BE_FRIED }, clicks);
        // DoFade sets the target alpha _Alpha to 0.5 at once, and the sprite reaches it after the
        // step. A second DoFade sets it back to 1, and AddGray brings red to 0.5.
        egg.DoFade();
        Assert.Equal(0.5f, egg._Alpha);
        Engine.Step(0.5f);
        Assert.Equal(0.5f, sprite.color.a);
        egg.DoFade();
        Assert.Equal(1, egg._Alpha);
        egg.AddGray();
        Assert.Equal(0.5f, sprite.color.r);
    }
}
