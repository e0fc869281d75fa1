/*
 * Moves the truck into and out of the scene with DOTween and owns the lower-cage number that the
 * player sets with a plus and a minus button. MoveIn slides the truck to X, then raises
 * OnTruckArrived and opens the front mask; when the mask finishes, clicks are enabled and
 * GameIsReady fires. MoveOut slides the truck back to start_X and raises OnTruckReturned. Each
 * accepted button press raises OnNumberValueChanged before it changes the number, and GetResult
 * adds the two cage numbers parsed from their child names.
 */
using System;
using EduUtils;
using EduUtils.Events;
using UnityEngine;
using DG.Tweening;
using EduUtils.GameUtil;
using EduUtils.Visual;
using Object = System.Object;

public class ZooTruck : MonoBehaviour
{
    #region References

    [Header("References")]
    public GameObject[] buttons;
    public Transform frontMask;
    public ObjectSequence upCageNumber;
    public ObjectSequence bottomCageNumber;
    public ObjectSequence truckNumber;
    public ObjectSequence truckAnimalSequence;

    #endregion

    #region Settings

    [Header("Settings")]
    public float X;
    public float start_X;
    public float speed;

    public float mask_X;
    public float mask_start_X;
    /// <summary>
    /// Upper limit of the lower number, and the index shown by truckNumber.
    /// </summary>
    public const int number = 6;

    public Ease moveInType = Ease.Linear;
    public Ease moveOutType = Ease.Linear;
    public bool canClick;
    #endregion
    
    const int max = 6;
    const int min = 0;
    public int dir { get; private set; }
    public Randomizer AnimalRandom { get => animalRandom; set => animalRandom = value; }

    private Randomizer animalRandom;

    public void Awake()
    {
        truckNumber.setCurrentChildIndex(number);
        foreach (GameObject go in buttons)
        {
            go.GetOrAddComponent<MouseEventSystem>().MouseEvent += OnButtonsClick;
        }
        // Draws which truck animal is shown; ZooCountGame reads its last draw to dress the cage
        // animals.
        AnimalRandom = new Randomizer(truckAnimalSequence.children, false);
        MoveIn();
    }

    public int GetResult()
    {
        // Child names must be integer strings, because int.Parse throws FormatException otherwise.
        int sum = int.Parse(upCageNumber.CurrentChild.name) + int.Parse(bottomCageNumber.CurrentChild.name);
        return sum;
    }

    public void ShowMask()
    {
        // Slides the mask back over the truck after a one-second delay.
        frontMask.DOLocalMoveX(mask_start_X, 1.5f).SetEase(Ease.OutExpo).SetDelay(1);
    }

    public void HideMask()
    {
        frontMask.DOLocalMoveX(mask_X, 1.5f).SetEase(Ease.OutExpo).OnComplete
            (() => { canClick = true; GameIsReady?.Invoke(); });
    }

    public void MoveIn()
    {
        dir = 1;
        transform.DOMoveX(X, speed).SetEase(moveInType).SetDelay(.5f).OnComplete
        (() =>
        {
            OnTruckArrived?.Invoke();
            HideMask();
        });
        
        // Each arrival starts with the lower number at index 0, so only the plus button is shown.
        buttons[1].SetActive(false);
        buttons[0].SetActive(true);
        bottomCageNumber.setCurrentChildIndex(0);
        truckAnimalSequence.setCurrentChildIndex(AnimalRandom.getRandom(false));
    }

    public void MoveOut()
    {
        canClick = false;
        dir = -1;
        // canClick is cleared first, so no number press lands while the truck drives off.
        transform.DOMoveX(start_X, speed).SetEase(moveOutType).OnComplete
        (() =>
        {
            OnTruckReturned?.Invoke();
        });
    }

    void OnButtonsClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.OnClickStart)
        {
            if (!canClick) return;
            // Button 0 raises the number and any other button lowers it. A press at the limit (6
            // going up, 0 going down) changes nothing and raises no event.
            if (Array.IndexOf(buttons, target) == 0)
            {
                if (int.Parse(bottomCageNumber.CurrentChild.name) != number)
                {
                    OnNumberValueChanged?.Invoke(1);
                    bottomCageNumber.setCurrentChildIndex(bottomCageNumber.CurrentChildIndex + 1);
                    
                }
            }
            else
            {
                if (int.Parse(bottomCageNumber.CurrentChild.name) != min)
                {
                    OnNumberValueChanged?.Invoke(-1);
                    bottomCageNumber.setCurrentChildIndex(bottomCageNumber.CurrentChildIndex - 1);
                    
                }
            }
            // Hides a button once its direction is used up, e.g. at 6 only minus stays visible and
            // at 0 only plus.
            buttons[0].SetActive(int.Parse(bottomCageNumber.CurrentChild.name) < number);
            buttons[1].SetActive(int.Parse(bottomCageNumber.CurrentChild.name) >= 1);
        }
    }

    public event UnityEngine.Events.UnityAction OnTruckArrived;
    public event UnityEngine.Events.UnityAction OnTruckReturned;
    public event UnityEngine.Events.UnityAction GameIsReady;
    public event UnityEngine.Events.UnityAction<int> OnNumberValueChanged;
}
