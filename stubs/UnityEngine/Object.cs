// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform): what the game's scripts call, driven by the Engine class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            return a ? ReferenceEquals(a, b) : !b;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public override bool Equals(object o)
        {
            return ReferenceEquals(this, o);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            int first = Engine.objects.Count;
            // The cast makes this stub throw InvalidCastException for anything but a GameObject.
            // Unity also accepts a component, clones its GameObject and returns the copy of that
            // component.
            GameObject clone = Engine.Clone((GameObject)original, null);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Engine.WakeFrom(first);
            return clone;
        }

        public static void DestroyImmediate(Object obj)
        {
            // As in Instantiate, only a GameObject is accepted here. Unity's DestroyImmediate can
            // also remove a single component.
            Engine.Destroy((GameObject)obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.persistent = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            return Engine.Live().SelectMany(go => go.components).FirstOrDefault(c => type.IsInstanceOfType(c));
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool persistent, prefab;
        private bool active = true;

        public string tag = "Untagged";
        public readonly Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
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
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy)
            {
                Engine.ActiveChanged(this, value);
            }
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy && !prefab && !Engine.building)
            {
                Engine.Wake(c);
            }
            return c;
        }

        public void SendMessage(string methodName, object value = null)
        {
            object[] args = value == null ? new object[0] : new[] { value };
            if (!components.ToList().Aggregate(false, (sent, c) => Engine.Send(c, methodName, args) | sent))
            {
                Debug.Log("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            return Engine.Live().FirstOrDefault(go => go.name == name);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.Live().FirstOrDefault(go => go.tag == tag);
        }
    }

    public class Component : Object
    {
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

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Rigidbody rigidbody
        {
            get { return GetComponent<Rigidbody>(); }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            if (gameObject.activeInHierarchy)
            {
                found.AddRange(gameObject.components.OfType<T>());
                foreach (Transform child in transform)
                {
                    found.AddRange(child.GetComponentsInChildren<T>());
                }
            }
            return found.ToArray();
        }
    }

    public class Behaviour : Component
    {
        internal bool awoken, started;
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    if (awoken && gameObject.activeInHierarchy)
                    {
                        Engine.Send(this, value ? "OnEnable" : "OnDisable");
                    }
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.StartRoutine(this, routine, 0f);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.StartRoutine(this, Engine.Delayed(this, methodName), time);
        }
    }

    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return _parent; }
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                Vector3 s = lossyScale;
                if (_parent != null)
                {
                    _parent.children.Remove(this);
                }
                _parent = value;
                if (value != null)
                {
                    value.children.Add(this);
                }
                position = p;
                rotation = r;
                localScale = value == null ? s : Vector3.Scale(s, value.lossyScale.Inverse());
            }
        }

        public Vector3 lossyScale
        {
            get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition); }
            set { localPosition = _parent == null ? value : Vector3.Scale(_parent.lossyScale.Inverse(), Quaternion.Inverse(_parent.rotation) * (value - _parent.position)); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get { return new Matrix4x4(rotation, lossyScale); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform FindChild(string name)
        {
            // This stub only matches the name against direct children. Unity's Transform.Find and
            // FindChild also accept a slash-separated path down the hierarchy.
            return children.FirstOrDefault(c => c.name == name);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class HideInInspector : Attribute
    {
    }

    public class ExecuteInEditMode : Attribute
    {
    }

    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }
}
