// Framework replacement: small working stand-in of the framework's core (managers, managed behaviours, initialiser; not the real framework).
using System;
using System.Collections.Generic;
using NeonPlay.AssetManagement;
using NeonPlay.Execution;
using NeonPlay.NotificationManagement;
using UnityEngine;

namespace NeonPlay
{
    public class UnityBehaviour : MonoBehaviour
    {
        public virtual void Awake()
        {
        }
    }

    // Lets a Manager keep and release its behaviours whatever their manager type argument.
    internal interface IManagedBehaviour : INotificationListener
    {
        Manager OwnerManager { get; }

        UpdateState OnUpdate();

        void OnShutdown();
    }

    public class Manager : UnityBehaviour, INotificationListener
    {
        public interface IScene
        {
            GameObject[] RootGameObjectList { get; }
        }

        private readonly List<IManagedBehaviour> updatingBehaviours = new List<IManagedBehaviour>();

        public Initialiser Initialiser { get; internal set; }

        internal void Initialise() => OnInitialise();

        internal void Deactivate() => OnDeactivate();

        protected virtual void OnInitialise()
        {
        }

        public virtual void OnAssetSceneLoaded(IScene scene, AssetManager.IHandle parentHandle)
        {
        }

        public virtual void OnLoadSceneAssets(AssetManager.IHandle parentHandle)
        {
        }

        // Released on quit: the manager stops hearing notifications and stops updating its behaviours.
        protected virtual void OnDeactivate()
        {
            Initialiser.NotificationManager.StopAllListeners(this);
            enabled = false;
        }

        protected void Listen<T>(INotificationListener listener, Action<T> callback) where T : INotification
            => Initialiser.NotificationManager.Listen(listener, callback);

        protected void Listen<T>(Action<T> callback) where T : INotification
            => Initialiser.NotificationManager.Listen(this, callback);

        protected void StopListener<T>() where T : INotification
            => Initialiser.NotificationManager.StopListener<T>(this);

        protected void Trigger(INotification notification) => Initialiser.NotificationManager.Trigger(notification);

        protected void RegisterManagedBehaviour<TManager, TBehaviour>(TBehaviour behaviour)
            where TManager : Manager
            where TBehaviour : ManagedBehaviour<TManager>
        {
            TManager owner = (TManager)this;
            behaviour.Manager = owner;
            behaviour.OnInitialise(owner);
        }

        public void ReleaseManagedObject(UnityBehaviour managedObject)
        {
            IManagedBehaviour behaviour = (IManagedBehaviour)managedObject;
            Manager owner = behaviour.OwnerManager ?? this;
            owner.updatingBehaviours.Remove(behaviour);
            Initialiser.NotificationManager.StopAllListeners(behaviour);
            behaviour.OnShutdown();
        }

        internal void StartUpdating(IManagedBehaviour behaviour)
        {
            if (!updatingBehaviours.Contains(behaviour))
            {
                updatingBehaviours.Add(behaviour);
            }
        }

        internal void StopUpdating(IManagedBehaviour behaviour) => updatingBehaviours.Remove(behaviour);

        // The engine calls this only while the manager is enabled (TimingManager and TouchManager declare their own).
        private void Update()
        {
            foreach (IManagedBehaviour behaviour in updatingBehaviours.ToArray())
            {
                if ((UnityEngine.Object)behaviour == null)
                {
                    updatingBehaviours.Remove(behaviour);
                }
                else if (updatingBehaviours.Contains(behaviour))
                {
                    behaviour.OnUpdate();
                }
            }
        }
    }

    public class ManagedBehaviour<TManager> : UnityBehaviour, INotificationListener, INotifier, IManagedBehaviour
        where TManager : NeonPlay.Manager
    {
        public TManager Manager { get; internal set; }

        protected Initialiser Initialiser => Manager.Initialiser;

        NeonPlay.Manager IManagedBehaviour.OwnerManager => Manager;

        private NotificationManager Notifications => Manager.Initialiser.NotificationManager;

        public virtual void OnInitialise(TManager ownerManager)
        {
        }

        // After release the behaviour is no longer managed.
        public virtual void OnShutdown()
        {
            Manager = null;
        }

        public virtual UpdateState OnUpdate() => UpdateState.Updating;

        protected void RegisterForUpdate(UpdateType updateType) => Manager.StartUpdating(this);

        protected void UnregisterForUpdate(UpdateType updateType) => Manager.StopUpdating(this);

        protected void Listen<T>(INotificationListener listener, Action<T> callback) where T : INotification
            => Notifications.Listen(listener, callback);

        protected void Listen<T>(Action<T> callback) where T : INotification => Notifications.Listen(this, callback);

        protected void StopListener<T>(INotificationListener listener) where T : INotification
            => Notifications.StopListener<T>(listener);

        public void Trigger(INotification notification) => Notifications.Trigger(notification);
    }

    public class Initialiser
    {
        private readonly List<Manager> managers = new List<Manager>();

        public NotificationManager NotificationManager { get; } = new NotificationManager();

        internal Manager[] AcquiredManagers => managers.ToArray();

        public T AcquireManager<T>() where T : Manager
        {
            foreach (Manager existing in managers)
            {
                if (existing.GetType() == typeof(T))
                {
                    return (T)existing;
                }
            }

            // Built inactive so the Initialiser is set before Awake; stored before OnInitialise,
            // because managers acquire each other from there.
            GameObject holder = new GameObject(typeof(T).Name);
            UnityEngine.Object.DontDestroyOnLoad(holder);
            holder.SetActive(false);
            T manager = holder.AddComponent<T>();
            manager.Initialiser = this;
            managers.Add(manager);
            holder.SetActive(true);
            manager.Initialise();
            return manager;
        }

        public T GetManager<T>() where T : Manager
        {
            foreach (Manager manager in managers)
            {
                if (manager.GetType() == typeof(T))
                {
                    return (T)manager;
                }
            }
            foreach (Manager manager in managers)
            {
                if (manager is T match)
                {
                    return match;
                }
            }
            return null;
        }

        public void ReleaseManagers()
        {
            for (int i = managers.Count - 1; i >= 0; i--)
            {
                managers[i].Deactivate();
            }
        }
    }

    public class TouchManager : Manager
    {
        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                Trigger(new NotificationFirstTouchBegun());
            }
            if (Input.GetMouseButtonUp(0))
            {
                Trigger(new NotificationSingleTouchAndLift());
            }
        }
    }

    public static class UiConfiguration
    {
        public static string ContinueDescriptionParameter { get; set; }
    }

    public static class RuntimeConfiguration
    {
        public enum BannerSetting
        {
            Enabled,
            Disabled
        }

        public static BannerSetting gameBannerSetting = BannerSetting.Enabled;
    }
}

namespace NeonPlay.Execution
{
    public enum UpdateType
    {
        Update
    }

    public enum UpdateState
    {
        Updating
    }
}
