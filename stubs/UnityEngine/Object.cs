// Stand-in for Unity's UnityEngine.Object, GameObject, Component, MonoBehaviour and Transform:
// only the members this project calls. Transforms are translation-only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        internal virtual bool IsDead
        {
            get { return destroyed; }
        }

        // Unity's "fake null": a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool aDead = a is null || a.IsDead;
            bool bDead = b is null || b.IsDead;
            return aDead || bDead ? aDead && bDead : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Plain reference equality, so a destroyed object does not Equals null; Unity's Equals
        /// follows the same fake-null rule as ==.
        /// </summary>
        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Engine.Clone(original, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Engine.Clone(original, position, rotation);
        }

        public static void Destroy(Object obj, float t = 0)
        {
            Engine.Destroy(obj, t);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.objects.Where(x => x.activeInHierarchy).SelectMany(x => x.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Engine.objects.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Deactivating calls no OnDisable here, unlike Unity; activating only runs Awake on
        /// components that have not had it yet.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Wake(this);
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = (T)Attach(new T());
            Engine.Wake(this);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        // Depth first, this object first, as Unity orders them.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return new T[0];
            }
            return components.OfType<T>()
                .Concat(transform.children.SelectMany(x => x.gameObject.GetComponentsInChildren<T>(includeInactive)))
                .ToArray();
        }

        /// <summary>
        /// A method that no component has is silently skipped; Unity's SendMessage with its default
        /// options logs an error when there is no receiver.
        /// </summary>
        public void SendMessage(string methodName)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component component in components.ToArray())
            {
                Engine.Call(component, methodName);
            }
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        internal override bool IsDead
        {
            get { return destroyed || gameObject.destroyed; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class MonoBehaviour : Component
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.coroutines.Remove(routine);
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get; private set; }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // Keeps the world position, as Unity's SetParent does by default.
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = worldPosition;
            Engine.Wake(gameObject);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            rotation = new Quaternion(rotation.eulerAngles + new Vector3(xAngle, yAngle, zAngle));
        }
    }
}
