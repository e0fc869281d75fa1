/*
 * Runs a round-based archery game where one shuffled target is correct and the rest are wrong.
 * Start registers the sounds, hooks a mouse handler onto every target and builds randomizers from
 * the first target's good and bad element sequences, then calls DoAsk to set up a round.
 * OnTargetTriggered handles clicks and hovering: a good click locks input and shoots the arrow to
 * the mouse point, and a bad click costs a life once per target. The star effect spawned where the
 * arrow lands raises BubuArcherGame_ParticleSystemDone, which either ends the game or starts the
 * next round through DoAsk.
 */
using DG.Tweening;
using EduUtils;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using Scripts.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BubuArcherGame : MainGameScript<string>
{
    public ParticleSystemCleaner starsFX;
    public LifeHUD lifeHud;
    public float arrowSpeed = 0.25f;
    public Ease easyType = Ease.Linear;

    public AudioClip[] elementsClips;
    public AudioClip goodFXClip;
    public AudioClip badFXClip;
    public AudioClip hitFX;
    public ObjectSequence[] archerTargets;
    public ObjectSequence bubuHead;
    public Transform arrow;
    /// <summary>
    /// Compared with asked only after a round is won, so toAsk + 1 rounds are played: with toAsk =
    /// 2, the checks see asked as 0, 1 and then 2, and the third win ends the game.
    /// </summary>
    public int toAsk = 0;

    [ReadOnly]
    public int asked = 0;

    private const int goodChildIndex = 0;
    private const int badChildIndex = 1;

    private SoundClip goodFXSoundClip;
    private SoundClip badFXSoundClip;
    private SoundClip hitFXSoundClip;
    private SoundManager sManager;
    private MouseLook archer;
    private Vector3 arrowDefaultPosition;

    /// <summary>
    /// Targets clicked in the current round; recreated by DoAsk so that a wrong target costs a life
    /// only on its first click.
    /// </summary>
    private List<ObjectSequence> clickedTargets;
    /// <summary>
    /// Cleared by a good click and set again only by DoAsk, so clicks, hover voices and exit stops
    /// are all ignored while the arrow flies.
    /// </summary>
    private bool canClick = true;

    private ObjectSequence goodElements;
    private ObjectSequence badElements;
    private Randomizer goodElementRandom;
    private Randomizer badElementRandom;

    public void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXSoundClip = sManager.addSound(goodFXClip, "SFX");
        badFXSoundClip = sManager.addSound(badFXClip, "SFX");
        hitFXSoundClip = sManager.addSound(hitFX, "SFX");
        hitFXSoundClip.RelativeVolume = 0.25f;
        sManager.addSounds(elementsClips, "VOICE");


        foreach (ObjectSequence target in archerTargets)
        {
            target.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += OnTargetTriggered;
        }
        MouseEventProccessor.Instance.captureMouseMouveEvents = true;
        archer = arrow.parent.GetComponent<MouseLook>();
        arrowDefaultPosition = arrow.localPosition;

        // Child 0 of a target is its good element sequence and child 1 its bad one; the
        // randomizers are built from the first target's children, and their indices are then
        // applied to the sequences of whichever target is chosen.
        goodElements = archerTargets[0].SavedComponents[goodChildIndex] as ObjectSequence;
        badElements = archerTargets[0].SavedComponents[badChildIndex] as ObjectSequence;
        goodElementRandom = new Randomizer(goodElements.children, false);
        badElementRandom = new Randomizer(badElements.children, false);


        DoAsk();
    }

    private void DoAsk()
    {
        // Reset randomizer if starts to repeat itself!
        if (!goodElementRandom.randomRule.hasNumbersLeft())
        {
            goodElementRandom.randomRule.Reset();
        }
        if (!badElementRandom.randomRule.hasNumbersLeft())
        {
            badElementRandom.randomRule.Reset();
        }

        ArrayUtils.randomize<ObjectSequence>(ref archerTargets); // Randomizes the targets location
        // Set Targets structure
        foreach (ObjectSequence target in archerTargets)
        {

            // After the shuffle, whichever target comes first is the correct one, so the correct
            // answer appears at a different position each round.
            if (archerTargets.First() == target) // Position of good index
            {
                target.setCurrentChildIndex(goodChildIndex);
                (target.SavedComponents[goodChildIndex] as ObjectSequence).setCurrentChildIndex(goodElementRandom.getRandom());
            } else
            {
                target.setCurrentChildIndex(badChildIndex);
                (target.SavedComponents[badChildIndex] as ObjectSequence).setCurrentChildIndex(badElementRandom.getRandom());

            }
            // Restores full opacity after the previous round's 0.5 fade; passing true includes
            // inactive children, so elements that are hidden now are reset as well.
            foreach(SpriteRenderer sprite in target.GetComponentsInChildren<SpriteRenderer>(true))
            {
                sprite.color = Color.white;
            }
        }

        // Reset the default position of the arrow and reattach the parent of the arrow!
        arrow.SetParent(archer.transform);
        arrow.localPosition = arrowDefaultPosition;
        arrow.rotation = Quaternion.identity;
        // Turning AutoLook back on lets MouseLook aim the archer at the cursor again.
        archer.AutoLook = true;
        canClick = true;

        clickedTargets = new List<ObjectSequence>();
    }

    private void OnTargetTriggered(ObjectSequence target, MouseEventType type)
    {
        if (type == MouseEventType.MOUSE_DOWN && canClick)
        {
            if(target.CurrentChildIndex == goodChildIndex) 
            {
                canClick = false;
                Debug.Log("Good!");
                goodFXSoundClip.Play();
                bubuHead.setCurrentChildIndex(goodChildIndex);
                Vector3 mPos = EDUCam.Instance.attachedCamera.ScreenToWorldPoint(Input.mousePosition);
                // Zeroing z keeps the arrow's destination on the 2D game plane rather than at the
                // camera's depth.
                mPos.z = 0;

                // The arrow is detached so that resetting the archer's rotation does not carry the
                // arrow with it while the arrow tweens in world space.
                arrow.SetParent(null);
                archer.AutoLook = false;
                archer.transform.rotation = Quaternion.identity;
                DoArrowShoot(mPos);
                // Fade out the others
				foreach(ObjectSequence child in archerTargets)
                {
                    if(child != target)
					{
                        // The path is target, then its active good or bad sequence, then the
                        // element shown in it, whose sprite is faded to half opacity.
                        child.CurrentChild.GetComponent<ObjectSequence>().CurrentChild.GetComponent<SpriteRenderer>().DOFade(0.5f, 0.25f);
                    }
                }
            } else
            {
                if(lifeHud != null)
                {
                    // A repeated click on the same wrong target returns here, with no sound and no
                    // life lost.
                    if (clickedTargets.Contains(target))
                        return;

                    // Losing the last life ends the game with a result of 0 and returns before the
                    // bad sound plays.
                    if(lifeHud.decreaseLifes() <= 0)
                    {
                        this.die(0);
                        return;
                    }
                }

                // Without a LifeHUD every wrong click, repeated or not, plays the bad sound.
                badFXSoundClip.Play();
                Debug.Log("Bad!");
                bubuHead.setCurrentChildIndex(badChildIndex);
            }
            clickedTargets.Add(target);

        }

        if(type == MouseEventType.ENTER && canClick)
        {
            // The voice clip is looked up by the name of the element object currently shown on the
            // hovered target.
            string clipName = target.CurrentChild.GetComponent<ObjectSequence>().CurrentChild.name;
            if(clipName != "")
            {
                SoundClip clip = sManager.getLayerByName("VOICE").getSoundByName(clipName);
                if (clip != null)
                {
                    sManager.CleanUp();
                    sManager.Play(clip);
                }
            }
        }


        if (type == MouseEventType.EXIT && canClick)
        {
            sManager.CleanUp();
            sManager.StopAll();
        }

    }

    private void DoArrowShoot(Vector3 target)
    {
        // The stars are spawned only when the tween finishes, and their done event is what drives
        // the next round.
        arrow.transform.DOMove(target, arrowSpeed).OnComplete(() => {ParticleSystemCleaner cleanStarsFX = Instantiate(starsFX, target, transform.rotation); 
            cleanStarsFX.ParticleSystemDone += BubuArcherGame_ParticleSystemDone; });

        // I wanna play the hit effect before the arrow actually hits! So we delay this sound clip before playing it!
        float delayTime = arrowSpeed - 0.01f;
        StartCoroutine(sManager.PlayWithDelay(hitFXSoundClip, delayTime));
    }

    private void BubuArcherGame_ParticleSystemDone(ParticleSystemEvent target)
    {
        if(asked >= toAsk)
        {
            Debug.Log("END GAME GOOD!");
            this.die(1);
            return;
        }
        asked++;
        DoAsk();
    }
}
