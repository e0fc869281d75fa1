/*
 * Runs an ingredient-picking game. Start registers two sounds and creates randomizers over index
 * ranges 0–14 and 15–29, then ShowIngredients puts an ingredient at every shuffled spawn point.
 * Clicks come back through each ingredient's DispatchIngredientClick event. Fryable ingredients
 * light or unlight a row of stars and are registered as correct; other ingredients turn gray and
 * cost a life the first time they are picked. Lighting every star plays a particle effect whose
 * completion ends the game with die(1), and losing the last life ends it with die(0).
 */
using DG.Tweening;
using EduUtils.Common;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using Scripts.Interface;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Ingredients game class
/// </summary>
public class IngredientsGame : MainGameScript<string>
{
    [Header("References")]
    public LifeHUD lifeHud;
    public AudioClip goodFXClip;
    public AudioClip badFXClip;
    public Transform[] spawnPoints;
    public EduUtils.Visual.ParticleSystemCleaner starsFX;
    public EduUtils.Visual.ObjectSequence ingredientsPrefab;
    public EduUtils.Visual.ObjectSequence[] stars;
    //Private variables
    private Randomizer badIngredientRandom;
    private Randomizer goodIngredientRandom;

    /// <summary>
    /// Threshold checked against the number of fryable ingredients already in the scene while
    /// spawning.
    /// </summary>
    private const int goodShouldBe = 8;
    private EduUtils.Sound.SoundClip goodFXSoundClip;
    private EduUtils.Sound.SoundClip badFXSoundClip;

    /// <summary>
    /// Use this for initialization
    /// </summary>
    public void Start()
    {
        SoundManager.reset();
        goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
        badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");
        badIngredientRandom = new Randomizer(15, 29);
        goodIngredientRandom = new Randomizer(0, 14);
        ShowIngredients();
    }

    /// <summary>
    /// Displays the ingredients.
    /// </summary>
    void ShowIngredients()
    {
        // Both randomizers' rules are reset before a new layout is drawn.
        badIngredientRandom.randomRule.Reset();
        goodIngredientRandom.randomRule.Reset();
        ArrayUtils.randomize(ref spawnPoints);
        for (int i = 0; i < spawnPoints.Length; i++)
        {
            var ingredients = Instantiate(
              ingredientsPrefab,
              spawnPoints[i].position,
              transform.rotation);
            // Counts the fryable ingredients already spawned: while that count is 0 to 8, a
            // good-range index is drawn, and once more than goodShouldBe exist every later spot
            // gets a bad-range index.
            ingredients.setCurrentChildIndex(
                GetGoodIngredientsCount() <= goodShouldBe
                ? goodIngredientRandom.getRandom()
                : badIngredientRandom.getRandom());
            ingredients.CurrentChild.GetComponent<Ingredient>().DispatchIngredientClick +=
              Ingredient_DispatchIngredientClick;

        }
        foreach (var star in stars)
        {
            // From(-14, true, false) snaps each star to absolute x -14 and slides it back to its
            // placed x over 1.5 s.
            star.transform.DOMoveX(
              star.transform.position.x, 
              1.5f, 
              false)
              .From(-14, true, false)
              .SetEase(Ease.OutExpo);
        }
        RegisterQuestion(false);
    }

    void Ingredient_DispatchIngredientClick(Ingredient.Type ingredientType,Ingredient ingredient)
    {
        if (gameIsDead)
        {
            return;
        }
        switch (ingredientType)
        {
            case Ingredient.Type.CAN_BE_FRIED:
                // An ingredient already faded (alpha below 1) is being picked again, so one star
                // is taken back; otherwise one star is added.
                DoStarColor(
                  ingredient._Alpha < 1
                  ? -1
                  : 1);
                ingredient.DoFade();
                // The good sound plays only when the fade leaves alpha at exactly 0.5; the answer
                // is registered as correct either way.
                if (ingredient._Alpha == 0.5f)
                {
                    goodFXSoundClip.Play();
                }
                //Tell the platform is a valid answer

                RegisterAnswer(true, ingredient.name);
                break;
            default:
                    ingredient.AddGray();

                // Only the first pick of a given wrong ingredient costs a life and plays the bad
                // sound; later picks only add gray.
                if (IsUniqueBadAnswer(ingredient.name))
                {
                    //Tell the platform is a wrong answer
                    RegisterAnswer(false, ingredient.name);
                    //Check if need to finish the game
                    if (lifeHud != null)
                    {
                        if (lifeHud.decreaseLifes() <= 0)
                        {
                            //Note that you dont need to finish the games here
                            //Just call the die() method of the parent to finish
                            die(0);
                            return;
                        }
                    }
                    badFXSoundClip.Play();
                }
                break;
        }
    }

    /// <summary>
    /// -1 means no star is lit; DoStarColor keeps this pointing at the last lit star.
    /// </summary>
    int starIndex = -1;

    void DoStarColor(int amount)
    {
        // After two additions starIndex is 1, with stars 0 and 1 lit; a -1 then moves it to 0 and
        // clears stars[1].
        starIndex += amount;
        if (amount == -1)
        { 
            stars[starIndex + 1].setCurrentChildIndex(0);
        }
        else
        {
            stars[starIndex].setCurrentChildIndex(1);
        }
        if (FoundAllGoodIngredients())
        {

            // The win is deferred until the particle system reports that it is done.
            Instantiate(starsFX, Vector3.zero, transform.rotation).ParticleSystemDone +=
              IngredientsGame_ParticleSystemDone;
            Debug.Log("GAME DONE!");
        }
    }

    void IngredientsGame_ParticleSystemDone(EduUtils.Events.ParticleSystemEvent target)
    {
        //You can call the die(), making it win the game
        die(1);
    }
    bool FoundAllGoodIngredients()
    {
        return stars.All(x => x.CurrentChildIndex == 1);
    }


    /// <summary>
    /// Searches the whole scene, so it counts every Ingredient instance, not only the ones this
    /// script spawned.
    /// </summary>
    int GetGoodIngredientsCount()
    {
        return FindObjectsOfType<Ingredient>().Where(x => x.ingredientType == Ingredient.Type.CAN_BE_FRIED).Count();
    }
}
