/*
 * Base class for pooling vehicles. On scene asset load it sums a spawn weight per vehicle id from
 * DataManager, starts loading a shared blank vehicle template and one model asset per id, and
 * builds back-to-back integer ranges for weighted random picks. When the load-complete
 * notification arrives, the subclass's CacheVehicles fills cachedVehicles. GetVehicle hands out
 * the first inactive vehicle of an id, and GetRandomVehicle retries weighted picks. The required
 * order is OnInitialise, then OnLoadSceneAssets, then the completion notification.
 */
using System;
using NeonPlay;
using NeonPlay.AssetManagement;
using NeonPlay.Collections.Generic;
using NeonPlay.NotificationManagement;
using UnityEngine;
using NeonPlay.State;

namespace Game
{
    public abstract class VehiclePoolManager : Manager
    {
        protected enum VehicleLodLevel
        {
            high,
            low
        }

        /// <summary>
        /// An inclusive range of draw values for one id; a weight of w covers w consecutive
        /// integers.
        /// </summary>
        protected class VehicleSpawnProbabilityRange
        {
            public readonly string vehicleId;
            public readonly int lowerProbabilityRange;
            public readonly int upperProbabilityRange;

            public VehicleSpawnProbabilityRange(string initialVehicleId, int initialLowerProbabilityRange, int initialUpperProbabilityRange)
            {
                vehicleId = initialVehicleId;
                lowerProbabilityRange = initialLowerProbabilityRange;
                upperProbabilityRange = initialUpperProbabilityRange;
            }
        }

        public DataManager DataManager
        {
            get;
            private set;
        }

        protected Dictionary<string, GameObject> vehicleModelObjects;
        protected Dictionary<string, int> availableVehiclesWithWeighting;
        protected GameObject vehicleBlankTemplate;
        /// <summary>
        /// Stays null until CacheVehicles runs; GetVehicle and ResetPool index it directly.
        /// </summary>
        protected Dictionary<string, List<Vehicle>> cachedVehicles;

        protected List<VehicleSpawnProbabilityRange> vehicleSpawnProbabilities;

        protected abstract string VehicleAssetName
        {
            get;
        }

        public abstract AssetManager AssetManager
        {
            get;
        }

        protected abstract int MaxVehiclesInCache
        {
            get;
        }

        protected abstract VehicleLodLevel LodLevel
        {
            get;
        }

        public abstract void CacheVehicles(int maxVehicles);

        protected override void OnInitialise()
        {
            DataManager = Initialiser.AcquireManager<DataManager>();

            Listen<NotificationLoadSceneAssetsComplete>(this, NotificationLoadSceneAssetsCompleteListener);
        }

        public override void OnLoadSceneAssets(AssetManager.IHandle parentHandle)
        {
            base.OnLoadSceneAssets(parentHandle);

            foreach (DataStorageVehicle dataStorageVehicle in DataManager.VehicleMap.Values)
            {
                // Entries that share an id add their weights together through AddVehicleWeighting.
                AddVehicleWeighting(dataStorageVehicle.id, dataStorageVehicle.SpawnWeight);
            }

            // The template and models are assigned by completion callbacks, so they stay unset
            // until their loads finish.
            CreateVehicleBlankTemplate(parentHandle);
            LoadVehicleModels(parentHandle);
            // The ranges are built at once from the weights, without waiting for the asset loads.
            EstablishVehicleSpawnProbabilities();
        }

        private void NotificationLoadSceneAssetsCompleteListener(NotificationLoadSceneAssetsComplete notification)
        {
            CacheVehicles(MaxVehiclesInCache);
        }

        /// <summary>
        /// Creates the dictionary on first use. For example, adding 3 and then 2 for the same id
        /// stores 5. Weights added after EstablishVehicleSpawnProbabilities do not affect the
        /// ranges until they are rebuilt.
        /// </summary>
        public void AddVehicleWeighting(string vehicleId, int weighting)
        {
            if (availableVehiclesWithWeighting == null)
            {
                availableVehiclesWithWeighting = new Dictionary<string, int>();
            }

            if (availableVehiclesWithWeighting.ContainsKey(vehicleId))
            {
                availableVehiclesWithWeighting[vehicleId] += weighting;
            }
            else
            {
                availableVehiclesWithWeighting.Add(vehicleId, weighting);
            }
        }

        private void CreateVehicleBlankTemplate(AssetManager.IHandle parentHandle)
        {
            DefaultAsynchronousOperation<GameObject> loadOperation = new DefaultAsynchronousOperation<GameObject>();
            loadOperation.completionAction += delegate(GameObject loadedGameObject)
            {
                vehicleBlankTemplate = loadedGameObject;
                // The template is kept inactive; InstantiateVehicle activates each copy.
                vehicleBlankTemplate.SetActive(false);
            };

            AssetManager.LoadAsset(VehicleAssetName, loadOperation, parentHandle);
        }

        private void LoadVehicleModels(AssetManager.IHandle parentHandle)
        {
            //Create an AssetLoadGroup for the vehicle model assets to be loaded and used by this context.
            DefaultAsynchronousOperation operation = new DefaultAsynchronousOperation();
            AssetManager.IHandle handle = AssetManager.CreateAssetLoadGroup(operation, parentHandle);

            // Each id is loaded once here. A second LoadVehicleModel for an id already present
            // throws when its callback calls Dictionary.Add.
            vehicleModelObjects = new Dictionary<string, GameObject>();

            foreach (string vehicleId in availableVehiclesWithWeighting.Keys)
            {
                LoadVehicleModel(vehicleId, handle);
            }
        }

        protected void LoadVehicleModel(string vehicleId, AssetManager.IHandle handle, Action onComplete = null)
        {
            DefaultAsynchronousOperation<GameObject> operation = new DefaultAsynchronousOperation<GameObject>();
            operation.completionAction += delegate(GameObject loadedGameObject)
            {
                vehicleModelObjects.Add(vehicleId, loadedGameObject);
                if (onComplete != null)
                {
                    onComplete();
                }
            };

            Dictionary<string, string> properties = DataManager.GetDefaultAssetParameters();
            properties["objecttype"] = "vehicle";
            // The LOD value is the enum's index: 0 for high and 1 for low.
            properties["lod"] = ((int)LodLevel).ToString();
            properties["identifier"] = vehicleId;
            string assetName = DataManager.GetAssetName(properties);

            AssetManager.LoadAsset(assetName, operation, handle);
        }

        /// <summary>
        /// Builds back-to-back ranges. With weights 3 and 2, the first id covers 0..2 and the
        /// second 3..4, so each range spans its weight's values and ends overlap-free.
        /// </summary>
        private void EstablishVehicleSpawnProbabilities()
        {
            vehicleSpawnProbabilities = new List<VehicleSpawnProbabilityRange>();

            int lastUpperProbabilityRange = -1;

            foreach (string vehicleId in availableVehiclesWithWeighting.Keys)
            {
                int lowerProbabilityRange = lastUpperProbabilityRange + 1;
                // A weight of 0 gives an empty range. For example, lower 5 and upper 4 can never
                // be matched by a draw.
                int upperProbabilityRange = lowerProbabilityRange + availableVehiclesWithWeighting[vehicleId] - 1;

                vehicleSpawnProbabilities.Add(new VehicleSpawnProbabilityRange(vehicleId, lowerProbabilityRange, upperProbabilityRange));

                lastUpperProbabilityRange = upperProbabilityRange;
            }
        }

        /// <summary>
        /// An id is drawn afresh on each of up to 50 tries, so a fully busy id gives way to ids
        /// with free vehicles.
        /// </summary>
        public virtual Vehicle GetRandomVehicle()
        {
            // Gives up after 50 draws and returns null if each one found its id fully in use.
            Vehicle vehicle = null;

            int maxTries = 50;
            int tries = 0;
            while (vehicle == null)
            {
                vehicle = GetVehicle(GetRandomWeightedVehicleId());
                tries++;
                if (tries >= maxTries)
                {
                    break;
                }
            }

            return vehicle;
        }

        public virtual Vehicle GetVehicle(string vehicleId)
        {
            // A linear scan that returns the first inactive vehicle, or null when all are in use.
            // An id missing from cachedVehicles throws KeyNotFoundException.
            for (int i = 0; i < cachedVehicles[vehicleId].Count; i++)
            {
                if (cachedVehicles[vehicleId][i].IsVehicleActive == false)
                {
                    return cachedVehicles[vehicleId][i];
                }
            }

            return null;
        }

        protected Vehicle InstantiateVehicle(string vehicleId, int idSuffix)
        {
            // Each copy is created at the origin and named as the id followed by the index, for
            // example with suffix 3.
            GameObject vehicleObject = UnityEngine.Object.Instantiate<GameObject>(vehicleBlankTemplate, Vector3.zero, Quaternion.identity);
            vehicleObject.name = vehicleId + idSuffix;
            vehicleObject.SetActive(true);

            Vehicle vehicle = vehicleObject.GetComponent<Vehicle>();
            vehicle.SetVehicleId(vehicleId);

            return vehicle;
        }

        private string GetRandomWeightedVehicleId()
        {
            try
            {
                // Range's integer max is exclusive, so it is one past the last range's last value.
                // An empty list throws and falls back to the catch.
                int upperProbabilityRange = vehicleSpawnProbabilities[vehicleSpawnProbabilities.Count - 1].upperProbabilityRange;

                // With weights 3 and 2, the last upper bound is 4 and the draw is 0 to 4. A draw
                // of 2 picks the first id and a draw of 3 picks the second.
                int randomProbabilityRange = UnityEngine.Random.Range(0, upperProbabilityRange + 1);

                foreach (VehicleSpawnProbabilityRange vehicleSpawnProbabilityRange in vehicleSpawnProbabilities)
                {
                    if (randomProbabilityRange >= vehicleSpawnProbabilityRange.lowerProbabilityRange && randomProbabilityRange <= vehicleSpawnProbabilityRange.upperProbabilityRange)
                    {
                        return vehicleSpawnProbabilityRange.vehicleId;
                    }
                }
            }
            catch
            {
                // Any exception, such as one from an empty range list, yields this fixed fallback
                // id.
                return "compact";
            }

            // Reached when no range holds the draw. For example, with all weights zero the single
            // draw of 0 matches none.
            return null;
        }

        /// <summary>
        /// Resets every cached vehicle, whether it is active or not.
        /// </summary>
        public virtual void ResetPool()
        {
            foreach (string key in cachedVehicles.Keys)
            {
                foreach (Vehicle vehicle in cachedVehicles[key])
                {
                     vehicle.ResetVehicle();
                }
            }
        }
    }
}
