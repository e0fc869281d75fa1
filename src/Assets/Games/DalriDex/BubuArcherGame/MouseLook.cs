/*
 * Turns its object about the z axis to face the mouse cursor every frame while AutoLook is set,
 * with optional angle clamping and a timed sleep during which aiming is ignored.
 */
using System.Collections;
using UnityEngine;

public class MouseLook : MonoBehaviour
{
    public bool AutoLook = true;
    public bool clamp;
    public float minAngle;
    public float maxAngle;
    private bool _isSleeping;
    private Coroutine sleepRoutine;

    public bool IsSleeping
    {
        get { return _isSleeping; }
    }

    void Awake()
    {

    }

    void Update()
    {
        if (!AutoLook)
        {
            return;
        }

        LookAtCoord(Camera.main.ScreenToWorldPoint(Input.mousePosition));
    }

    public void Sleep(float seconds)
    {
        sleepRoutine = StartCoroutine(doSleep(seconds));
    }

    public void WakeUp()
    {
        if (sleepRoutine != null)
        {
            StopCoroutine(sleepRoutine);
        }
        // Clears the flag even if no sleep coroutine was running.
        _isSleeping = false;
    }

    public IEnumerator doSleep(float seconds)
    {
        // The flag is set only after the current frame ends, so aiming during that frame still
        // applies.
        yield return new WaitForEndOfFrame();
        _isSleeping = true;
        yield return new WaitForSeconds(seconds);
        sleepRoutine = null;
        _isSleeping = false;
    }

    public void LookAtObject(GameObject obj)
    {
        LookAtCoord(obj.transform.position);
    }

    public void LookAtCoord(Vector3 targetCoord)
    {
        if (_isSleeping)
        {
            return;
        }
        var targetDir = targetCoord - transform.position;
        targetDir.Normalize();

        // For a target straight above the object the direction is (0, 1), and Atan2 gives 90
        // degrees.
        var angle = Mathf.Atan2(targetDir.y, targetDir.x) * Mathf.Rad2Deg;

        if (clamp)
        {
            // For example, with minAngle -30 and maxAngle 60, an angle of 90 becomes 60.
            angle = Mathf.Clamp(angle, minAngle, maxAngle);
        }

        transform.rotation = Quaternion.Euler(0, 0, angle);
    }

}
