/*
 * Base class for a road that forwards traffic commands to each of its lanes. Initialise first asks
 * the subclass to fill commonLaneControllers, then initialises each lane with the spawn spacing
 * values and the vehicle pool. The other methods iterate that list, so they need Initialise to
 * have run.
 */
using System.Collections.Generic;
using Game;
using UnityEngine;

namespace Game
{
    public abstract class RoadController : MonoBehaviour
    {
        protected List<LaneController> commonLaneControllers;
        
        
        /// <summary>
        /// Implementations must assign commonLaneControllers, which is null until then.
        /// </summary>
        protected abstract void SetCommonLaneControllers();


        /// <summary>
        /// prePopulate is passed unchanged to each lane.
        /// </summary>
        public virtual void StartTraffic(bool prePopulate)
        {
            foreach (var laneController in commonLaneControllers)
            {
                laneController.StartTraffic(prePopulate);
            }
        }
        
        public virtual void EnableSpawnVehicles(bool enable)
        {
            foreach (var laneController in commonLaneControllers)
            {
                laneController.EnableSpawnVehicles(enable);
            }
        }


        public virtual void Initialise(float initialSpawnVehicleRequiredWorldSpace, float minDistanceBetweenVehicles, VehiclePoolManager initialVehiclePoolManager)
        {
            SetCommonLaneControllers();
            
            foreach (var laneController in commonLaneControllers)
            {
                laneController.Initialise(initialSpawnVehicleRequiredWorldSpace, minDistanceBetweenVehicles, initialVehiclePoolManager);
            }
        }


        public void Reset()
        {
            foreach (var laneController in commonLaneControllers)
            {
                laneController.Reset();
            }
        }
    }
}
