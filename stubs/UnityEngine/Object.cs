// Engine stand-in: plain replacement of the engine's objects, components and coroutines (not the real engine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class Object
    {
        private static int nextInstanceId;
        private readonly int instanceId = ++nextInstanceId;
        private string objectName = string.Empty;

        internal bool isDestroyed;

        public string name
        {
            get => NameValue;
            set => NameValue = value;
        }

        internal virtual string NameValue
        {
            get => objectName;
            set => objectName = value;
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        // Destroyed objects compare equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.isDestroyed;
            bool bNull = b is null || b.isDestroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Plain reference identity, so a destroyed object's Equals(null) is false here. Unity's
        /// Equals follows the same rule as ==, where a destroyed object counts as null.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => instanceId;

        // Deferred to the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj is not null)
            {
                PlayerLoop.QueueDestroy(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // Any object is marked, root or child. Unity keeps only root objects across loads this
            // way and warns for a child.
            GameObject gameObject = target as GameObject ?? (target as Component)?.gameObject;
            if (gameObject is not null)
            {
                gameObject.keptAcrossLoads = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloning.Clone(original, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloning.Clone(original, position, rotation);
        }
    }

    public sealed class GameObject : Object
    {
        private bool activeSelfValue = true;
        internal readonly List<Component> componentList = new List<Component>();
        internal bool isAsset;
        internal bool keptAcrossLoads;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.owner = this;
            componentList.Add(transform);
            PlayerLoop.Register(this);
        }

        public Transform transform { get; }
        /// <summary>
        /// Any string is accepted here. Unity throws when the tag is not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is accepted here. Unity only allows layers 0 to 31, which Raycast's 1 &lt;&lt;
        /// layer mask test relies on.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parentTransform;
                return activeSelfValue && (parent is null || parent.gameObject.activeInHierarchy);
            }
        }

        internal bool IsLive => !isDestroyed && !isAsset && activeInHierarchy;

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            PlayerLoop.ActivityChanged(this, wasActive);
        }

        // Used while cloning, before any component could receive a message.
        internal void SetActiveQuietly(bool value)
        {
            activeSelfValue = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.owner = this;
            Cloning.FillEmptyCollections(component);
            componentList.Add(component);
            PlayerLoop.Register(component);
            if (IsLive)
            {
                PlayerLoop.Activate(component);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in componentList)
            {
                if (component is T match)
                {
                    return match;
                }
            }
            return default;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found, true);
            return found.Count > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found, false);
            return found.ToArray();
        }

        // Depth first, the object itself first; inactive objects only when asked for.
        private static bool Collect<T>(GameObject gameObject, bool includeInactive, List<T> found, bool firstOnly)
        {
            if (!includeInactive && !gameObject.activeInHierarchy)
            {
                return false;
            }
            foreach (Component component in gameObject.componentList)
            {
                if (component is T match)
                {
                    found.Add(match);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in gameObject.transform.childList)
            {
                if (Collect(child.gameObject, includeInactive, found, firstOnly))
                {
                    return true;
                }
            }
            return false;
        }

        // This object and all its descendants, depth first.
        internal List<GameObject> Subtree()
        {
            List<GameObject> result = new List<GameObject>();
            AddSubtree(this, result);
            return result;
        }

        private static void AddSubtree(GameObject gameObject, List<GameObject> result)
        {
            result.Add(gameObject);
            foreach (Transform child in gameObject.transform.childList)
            {
                AddSubtree(child.gameObject, result);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        internal bool hasAwoken;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;

        internal override string NameValue
        {
            get => owner.name;
            set => owner.name = value;
        }

        internal virtual bool IsLive => !isDestroyed && owner.IsLive;

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool enabledValue = true;
        internal bool enableNotified;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                // Disabling only clears the flag and sends no OnDisable. Unity calls OnDisable at
                // this point.
                if (!value)
                {
                    enableNotified = false;
                }
                else if (hasAwoken && IsLive && !enableNotified)
                {
                    enableNotified = true;
                    PlayerLoop.Send(this, "OnEnable");
                }
            }
        }

        internal override bool IsLive => base.IsLive && enabledValue;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool hasStarted;
        internal readonly List<Coroutine> runningCoroutines = new List<Coroutine>();

        // Runs to the first yield at once; the rest is resumed by the frame loop.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Console.Error.WriteLine($"Coroutine couldn't be started because the game object '{name}' is inactive.");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            runningCoroutines.Add(coroutine);
            PlayerLoop.AddCoroutine(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in runningCoroutines)
            {
                coroutine.finished = true;
            }
            runningCoroutines.Clear();
        }
    }

    public sealed class Coroutine
    {
        private readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        private int resumeFrame;
        private double resumeTime;
        internal bool finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool IsDue => Time.frameCount >= resumeFrame && PlayerLoop.Clock >= resumeTime;

        internal void Step()
        {
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch
            {
                Finish();
                throw;
            }
            if (!more)
            {
                Finish();
                return;
            }
            resumeFrame = Time.frameCount + 1;
            // Every yielded value other than WaitForSeconds waits just one frame, including a
            // nested Coroutine or IEnumerator. Unity waits for a yielded coroutine to finish.
            resumeTime = routine.Current is WaitForSeconds wait ? PlayerLoop.Clock + wait.seconds : PlayerLoop.Clock;
        }

        private void Finish()
        {
            finished = true;
            owner.runningCoroutines.Remove(this);
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
