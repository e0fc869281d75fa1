/*
 * Builds and runs one hopscotch board whose squares are the SavedComponents of this
 * ObjectSequence. On start each square gets mouse handlers, and the board is shuffled so the first
 * goodStuffs squares show a random good image and the rest a random bad one. The player toggles
 * squares by clicking and then presses the check button. A selection passes only if it holds
 * exactly the good squares; the squares then burst into stars one by one, bubu hops across every
 * square and LevelDone is raised with cameraX. Sounds and lives are left to whoever subscribes to
 * the public events.
 */
using DG.Tweening;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.Sound;
using EduUtils.Visual;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class HopscotchLevel : EduUtils.Visual.ObjectSequence
{
    [Header("References")]
    public ObjectSequence bubu;
    public ParticleSystemCleaner starsFX;
    public GameObject checkButton;
    public HopscotchRandom random;
    [Header("General level settings")]
    public int goodStuffs;
    public Color mouseEnterColor;
    public Color selectedColor;
    public float cameraX;
    [Header("Bubu settings")]
    public float jumpForce;
    public float jumptDuration;

    /// <summary>
    /// Gates all square and check-button input; MakeHopscotch sets it true, and a passing check
    /// sets it false when the end animation starts.
    /// </summary>
    private bool canClick;
    /// <summary>
    /// Created in MakeHopscotch, so the input handlers assume Start has already run.
    /// </summary>
    private List<ObjectSequence> SelectedCmp;
    private SpriteRenderer[] squareRenderers;
    /// <summary>
    /// World y of the first child; DoBubuAnimation compares each target square with it to tell up,
    /// down or level hops apart.
    /// </summary>
    private float defaultY;
    /// <summary>
    /// Each square's sequence holds good images under this child and bad images under
    /// badChildIndex.
    /// </summary>
    private const int goodChildIndex = 0;
    private const int badChildIndex = 1;

    public event UnityAction<float> LevelDone;
    public event UnityAction<string> OnSquareEnter;
    public event UnityAction OnSquareExit;
    public event UnityAction<bool> OnCheckButtonClick;
    public event UnityAction OnSquareClick;
    public event UnityAction OnBubuJump;
    /// <summary>
    /// Use this for initialization
    /// </summary>
    public void Start()
    {
        // The setup that adds components and reshuffles the board runs only while playing.
        if (Application.isPlaying)
        {
            foreach (ObjectSequence component in SavedComponents)
            {
                component.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent +=
                  OnSquareStuffClick;
            }
            squareRenderers = new SpriteRenderer[SavedComponents.Length];
            for (int i = 0; i < SavedComponents.Length; i++)
            {
                squareRenderers[i] = SavedComponents[i].GetComponent<SpriteRenderer>();
            }
            checkButton.GetOrAddComponent<MouseEventSystem>().MouseEvent +=
              DoCheck;
            MouseEventProccessor.Instance.captureMouseMouveEvents = true;
            defaultY = transform.GetChild(0).transform.position.y;
            MakeHopscotch();

        }
    }


    void DoCheck(GameObject target, MouseEventType type)
    {
        // Ignores clicks when nothing is selected, so an empty check neither passes nor costs a
        // life.
        if (type == MouseEventType.CLICK &&
          canClick && 
          SelectedCmp.Count > 0)
        {
            // With goodStuffs 3, picking the 3 good squares passes, while 2 good squares, or 3
            // good plus 1 bad, fails.
            bool allowContinue =
              SelectedCmp.All(x => x.CurrentChildIndex == goodChildIndex)
              && SelectedCmp.Count == goodStuffs;
            // Subscribers get the result before the board reacts.
            OnCheckButtonClick?.Invoke(allowContinue);
            if (allowContinue && !hasUnselectedGoodSquares()) 
            {
                Debug.Log("Good!");
                StartCoroutine(DoSquareCleanUp());
                canClick = false;
            }
            else
            {
                // A failed check drops the whole selection and restores every square's colour.
                Debug.Log("Bad!");
                SelectedCmp.Clear();
                ResetDefault();
            }
        }
    }


    bool hasUnselectedGoodSquares()
    {
        foreach (ObjectSequence seq in SavedComponents)
        {
            if (
              seq.CurrentChildIndex == goodChildIndex &&
              !SelectedCmp.Contains(seq))
            {
                return true;
            }
        }
        return false;
    }

    IEnumerator DoSquareCleanUp()
    {
        float iterationDelay = .1f;
        for (int i = 0; i < SavedComponents.Length; i++)
        {
            Instantiate(starsFX,
              SavedComponents[i].transform.position,
              transform.rotation);
            // Stars spawn first, then the code waits i*0.1 s before hiding square i, so the gaps
            // grow: 0, 0.1, 0.2 s and so on.
            yield return new WaitForSeconds(i * iterationDelay);
            (SavedComponents[i] as ObjectSequence).CurrentChild.SetActive(false);
        }
        yield return new WaitForEndOfFrame();
        ResetDefault();
        StartCoroutine(DoBubuAnimation());
    }

    IEnumerator DoBubuAnimation()
    {
        // The array is sized from SavedComponents but filled from the transform's children in
        // hierarchy order, so bubu visits squares in scene order, not in shuffled order.
        Transform[] squares = new Transform[SavedComponents.Length];
        for (int i = 0; i < transform.childCount; i++)
        {
            squares[i] = transform.GetChild(i).transform;
        }
        for (int i = 0; i < squares.Length; i++)
        {
            Vector3 target = squares[i].transform.position;
            bubu.transform.DOJump(
              target,
              jumpForce,
              1,
              jumptDuration,
              false);
            // Frame 2 shows for the first 0.25 s of each hop and frame 0 for the next, so each hop
            // takes 0.5 s whatever jumptDuration is.
            bubu.setCurrentChildIndex(2);
            //Move up
            if (target.y > defaultY)
            {
                bubu.transform.DOScale(.75f, .25f);
            }
            //Move down
            else if (target.y < defaultY)
            {
                bubu.transform.DOScale(1.25f, .25f);
            }
            else if (
              bubu.transform.localScale != Vector3.one)
            {
                bubu.transform.DOScale(1, .25f);
            }
            OnBubuJump?.Invoke();
            yield return new WaitForSeconds(.25f);
            bubu.setCurrentChildIndex(0);
            yield return new WaitForSeconds(.25f);

        }
        yield return new WaitForEndOfFrame();
        // Raised only after the last hop, so the game can switch levels and move the camera.
        LevelDone?.Invoke(cameraX);
    }

    void OnSquareStuffClick(ObjectSequence target, MouseEventType type)
    {
        if (canClick)
        {
            if (type == MouseEventType.CLICK)
            {
                OnSquareClick?.Invoke();
                SpriteRenderer targetRenderer =
                  target.GetComponent<SpriteRenderer>();
                Color baseColor = Color.white;
                // Selection is toggled by comparing colours, so a hovered square (mouseEnterColor)
                // becomes selected, and a selected one turns white and goes back to sorting order
                // 1.
                if (targetRenderer.color != selectedColor)
                {
                    SelectedCmp.Add(target);
                    targetRenderer.color = selectedColor;
                    targetRenderer.sortingOrder += 1;
                }
                else
                {
                    SelectedCmp.Remove(target);
                    targetRenderer.color = baseColor;
                    targetRenderer.sortingOrder = 1;
                }
            }

            if (type == MouseEventType.ENTER)
            {
                // Sends the name of the image shown inside the square; this is raised for selected
                // squares too, but only unselected ones take the hover colour.
                OnSquareEnter?
                  .Invoke(target.CurrentChild
                  .GetComponent<ObjectSequence>().CurrentChild.name);
                if (!SelectedCmp.Contains(target))
                {
                    SpriteRenderer targetRenderer = target.GetComponent<SpriteRenderer>();
                    targetRenderer.color = mouseEnterColor;
                    targetRenderer.sortingOrder += 1;
                    targetRenderer.color = mouseEnterColor;
                }
            }

            if (type == MouseEventType.EXIT)
            {
                OnSquareExit?.Invoke();
                // ResetDefault clears the hover look on every unselected square, not only this
                // one.
                if (!SelectedCmp.Contains(target))
                {
                    ResetDefault();
                }
            }
        }
    }

    void ResetDefault()
    {
        Color baseColor = Color.white;
        foreach (ObjectSequence item in SavedComponents)
        {
            SpriteRenderer targetRenderer = item.GetComponent<SpriteRenderer>();
            if (!SelectedCmp.Contains(item))
            {
                targetRenderer.color = baseColor;
                targetRenderer.sortingOrder = 1;
            }
        }
    }

    void MakeHopscotch()
    {
        // Shuffling first and then giving the first goodStuffs entries the good child puts the
        // good squares at random places; for example, 6 squares with goodStuffs 2 give 2 good and
        // 4 bad.
        ArrayUtils.randomize(ref SavedComponents);
        for (int i = 0; i < SavedComponents.Length; i++)
        {
            var seq = SavedComponents[i] as ObjectSequence;
            seq.setCurrentChildIndex(
              i < goodStuffs
              ? goodChildIndex
              : badChildIndex);
            var child = seq.CurrentChild.GetComponent<ObjectSequence>();
            child.setCurrentChildIndex(
              i < goodStuffs
              ? random.GoodImageRandom.getRandom()
              : random.BadImageRandom.getRandom());
        }
        SelectedCmp = new List<ObjectSequence>();
        canClick = true;
    }


}
