using UnityEngine;

namespace EduUtils.Events
{
    public enum MouseEventType
    {
        MOUSE_DOWN,
        CLICK,
        ENTER,
        EXIT,
        OnClickStart
    }

    /// <summary>
    /// What a ParticleSystemCleaner hands on when its particle system is done.
    /// </summary>
    public class ParticleSystemEvent
    {
    }

    public static class GameObjectExtensions
    {
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component, new()
        {
            T component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }
    }
}
