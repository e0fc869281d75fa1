/*
 * Runs a make-seven counting round. A random number of animals fills the upper cage. The player
 * fills the lower cage with the truck's plus and minus buttons, and the check button compares the
 * sum of the two cage numbers with sum. ZooTruck drives each round through events: arrival sets
 * the upper number, GameIsReady unlocks checking, each number change shows or hides one lower-cage
 * animal, and a finished return starts the next round. A correct check plays stars, and only when
 * they finish does the truck leave and the cages clear.
 */
using System.Linq;
using DG.Tweening;
using EduUtils.Events;
using Scripts.Interface;
using EduUtils.Visual;
using UnityEngine;
using Random = UnityEngine.Random;
using EduUtils.GameUtil;
using EduUtils.Common;
using EduUtils.Sound;

public class ZooCountGame : MainGameScript<string>
{
    #region References

    [Header("References")]
    public AudioClip goodFXClip;
    public AudioClip badFXClip;

    public LifeHUD lifeHud;
    public ParticleSystemCleaner starsFX;

    public GameObject checkButton;
    public ZooTruck truck;
    public ObjectSequence[] upCageAnimals;
    public ObjectSequence[] bottomCageAnimals;

    #endregion

    #region Settings

    [Header("Settings")]
    public int toAsk;

    [ReadOnly] public int asked;

    #endregion
    
    /// <summary>
    /// Chooses how many upper-cage animals appear each round; Start sets its bounds from the length
    /// of the upper cage array.
    /// </summary>
    private Randomizer upCageRandom;
    
    /// <summary>
    /// Target total for the two cage numbers; a check passes only when truck.GetResult() equals it,
    /// e.g. 3 upper plus 4 lower.
    /// </summary>
    const int sum = 7;
    // value up cage
    int upCount;
    
    //Sound
    SoundClip goodFXSoundClip;
    SoundClip badFXSoundClip;
    
    /// <summary>
    /// Stays false until the truck's mask has opened and raised GameIsReady, and is cleared again
    /// on a correct answer, so one round cannot score twice.
    /// </summary>
    bool canClick;
    
    public void Start()
    {
        SoundManager.reset();
        goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
        badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");
        
        // These handlers are attached while the truck's first MoveIn tween from its Awake is still
        // in its delay, so the first arrival reaches them.
        truck.OnTruckArrived += Truck_OnTruckArrived;
        truck.OnTruckReturned += Truck_OnTruckReturned;
        truck.OnNumberValueChanged += Truck_OnNumberValueChanged;
        truck.GameIsReady += Truck_GameIsReady;
        upCageRandom = new Randomizer(1, upCageAnimals.Length - 2, false);

        checkButton.AddComponent<MouseEventSystem>().MouseEvent += DoCheck;

        // ShowCages reads the animal ZooTruck drew in that first MoveIn, so every upper-cage
        // animal matches the truck's animal.
        ShowCages();
    }

    void Truck_GameIsReady()
    {
        canClick = true;
    }

    /// <summary>
    /// Keeps the visible lower-cage animals in step with the lower number. Side 1 shows the first
    /// hidden animal, any other value hides the first visible one, and each call changes only one
    /// animal before returning.
    /// </summary>
    void Truck_OnNumberValueChanged(int side)
    {
        if (side == 1)
        {
            foreach (var bottomCageAnimal in bottomCageAnimals)
            {
                if (!bottomCageAnimal.gameObject.activeSelf)
                {
                    bottomCageAnimal.gameObject.SetActive(true);
                    // Shows the same animal kind as the truck's current animal.
                    bottomCageAnimal.setCurrentChildIndex(truck.AnimalRandom.randomRule.getLastBlock());
                    return;
                }
            }
        }
        else
        {
            foreach (var bottomCageAnimal in bottomCageAnimals)
            {
                if (bottomCageAnimal.gameObject.activeSelf)
                {
                    bottomCageAnimal.gameObject.SetActive(false);
                    bottomCageAnimal.setCurrentChildIndex(truck.AnimalRandom.randomRule.getLastBlock());
                    return;
                }
            }
        }
    }

    void DoCheck(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.OnClickStart)
        {
            if (!canClick)return;
            // Correct when the upper and lower number names add up to 7; locking both this script
            // and the truck blocks further clicks while the stars play.
            if (truck.GetResult() == sum)
            {
                canClick = false;
                goodFXSoundClip.Play();
                truck.canClick = false;
                truck.ShowMask();
                RegisterAnswer(true, truck.bottomCageNumber.CurrentChild.name);

                ParticleSystemCleaner stars =
                    Instantiate(starsFX, Vector3.zero, transform.rotation);
                stars.ParticleSystemDone += ZooCountGame_ParticleSystemDone;
            }
            else
            {
                // A wrong total costs a life only once per distinct lower number, and only when a
                // LifeHUD is assigned; a repeat of the same wrong number does nothing.
                if (lifeHud != null && IsUniqueBadAnswer(truck.bottomCageNumber.CurrentChild.name))
                {
                    RegisterAnswer(false, truck.bottomCageNumber.CurrentChild.name);

                    // Reaching zero lives ends the game with die(0) instead of playing the error
                    // sound.
                    if (lifeHud.decreaseLifes() <= 0)
                    {
                        Debug.Log("END GAME BAD!");
                        die(0);
                    }
                    else
                    {
                        badFXSoundClip.Play();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs when the stars effect finishes. After toAsk correct answers the game ends with die(1);
    /// otherwise the truck drives out, and its OnTruckReturned event brings the next round.
    /// </summary>
    void ZooCountGame_ParticleSystemDone(ParticleSystemEvent target)
    {
        asked++;
        if (asked >= toAsk)
        {
            Debug.Log("Great! Game done!");
            die(1);
        }
        else
        {
            checkButton.gameObject.SetActive(false);
            truck.MoveOut();
            ResetCages();
        }
    }

    void ShowCages()
    {
        // Shuffling both arrays changes which cage slots fill first, so the same count appears in
        // different positions each round.
        ArrayUtils.randomize(ref bottomCageAnimals);
        ArrayUtils.randomize(ref upCageAnimals);
        upCageRandom.getRandom(false);
        
        // Shows the first N shuffled upper animals, where N is the count just drawn; e.g. N = 3
        // lights three slots and upCount becomes 3.
        for (int i = 0; i < upCageRandom.randomRule.getLastBlock(); i++)
        {
            upCageAnimals[i].gameObject.SetActive(true);
            upCageAnimals[i].setCurrentChildIndex(truck.AnimalRandom.randomRule.getLastBlock());
        }
        upCount = upCageAnimals.Count(x => x.gameObject.activeSelf);
        RegisterQuestion(false);
    }

    /// <summary>
    /// Hides every cage animal, so the next ShowCages and the next lower-number presses start from
    /// empty cages.
    /// </summary>
    void ResetCages()
    {
        for (int i = 0; i < upCageAnimals.Length; i++)
        {
            upCageAnimals[i].gameObject.SetActive(false);
            bottomCageAnimals[i].gameObject.SetActive(false);
        }
    }

    void Truck_OnTruckReturned()
    {
        checkButton.gameObject.SetActive(true);
        // MoveIn must run before ShowCages, because MoveIn draws the new truck animal that
        // ShowCages copies into the upper cage.
        truck.MoveIn();
        ShowCages();
    }

    void Truck_OnTruckArrived()
    {
        // Child index upCount - 1 is used for upCount animals, e.g. three animals select child 2,
        // and GetResult parses that child's name as the upper number.
        truck.upCageNumber.setCurrentChildIndex(upCount - 1);
    }
}
