using UnityEngine;

namespace EduUtils
{
    /// <summary>
    /// The scene's camera, reachable from everywhere.
    /// </summary>
    public class EDUCam : MonoBehaviour
    {
        public static EDUCam Instance { get; private set; }

        public Camera attachedCamera;

        void Awake()
        {
            Instance = this;
            attachedCamera = GetComponent<Camera>();
        }
    }
}
