// Stand-in for Unity's Time, Debug, Input, Application, coroutine yields, attributes and UnityAction,
// and the empty namespaces UnityEngine.UI, UnityEngine.SceneManagement and TMPro that the scripts import.
using System;
using System.Collections;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime
        {
            get { return Engine.FrameTime; }
        }

        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("ERROR: " + message);
        }
    }

    public static class Input
    {
        // Set by the host where the mouse is.
        public static Vector3 mousePosition { get; set; }
    }

    public static class Application
    {
        /// <summary>
        /// Unlike Unity, which reports false in the editor outside Play mode, this stub always
        /// reports true.
        /// </summary>
        public static bool isPlaying
        {
            get { return true; }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float wakeAt;
        internal bool endOfFrame;
        internal int frame;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class PropertyAttribute : Attribute
    {
    }

    public class HeaderAttribute : PropertyAttribute
    {
        /// <summary>
        /// This stub drops the header text, while Unity keeps it to draw a label above the field in
        /// the Inspector.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    public sealed class SerializeField : Attribute
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.UI
{
}

namespace UnityEngine.SceneManagement
{
}

namespace TMPro
{
}
