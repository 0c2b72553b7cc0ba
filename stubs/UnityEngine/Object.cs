// Stand-in for the Unity engine: Object, GameObject, Component, Transform and MonoBehaviour.
// Only the members the app calls; the lifecycle itself runs in Player.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>
        /// Clones the GameObject tree of the original at the scene's root. Serialized fields (public
        /// or [SerializeField]) are copied, and those that point inside the tree point at the clones.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
            Dictionary<Object, Object> clones = new Dictionary<Object, Object>();

            Player.loading++;
            GameObject copy = source.CloneTree(null, clones);
            foreach (KeyValuePair<Object, Object> pair in clones)
            {
                if (pair.Key is Component)
                    CopySerializedFields((Component)pair.Key, (Component)pair.Value, clones);
            }
            Player.loading--;

            if (copy.activeInHierarchy)
                Player.OnActivated(copy);
            return clones[original];
        }

        public static T FindObjectOfType<T>() where T : Component
        {
            foreach (GameObject gameObject in Player.AllObjects())
            {
                T component = gameObject.GetComponent<T>();
                if (component != null)
                    return component;
            }
            return null;
        }

        private static void CopySerializedFields(Component source, Component target, Dictionary<Object, Object> clones)
        {
            for (Type type = source.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)
                        continue;

                    object value = field.GetValue(source);
                    if (value is Object && clones.ContainsKey((Object)value))
                        value = clones[(Object)value];
                    else if (value is UI.Button.ButtonClickedEvent)
                        value = ((UI.Button.ButtonClickedEvent)value).Clone(clones);
                    // Values other than objects in the cloned tree and button events are assigned
                    // as they are, so a serialized list or array is shared by original and clone,
                    // where Unity gives the clone its own copy.
                    field.SetValue(target, value);
                }
            }
        }

        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool aIsNull = ReferenceEquals(a, null) || a.destroyed;
            bool bIsNull = ReferenceEquals(b, null) || b.destroyed;
            if (aIsNull || bIsNull)
                return aIsNull && bIsNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Compares references only, so a destroyed object does not equal null here, whereas
        /// Unity's Equals follows the same destroyed-is-null rule as ==.
        /// </summary>
        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class GameObject : Object
    {
        private bool active = true;
        internal readonly List<Component> components = new List<Component>();
        private readonly RectTransform rectTransform;

        public GameObject(string name)
        {
            this.name = name;
            // Every GameObject here carries a RectTransform, while new GameObject in Unity gets a
            // plain Transform.
            rectTransform = new RectTransform();
            rectTransform.Attach(this);
            components.Add(rectTransform);
            Player.AddRoot(this);
        }

        public Transform transform
        {
            get { return rectTransform; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value)
                return;

            bool wasActive = activeInHierarchy;
            active = value;
            Player.OnActivityChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.Attach(this);
            components.Add(component);
            if (activeInHierarchy)
                Player.OnActivated(this);
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component component in components)
            {
                if (component is T)
                    return component as T;
            }
            return null;
        }

        internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> clones)
        {
            // The clone keeps the original's name, while Unity appends (Clone) to the name of an
            // instantiated object.
            GameObject copy = new GameObject(name);
            copy.active = active;
            copy.transform.SetParent(parent);
            clones[this] = copy;
            clones[transform] = copy.transform;

            foreach (Component component in components)
            {
                if (component == transform)
                    continue;
                Component componentCopy = (Component)Activator.CreateInstance(component.GetType());
                componentCopy.Attach(copy);
                copy.components.Add(componentCopy);
                clones[component] = componentCopy;
            }

            for (int index = 0; index < transform.childCount; ++index)
                transform.GetChild(index).gameObject.CloneTree(copy.transform, clones);
            return copy;
        }
    }

    public class Component : Object
    {
        private GameObject owner;

        internal void Attach(GameObject gameObject)
        {
            owner = gameObject;
        }

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>() where T : class
        {
            return owner.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
        {
            List<T> found = new List<T>();
            Collect(owner, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject gameObject, bool includeInactive, List<T> found) where T : class
        {
            if (!includeInactive && !gameObject.activeInHierarchy)
                return;
            foreach (Component component in gameObject.components)
            {
                if (component is T)
                    found.Add(component as T);
            }
            for (int index = 0; index < gameObject.transform.childCount; ++index)
                Collect(gameObject.transform.GetChild(index).gameObject, includeInactive, found);
        }
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return parentTransform; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Moves the object under the new parent (the scene's root for null), as its last child.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            bool wasActive = gameObject.activeInHierarchy;
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            else
                Player.RemoveRoot(gameObject);

            parentTransform = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            else
                Player.AddRoot(gameObject);
            Player.OnActivityChanged(gameObject, wasActive);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool enabledCalled;
        internal bool started;

        /// <summary>
        /// Returns nothing, where Unity returns a Coroutine handle that StopCoroutine accepts.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Player.StartCoroutine(this, routine);
        }
    }
}
