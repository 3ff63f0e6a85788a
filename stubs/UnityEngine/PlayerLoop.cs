// Engine stand-in: plain replacement of the engine's frame loop and message delivery (not the real engine).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Host entry: RunFrame runs one frame; ResetWorld empties the world so a new one can be built.
    public static class PlayerLoop
    {
        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Rigidbody> rigidbodies = new List<Rigidbody>();
        internal static readonly List<ParticleSystem> particleSystems = new List<ParticleSystem>();
        internal static readonly List<AudioSource> audioSources = new List<AudioSource>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> messageMethods = new Dictionary<(Type, string), MethodInfo>();
        private static double frameClock;
        private static double fixedClock;
        private static double accumulator;
        private static bool anyDestroyed;

        // Game time in double precision: the fixed step's time during fixed steps, else the frame's.
        internal static double Clock { get; private set; }

        // Fixed steps (FixedUpdate, then physics and its contact messages), Start, Update,
        // particles and audio, coroutines, pending destroys, then the pointer's down/up edges are
        // cleared.
        public static void RunFrame(float deltaTime)
        {
            Time.frameCount++;
            StartPending();

            accumulator += deltaTime;
            while (accumulator >= Time.fixedDeltaTime - 1e-7)
            {
                float step = Time.fixedDeltaTime;
                accumulator -= step;
                fixedClock += step;
                SetTime(fixedClock, step);
                foreach (MonoBehaviour behaviour in behaviours.ToArray())
                {
                    if (behaviour.hasStarted && behaviour.IsLive)
                    {
                        Send(behaviour, "FixedUpdate");
                    }
                }
                Physics.Step(step);
            }

            frameClock += deltaTime;
            SetTime(frameClock, deltaTime);
            StartPending();
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.hasStarted && behaviour.IsLive)
                {
                    Send(behaviour, "Update");
                }
            }
            foreach (ParticleSystem system in particleSystems.ToArray())
            {
                system.Advance(deltaTime);
            }
            foreach (AudioSource source in audioSources.ToArray())
            {
                source.Advance();
            }
            // This loop sends no LateUpdate. Unity calls LateUpdate after Update each frame.
            ResumeCoroutines();
            DestroyPending();
            Input.ClearEdges();
        }

        public static void ResetWorld()
        {
            foreach (GameObject gameObject in gameObjects)
            {
                MarkDestroyed(gameObject);
            }
            gameObjects.Clear();
            behaviours.Clear();
            colliders.Clear();
            rigidbodies.Clear();
            particleSystems.Clear();
            audioSources.Clear();
            cameras.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            Resources.Clear();
            Physics.Reset();
            AudioListener.Clear();
            Input.Reset();
            Time.Reset();
            Random.InitState(Random.DefaultSeed);
            frameClock = fixedClock = accumulator = 0.0;
            Clock = 0.0;
        }

        private static void SetTime(double clock, float deltaTime)
        {
            Clock = clock;
            Time.time = (float)clock;
            Time.deltaTime = deltaTime;
        }

        internal static void Register(GameObject gameObject)
        {
            gameObjects.Add(gameObject);
        }

        internal static void Register(Component component)
        {
            switch (component)
            {
                case MonoBehaviour behaviour:
                    behaviours.Add(behaviour);
                    break;
                case Collider collider:
                    colliders.Add(collider);
                    break;
                case Rigidbody body:
                    rigidbodies.Add(body);
                    break;
                case ParticleSystem system:
                    particleSystems.Add(system);
                    break;
                case AudioSource source:
                    audioSources.Add(source);
                    break;
                case Camera camera:
                    cameras.Add(camera);
                    break;
            }
        }

        // Parentless, living, non-asset objects not kept across loads, in creation order.
        internal static GameObject[] SceneRoots()
        {
            return gameObjects.FindAll(gameObject => !gameObject.isDestroyed && !gameObject.isAsset && !gameObject.keptAcrossLoads
                && gameObject.transform.parentTransform is null).ToArray();
        }

        private static void StartPending()
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.hasStarted && behaviour.IsLive)
                {
                    behaviour.hasStarted = true;
                    Send(behaviour, "Start");
                }
            }
        }

        // Awake once, then OnEnable when the component is an enabled Behaviour, while its object is live.
        internal static void Activate(Component component)
        {
            if (component.isDestroyed || !component.owner.IsLive)
            {
                return;
            }
            if (!component.hasAwoken)
            {
                component.hasAwoken = true;
                Send(component, "Awake");
            }
            if (component is Behaviour behaviour && behaviour.IsLive && !behaviour.enableNotified)
            {
                behaviour.enableNotified = true;
                Send(behaviour, "OnEnable");
            }
        }

        // Called after activeSelf or the parent of an object changed.
        internal static void ActivityChanged(GameObject gameObject, bool wasActive)
        {
            bool isActive = gameObject.activeInHierarchy;
            if (isActive == wasActive || gameObject.isAsset || gameObject.isDestroyed)
            {
                return;
            }
            List<GameObject> subtree = gameObject.Subtree();
            foreach (GameObject member in subtree)
            {
                foreach (Component component in member.componentList.ToArray())
                {
                    if (isActive)
                    {
                        Activate(component);
                    }
                    else if (component is Behaviour behaviour)
                    {
                        // Deactivation sends no OnDisable. Unity sends it to each enabled script
                        // in the subtree.
                        behaviour.enableNotified = false;
                        (behaviour as MonoBehaviour)?.StopAllCoroutines();
                    }
                }
            }
        }

        // Sends to every live script on the object.
        internal static void SendToObject(GameObject gameObject, string message, object argument)
        {
            foreach (Component component in gameObject.componentList.ToArray())
            {
                // Disabled scripts are skipped. Unity delivers collision and trigger messages to
                // disabled MonoBehaviours as well.
                if (component is MonoBehaviour && component.IsLive)
                {
                    Send(component, message, argument);
                }
            }
        }

        // Invokes the most-derived declaration of the message, private ones in base classes included.
        // Exceptions from game code pass through unwrapped.
        internal static void Send(Component target, string message, params object[] arguments)
        {
            MethodInfo method = FindMessage(target.GetType(), message, arguments.Length);
            method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }

        private static MethodInfo FindMessage(Type type, string message, int parameterCount)
        {
            if (messageMethods.TryGetValue((type, message), out MethodInfo found))
            {
                return found;
            }
            for (Type current = type; current != null && found == null; current = current.BaseType)
            {
                foreach (MethodInfo method in current.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // The parameter count must equal the argument count, so a parameterless
                    // OnCollisionEnter() is never called here. Unity also accepts OnCollisionEnter
                    // declared without its argument.
                    if (method.Name == message && !method.ContainsGenericParameters && method.GetParameters().Length == parameterCount)
                    {
                        found = method;
                        break;
                    }
                }
            }
            messageMethods[(type, message)] = found;
            return found;
        }

        internal static void AddCoroutine(Coroutine coroutine)
        {
            coroutines.Add(coroutine);
        }

        private static void ResumeCoroutines()
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.finished && coroutine.IsDue)
                {
                    coroutine.Step();
                }
            }
            coroutines.RemoveAll(coroutine => coroutine.finished);
        }

        internal static void QueueDestroy(Object target)
        {
            pendingDestroys.Add(target);
        }

        private static void DestroyPending()
        {
            while (pendingDestroys.Count > 0)
            {
                Object[] batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object target in batch)
                {
                    DestroyNow(target);
                }
            }
            if (anyDestroyed)
            {
                anyDestroyed = false;
                gameObjects.RemoveAll(gameObject => gameObject.isDestroyed);
                behaviours.RemoveAll(component => component.isDestroyed);
                colliders.RemoveAll(component => component.isDestroyed);
                rigidbodies.RemoveAll(component => component.isDestroyed);
                particleSystems.RemoveAll(component => component.isDestroyed);
                audioSources.RemoveAll(component => component.isDestroyed);
                cameras.RemoveAll(component => component.isDestroyed);
            }
        }

        private static void DestroyNow(Object target)
        {
            if (target.isDestroyed)
            {
                return;
            }
            anyDestroyed = true;
            switch (target)
            {
                case GameObject gameObject:
                    Transform transform = gameObject.transform;
                    transform.parentTransform?.childList.Remove(transform);
                    transform.parentTransform = null;
                    MarkDestroyed(gameObject);
                    break;
                case Transform:
                    throw new InvalidOperationException($"Cannot destroy the Transform of '{target.name}'; destroy its GameObject instead.");
                case Component component:
                    component.owner.componentList.Remove(component);
                    MarkDestroyed(component);
                    break;
                default:
                    target.isDestroyed = true;
                    break;
            }
        }

        private static void MarkDestroyed(GameObject gameObject)
        {
            foreach (GameObject member in gameObject.Subtree())
            {
                member.isDestroyed = true;
                foreach (Component component in member.componentList)
                {
                    MarkDestroyed(component);
                }
            }
        }

        private static void MarkDestroyed(Component component)
        {
            // Destroying sends neither OnDisable nor OnDestroy. Unity calls both.
            component.isDestroyed = true;
            if (component is Behaviour behaviour)
            {
                behaviour.enableNotified = false;
                (behaviour as MonoBehaviour)?.StopAllCoroutines();
            }
        }
    }
}
