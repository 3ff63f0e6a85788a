using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using Game;
using NeonPlay;
using NeonPlay.NotificationManagement;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the game the way the example does, in a fresh world with player prefs in a folder of
    /// its own, and drives it from the tests.
    /// </summary>
    public static class World
    {
        public static string NewPrefsFolder()
        {
            return Path.Combine(Path.GetTempPath(), "junction-tests", Guid.NewGuid().ToString("N"));
        }

        public static Session Start(bool firstSession = false, bool lowMemoryAndroid = false, string prefsFolder = null)
        {
            PlayerLoop.ResetWorld();
            Application.persistentDataPath = prefsFolder ?? NewPrefsFolder();
            if (!firstSession)
                PlayerPrefs.SetInt("FirstSessionKey", 0);
            Application.platform = lowMemoryAndroid ? RuntimePlatform.Android : RuntimePlatform.LinuxPlayer;
            SystemInfo.systemMemorySize = lowMemoryAndroid ? 1024 : 8192;
            RuntimeConfiguration.gameBannerSetting = RuntimeConfiguration.BannerSetting.Enabled;
            return new Session();
        }

        /// <summary>
        /// Plays a round with no cross traffic, so player cars can pass without a crash.
        /// </summary>
        public static Session StartQuietRound(bool firstSession = false)
        {
            Session session = Start(firstSession);
            session.Play();
            session.Scene.CrossingRoad.EnableSpawnVehicles(false);
            return session;
        }

        public static bool WaitUntil(this Session session, Func<bool> condition, float maxSeconds)
        {
            for (float waited = 0; waited < maxSeconds; waited += Session.FrameTime)
            {
                if (condition())
                    return true;
                session.RunFrame();
            }
            return condition();
        }

        public static List<T> Record<T>(this Session session, Action<T> onNotification = null) where T : INotification
        {
            var seen = new List<T>();
            session.Initialiser.NotificationManager.Listen<T>(new Listener(), notification =>
            {
                seen.Add(notification);
                onNotification?.Invoke(notification);
            });
            return seen;
        }

        public static void Trigger(this Session session, INotification notification)
        {
            session.Initialiser.NotificationManager.Trigger(notification);
        }

        public static List<VehicleMiniGame> Cars(this Session session, bool playerLane)
        {
            return session.Vehicles.Where(v => v.IsVehicleActive && v.IsInPlayerLane == playerLane).ToList();
        }

        public static List<VehicleMiniGame> Lane(this Session session, int laneId)
        {
            return session.Cars(true).Where(v => v.LaneId == laneId)
                .OrderByDescending(v => v.DriveMiniGame.VehicleFrontPosition).ToList();
        }

        /// <summary>
        /// A van broken down in the middle of the junction, on the crossing road.
        /// </summary>
        public static VehicleMiniGame StallVanInJunction(this Session session)
        {
            var van = (VehicleMiniGame)session.Gameplay.VehiclePoolManager.GetVehicle("van");
            session.Scene.CrossingRoad.LaneControllers[0].SpawnVehicle(van, 1.5f);
            van.DriveMiniGame.SetFractionAlongRoute(0.5f);
            van.EndDrive();
            return van;
        }

        /// <summary>
        /// Ends the round as the first collision of a car does, and waits for the continue screen.
        /// </summary>
        public static void EndRound(this Session session)
        {
            session.Trigger(new NotificationVehicleCollision(session.Vehicles.First()));
            session.Wait(1.2f);
        }

        public static T Find<T>(this Component root, string namePrefix) where T : Component
        {
            return root.GetComponentsInChildren<T>(true).FirstOrDefault(c => c.gameObject.name.StartsWith(namePrefix));
        }

        private class Listener : INotificationListener
        {
        }
    }
}
