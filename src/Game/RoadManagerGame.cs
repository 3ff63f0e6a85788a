/*
 * Game version of the road manager. It finds every RoadControllerGame under the scene roots and
 * sets their lane data for the current difficulty before the base class initialises them.
 * Lane-full events from player roads become a NotificationLaneFull broadcast. Listening is
 * switched on by InitialiseComponents, StartTraffic and EnableSpawnVehicles(true), and switched
 * off by EstablishReferences, DisablePlayerRoad and EnableSpawnVehicles(false).
 */
using System.Collections.Generic;
using Game;
using NeonPlay;
using NeonPlay.Linq;
using UnityEngine;

namespace Game
{
    public class RoadManagerGame : RoadManager
    {
        protected override DataManager DataManager
        {
            get { return Initialiser.GetManager<DataManager>(); }
        }

        protected override VehiclePoolManager VehiclePoolManager
        {
            get { return Initialiser.GetManager<VehiclePoolManagerGame>(); }
        }

        private GameplayManager GameplayManager
        {
            get { return Initialiser.GetManager<GameplayManager>(); }
        }
        
        
        [SerializeField]
        private List<RoadControllerGame> roadControllers;

        /// <summary>
        /// Records whether LaneFullListener is currently attached to the player roads, so repeated
        /// calls do not add or remove it twice.
        /// </summary>
        private bool isListeningToLaneFullEvents;


        
        public override void InitialiseComponents()
        {
            base.InitialiseComponents();
            // Attaches the listener only after the base class has built and initialised the roads.
            ListenToLaneFullEvents(true);
        }

        protected override void SetCommonRoadControllers()
        {
            commonRoadControllers = roadControllers.Cast<RoadController>().ToList();
        }
        
        public override void EstablishReferences(GameObject[] sceneRootGameObjects)
        {
            // Cleared before each scan, so repeated setup does not duplicate roads. The old roads
            // lose the lane-full listener; InitialiseComponents gives it to the new ones.
            ListenToLaneFullEvents(false);
            roadControllers = new List<RoadControllerGame>();
            
            base.EstablishReferences(sceneRootGameObjects);
        }

        protected override void EstablishChildReferences(GameObject parentObject)
        {
            // The local array shadows the field, and the true argument also collects roads on
            // inactive objects.
            var roadControllers = parentObject.GetComponentsInChildren<RoadControllerGame>(true);
            foreach (RoadControllerGame roadController in roadControllers)
            {
                this.roadControllers.Add(roadController);
            }
        }
        
        public void DisablePlayerRoad()
        {
            foreach (RoadControllerGame roadControllerGame in roadControllers)
            {
                if (roadControllerGame.IsPlayerRoad)
                {
                    roadControllerGame.EnableSpawnVehicles(false);
                }
            }
            
            // Only player roads stop spawning and other roads keep their traffic, but lane-full
            // notifications stop until listening is switched on again.
            ListenToLaneFullEvents(false);
        }

        public override void StartTraffic(bool prePopulate)
        {
            base.StartTraffic(prePopulate);
            
            ListenToLaneFullEvents(true);
        }

        private void ListenToLaneFullEvents(bool listen)
        {
            // This guard makes the call idempotent: asking for the current state does nothing.
            if (isListeningToLaneFullEvents == listen)
            {
                return;
            }
            
            foreach (RoadControllerGame roadControllerGame in roadControllers)
            {
                // Only player roads report lane-full; other roads are never subscribed.
                if (roadControllerGame.IsPlayerRoad)
                {
                    if (listen)
                    {
                        roadControllerGame.LaneFullEvent += LaneFullListener;
                    }
                    else
                    {
                        roadControllerGame.LaneFullEvent -= LaneFullListener;
                    }
                }
            }
            
            isListeningToLaneFullEvents = listen;
        }

        public override void EnableSpawnVehicles(bool enable)
        {
            base.EnableSpawnVehicles(enable);

            // Keeps the lane-full listener in step with spawning on all roads.
            ListenToLaneFullEvents(enable);
        }

        public override void InitialiseRoadControllers()
        {
            // CurrentDifficultyLevel is used as an index into miniGameDifficultyLevels, so it must
            // lie within that collection.
            var difficultyMeta = DataManager.MiniGameData.miniGameDifficultyLevels[GameplayManager.CurrentDifficultyLevel];
            foreach (RoadControllerGame roadController in roadControllers)
            {
                roadController.SetLaneData(difficultyMeta);
            }

            // Lane data is set first so it is already in place when the lanes are initialised.
            base.InitialiseRoadControllers();
        }

        public void LaneFullListener()
        {
            Trigger(new NotificationLaneFull());
        }

        public RoadControllerGame PlayerRoadController
        {
            get
            {
                // Returns the first road flagged as the player's, or null if there is none.
                foreach (RoadControllerGame roadController in roadControllers)
                {
                    if (roadController.IsPlayerRoad)
                    {
                        return roadController;
                    }
                }

                return null;
            }
        }
    }
}
