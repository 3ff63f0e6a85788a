using System;
using Game;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Builds the blank placeholder prefabs the game loads by name, as the engine's asset store
    /// would hold them: the vehicle blank, one model per vehicle id, one effect per effect type
    /// and a blank clip per sound clip in the game data.
    /// </summary>
    public static class Prefabs
    {
        public const int VehicleLayer = 8;
        public const int FloorLayer = 9;
        public const string VehicleTag = "Vehicle";

        public static void Register(DataManager dataManager)
        {
            Add("MiniGameVehicle", BuildVehicleBlank());

            foreach (DataStorageVehicle vehicle in dataManager.VehicleMap.Values)
            {
                var parameters = dataManager.GetDefaultAssetParameters();
                parameters["objecttype"] = "vehicle";
                parameters["lod"] = "0";
                parameters["identifier"] = vehicle.id;
                Add(dataManager.GetAssetName(parameters), BuildVehicleModel(vehicle.id));
            }

            foreach (MiniGameVfxManager.GameVfxType vfxType in Enum.GetValues(typeof(MiniGameVfxManager.GameVfxType)))
            {
                string name = vfxType.ToString();
                Add(name, BuildVfx(name, name.StartsWith("Smoke"), name.StartsWith("Smoke")));
            }
            foreach (VehicleVfxManager.GameVfxType vfxType in Enum.GetValues(typeof(VehicleVfxManager.GameVfxType)))
            {
                if (vfxType != VehicleVfxManager.GameVfxType.Nothing)
                    Add(vfxType.ToString(), BuildVfx(vfxType.ToString(), vfxType == VehicleVfxManager.GameVfxType.Dust, false));
            }

            foreach (DataStorageMiniGameSound sound in dataManager.MiniGameSounds.Values)
            {
                foreach (NeonPlay.AudioManagement.AudioClipProperties clip in sound.audioClipProperties)
                {
                    if (Resources.Load<AudioClip>(clip.clipName) == null)
                        Resources.Add(clip.clipName, new AudioClip(clip.clipName, 0.6f));
                }
            }
        }

        private static void Add(string name, GameObject prefab)
        {
            Resources.Add(name, prefab);
            prefab.SetActive(true);
        }

        /// <summary>
        /// A new object, inactive until registered, so nothing wakes while it is being built.
        /// </summary>
        public static GameObject Create(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
        {
            GameObject gameObject = new GameObject(name);
            if (parent == null)
                gameObject.SetActive(false);
            else
                gameObject.transform.SetParent(parent, false);
            gameObject.transform.localPosition = new Vector3(x, y, z);
            return gameObject;
        }

        private static GameObject BuildVehicleBlank()
        {
            GameObject root = Create("MiniGameVehicle");
            root.tag = VehicleTag;
            root.layer = VehicleLayer;
            Rigidbody body = root.AddComponent<Rigidbody>();
            MiniGameVehicleDamage damage = root.AddComponent<MiniGameVehicleDamage>()
                .Set("dontUseOnCollisionEnter", true)
                .Set("floorLayerMask", (LayerMask)(1 << FloorLayer));
            root.AddComponent<VehicleMiniGame>()
                .Set("vehicleRigidbody", body)
                .Set("vehicleDamage", damage)
                .Set("placeholderRenderer", root.AddComponent<Renderer>());
            return root;
        }

        private static GameObject BuildVehicleModel(string vehicleId)
        {
            Vector3 size = vehicleId == "truck" ? new Vector3(2.4f, 2.8f, 7f) : vehicleId == "van" ? new Vector3(2f, 2f, 5f) : new Vector3(1.8f, 1.4f, 4f);

            GameObject root = Create("vehicle_" + vehicleId);
            root.tag = VehicleTag;
            root.layer = VehicleLayer;
            BoxCollider box = root.AddComponent<BoxCollider>();
            box.size = size;
            box.center = new Vector3(0, size.y * 0.5f, 0);

            GameObject highDetail = Create("HighDetail", root.transform);
            highDetail.AddComponent<Renderer>();
            GameObject lowDetail = Create("LowDetail", root.transform);
            lowDetail.AddComponent<Renderer>();

            VehicleModelMiniGame model = root.AddComponent<VehicleModelMiniGame>()
                .Set("highDetailObjects", new[] { highDetail })
                .Set("lowDetailObjects", new[] { lowDetail })
                .Set("dustNodes", new[] { Create("DustNode", root.transform, 0, 0.1f, -size.z * 0.5f).transform });
            model.crashEffectsNodes = new[] { Create("CrashNode", root.transform, 0, size.y, 0).transform };
            model.crashVfx = vehicleId == "truck" ? VehicleVfxManager.GameVfxType.CementSplat
                : vehicleId == "van" ? VehicleVfxManager.GameVfxType.MilkSplat : VehicleVfxManager.GameVfxType.Nothing;

            if (vehicleId == "truck")
            {
                // The truck carries a ladder that flies off on its first damage.
                GameObject ladder = Create("LooseLadder", root.transform, 0, size.y, 0);
                Rigidbody ladderBody = ladder.AddComponent<Rigidbody>();
                ladder.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.2f, 3f);
                root.AddComponent<VehicleDynamicObjectsActivateRigidbodies>().Set("dynamicRigidbodies", new[] { ladderBody });
            }
            return root;
        }

        private static GameObject BuildVfx(string name, bool looping, bool keepUpright)
        {
            GameObject root = Create(name);
            ParticleSystem particleSystem = root.AddComponent<ParticleSystem>();
            particleSystem.loop = looping;
            particleSystem.duration = 1.5f;
            if (keepUpright)
                root.AddComponent<SmokeVfxFacingCorrection>();
            return root;
        }
    }
}
