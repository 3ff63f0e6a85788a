/*
 * A road of game lanes that can be flagged as the player's road. It hands its lanes to the base
 * class and passes difficulty data to each lane. It also forwards any lane's full event as its own
 * LaneFullEvent, and it can force a named vehicle to spawn in a random lane.
 */
using System;
using System.Collections.Generic;
using NeonPlay.Linq;
using UnityEngine;

namespace Game
{
    public class RoadControllerGame : RoadController
    {
        public event Action LaneFullEvent;


        [SerializeField]
        private List<GameLaneController> laneControllers;

        [SerializeField]
        private bool isPlayerRoad;
        
        

        public List<GameLaneController> LaneControllers
        {
            get { return laneControllers; }
        }

        public bool IsPlayerRoad
        {
            get { return isPlayerRoad; }
        }


        public override void Initialise(float initialSpawnVehicleRequiredWorldSpace, float minDistanceBetweenVehicles, VehiclePoolManager initialVehiclePoolManager)
        {
            base.Initialise(initialSpawnVehicleRequiredWorldSpace, minDistanceBetweenVehicles, initialVehiclePoolManager);
            
            foreach (var laneController in laneControllers)
            {
                // Every lane's full event goes through LaneFullListener, so one road event covers
                // all of its lanes.
                laneController.laneFullEvent += LaneFullListener;
            }
        }
        
        
        protected override void SetCommonLaneControllers()
        {
            // Hands the same lanes to the base class, typed as LaneController.
            commonLaneControllers = laneControllers.Cast<LaneController>().ToList();
        }

        public void SetLaneData(DataStorageMiniGameNode.MiniGameDifficulty difficultyMeta)
        {
            foreach (var laneController in laneControllers)
            {
                laneController.SetLaneData(difficultyMeta, IsPlayerRoad);
            }
        }

        private void LaneFullListener()
        {
            if (LaneFullEvent != null)
            {
                LaneFullEvent();
            }
        }


        public void ForceRandomLaneToSpawnVehicle(string forceVehicleId)
        {
            // Integer Random.Range excludes the upper bound, so any lane index from 0 to Count - 1
            // can be picked.
            var lane = UnityEngine.Random.Range(0, laneControllers.Count);
            laneControllers[lane].ForceSpawnVehicle(forceVehicleId);
        }
    }
}
