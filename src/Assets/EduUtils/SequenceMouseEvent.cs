using EduUtils.Visual;
using UnityEngine.Events;

namespace EduUtils.Events
{
    /// <summary>
    /// A MouseEventSystem that hands on the ObjectSequence of its object.
    /// </summary>
    public class SequenceMouseEvent : MouseEventSystem
    {
        public new event UnityAction<ObjectSequence, MouseEventType> MouseEvent;

        protected override void Dispatch(MouseEventType type)
        {
            MouseEvent?.Invoke(GetComponent<ObjectSequence>(), type);
        }
    }
}
