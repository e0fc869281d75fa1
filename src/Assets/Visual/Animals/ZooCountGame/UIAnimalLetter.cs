/*
 * Runs a listen-and-sort round. Each question spawns a picture, fades it in and plays its voice
 * clip. The player presses button 0 if the picture's name contains the letter u and button 1 if it
 * does not. Answers and replays unlock only after the fade-in finishes. A correct answer plays
 * stars, and when they finish the game either ends after toAsk answers or runs Ask again. Ask
 * fades out and destroys the previous picture before spawning the next one. Wrong answers cost a
 * life through TakeLife, once per distinct picture.
 */
using System.Collections;
using DG.Tweening;
using EduUtils.Events;
using Scripts.Interface;
using EduUtils.Visual;
using UnityEngine;
using Random = UnityEngine.Random;
using EduUtils.GameUtil;
using EduUtils.Common;
using EduUtils.Sound;

public class UIAnimalLetter : MainGameScript<string>
{
    #region References

    [Header("References")]

    public AudioClip goodFXClip;
    public AudioClip badFXClip;
    public AudioClip[] imagesClips;
    
    public LifeHUD lifeHud;

    public GameObject relistenButton;
    public GameObject[] answerButtons;
    public ParticleSystemCleaner starsFX;
    public ObjectSequence imageSequence;

    #endregion

    #region Settings

    [Header("Settings")]
    public int toAsk;

    [ReadOnly] public int asked;

    #endregion

    /// <summary>
    /// Two index pools for the picture sequence; Ask picks between them with a coin flip, but only
    /// the picture name decides whether an answer is right.
    /// </summary>
    private Randomizer goodRandom;
    private Randomizer badRandom;
    private ObjectSequence spawnedImage;
    private bool canClick;
    /// <summary>
    /// Letter searched for in picture names; string.Contains is case-sensitive, so only a lowercase
    /// u matches.
    /// </summary>
    private const string letter = "u";
    
    SoundClip goodFXSoundClip;
    SoundClip badFXSoundClip;
    
    void Start()
    {
        SoundManager.reset();
        goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
        badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");
        
        // Voice clips are fetched with getSoundByName using the picture child's name, so each clip
        // is found through a name that matches a picture.
        SoundManager.getInstance().addSounds(imagesClips, "VOICE");
        relistenButton.AddComponent<MouseEventSystem>().MouseEvent += DoRelisten;
        foreach (GameObject go in answerButtons)
        {
            go.AddComponent<MouseEventSystem>().MouseEvent += OnAnswerButtonClick;
        }
        goodRandom = new Randomizer(0, 13, false);
        badRandom = new Randomizer(14, 28, false);
        StartCoroutine(Ask());
    }

    void DoRelisten(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.OnClickStart)
        {
            if (!canClick) return;
            if (gameIsDead) return;
            if (spawnedImage == null) return;
            if (imagesClips.Length == 0) return;
            // Skips the replay while the same clip is still playing, so repeated presses do not
            // stack it.
            if (SoundManager.getInstance().IsPlaying(SoundManager.getInstance().getLayerByName("VOICE").getSoundByName(spawnedImage.CurrentChild.name))) return;
            SoundManager.getInstance().Play(SoundManager.getInstance().getLayerByName("VOICE").getSoundByName(spawnedImage.CurrentChild.name));
        }
    }

    IEnumerator Ask()
    {
        // Fades the previous picture's effect out and destroys the picture after the same half
        // second; on the first question there is nothing to remove.
        if (spawnedImage != null)
        {
            _2dxFX_NewTeleportation2 lastEffect = spawnedImage.CurrentChild.GetComponent<_2dxFX_NewTeleportation2>();
            DOTween.To(() => lastEffect._Fade, x => lastEffect._Fade = x, 1, 0.5f).WaitForCompletion();
            Destroy(spawnedImage.gameObject, 0.5f);
        }
        
        yield return new WaitForEndOfFrame();
        // About half of the questions draw from each pool.
        var good = Random.value >= 0.5f;
        spawnedImage = Instantiate(imageSequence);
        spawnedImage.setCurrentChildIndex(good ? goodRandom.getRandom(false) : badRandom.getRandom(false));

        _2dxFX_NewTeleportation2 effect = spawnedImage.CurrentChild.GetComponent<_2dxFX_NewTeleportation2>();
        // Answers unlock only when the fade-in ends, 1.25 seconds after the spawn (a 0.75 s delay
        // plus a 0.5 s fade).
        DOTween.To(() => effect._Fade, x => effect._Fade = x, 0, 0.5f).SetDelay(0.75f).OnComplete(() =>
        {
            canClick = true;
        });
        // Without voice clips the question is silent, and the relisten button does nothing.
        if (imagesClips.Length > 0)
        {
            SoundManager.getInstance().Play(SoundManager.getInstance().getLayerByName("VOICE").getSoundByName(spawnedImage.CurrentChild.name));
        }
        RegisterQuestion(false);
        Debug.Log("Asking for: " + spawnedImage.CurrentChild.name);
    }

    void OnAnswerButtonClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.OnClickStart)
        {
            if (!canClick) return;
            if (gameIsDead) return;
            int index = System.Array.IndexOf(answerButtons, target);

            // Button 0 means the name contains the letter and button 1 means it does not; e.g. a
            // name containing u with button 0 is correct.
            if (ContainsLetter(letter) && index == 0)
            {
                canClick = false;
                goodFXSoundClip.Play();
                Debug.Log("Great!");
                RegisterAnswer(true, spawnedImage.CurrentChild.name);

                ParticleSystemCleaner stars =
                    Instantiate(starsFX, imageSequence.transform.position, transform.rotation);
                stars.ParticleSystemDone += UIAnimalLetter_ParticleSystemDone;
            }
            else if (ContainsLetter(letter) && index == 1)
            {
                // A repeated wrong answer on the same picture registers nothing and costs no
                // further life.
                if (IsUniqueBadAnswer(spawnedImage.CurrentChild.name))
                {
                    Debug.Log("The image contains the letter U, you selected the wrong button!");
                    RegisterAnswer(false, spawnedImage.CurrentChild.name);

                    TakeLife();
                }
            }
            else if (!ContainsLetter(letter) && index == 0)
            {
                if (IsUniqueBadAnswer(spawnedImage.CurrentChild.name))
                {
                    Debug.Log("The image does not contain the letter U, you selected the wrong button!");
                    RegisterAnswer(false, spawnedImage.CurrentChild.name);

                    TakeLife();
                }
            }
            else
            {
                // Every case not matched above reaches this branch; with two buttons that means
                // button 1 on a name without the letter.
                Debug.Log("The image does not contain the letter U . Good!");
                canClick = false;
                goodFXSoundClip.Play();
                Debug.Log("Great!");
                RegisterAnswer(true, spawnedImage.CurrentChild.name);

                ParticleSystemCleaner stars =
                    Instantiate(starsFX, imageSequence.transform.position, transform.rotation);
                stars.ParticleSystemDone += UIAnimalLetter_ParticleSystemDone;
            }
        }
    }

    /// <summary>
    /// Does nothing without a LifeHUD. At zero lives it locks input and ends the game with die(0),
    /// and the error sound plays in either case.
    /// </summary>
    void TakeLife()
    {
        if (lifeHud != null)
        {
            if (lifeHud.decreaseLifes() <= 0)
            {
                canClick = false;
                die(0);
                Debug.Log("END GAME BAD!");
            }
            badFXSoundClip.Play();
        }
    }

    /// <summary>
    /// Counts only correct answers, because only they spawn the stars whose completion calls this.
    /// </summary>
    void UIAnimalLetter_ParticleSystemDone(ParticleSystemEvent target)
    {
        asked++;
        if (asked >= toAsk)
        {
            Debug.Log("END GAME GOOD!");
            die(1);
        }
        else
        {
            StartCoroutine(Ask());
        }
    }

    private bool ContainsLetter(string letter)
    {
        return spawnedImage.CurrentChild.name.Contains(letter);
    }
}
