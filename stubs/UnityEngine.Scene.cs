// Stand-in for the Unity engine (not Unity's code): the scene tree, behaviours, coroutines and the
// player loop, written from the game's calls and doing their work for real. Nothing is drawn.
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

        // Takes effect at the end of the frame, as in Unity.
        public static void Destroy(Object obj)
        {
            PlayerLoop.toDestroy.Add(obj);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            // Only GameObjects are accepted; a component throws InvalidCastException here, while
            // Unity copies its GameObject and returns the copied component.
            var copy = ((GameObject)original).Copy(null);
            copy.transform.localPosition = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        internal Object Clone()
        {
            return (Object)MemberwiseClone();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            PlayerLoop.objects.Add(this);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// No OnEnable or OnDisable message is sent here, unlike Unity.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            Attach(component);
            (component as MonoBehaviour)?.Call("Awake");
            return component;
        }

        public static GameObject Find(string name) => PlayerLoop.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        // Copies the object with its components (fields copied as they are) and its children.
        internal GameObject Copy(Transform parent)
        {
            var copy = new GameObject(name) { activeSelf = activeSelf };
            copy.transform.SetParent(parent);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            foreach (var component in components.Skip(1))
                copy.Attach((Component)component.Clone());
            foreach (Transform child in transform)
                child.gameObject.Copy(copy.transform);
            foreach (var behaviour in copy.components.OfType<MonoBehaviour>())
                behaviour.Call("Awake");
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public Renderer renderer => GetComponent<Renderer>();

        // The old Unity 4 property: sets its GameObject active.
        public bool active
        {
            get { return gameObject.activeSelf; }
            set { gameObject.SetActive(value); }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        readonly List<Transform> children = new List<Transform>();

        internal Transform() { }

        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        public Quaternion rotation { get; set; }
        public int childCount => children.Count;

        public Vector3 position
        {
            get
            {
                if (parent == null) return localPosition;
                // Rotation is ignored; Unity's position also applies the parents' rotations.
                Vector3 origin = parent.position, scale = parent.localScale;
                return new Vector3(origin.x + scale.x * localPosition.x, origin.y + scale.y * localPosition.y, origin.z + scale.z * localPosition.z);
            }
        }

        public void SetParent(Transform value)
        {
            parent?.children.Remove(this);
            // localPosition is kept, so the world position may move; Unity's SetParent keeps the
            // world position by default.
            parent = value;
            value?.children.Add(this);
        }

        public Transform GetChild(int index) => children[index];
        public Transform FindChild(string name) => children.FirstOrDefault(c => c.name == name);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            if (coroutine.Step())
                PlayerLoop.coroutines.Add(coroutine);
            return coroutine;
        }

        public void StopAllCoroutines() => PlayerLoop.coroutines.RemoveAll(c => c.owner == this);

        // Calls a message such as Update; an exception is logged and the game goes on, as in Unity.
        internal void Call(string message)
        {
            var method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                method?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        int frame;
        float until;
        internal bool endOfFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Ready => !endOfFrame && PlayerLoop.frame > frame && Time.time >= until;

        // Runs to the next yield; false once the routine has ended.
        internal bool Step()
        {
            try
            {
                if (!routine.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
            var wait = routine.Current;
            frame = PlayerLoop.frame;
            // Any other yielded value, a nested coroutine or IEnumerator included, waits a single
            // frame here; Unity waits for the nested routine to finish.
            endOfFrame = wait is WaitForEndOfFrame;
            until = wait is WaitForSeconds ? Time.time + ((WaitForSeconds)wait).seconds : 0;
            return true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    // The host's side of the engine: one call runs one frame of 1/30 s.
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frame;

        // Unloads the scene, as loading another would.
        public static void Reset()
        {
            objects.Clear();
            toDestroy.Clear();
            coroutines.Clear();
        }

        public static void Frame()
        {
            ++frame;
            Time.time += Time.deltaTime;
            var behaviours = Behaviours();
            foreach (var behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (var behaviour in behaviours)
                behaviour.Call("Update");
            Resume(c => c.Ready);
            // One call per frame; Unity calls OnGUI once per GUI event, often more than once a
            // frame.
            foreach (var behaviour in Behaviours())
                behaviour.Call("OnGUI");
            Resume(c => c.endOfFrame);
            while (toDestroy.Count > 0)
            {
                var obj = toDestroy[0];
                toDestroy.RemoveAt(0);
                Kill(obj);
            }
            Input.EndFrame();
        }

        static List<MonoBehaviour> Behaviours() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (var coroutine in coroutines.ToList())
            {
                // Coroutines end only with a destroyed GameObject and pause while it is inactive;
                // Unity stops them when the behaviour is destroyed or its object deactivated.
                if (coroutine.owner.gameObject.destroyed)
                    coroutines.Remove(coroutine);
                else if (coroutine.owner.gameObject.activeInHierarchy && ready(coroutine) && !coroutine.Step())
                    coroutines.Remove(coroutine);
            }
        }

        static void Kill(Object obj)
        {
            if (obj.destroyed) return;
            obj.destroyed = true;
            var component = obj as Component;
            if (component != null)
            {
                component.gameObject.components.Remove(component);
                (component as MonoBehaviour)?.Call("OnDestroy");
                return;
            }
            var gameObject = (GameObject)obj;
            gameObject.transform.SetParent(null);
            foreach (Transform child in gameObject.transform)
                Kill(child.gameObject);
            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>())
                behaviour.Call("OnDestroy");
            objects.Remove(gameObject);
        }
    }
}
