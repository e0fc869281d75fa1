/*
 * Runs a three-round sorting game in which waste must be gathered and dropped into the matching
 * bin. SpawnWaste puts one waste at each shuffled position, split over three categories, and wires
 * each visible item to OnWasteClick. That handler toggles the item's selection and outline, and
 * each selected item of the first picked category lights a star. OnAnswerClick compares the
 * selection with the clicked bin: exactly totalCount items of that bin's category fly into it, and
 * anything else costs a life. canClick blocks input during the flight; the third accepted round
 * wins with die(1), and losing the last life ends with die(0).
 */
using DG.Tweening;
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

public class WasteCollectGame : MainGameScript<string>
{
    public AudioClip goodFXClip;
    public AudioClip badFXClip;
    public AudioClip clickFXClip;
    public LifeHUD lifeHud;
    public Ease jumpType = Ease.Linear;
    public ParticleSystemCleaner effectFX;
    public ObjectSequence[] stars;
    public Transform[] positions;
    /// <summary>
    /// Bins; a bin's position in this array is compared with the category index of the selected
    /// waste.
    /// </summary>
    public GameObject[] answers;
    public ObjectSequence wastePrefab;
    /// <summary>
    /// Number of same-category items a selection must hold to be accepted.
    /// </summary>
    public int totalCount = 8;
    public Color selectedColor;
    public Color hoverColor;
    public float jumpPower;
    public float jumpDuration;

    /// <summary>
    /// Number of selected items; it is zeroed on success and never goes below 0.
    /// </summary>
    [ReadOnly]
    public int count;
    /// <summary>
    /// Category of the first waste picked in the current selection, or -1 when nothing is selected.
    /// </summary>
    [ReadOnly]
    public int selectedType = -1;

    /// <summary>
    /// Index of the last lit star; ResetStars sets it to -1 so the next match lights stars[0].
    /// </summary>
    private int starIndex;
    /// <summary>
    /// Counts accepted rounds; reaching 3 wins the game.
    /// </summary>
    private int roundIndex;
    /// <summary>
    /// Cleared while accepted waste flies into a bin, and set again by the last item's tween.
    /// </summary>
    private bool canClick = true;
    private List<ObjectSequence> selectedWaste;
    private EduUtils.Sound.SoundClip goodFXSoundClip;
    private EduUtils.Sound.SoundClip badFXSoundClip;
    private EduUtils.Sound.SoundClip clickFXSoundClip;
    private SoundManager sManager;
    /// <summary>
    /// Bin already penalised for the current selection; clicking it again costs nothing until a
    /// waste click or a different bin clears it.
    /// </summary>
    private GameObject lastTarget;

    public void Start()
    {
        SoundManager.reset();
        goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
        badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");
        clickFXSoundClip = SoundManager.getInstance().addSound(clickFXClip, "SFX");
        foreach (var answer in answers)
        {
            answer.AddComponent<MouseEventSystem>().MouseEvent += OnAnswerClick;
        }
        MouseEventProccessor.Instance.captureMouseMouveEvents = true;
        ResetStars();
        SpawnWaste();
    }

    void OnAnswerClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK)
        {
            if (canClick)
            {
                // Clicking another bin forgets the last penalised one, so each new bin clicked
                // with a wrong selection costs a life again.
                if (lastTarget != target)
                {
                    Debug.Log("Clear last target");
                    lastTarget = null;
                }

                // The bin's index must equal the first selected item's category; with no
                // selection, the else branch does nothing.
                if (selectedWaste.Count > 0 && Array.IndexOf(answers, target) == selectedWaste[0].CurrentChildIndex)
                {
                    int first = selectedWaste[0].CurrentChildIndex;
                    // With totalCount 8, a selection of 7 right items, or 8 plus one of another
                    // category, is rejected.
                    if (selectedWaste.All(temp => temp.CurrentChildIndex == first)
                     && selectedWaste.Count == totalCount)
                    {
                        count = 0;
                        Debug.Log("Good!");
                        goodFXSoundClip.Play();
                        canClick = false;
                        roundIndex++;
                        lastTarget = null;
                        for (int i = 0; i < selectedWaste.Count; i++)
                        {
                            // j copies i because lambdas capture the for variable itself and would
                            // all see its final value.
                            int j = i;
                            GameObject waste = selectedWaste[i].gameObject;
                            waste.transform.DOScale(.25f, jumpDuration);
                            // Items jump toward the bin's first child 0.1 s apart while shrinking
                            // to a quarter of their size.
                            waste.transform
                              .DOJump(target.transform.GetChild(0).position, jumpPower, 1, jumpDuration, false)
                              .SetDelay(j * .1f)
                              .SetEase(jumpType)
                              .OnComplete(() =>
                              {
                                  waste.transform.DOKill(false);
                                  Instantiate(effectFX,
                                    target.transform.GetChild(0).position,
                                    Quaternion.identity);
                                  Destroy(waste);
                                  // All tweens share jumpDuration, so the item with the largest
                                  // delay finishes last; it clears the selection only after every
                                  // earlier item has used it.
                                  if (j == selectedWaste.Count - 1)
                                  {
                                      selectedWaste.Clear();
                                      // The third accepted round wins; otherwise input is enabled
                                      // again.
                                      if (roundIndex >= 3)
                                      {
                                          Debug.Log("END GAME GOOD!");
                                          this.die(1);
                                          return;
                                      }
                                      canClick = true;
                                  }
                              });
                        }

                        // Stars and the selected type are reset right away while the items are
                        // still in flight.
                        selectedType = -1;
                        ResetStars();
                    }
                    else
                    {
                        // A wrong selection costs a life only if nothing has been penalised since
                        // the last waste click or bin change.
                        if (selectedWaste.Count > 0 && lastTarget == null)
                        {
                            if (lifeHud != null)
                            {
                                if (lifeHud.decreaseLifes() <= 0)
                                {
                                    Debug.Log("END GAME BAD!");
                                    this.die(0);
                                    return;
                                }
                            }
                            badFXSoundClip.Play();
                            Debug.Log("Bad!");
                            lastTarget = target;
                        }
                    }
                }
                else
                {
                    if (selectedWaste.Count > 0 && lastTarget == null)
                    {
                        if (lifeHud != null)
                        {
                            if (lifeHud.decreaseLifes() <= 0)
                            {
                                Debug.Log("END GAME BAD!");
                                this.die(0);
                                return;
                            }
                        }
                        badFXSoundClip.Play();
                        Debug.Log("Bad!");
                        lastTarget = target;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the star at starIndex to the given frame; callers pass 1 when adding and 0 when
    /// removing, and starIndex must be at least 0.
    /// </summary>
    void DisplayStars(int index)
    {
        stars[starIndex].setCurrentChildIndex(index);
    }


    void ResetStars()
    {
        foreach (ObjectSequence item in stars)
        {
            item.setCurrentChildIndex(0);
        }
        starIndex = -1;
    }

    void SpawnWaste()
    {
        int mainIndex = 0;
        int amount = 0;
        ArrayUtils.randomize(ref positions);
        for (int i = 0; i < positions.Length; i++)
        {

            ObjectSequence newWaste = Instantiate(wastePrefab,
              positions[i].position,
              transform.rotation);
            // The first 9 spawned wastes get category 0, the next 9 category 1, and all the rest
            // category 2; for example, 20 positions give 9, 9 and 2.
            if (mainIndex == 0)
            {
                newWaste.setCurrentChildIndex(0);
                amount++;
                if (amount >= 9)
                {
                    amount = 0;
                    mainIndex++;
                }
            }
            else
            if (mainIndex == 1)
            {
                newWaste.setCurrentChildIndex(1);
                amount++;
                if (amount >= 9)
                {
                    mainIndex++;
                }
            }
            else
            {
                newWaste.setCurrentChildIndex(2);
            }

            ObjectSequence newChild = newWaste.CurrentChild.GetComponent<ObjectSequence>();
            newChild.setRandomCurrentChildIndex();
            // Only the item chosen now gets the click handler, so OnWasteClick reaches its waste
            // through two parents.
            newChild.CurrentChild.AddComponent<MouseEventSystem>().MouseEvent += OnWasteClick;
        }
        selectedWaste = new List<ObjectSequence>();

    }

    void OnWasteClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK)
        {
            if (canClick)
            {
                ObjectSequence parentWaste =
                  target.transform.parent.parent.GetComponent<ObjectSequence>();
                ObjectSequence[] childSequences =
                  parentWaste.GetComponentsInChildren<ObjectSequence>(true);
                ObjectSequence childWaste = parentWaste.CurrentChild.GetComponent<ObjectSequence>();
                // GetComponentsInChildren lists the waste itself first, so subtracting 1 turns the
                // position of the shown nested sequence into a zero-based type; a position of 2
                // gives type 1.
                int currentChildIndex = Array.IndexOf(childSequences, childWaste) - 1;
                clickFXSoundClip.Play();
                // A waste click lets the next wrong bin click cost a life again.
                lastTarget = null;
                // The first item picked fixes the type that earns stars.
                if (selectedType == -1)
                {
                    selectedType = currentChildIndex;
                }
                if (!selectedWaste.Contains(parentWaste))
                {
                    selectedWaste.Add(parentWaste);
                    DisplayOutline(true, true, parentWaste);
                    // Only items matching selectedType light a star, and starIndex is capped at
                    // totalCount.
                    if (currentChildIndex == selectedType)
                    {
                        starIndex++;
                        if (starIndex > totalCount)
                        {
                            starIndex = totalCount;
                        }
                        DisplayStars(1);
                    }
                    count++;
                }
                else
                {
                    selectedWaste.Remove(parentWaste);
                    // Deselecting keeps a hover outline because the pointer is still on the item.
                    DisplayOutline(true, false, parentWaste);

                    if (currentChildIndex == selectedType)
                    {
                        // Clamped so the star at 0 is cleared even if starIndex had dropped to -1;
                        // it then steps back one.
                        if (starIndex < 0)
                        {
                            starIndex = 0;
                        }

                        DisplayStars(0);
                        starIndex--;
                    }
                    // Emptying the selection frees the type, so the next pick can set a new one.
                    if (selectedWaste.Count == 0)
                    {

                        selectedType = -1;
                    }
                    count--;
                    if (count < 0)
                    {
                        count = 0;
                    }

                }
            }
        }

        // Hover outlines show and hide even while canClick is false, but they never touch selected
        // items.
        if (type == MouseEventType.ENTER)
        {
            ObjectSequence parentWaste =
              target.transform.parent.parent.GetComponent<ObjectSequence>();
            if (!selectedWaste.Contains(parentWaste))
            {
                DisplayOutline(true, false, parentWaste);
            }
        }

        if (type == MouseEventType.EXIT)
        {
            ObjectSequence parentWaste =
              target.transform.parent.parent.GetComponent<ObjectSequence>();
            if (!selectedWaste.Contains(parentWaste))
            {
                DisplayOutline(false, false, parentWaste);
            }
        }
    }

    /// <summary>
    /// The outline is the waste's fourth child, set to the waste's category and item index so its
    /// shape matches. Selecting puts the waste at sorting order 1 over the outline at 0, and
    /// hovering puts it at 0 over -1. The outline then takes selectedColor or hoverColor and is
    /// shown or hidden.
    /// </summary>
    void DisplayOutline(bool show, bool isSelectAction, ObjectSequence target)
    {
        ObjectSequence outline =
          target.transform.GetChild(3)
          .GetComponent<ObjectSequence>();
        outline.setCurrentChildIndex(target.CurrentChildIndex);
        ObjectSequence outlineChild =
          outline.CurrentChild.GetComponent<ObjectSequence>();
        int targetChildIndex = target.CurrentChild.GetComponent<ObjectSequence>().CurrentChildIndex;
        outlineChild.setCurrentChildIndex(targetChildIndex);
        SpriteRenderer outlineChildRenderer =
          outlineChild.CurrentChild.GetComponent<SpriteRenderer>();
        SpriteRenderer wasteRenderer =
          target.CurrentChild
          .GetComponent<ObjectSequence>().CurrentChild
          .GetComponent<SpriteRenderer>();
        if (isSelectAction)
        {
            wasteRenderer.sortingOrder = 1;
            outlineChildRenderer.sortingOrder = 0;
        }
        else
        {
            wasteRenderer.sortingOrder = 0;
            outlineChildRenderer.sortingOrder = -1;
        }

        outlineChildRenderer.color = (isSelectAction ? selectedColor : hoverColor);
        outline.gameObject.SetActive(show);
    }
}
