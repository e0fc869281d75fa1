/*
 * Runs a two-button sorting round over spawned images. Each round shows one image and plays the
 * voice clip named like it. The player presses button 0 when the image child's name contains "j"
 * and button 1 when it does not. Start registers sounds and click handlers and launches the Ask
 * coroutine. A correct click spawns stars, and their completion event counts the round and then
 * either starts the next Ask or ends with die(1). Wrong clicks cost a life through TakeLife, and
 * die(0) ends the game at zero lives; canClick gates both click handlers between the fade-in
 * finishing and the next answer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Visual;
using TMPro;
using Scripts.Interface;
using System;

public class BubuJobenGame : MainGameScript<string>
{
 
    [Header("References")]
    public AudioClip goodFXClip;
    public AudioClip badFXClip;

    /// <summary>
    /// Voice clips are looked up on the VOICE layer by the spawned image child's name, so clip
    /// names must match child names; an empty array turns voice playback off.
    /// </summary>
    public AudioClip[] imagesClips;
    public LifeHUD lifeHud;
    public GameObject relistenButton;
    public GameObject[] answerButtons;
    public ParticleSystemCleaner starsFX;
    public ObjectSequence imageSequence;

    /// <summary>
    /// Child 0 is shown at each new round, child 1 after a correct answer and child 2 after a
    /// counted wrong one.
    /// </summary>
    public ObjectSequence bubuHead;
    
    [Header("Settings")]
    public int toAsk;
    [ReadOnly]
    public int asked;
    
    private Randomizer goodRandom;
    private Randomizer badRandom;

    private ObjectSequence spawnedImage;
    
    /// <summary>
    /// Set true only when the fade-in tween in Ask completes, and set false on a correct answer or
    /// at zero lives.
    /// </summary>
    private bool 	canClick;

    private const string letter = "j";

    private EduUtils.Sound.SoundClip goodFXSoundClip;
    private EduUtils.Sound.SoundClip badFXSoundClip;
    
    void Start()
    {
        EduUtils.Sound.SoundManager.reset();
        
        goodFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(goodFXClip, "SFX");
        
        
        badFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(badFXClip, "SFX");

        EduUtils.Sound.SoundManager.getInstance().addSounds(imagesClips, "VOICE");
        
        relistenButton.AddComponent<MouseEventSystem>().MouseEvent += DoRelisten;
        foreach (var button in answerButtons)
        {
            button.AddComponent<MouseEventSystem>().MouseEvent += OnAnswerButtonClick;
        }
        
        
        // Index ranges 0..13 and 14..27 of the image sequence's children form two pools; Ask picks
        // a pool by coin flip, but grading only checks the letter in the chosen child's name.
        goodRandom = new Randomizer(0, 13);
        badRandom = new Randomizer(14, 27);
        
        StartCoroutine(Ask());
    }

    private void DoRelisten(GameObject target, MouseEventType type)
    {
        if (type != MouseEventType.CLICK) return;
        if (!canClick) return;
        if (gameIsDead) return;
        if (spawnedImage == null) return;
        if (imagesClips.Length == 0) return;

        EduUtils.Sound.Layer voiceLayer = EduUtils.Sound.SoundManager.getInstance().getLayerByName("VOICE");
        EduUtils.Sound.SoundClip soundClip = voiceLayer.getSoundByName(spawnedImage.CurrentChild.name);

        // Skips replay while the same clip is still playing, so repeated clicks don't stack the
        // voice.
        if (EduUtils.Sound.SoundManager.getInstance().IsPlaying(soundClip)) return;
        
        EduUtils.Sound.SoundManager.getInstance().Play(soundClip);
    }
    
    IEnumerator Ask()
    {
        // The previous image fades out as its teleport effect's _Fade goes to 1, and it is
        // destroyed after 0.5 s, the same length as that tween.
        if (spawnedImage != null)
        {
            _2dxFX_NewTeleportation2 lastEffect = spawnedImage.CurrentChild.GetComponent<_2dxFX_NewTeleportation2>();

            DOTween.To(() => lastEffect._Fade, x => lastEffect._Fade = x, 1, 0.5f).WaitForCompletion();
            
            Destroy(spawnedImage.gameObject, 0.5f);
        }

        bubuHead.setCurrentChildIndex(0);
        
        yield return new WaitForEndOfFrame();
        
        bool good = UnityEngine.Random.value >= 0.5f;
        
        spawnedImage = Instantiate(imageSequence);
        spawnedImage.setCurrentChildIndex(good ? goodRandom.getRandom() : badRandom.getRandom());

        _2dxFX_NewTeleportation2 effect = spawnedImage.CurrentChild.GetComponent<_2dxFX_NewTeleportation2>();

        // Fades the new image in after a 0.75 s delay; clicks open only when this tween completes.
        DOTween.To(() => effect._Fade, x => effect._Fade = x, 0, 0.5f).SetDelay(0.75f).OnComplete(() =>
        {
            canClick = true;
        });
        
        if (imagesClips.Length != 0)
        {
            EduUtils.Sound.SoundManager.getInstance().Play(EduUtils.Sound.SoundManager.getInstance().getLayerByName("VOICE").getSoundByName(spawnedImage.CurrentChild.name));
        }

        RegisterQuestion();
        
        // Rewinds and replays tweens registered under these ids; indexing [0] needs at least one
        // tween with each id to exist.
        Tween movement = DOTween.TweensById("JOBEN_MOVE")[0];
        Tween scale = DOTween.TweensById("JOBEN_SCALE")[0];
        movement.Rewind();
        scale.Rewind();
        movement.Play().SetDelay(0.25f);
        scale.Play().SetDelay(0.25f);

        
        Debug.Log($"Asking for: {spawnedImage.CurrentChild.name}");
        
    }
    
    
    private void OnAnswerButtonClick(GameObject target, MouseEventType type)
    {
        if (type != MouseEventType.CLICK) return;
        
        if (!canClick) return;
        if (gameIsDead) return;
        
        int index = Array.IndexOf(answerButtons, target);
        
        if (containsLetter(letter) && index == 0)
        {
            canClick = false;
            goodFXSoundClip.Play();
            Debug.Log("Great!");
            bubuHead.setCurrentChildIndex(1);
            RegisterAnswer(true, spawnedImage.CurrentChild.name);
            Instantiate(starsFX, imageSequence.transform.position, transform.rotation).ParticleSystemDone += BubuJobenGame_ParticleSystemDone;
            return;
        }
        // A wrong answer costs a life only when IsUniqueBadAnswer returns true for this image;
        // otherwise the click does nothing and clicks stay open.
        if (containsLetter(letter) && index == 1)
        {
            if (IsUniqueBadAnswer(spawnedImage.CurrentChild.name))
            {
                bubuHead.setCurrentChildIndex(2);
                Debug.Log("The image contains the letter J, you selected the wrong button!");
                RegisterAnswer(false, spawnedImage.CurrentChild.name);
                TakeLife();
                return;
            }
        }
        else if (!containsLetter(letter) && index == 0)
        {
            if (IsUniqueBadAnswer(spawnedImage.CurrentChild.name))
            {
                bubuHead.setCurrentChildIndex(2);
                Debug.Log("The image does not contain the letter J, you selected the wrong button!");
                RegisterAnswer(false, spawnedImage.CurrentChild.name);
                TakeLife();
                return;
            }
        }
        else
        {
            // Reached when the image name lacks the letter and button 1 was pressed.
            bubuHead.setCurrentChildIndex(1);
            Debug.Log("The image does not contain the letter J. Good!");
            canClick = false;
            goodFXSoundClip.Play();
            Debug.Log("Great!");
            RegisterAnswer(true, spawnedImage.CurrentChild.name);
            Instantiate(starsFX, imageSequence.transform.position, transform.rotation).ParticleSystemDone += BubuJobenGame_ParticleSystemDone;
        }

        
    }

    private void TakeLife()
    {
        if (lifeHud != null)
        {
            // decreaseLifes returns the remaining count; at zero or below, clicks stay closed and
            // die(0) runs, and the bad sound still plays afterwards. With no lifeHud, a wrong
            // answer costs nothing and plays no sound.
            if (lifeHud.decreaseLifes() <= 0)
            {
                canClick = false;
                die(0);
                Debug.Log($"END GAME BAD!");
            }
            badFXSoundClip.Play();
        }
    }

   
    private void BubuJobenGame_ParticleSystemDone(ParticleSystemEvent target)
    {
        // Counts the round before comparing, so with toAsk = 3 the game ends after the third
        // correct answer.
        asked++;
       
        if (asked >= toAsk)
        {
            Debug.Log($"END GAME GOOD!");
            die(1);
            return;
        }
        StartCoroutine(Ask());
    }


    

    /// <summary>
    /// Plain substring test on the child name; string.Contains is case-sensitive, so a capital J in
    /// a name would not match "j".
    /// </summary>
    private bool containsLetter(string letter)
    {
        return spawnedImage.CurrentChild.name.Contains(letter);
    }
}
