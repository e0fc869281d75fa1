/*
 * Runs a spot-the-difference round between leftMask and a clone of it. Ask picks random shapes,
 * clones the mask to the right, then hides some shapes on the left only. The player clicks the
 * clone's shapes: OnShapeClick pairs each with its left original by parent name and treats a
 * transparent original as a find, revealing it and lighting a star. A click on a visible shape
 * costs a life. Once enough shapes are found, stars play, and their completion starts the next Ask
 * or ends with die(1).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using EduUtils;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Visual;
using EduUtils.Common;
using EduUtils.Sound;
using Scripts.Interface;

public class MaskFitGame : MainGameScript<GameObject>
{
    private const int differences = 7;
    
    [SerializeField]
    private ObjectSequence[] leftMaskShapesSequence;

    public LifeHUD lifeHud;
    
    public AudioClip goodFXClip;
    public AudioClip badFXClip;
    
    
    public ParticleSystemCleaner starsFX;
    public ParticleSystemCleaner bubbleFX;

    public GameObject leftMask;

    public GameObject[] stars;

    public int maxInactiveShapes = 4;

    public int min;
    public int max;
    public int rounds;

    private bool canClick = true;
    
    private GameObject clonedMask;
    
    private List<GameObject> foundShapes;
    
    private Randomizer hiddenElementsRnd;
    
    private int foundElements = 0;
    private int hiddenElements = 0;
    
    private int round = 0;
    
    
    private SoundManager 	sManager;
    private SoundClip goodFXSoundClip;
    private SoundClip badFXSoundClip;
    
    public void Start()
    {
        SoundManager.reset();
        
        sManager = SoundManager.getInstance();

        goodFXSoundClip = sManager.addSound(goodFXClip, "SFX");
        badFXSoundClip = sManager.addSound(badFXClip, "SFX");
        
        leftMaskShapesSequence = leftMask.GetComponentsInChildren<ObjectSequence>();
        hiddenElementsRnd = new Randomizer(min, max);

        Ask();
    }

    public void LateUpdate()
    {
    }

    public void Ask()
    {
        hiddenElements = hiddenElementsRnd.getRandom();
        for (int i = 0; i < leftMaskShapesSequence.Length; i++)
        {           
            leftMaskShapesSequence[i].setRandomCurrentChildIndex();
        }
        
        // The previous clone is destroyed so only the current round's shapes receive click
        // handlers.
        if (clonedMask != null)
        {
            Destroy(clonedMask.gameObject);
        }

        // The clone is taken before any shapes are hidden, so it shows every shape; the shuffle
        // after it only changes which left shapes get hidden.
        clonedMask = Instantiate(leftMask, new Vector3(14f, 0, 0), transform.rotation);
        ObjectSequence[] clonedMaskShapesSequence  = clonedMask.GetComponentsInChildren<ObjectSequence>();

        ArrayUtils.randomize(ref leftMaskShapesSequence);

        for (int i = 0; i < leftMaskShapesSequence.Length; i++)
        {
            // Hides indices 0 through hiddenElements, so a draw of 3 hides four shapes; their
            // alpha of 0 is what OnShapeClick reads as a difference.
            if (i <= hiddenElements)
            {
                var sprite = leftMaskShapesSequence[i].CurrentChild.GetComponent<SpriteRenderer>();
                sprite.DOFade(0, 0);
            }
        }

        foreach (var layer in clonedMaskShapesSequence)
        {

            GameObject shape = layer.CurrentChild;
            shape.GetOrAddComponent<MouseEventSystem>().MouseEvent += OnShapeClick;
        }

        foreach (var star in stars)
        {
            // Deactivates children 1 to childCount-2 of each star holder, leaving the first and
            // last child as they were.
            for (int i = 1; i < star.transform.childCount-1; i++)
            {
                star.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        // Slides the left mask from x -14 to -4.5 and the clone from 14 to 4.5, each over 0.5 s.
        leftMask.transform.DOMoveX(-4.5f, 0.5f).From(new Vector3(-14f, 0, 0), true).SetEase(Ease.OutExpo);
        clonedMask.transform.DOMoveX(4.5f, 0.5f).From(new Vector3(14f, 0, 0), true).SetEase(Ease.OutExpo);

        foundShapes = new List<GameObject>();
        foundElements = 0;

        RegisterQuestion();
        
        canClick = true;
    }

    private void ShowStar(int index, GameObject target)
    {
        Instantiate(bubbleFX,target.transform.position,transform.rotation);

        GameObject star = getInactiveStar(index);
        
        if (star == null)
        {
            Debug.LogError($"Inactive star not found!");
            return;
        }
        star.gameObject.SetActive(true);
        
        Instantiate(starsFX,star.transform.position,transform.rotation);
    }

    private GameObject getInactiveStar(int index)
    {
        // Shifts the index by one and clamps it to the last holder, so the first find passes -1
        // and uses holder 0.
        index++;
        if (index >= stars.Length)
        {
            index = stars.Length - 1;
        }

        // Searches all but the last child for the first inactive one; null means the holder has
        // none left.
        for (int i = 0; i < stars[index].transform.childCount-1; i++)
        {
            if (!stars[index].transform.GetChild(i).gameObject.activeSelf)
            {
                return stars[index].transform.GetChild(i).gameObject;
            }
        }

        return null;
    }
    
    private void OnShapeClick(GameObject target, MouseEventType type)
    {
        if (type != MouseEventType.CLICK) return;
                
        if (!canClick) return;
        
        // Already-found shapes are ignored so they can't be counted twice.
        if (foundShapes.Contains(target)) return;
        
        ObjectSequence originalShape = null;
        foreach (var sequence in leftMaskShapesSequence)
        {
            // Pairs the clone shape with the left sequence of the same name, since Instantiate
            // keeps child names; if names repeat, the last match wins.
            if (sequence.name == target.transform.parent.name)
            {
                originalShape = sequence;
            }
        }

        SpriteRenderer renderer = originalShape.CurrentChild.GetComponent<SpriteRenderer>();

        if (renderer.color.a == 0)
        {
            renderer.DOFade(1, 0.25f);
            ShowStar(foundShapes.Count-1,target);
            foundShapes.Add(target);
            goodFXSoundClip.Play();
            
            // foundElements is compared before it is incremented, so with hiddenElements = 3 the
            // round ends on the fourth find, matching the four hidden shapes.
            if (foundElements >= hiddenElements)
            {
                canClick = false;
                Debug.Log($"Round Done");
                ParticleSystemCleaner systemCleaner = Instantiate(starsFX, Vector3.zero, transform.rotation);
                systemCleaner.ParticleSystemDone += MaskFitGame_ParticleSystemDone;
            }
            foundElements++;
        }
        else
        {
            Debug.Log($"No diff found!");
            // Wrong clicks count only while IsUniqueBadAnswer accepts the target, and lifeHud must
            // be set on this path.
            if (IsUniqueBadAnswer(target))
            {
                    badFXSoundClip.Play();
                    if (lifeHud.decreaseLifes() <= 0)
                    {
                        Debug.Log($"END GAME BAD!");
                        die(0);
                        return;
                    }
                
                RegisterAnswer(false, target);
            }
            
        }
    }

    private void MaskFitGame_ParticleSystemDone(ParticleSystemEvent target)
    {
        // round is checked before it is incremented, so starting at 0 with rounds = 2, three
        // rounds play before die(1).
        if (round >= rounds)
        {
            Debug.Log($"END GAME GOOD!");
            die(1);
            return;
        }

        round ++;
        Ask();
    }
}
