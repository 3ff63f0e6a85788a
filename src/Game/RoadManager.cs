/*
 * Base manager that owns the scene's roads. SetupRoadManager first gathers road references from
 * every root object of the scene and then initialises them. During initialisation the subclass
 * fills commonRoadControllers, and each road gets the spawn spacing and minimum gap from the
 * mini-game data plus the vehicle pool. Starting traffic, toggling spawns and resetting are passed
 * to every road, and deactivation stops spawning.
 */
using Game;
using NeonPlay;
using NeonPlay.Collections.Generic;
using NeonPlay.SceneManager;
using UnityEngine;

namespace Game
{
    public abstract class RoadManager : Manager
    {
        protected NeonPlay.Collections.Generic.List<RoadController> commonRoadControllers;
        
        
        protected abstract DataManager DataManager { get; }
        
        protected abstract VehiclePoolManager VehiclePoolManager { get; }


        public void SetupRoadManager(IScene scene)
        {
            // Order matters: the references must exist before InitialiseComponents builds the road
            // list from them.
            EstablishReferences(scene.RootGameObjectList);

            InitialiseComponents();
        }
        
        public virtual void EstablishReferences(GameObject[] sceneRootGameObjects)
        {
            foreach (GameObject gameObject in sceneRootGameObjects)
            {
                EstablishChildReferences(gameObject);
            }
        }

        public virtual void InitialiseComponents()
        {
            // The road list must be built before the roads are initialised, because
            // InitialiseRoadControllers iterates it.
            SetCommonRoadControllers();
            InitialiseRoadControllers();
        }


        public virtual void InitialiseRoadControllers()
        {
            foreach (RoadController roadController in commonRoadControllers)
            {
                var dataManager = DataManager;
                // spawnVehicleRequiredWorldSpace and vehicleMinDistanceFromVehicleInFront reach
                // each lane through RoadController.Initialise as its spawn space and its minimum
                // vehicle gap.
                roadController.Initialise(dataManager.MiniGameData.spawnVehicleRequiredWorldSpace, dataManager.MiniGameData.vehicleMinDistanceFromVehicleInFront, VehiclePoolManager);
            }
        }

        public virtual void StartTraffic(bool prePopulate)
        {
            foreach (RoadController roadController in commonRoadControllers)
            {
                roadController.StartTraffic(prePopulate);
            }
        }

        public virtual void EnableSpawnVehicles(bool enable)
        {
            foreach (RoadController roadController in commonRoadControllers)
            {
                roadController.EnableSpawnVehicles(enable);
            }
        }

        protected override void OnDeactivate()
        {
            // The list is null if setup never ran, so deactivating before setup skips the spawn
            // toggle instead of failing.
            if (commonRoadControllers != null)
            {
                EnableSpawnVehicles(false);
            }

            base.OnDeactivate();
        }
        
        
        protected abstract void SetCommonRoadControllers();
        
        protected abstract void EstablishChildReferences(GameObject parentObject);


        public virtual void ResetRoads()
        {
            foreach (RoadController roadController in commonRoadControllers)
            {
                roadController.Reset();
            }
        }
    }
}
