/*
 * Holds the flag captureMouseMouveEvents, which MouseEventSystem checks before passing on enter
 * and exit. Instance creates a new object carrying this component whenever none is stored.
 */
using UnityEngine;

namespace EduUtils.Events
{
    /// <summary>
    /// The scene's mouse settings; made on first use.
    /// </summary>
    public class MouseEventProccessor : MonoBehaviour
    {
        private static MouseEventProccessor instance;

        public bool captureMouseMouveEvents;

        public static MouseEventProccessor Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("MouseEventProccessor").AddComponent<MouseEventProccessor>();
                }
                return instance;
            }
        }
    }
}
