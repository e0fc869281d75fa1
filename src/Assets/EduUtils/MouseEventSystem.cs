using UnityEngine;
using UnityEngine.Events;

namespace EduUtils.Events
{
    /// <summary>
    /// Turns the engine's mouse messages on its object into MouseEvents.
    /// ENTER and EXIT come only while MouseEventProccessor captures mouse moves.
    /// </summary>
    public class MouseEventSystem : MonoBehaviour
    {
        public event UnityAction<GameObject, MouseEventType> MouseEvent;

        void OnMouseDown()
        {
            Dispatch(MouseEventType.MOUSE_DOWN);
            Dispatch(MouseEventType.OnClickStart);
        }

        void OnMouseUpAsButton()
        {
            Dispatch(MouseEventType.CLICK);
        }

        void OnMouseEnter()
        {
            if (MouseEventProccessor.Instance.captureMouseMouveEvents)
            {
                Dispatch(MouseEventType.ENTER);
            }
        }

        void OnMouseExit()
        {
            if (MouseEventProccessor.Instance.captureMouseMouveEvents)
            {
                Dispatch(MouseEventType.EXIT);
            }
        }

        protected virtual void Dispatch(MouseEventType type)
        {
            MouseEvent?.Invoke(gameObject, type);
        }
    }
}
