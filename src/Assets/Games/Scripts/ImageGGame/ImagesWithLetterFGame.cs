/*
 * Spawns one image per round from a prefab sequence, and the player answers with the buttons:
 * button 0 means the image's name contains "f", and any other button means it does not. Start
 * registers the sounds, builds a good and a bad randomizer over the prefab's child indices, hooks
 * up the buttons and calls SpawnImage. SpawnImage replays the tween with the "PITCHER" id and,
 * when it completes, instantiates the prefab, picks a good or a bad image, enables clicks and
 * plays its voice clip. A correct answer spawns stars whose completion calls SpawnImage again,
 * which destroys the old image and checks the round count.
 */
using System;
using UnityEngine;
using DG.Tweening;
using EduUtils.Visual;
using EduUtils.Common;
using EduUtils.Events;
using Scripts.Interface;
using UnityEngine.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using System.Linq;

public class ImagesWithLetterFGame : MainGameScript<int>
{
    public AudioClip[] clips;
    public AudioClip goodFXClip;
    public AudioClip badFXClip;
    public ParticleSystemCleaner starsFX;
    public LifeHUD lifeHud;
    public bool useLifeHud = true;
    public GameObject[] clickableButtons;
    public GameObject relistenButton;
    public ObjectSequence imageSequencePrefab;
    public Transform spawnPosition;
    private Randomizer goodStuffRandomnes;
    private Randomizer badStuffRandomnes;

    private ObjectSequence spawnedImage;
    public int toAsk = 0;
    [ReadOnly]
    public int asked = 0;
    bool canClick = false;
	private SoundClip goodFXSoundClip;
    private SoundClip badFXSoundClip;

    /// <summary>
    /// Set after a wrong answer, so that later wrong answers cost no life and play no sound until a
    /// good click clears it.
    /// </summary>
    private Transform lastTarget;

    public void Start()
    {
        SoundManager.reset();
        goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
        badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");
        SoundManager.getInstance().addSounds(clips, "VOICE");
        // The bounds assume that all children whose names contain "f" come first; with 10
        // children, 4 of them containing "f", the good bounds are 0 and 3 and the bad bounds are 4
        // and 9.
        goodStuffRandomnes = new Randomizer(0, imageSequencePrefab.children.Count(x => x.name.Contains("f")) - 1);
        badStuffRandomnes = new Randomizer(imageSequencePrefab.children.Count(x => x.name.Contains("f")), imageSequencePrefab.children.Length - 1);
        foreach(GameObject clickableButton in clickableButtons){
           
            clickableButton.AddComponent<MouseEventSystem>().MouseEvent += OnClickableButtonClick;
        }
        relistenButton.AddComponent<MouseEventSystem>().MouseEvent += OnRelistenClick;
        MouseEventProccessor.Instance.captureMouseMouveEvents = true;
        SpawnImage();
    }

    private void OnRelistenClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_DOWN && canClick)
        {
            if (SoundManager.getInstance().IsPlaying(SoundManager.getInstance().getLayerByName("VOICE").getSoundByName(spawnedImage.CurrentChild.name)))
            {
                return;
            }
            SoundManager.getInstance().Play(SoundManager.getInstance().getLayerByName("VOICE").getSoundByName(spawnedImage.CurrentChild.name));
        }
    }

    private void OnClickableButtonClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_DOWN && canClick)
        {
            int targetIndex = Array.IndexOf(clickableButtons, target);
            if (targetIndex == 0)
            {
                if (spawnedImage.CurrentChild.name.Contains("f"))
                {
                    OnGoodClick();
                }
                else
                {
                    OnBadClick();
                    // Set after OnBadClick has run, so the first wrong answer is still charged.
                    lastTarget = target.transform;
                }
            }
            else
            {
                if (spawnedImage.CurrentChild.name.Contains("f"))
                {
                    OnBadClick();
                    lastTarget = target.transform;
                }
                else
                {
                    OnGoodClick();
                }
            }
        }else if(type == MouseEventType.ENTER && canClick)
        {
            // Shows the button's first child as a hover highlight while input is enabled.
            if(!target.transform.GetChild(0).gameObject.activeSelf)
                target.transform.GetChild(0).gameObject.SetActive(true);
        }
        else if (type == MouseEventType.EXIT && canClick)
        {
            if (target.transform.GetChild(0).gameObject.activeSelf)
                target.transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    private void OnGoodClick()
    {
        canClick = false;
        ParticleSystemCleaner cleanStarsFX = Instantiate(starsFX, spawnedImage.transform.position, transform.rotation);
        spawnedImage.CurrentChild.GetComponent<SpriteRenderer>().DOFade(0f, 2f);
        goodFXSoundClip.Play();
        Log(0);
        lastTarget = null;
        // Counted here, before SpawnImage checks it, so exactly toAsk correct answers end the
        // game; with toAsk 0 the first SpawnImage ends it at once.
        asked++;
        cleanStarsFX.ParticleSystemDone += ImagesWithLetterFGame_ParticleSystemDone;
    }

    private void OnBadClick()
    {
        if(lifeHud != null && useLifeHud && lastTarget == null)
        {
            if (lifeHud.decreaseLifes() <= 0)
            {

                Debug.Log("END GAME BAD!");
                this.die(0);
            }
            badFXSoundClip.Play();
        }
        Log(1);
    }

    private void ImagesWithLetterFGame_ParticleSystemDone(ParticleSystemEvent target)
    {
        SpawnImage();
    }

    private void Log(int logIndex)
    {
        // Index 0 logs a correct answer and index 1 a wrong one.
        Debug.Log(new string[] { "Good...This image contain the letter f", "Bad!...This image does not contain the letter f" }[logIndex]);
    }

    private void SpawnImage()
    {
        // The old image is destroyed before the round check, so the last image is removed even
        // when the game ends.
        if(spawnedImage != null)
        {
            Destroy(spawnedImage.gameObject);
        }
        if(asked >= toAsk)
        {
            Debug.Log("END GAME GOOD!");
            this.die(1);
            return;
        }
        Tween pitcher = DOTween.TweensById("PITCHER")[0];
        if(pitcher != null) { // If we want to spawn another we need to wait for the sub animation to initialize!
            // Rewinding before PlayForward restarts the tween from its beginning each round.
            pitcher.Rewind();
            pitcher.PlayForward();
            pitcher.OnComplete(() => {
                spawnedImage = Instantiate(imageSequencePrefab, spawnPosition.position, transform.rotation);
                // Gives roughly even odds of drawing from the good pool or the bad pool.
                if (UnityEngine.Random.value >= 0.5f)
                {
                    spawnedImage.setCurrentChildIndex(goodStuffRandomnes.getRandom());
                }
                else
                {
                    spawnedImage.setCurrentChildIndex(badStuffRandomnes.getRandom());
                }
                
                // Clicks are enabled only once the image exists, because the handlers read
                // spawnedImage.
                canClick = true;
                if(clips.Length > 0)
                    SoundManager.getInstance().Play(SoundManager.getInstance().getLayerByName("VOICE").getSoundByName(spawnedImage.CurrentChild.name));
            });
        }
    }
}
