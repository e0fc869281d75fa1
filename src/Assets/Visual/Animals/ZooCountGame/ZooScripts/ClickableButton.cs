/*
 * Shows overTarget while the pointer is over this object and hides it when the pointer leaves;
 * clicks are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EduUtils.Events;

public class ClickableButton : MonoBehaviour
{
    public GameObject overTarget;
    // Start is called before the first frame update
    public IEnumerator Start()
    {
        // Hooks the mouse events at the end of the first frame, after every other Start method has
        // run.
        yield return new WaitForEndOfFrame();
        gameObject.GetOrAddComponent<MouseEventSystem>().MouseEvent += ClickableButtonTrigger;
        
    }

    void ClickableButtonTrigger(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.ENTER || type == MouseEventType.EXIT)
            overTarget.SetActive(type == MouseEventType.ENTER);
    }
}
