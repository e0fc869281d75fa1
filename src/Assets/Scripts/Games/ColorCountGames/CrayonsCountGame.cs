/*
 * Runs a counting round. Ask fills a random number of box slots with random crayon colours and
 * recolours all table crayons, and the player toggles table crayons to select them and then
 * presses the tick. OnTickClick compares the selection count with an expected count. On a match,
 * the selected colours move into the inactive box slots and stars play; their completion runs
 * CrayonsResetCoroutine, which fades everything out and either ends with die(1) or starts Ask
 * again. A mismatch costs a life when UseLifeHud is set, and canClick, badClicks and
 * clickedCrayons are the shared round state that Ask resets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using EduUtils.Visual;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using EduUtils;
using EduUtils.GameUtil;
using EduUtils.Events;
using EduUtils.Common;
using EduUtils.Sound;
using Scripts.Interface;

public class CrayonsCountGame : MainGameScript<int>
{
    /// <summary>
    /// When false, a wrong tick only logs, never costs a life and never blocks repeat ticks.
    /// </summary>
    public bool UseLifeHud = true;
    

    
    [Header("References")]
    public AudioClip goodFXClip;
    public AudioClip badFXClip;
    public AudioClip clickFXClip;
    
    public LifeHUD lifeHud;
    public ParticleSystemCleaner starsFX;
    public ObjectSequence[] tableCreyons;
    public ObjectSequence[] boxCrayons;
    public GameObject tick;
    public Transform box;
    
    [Header("Settings")]
    public int minEnabledCrayons;
    public int maxEnabledCrayons;
    /// <summary>
    /// asked is checked before it is incremented in CrayonsResetCoroutine, so with asked starting
    /// at 0 and toAsk = 2, three rounds play before die(1).
    /// </summary>
    public int toAsk;
    [ReadOnly]
    public int asked;
    
    private Randomizer enabledCrayonsRandomnes;
    private List<ObjectSequence> clickedCrayons;
    private bool canClick = true;


    private SoundClip goodFXSoundClip;
    private SoundClip badFXSoundClip;
    private SoundClip clickFXSoundClip;

    /// <summary>
    /// Set to 1 after a wrong tick so further ticks are ignored until a table crayon is clicked,
    /// which resets it.
    /// </summary>
    private int badClicks;
    private List<int> ClickedCreyonsIndex;

    public void Start()
    {

        SoundManager.reset();
        
        goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
        badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");
        clickFXSoundClip = SoundManager.getInstance().addSound(clickFXClip, "SFX");
        
        enabledCrayonsRandomnes = new Randomizer(minEnabledCrayons, maxEnabledCrayons);

        foreach (var cray in tableCreyons)
        {
            cray.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += OnTableCreyonClick;
        }
        tick.AddComponent<MouseEventSystem>().MouseEvent += OnTickClick;
        clickedCrayons = new List<ObjectSequence>();
        StartCoroutine(Ask());

    }

    private void OnTickClick(GameObject target, MouseEventType type)
    {
        if (type != MouseEventType.CLICK) return;
        
        if (!canClick) return;
        
        if (gameIsDead || badClicks == 1) return;
        
        // The expected count is boxCrayons.Length minus what the rule's getLastBlock returns; with
        // 10 slots and 6 returned, the player must select 4.
        int goodCreyons = boxCrayons.Length - enabledCrayonsRandomnes.randomRule.getLastBlock();

        int clickedCreyons = clickedCrayons.Count;
        
        if (clickedCreyons == goodCreyons)
        {
            #region Good Job
            foreach (var clicky in clickedCrayons)
            {
                clicky.CurrentChild.GetComponent<SpriteRenderer>().DOFade(0, 0.25f);
            }

            int count = 0;
            // Walks the slots in order and fills each inactive one with the next selected crayon's
            // child index, so colours land in selection order.
            for (int i = 0; i < boxCrayons.Length; i++)
            {
                if (!boxCrayons[i].gameObject.activeSelf)
                {
                    boxCrayons[i].gameObject.SetActive(true);
                    boxCrayons[i].setCurrentChildIndex(clickedCrayons[count].CurrentChildIndex);
                    boxCrayons[i].CurrentChild.GetComponent<SpriteRenderer>().DOFade(1, 0.25f);
                    count++;
                }
            }

            // Closing clicks keeps the tick and the table crayons inert until the next Ask reopens
            // them.
            canClick = false;
            goodFXSoundClip.Play();
            ParticleSystemCleaner particleSystemCleaner = Instantiate(starsFX,box.position, transform.rotation);
            particleSystemCleaner.ParticleSystemDone += CrayonsCountGame_ParticleSystemDone;
            
            #endregion
        }
        else
        {
            #region Bad Job

            Debug.Log($"You selected {clickedCreyons} crayons. Need to select {goodCreyons} crayons");
            if (UseLifeHud)
            {
                if (lifeHud != null)
                {
                    // At zero lives the game ends before badClicks or the bad sound is set.
                    if (lifeHud.decreaseLifes() <= 0)
                    {
                        Debug.Log($"END GAME BAD!!");
                        die(0);
                        return;
                    }
                    badClicks = 1;
                    badFXSoundClip.Play();
                }
            }
            
            #endregion
        
        }
        
    }

    
    
    private void CrayonsCountGame_ParticleSystemDone(ParticleSystemEvent target)
    {
        StartCoroutine(CrayonsResetCoroutine());
    }

    IEnumerator CrayonsResetCoroutine()
    {
        foreach (var item in boxCrayons)
        {
            // Each slot is deactivated when its 0.25 s fade ends, which falls inside the 0.3 s
            // wait below.
            item.CurrentChild.GetComponent<SpriteRenderer>().DOFade(0, 0.25f).OnComplete(() =>
            {
                item.gameObject.SetActive(false);
            });
        }

        foreach (var tablec in tableCreyons)
        {
            tablec.CurrentChild.GetComponent<SpriteRenderer>().DOFade(0, 0.25f);
        }

        yield return new WaitForSeconds(0.3f);
        
        if (asked >= toAsk)
        {
            Debug.Log($"END GAME GOOD!");
            die(1);
            yield break;
        }

        asked++;
        StartCoroutine(Ask());
    }
   
    private void OnTableCreyonClick(ObjectSequence target, MouseEventType type)
    {
        if (type != MouseEventType.CLICK) return;
        
        if (!canClick) return;
        if (gameIsDead) return;
        
        clickFXSoundClip.Play();
        SpriteRenderer render = target.CurrentChild.GetComponent<SpriteRenderer>();
        // Stops any running fade on this crayon so rapid toggles don't leave two fades fighting
        // over its alpha.
        render.DOKill();

        // Any selection change re-enables the tick after a wrong answer.
        badClicks = 0;
        // Toggle: a selected crayon shows at half alpha and is held in clickedCrayons, and a
        // second click restores full alpha and removes it.
        if (clickedCrayons.Contains(target))
        {
            render.DOFade(1, 0.25f);
            clickedCrayons.Remove(target);
        }else
        {
            render.DOFade(0.5f, 0.25f);
            clickedCrayons.Add(target);
        }
        
    }

    IEnumerator Ask()
    {      
        yield return new WaitForSeconds(0.1f);
        
        // Resets the rule when its numbers run out, so counts cycle through the whole range before
        // repeating.
        if (!enabledCrayonsRandomnes.randomRule.hasNumbersLeft())
        {
            enabledCrayonsRandomnes.randomRule.Reset();
        }

        int wantedCrayons = enabledCrayonsRandomnes.getRandom();
        
        // Colours are indexes into the first table crayon's children, so every table crayon needs
        // at least that many children.
        Randomizer creyonRandom = new Randomizer(tableCreyons[0].children);
        
        // Shuffling the array decides which slots get filled; the rest stay as the last reset left
        // them.
        ArrayUtils.randomize(ref boxCrayons);

        
        for (int i = 0; i < wantedCrayons; i++)
        {
            boxCrayons[i].gameObject.SetActive(true);
            boxCrayons[i].setRandomCurrentChildIndex();
            // Staggers the fade-ins by 0.015 s per slot, so slot 4 starts after 0.06 s.
            boxCrayons[i].CurrentChild.GetComponent<SpriteRenderer>().DOFade(1, 0.25f).SetDelay(i* 0.015f);
        }
        
        yield return new WaitForSeconds(0.25f);
        
        
        ArrayUtils.randomize(ref tableCreyons);
                
        for (int i = 0; i < tableCreyons.Length; i++)
        {
            if (!creyonRandom.randomRule.hasNumbersLeft())
            {
                // Resetting when the colours run out means no colour repeats until all have been
                // used once.
                creyonRandom.randomRule.Reset();
            }
            tableCreyons[i].setCurrentChildIndex(creyonRandom.getRandom());
            tableCreyons[i].CurrentChild.GetComponent<SpriteRenderer>().DOFade(1, 0.25f).SetDelay(i * 0.015f);

        }
        

        yield return new WaitForSeconds(0.25f);

        canClick = true;
        badClicks = 0;
        // A fresh list drops the previous round's selection.
        clickedCrayons = new List<ObjectSequence>();
        
    }
}
