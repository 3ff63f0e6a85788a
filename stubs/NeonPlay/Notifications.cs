// Framework replacement: small working stand-in of the framework's notification bus and notifications (not the real framework).
using System;
using System.Collections.Generic;

namespace NeonPlay.NotificationManagement
{
    public interface INotification
    {
    }

    public abstract class BaseNotification : INotification
    {
    }

    public interface INotificationListener
    {
    }

    public interface INotifier
    {
        void Trigger(INotification notification);
    }

    // Delivers synchronously to the callbacks registered for the notification's exact runtime type.
    public class NotificationManager : INotifier
    {
        private sealed class Subscription
        {
            public INotificationListener Listener;
            public Action<INotification> Deliver;
        }

        private readonly Dictionary<Type, List<Subscription>> subscriptions = new Dictionary<Type, List<Subscription>>();

        public void Listen<T>(INotificationListener listener, Action<T> callback) where T : INotification
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            if (!subscriptions.TryGetValue(typeof(T), out List<Subscription> list))
            {
                list = new List<Subscription>();
                subscriptions.Add(typeof(T), list);
            }
            list.Add(new Subscription { Listener = listener, Deliver = notification => callback((T)notification) });
        }

        public void StopListener<T>(INotificationListener listener) where T : INotification
        {
            if (subscriptions.TryGetValue(typeof(T), out List<Subscription> list))
            {
                list.RemoveAll(subscription => subscription.Listener == listener);
            }
        }

        public void StopAllListeners(INotificationListener listener)
        {
            foreach (List<Subscription> list in subscriptions.Values)
            {
                list.RemoveAll(subscription => subscription.Listener == listener);
            }
        }

        public void Trigger(INotification notification)
        {
            if (notification == null)
            {
                throw new ArgumentNullException(nameof(notification));
            }
            if (subscriptions.TryGetValue(notification.GetType(), out List<Subscription> list))
            {
                // A copy, so a callback may start or stop listening while this one is delivered.
                foreach (Subscription subscription in list.ToArray())
                {
                    subscription.Deliver(notification);
                }
            }
        }
    }

    public class NotificationFirstTouchBegun : BaseNotification
    {
    }

    public class NotificationSingleTouchAndLift : BaseNotification
    {
    }

    public class NotificationAssetSceneLoaded : BaseNotification
    {
        public Manager.IScene loadedScene;
    }

    public class NotificationLoadSceneAssetsComplete : BaseNotification
    {
    }
}
