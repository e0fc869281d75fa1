/*
 * Runs a round-based game in which a random image is shown and voiced, and the player must answer
 * with one of the colour buttons. Start registers the sounds and mouse handlers and then calls
 * Ask. OnColorButtonClick works out which buttons are correct from the first letter of the image's
 * name and the button's index. OnGood locks input, shows the matching bubble and spawns stars
 * whose completion either ends the game or calls Ask again, while OnBad costs a life once per
 * button. Clicks stay locked until the image has faded in.
 */
using System.Collections.Generic;
using UnityEngine;
using EduUtils.Visual;
using EduUtils.Common;
using EduUtils.Events;
using Scripts.Interface;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System;
using EduUtils.GameUtil;
using EduUtils.Sound;

public class FoundGLetterInWord : MainGameScript<int>
{
    public AudioClip goodFXClip;
    public AudioClip badFXClip;
    public AudioClip enterFXClip;
    public AudioClip[] imageClips;
    public bool UseLifeHud = true;
    public LifeHUD lifeHud;
    public ParticleSystemCleaner starsFX;
    public GameObject[] colorButtons;
    public ObjectSequence imagesSequence;
    public ObjectSequence bubbleSequence;
    public GameObject relistenButton;
    /// <summary>
    /// Checked only after a win, so toAsk + 1 images are played before the game ends with a result
    /// of 1.
    /// </summary>
    public int toAsk = 0;
    [ReadOnly]
    public int asked = 0;
    private Randomizer imageRandomnes;
    /// <summary>
    /// Starts false and is set true only in the fade-in callback in Ask.
    /// </summary>
    private bool canClick = false;
    private SoundClip goodFXSoundClip;
    private SoundClip badFXSoundClip;
    private SoundClip enterFXSoundClip;
    /// <summary>
    /// Buttons already wrongly clicked in the current round; recreated by Ask.
    /// </summary>
    private List<GameObject> clickedShapes;

    public void Start()
    {
        SoundManager.reset();
        goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
        badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");
        enterFXSoundClip = SoundManager.getInstance().addSound(enterFXClip, "SFX");
        enterFXSoundClip.RelativeVolume = 0.1f;
        SoundManager.getInstance().addSounds(imageClips, "VOICE");

        foreach (GameObject colorButton in colorButtons)
        {

            colorButton.AddComponent<MouseEventSystem>().MouseEvent += OnColorButtonClick;
        }
        relistenButton.AddComponent<MouseEventSystem>().MouseEvent += OnRelistenClick;
        MouseEventProccessor.Instance.captureMouseMouveEvents = true;

        imageRandomnes = new Randomizer(imagesSequence.children, false);

        Ask();
    }

    private void OnRelistenClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_DOWN && canClick)
        {
            // Replays the current image's voice clip, found by the image object's name, only when
            // that clip is not already playing.
            if (imageClips.Length > 0 && !SoundManager.getInstance().IsPlaying(SoundManager.getInstance().getLayerByName("VOICE").getSoundByName(imagesSequence.CurrentChild.name)))
            {
                SoundManager.getInstance().Play(SoundManager.getInstance().getLayerByName("VOICE").getSoundByName(imagesSequence.CurrentChild.name));
            }
        }
    }

    private void OnColorButtonClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_DOWN && canClick)
        {
            int targetIndex = Array.IndexOf(colorButtons, target);
            // Using 0 for good and 1 for bad click...this var is redundant!
            int clickType = imagesSequence.CurrentChild.name.StartsWith("g") ? 0 : 1;
            // When the image name does not start with "g", buttons 0 to 2 are correct; when it
            // does, buttons 3 and above are correct, so button 4 on a name starting with "g" calls
            // OnGood(4).
            if (clickType == 1)
            {
                if(targetIndex <= 2)
                {
                    OnGood(targetIndex);
                } else
                {
                    OnBad(target);
                }
            } else
            {
                if(targetIndex > 2)
                {
                    OnGood(targetIndex);
                }else
                {
                    OnBad(target);
                }
            }
        } else if(type == MouseEventType.ENTER)
        {
            SoundManager.getInstance().CleanUp();
            enterFXSoundClip.Play();
            target.transform.GetChild(0).gameObject.SetActive(true);
        } else if (type == MouseEventType.EXIT)
        {
            target.transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    private void OnGood(int targetIndex)
    {
        SoundManager.getInstance().CleanUp();
        goodFXSoundClip.Play();
        canClick = false;
        // Bubble child 0 is the one Ask shows at the start of a round, so button n shows bubble
        // child n + 1; button 3 shows child 4.
        bubbleSequence.setCurrentChildIndex(targetIndex + 1);
        // A zero-length fade sets full opacity at once, undoing the fade-out from an earlier
        // round.
        bubbleSequence.CurrentChild.GetComponent<SpriteRenderer>().DOFade(1f, 0);
        ParticleSystemCleaner cleanStarsFX = Instantiate(starsFX, bubbleSequence.transform.position, transform.rotation);
        // The image and the bubble both wait 1 second and then fade out over 1.5 seconds.
        imagesSequence.CurrentChild.GetComponent<SpriteRenderer>().DOFade(0f, 1.5f).SetDelay(1f);
        bubbleSequence.CurrentChild.GetComponent<SpriteRenderer>().DOFade(0f, 1.5f).SetDelay(1f);
        cleanStarsFX.ParticleSystemDone += FoundGLetterInWord_ParticleSystemDone;
    }

    private void OnBad(GameObject target)
    {
        // With no LifeHUD, or with UseLifeHud off, a wrong click does nothing at all, not even a
        // sound.
        if (UseLifeHud && lifeHud != null)
        {
            if (clickedShapes.Contains(target))
                return;
            clickedShapes.Add(target);
            if (lifeHud.decreaseLifes() <= 0)
            {

                Debug.Log("END GAME BAD!");
                this.die(0);
                return;
            }
            // Losing the last life returns before this, so the bad sound plays only while lives
            // remain.
            badFXSoundClip.Play();
        }
    }

    private void FoundGLetterInWord_ParticleSystemDone(ParticleSystemEvent target)
    {
        if (asked >= toAsk)
        {
            Debug.Log("END GAME GOOD!");
            this.die(1);
            return;
        }
        asked += 1;
        Ask();
    }

    private void Ask()
    {
        SoundManager.getInstance().CleanUp();
        bubbleSequence.setCurrentChildIndex(0);
        imagesSequence.setCurrentChildIndex(imageRandomnes.getRandom());
        // And then make it full so the animation is cool!
        imagesSequence.CurrentChild.GetComponent<SpriteRenderer>().DOFade(1f, 1f).OnComplete(() => {
            canClick = true;
            if (imageClips.Length > 0)
                SoundManager.getInstance().Play(SoundManager.getInstance().getLayerByName("VOICE").getSoundByName(imagesSequence.CurrentChild.name));
        });
        clickedShapes = new List<GameObject>();
    }
}
