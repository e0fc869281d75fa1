// Stand-in for the Unity player loop (not a Unity API): Awake, Start, FixedUpdate, Update,
// coroutines, LateUpdate, tweens and Destroy at a fixed frame time. The host and the tests
// drive it with Step and empty the scene with Clear.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        private const float Epsilon = 0.001f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object target, float time)> pending = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static int frame;

        // Raised once a frame after LateUpdate (tweens advance here), and when the scene is emptied.
        public static event Action Frame;
        public static event Action Cleared;

        public static void Step(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--)
            {
                RunFrame();
            }
        }

        public static void Clear()
        {
            foreach (GameObject obj in objects)
            {
                obj.destroyed = true;
            }
            objects.Clear();
            coroutines.Clear();
            pending.Clear();
            frame = 0;
            Time.time = 0;
            Cleared?.Invoke();
        }

        private static void RunFrame()
        {
            frame++;
            Time.time = frame * FrameTime;
            MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.started && IsLive(behaviour))
                {
                    behaviour.started = true;
                    if (Call(behaviour, "Start") is IEnumerator routine)
                    {
                        behaviour.StartCoroutine(routine);
                    }
                }
            }
            // FixedUpdate runs exactly once each frame here, while Unity runs it as many times as
            // whole fixed time steps fit into the frame, which can be zero or several.
            CallAll(behaviours, "FixedUpdate");
            CallAll(behaviours, "Update");
            Resume(false);
            CallAll(behaviours, "LateUpdate");
            Frame?.Invoke();
            Resume(true);
            foreach (var destroy in pending.Where(x => x.time <= Time.time + Epsilon).ToArray())
            {
                pending.Remove(destroy);
                DestroyNow(destroy.target);
            }
        }

        private static bool IsLive(Component component)
        {
            return !component.IsDead && component.gameObject.activeInHierarchy;
        }

        private static void CallAll(MonoBehaviour[] behaviours, string methodName)
        {
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.started && IsLive(behaviour))
                {
                    Call(behaviour, methodName);
                }
            }
        }

        // Magic methods are found by name, public or not, on the type or its base types.
        internal static object Call(Component component, string methodName)
        {
            Type type = component.GetType();
            if (!methods.TryGetValue((type, methodName), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null; t = t.BaseType)
                {
                    method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(type, methodName)] = method;
            }
            try
            {
                return method?.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        // Awake runs once, when a component's object is first active in the hierarchy.
        internal static void Wake(GameObject obj)
        {
            if (!obj.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in obj.components.ToArray())
            {
                if (!component.awoken)
                {
                    component.awoken = true;
                    // Only Awake is called; OnEnable, which Unity calls right after Awake and
                    // again each time the object is activated, is never called here.
                    Call(component, "Awake");
                }
            }
            foreach (Transform child in obj.transform.children.ToArray())
            {
                Wake(child.gameObject);
            }
        }

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        private static void Advance(Coroutine coroutine)
        {
            coroutine.frame = frame;
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            object current = more ? coroutine.routine.Current : null;
            coroutine.endOfFrame = current is WaitForEndOfFrame;
            // Any yielded value other than WaitForSeconds or WaitForEndOfFrame, a Coroutine
            // included, resumes on the next frame; Unity waits for a yielded Coroutine to finish
            // first.
            coroutine.wakeAt = Time.time + (current is WaitForSeconds wait ? wait.seconds : 0);
            if (!more)
            {
                coroutines.Remove(coroutine);
            }
        }

        private static void Resume(bool endOfFrame)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutines.Contains(coroutine) || coroutine.endOfFrame != endOfFrame
                    || (!endOfFrame && (coroutine.frame == frame || coroutine.wakeAt > Time.time + Epsilon)))
                {
                    continue;
                }
                if (IsLive(coroutine.owner))
                {
                    Advance(coroutine);
                }
                else
                {
                    coroutines.Remove(coroutine);
                }
            }
        }

        #endregion

        #region Instantiate and Destroy

        internal static void Destroy(Object target, float delay)
        {
            pending.Add((target, Time.time + delay));
        }

        private static void DestroyNow(Object target)
        {
            // No OnDisable or OnDestroy is called on the destroyed behaviours here; Unity calls
            // OnDisable and OnDestroy on the behaviours of an active object it destroys.
            target.destroyed = true;
            if (target is GameObject obj)
            {
                foreach (Transform child in obj.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                obj.transform.parent?.children.Remove(obj.transform);
                objects.Remove(obj);
            }
            else if (target is Component component)
            {
                component.gameObject.components.Remove(component);
            }
        }

        // Clones the whole hierarchy, copies the fields and points references inside it at the clones.
        internal static T Clone<T>(T original, Vector3? position, Quaternion rotation = default) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component component && !(component is Transform))
                {
                    CopyFields(component, pair.Value, map);
                }
            }
            copy.transform.position = position ?? source.transform.position;
            if (position.HasValue)
            {
                copy.transform.rotation = rotation;
            }
            copy.SetActive(source.activeSelf);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { activeSelf = false };
            copy.transform.SetParent(parent);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.rotation = source.transform.rotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.components.Skip(1))
            {
                map[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType()));
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, copy.transform, map).activeSelf = child.gameObject.activeSelf;
            }
            return copy;
        }

        // Event subscribers (delegates) are not copied.
        private static void CopyFields(Component source, Object copy, Dictionary<Object, Object> map)
        {
            // Every instance field is copied, private and non-serialized ones too; Unity's
            // Instantiate copies only serialized fields and leaves the rest at their default or
            // initializer values.
            for (Type type = source.GetType(); type != typeof(MonoBehaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        field.SetValue(copy, Remap(field.GetValue(source), map));
                    }
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj && map.TryGetValue(obj, out Object mapped))
            {
                return mapped;
            }
            if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            // A List or a plain class instance is shared by the original and the clone here; Unity
            // gives the clone its own copy of serialized lists and serializable classes, with
            // references into the copied hierarchy remapped.
            return value;
        }

        #endregion
    }
}
