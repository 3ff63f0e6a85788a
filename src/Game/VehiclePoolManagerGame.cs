/*
 * Mini-game version of the vehicle pool, with a fixed template asset, high-detail LOD and a cap of
 * 200 vehicles. CacheVehicles divides the cap between ids by weight share and creates the vehicles
 * inactive. It then runs OnSetupVehicleMiniGame and Setup on each vehicle with tuning from
 * DataManager before creating its model. A relaxed-rules mode flags every cached vehicle and
 * re-flags each vehicle handed out by GetRandomVehicle until ResetPool clears it.
 */
using UnityEngine;
using NeonPlay;
using System;
using NeonPlay.Collections.Generic;
using NeonPlay.AssetManagement;

namespace Game
{
    public class VehiclePoolManagerGame : VehiclePoolManager
    {
        /// <summary>
        /// Set by ApplyOutsideOfNormalGameRulesToSpawnedVehicles and cleared by ResetPool after the
        /// base class has reset every vehicle's own flags.
        /// </summary>
        private bool applyOutsideOfNormalGameRulesToSpawnedVehicles = false;

        /// <summary>
        /// Invoked for each cached vehicle just before its Setup call.
        /// </summary>
        public Action<VehicleMiniGame> OnSetupVehicleMiniGame;

        private Vehicle cachedCashVanVehicle;

        private bool useLowDetailVehicles = false;

        protected override string VehicleAssetName
        {
            get
            {
                return "MiniGameVehicle";
            }
        }

        public override AssetManager AssetManager
        {
            get
            {
                return Initialiser.GetManager<AssetManager>();
            }
        }

        protected override VehicleLodLevel LodLevel
        {
            get
            {
                return VehicleLodLevel.high;
            }
        }

        protected override int MaxVehiclesInCache
        {
            get
            {
                return 200;
            }
        }

        private GameplayManager GameplayManager
        {
            get
            {
                return Initialiser.GetManager<GameplayManager>();
            }
        }

        /// <summary>
        /// Applies all three relaxed rules to every cached vehicle. Later, GetRandomVehicle
        /// re-applies two of them to each vehicle it returns.
        /// </summary>
        public virtual void ApplyOutsideOfNormalGameRulesToSpawnedVehicles()
        {
            applyOutsideOfNormalGameRulesToSpawnedVehicles = true;

            foreach(string key in cachedVehicles.Keys)
            {
                foreach (Vehicle cachedVehicle in cachedVehicles[key])
                {
                    VehicleMiniGame vehicle = cachedVehicle as VehicleMiniGame;
                    vehicle.DontTriggerPassedJunctionNotification();
                    vehicle.IgnoreVehicleInFront();
                    vehicle.LiftStrictCrashRules();
                }
            }
        }

        public override Vehicle GetVehicle(string vehicleId)
        {
            VehicleMiniGame vehicle = (VehicleMiniGame) base.GetVehicle(vehicleId);

            return vehicle;
        }
        
        public void SetUseLowDetailVehicles()
        {
            useLowDetailVehicles = true;
        }
        
        public override void CacheVehicles(int maxVehicles)
        {
            cachedVehicles = new Dictionary<string, List<Vehicle>>();

            int weightingSum = 0;
            foreach (string vehicleId in availableVehiclesWithWeighting.Keys)
            {
                weightingSum += availableVehiclesWithWeighting[vehicleId];
            }

            foreach (string vehicleId in availableVehiclesWithWeighting.Keys)
            {
                int weighting = availableVehiclesWithWeighting[vehicleId];
                float weightingAsAPercentage = ((float)weighting) / weightingSum;
                // For example, weights 3 and 2 with a cap of 200 give 3/5×200 = 120 and 2/5×200 =
                // 80. Flooring can leave the total below the cap: three equal weights give 66
                // each, 198 in all.
                int maxCachedOfType = Mathf.FloorToInt(weightingAsAPercentage * maxVehicles);
                cachedVehicles.Add(vehicleId, new List<Vehicle>());
                for (int i = 0; i < maxCachedOfType; i++)
                {
                    Vehicle vehicle = InstantiateVehicle(vehicleId, i);
                    cachedVehicles[vehicleId].Add(vehicle);
                    // Each new vehicle is left inactive, ready to be handed out.
                    vehicle.ActivateVehicle(false);
                }
            }

            foreach (string vehicleId in cachedVehicles.Keys)
            {
                foreach (VehicleMiniGame vehicle in cachedVehicles[vehicleId])
                {
                    OnSetupVehicleMiniGame(vehicle);
                    // The top speed comes from the difficulty level current at caching time,
                    // armour is scaled by the mini-game multiplier, and every vehicle gets a score
                    // value of 10.
                    vehicle.Setup(DataManager.MiniGameData.vehicleMinDistanceFromVehicleInFront,
                                DataManager.MiniGameData.miniGameDifficultyLevels[GameplayManager.CurrentDifficultyLevel].vehicleTopSpeed,
                                DataManager.MiniGameData.vehicleAccelerationTimeToReachTopSpeed,
                                DataManager.MiniGameData.vehicleBrakeTimeToComeToHaltFromTopSpeed,
                                DataManager.VehicleMap[vehicleId].mass,
                                DataManager.VehicleMap[vehicleId].explosionId,
                                DataManager.VehicleMap[vehicleId].armour * DataManager.MiniGameData.vehicleArmourMultiplier,
                                DataManager.MiniGameData.nearMissProximity,
                                10);
                    // Runs after Setup, so nearMissProximity is already set when the model is
                    // cached.
                    vehicle.InstantiateModelObject(vehicleModelObjects[vehicleId], useLowDetailVehicles);
                }
            }
        }

        /// <summary>
        /// Returns null when the base class gives up after its retries.
        /// </summary>
        public override Vehicle GetRandomVehicle()
        {
            Vehicle vehicle = base.GetRandomVehicle();
            if (vehicle == null)
            {
                return null;
            }
            VehicleMiniGame vehicleMiniGame = (VehicleMiniGame)vehicle;
            if (applyOutsideOfNormalGameRulesToSpawnedVehicles)
            {
                vehicleMiniGame.DontTriggerPassedJunctionNotification();
                vehicleMiniGame.IgnoreVehicleInFront();
            }
            return vehicleMiniGame;
        }

        public override void ResetPool()
        {
            base.ResetPool();
            applyOutsideOfNormalGameRulesToSpawnedVehicles = false;
        }

        /// <summary>
        /// Passes the vehicle to the Manager base class's ReleaseManagedObject.
        /// </summary>
        public void UnregisterVehicle(Vehicle vehicle)
        {
            ReleaseManagedObject(vehicle);
        }
    }
}
