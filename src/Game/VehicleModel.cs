/*
 * Handles a vehicle's visual side. It switches between high- and low-detail objects and runs dust,
 * exhaust and drive particle effects in response to the drive's events. Setup must come before
 * StartDriveVfx, because it fetches the VFX manager and subscribes to the drive. StartDriveVfx
 * takes pooled effect instances, parents them on nodes and collects their particle systems.
 * Accelerating plays the dust and drive systems, braking pauses them, and stopping pauses them and
 * hands every instance back to its original parent. The model also reports the combined bounds of
 * its colliders, measured while facing world forward.
 */
using NeonPlay;
using NeonPlay.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class VehicleModel : MonoBehaviour
    {
        private Vehicle vehicle;

        // handling particle systems

        private List<GameObject> dustParticleObjects;
        /// <summary>
        /// The object lists are used to return instances to the VFX manager; the particle system
        /// lists are used to play and pause them.
        /// </summary>
        private List<ParticleSystem> dustParticleSystems;

        private List<GameObject> exhaustParticleObjects;
        private List<ParticleSystem> exhaustParticleSystems;

        private List<GameObject> driveParticleObjects;
        private List<ParticleSystem> driveParticleSystems;

        private Collider[] colliders;

        [SerializeField]
        private float emissioMultiplier = 0.0f;

        [SerializeField]
        private GameObject[] highDetailObjects = null;

        [SerializeField]
        private GameObject[] lowDetailObjects = null;

        private VehicleVfxManager vehicleVfxManager;

        [SerializeField]
        private bool playDriveVfxWhenStationary = false;

        [SerializeField]
        private Transform[] driveEffectsNodes = null;

        [SerializeField]
        private Transform[] exhaustNodes = null;

        [SerializeField]
        private Transform[] dustNodes = null;

        [SerializeField]
        public Transform[] crashEffectsNodes = null;

        [SerializeField]
        public VehicleVfxManager.GameVfxType driveVfx = VehicleVfxManager.GameVfxType.Nothing;

        [SerializeField]
        public VehicleVfxManager.GameVfxType crashVfx = VehicleVfxManager.GameVfxType.Nothing;

        [SerializeField]
        public VehicleVfxManager.GameVfxType exhaustVfx = VehicleVfxManager.GameVfxType.Nothing;

        /// <summary>
        /// Left at zero size until LocalBounds is first read.
        /// </summary>
        Bounds localBounds;

        /// <summary>
        /// The lists are created here so the stop listener can iterate them even if StartDriveVfx
        /// never ran.
        /// </summary>
        protected virtual void Awake()
        {
            CacheColliders();
            InitialiseParticleCollections();
        }

        protected virtual void Start()
        {

        }

        protected virtual void Update()
        {

        }

        private void InitialiseParticleCollections()
        {
            dustParticleObjects = new List<GameObject>();
            dustParticleSystems = new List<ParticleSystem>();

            exhaustParticleObjects = new List<GameObject>();
            exhaustParticleSystems = new List<ParticleSystem>();

            driveParticleObjects = new List<GameObject>();
            driveParticleSystems = new List<ParticleSystem>();
        }

        /// <summary>
        /// With useLowDetail true, every high-detail object is switched off and every low-detail
        /// object on, and the reverse when false.
        /// </summary>
        public void Setup(Vehicle vehicle, bool useLowDetail)
        {
            this.vehicle = vehicle;
            vehicleVfxManager = vehicle.Manager.Initialiser.GetManager<VehicleVfxManager>();
            this.vehicle.Drive.StartedToAccelerateEvent += VehicleStartedAcceleratingListener;
            this.vehicle.Drive.StartedToBrakeEvent += VehicleStartedBrakingListener;
            this.vehicle.Drive.StoppedDrivingEvent += VehicleStoppedDrivingListener;
            
            foreach (GameObject gameObject in highDetailObjects)
            {
                gameObject.SetActive(!useLowDetail);
            }
            foreach (GameObject gameObject in lowDetailObjects)
            {
                gameObject.SetActive(useLowDetail);
            }
        }

        /// <summary>
        /// The lists are not emptied here. The next StartDriveVfx replaces them with new ones.
        /// </summary>
        private void VehicleStoppedDrivingListener()
        {
            EnableVehicleMovingVfx(false);
            for (int i = 0; i < dustParticleObjects.Count; i++)
            {
                vehicleVfxManager.ReturnVfxToOriginalParent(dustParticleObjects[i]);
            }
            for (int i = 0; i < exhaustParticleObjects.Count; i++)
            {
                vehicleVfxManager.ReturnVfxToOriginalParent(exhaustParticleObjects[i]);
            }
            for (int i = 0; i < driveParticleObjects.Count; i++)
            {
                vehicleVfxManager.ReturnVfxToOriginalParent(driveParticleObjects[i]);
            }
        }

        private void VehicleStartedBrakingListener()
        {
            EnableVehicleMovingVfx(false);
        }

        private void VehicleStartedAcceleratingListener()
        {
            EnableVehicleMovingVfx(true);
        }

        private void EnableVehicleMovingVfx(bool enable)
        {
            if (enable)
            {
                VfxManager<VehicleVfxManager.GameVfxType>.PlayAllParticleSystems(dustParticleSystems);
                VfxManager<VehicleVfxManager.GameVfxType>.PlayAllParticleSystems(driveParticleSystems);
            }
            else
            {
                VfxManager<VehicleVfxManager.GameVfxType>.PauseAllParticleSystems(dustParticleSystems);
                VfxManager<VehicleVfxManager.GameVfxType>.PauseAllParticleSystems(driveParticleSystems);
            }
        }

        /// <summary>
        /// Rebuilds the lists first, so instances from an earlier call are no longer tracked. Dust
        /// is added at every dust node, while exhaust and drive effects are added only when their
        /// type is not Nothing. A null instance from the manager is skipped, so there can be fewer
        /// effects than nodes. SetParent with false keeps the instance's local values, and its
        /// local position is then zeroed so it sits on the node. Inactive child systems are
        /// collected too. The call ends by playing the dust and drive systems.
        /// </summary>
        public void StartDriveVfx()
        {
            InitialiseParticleCollections();

            foreach (Transform node in dustNodes)
            {
                GameObject dustParticleObject = vehicleVfxManager.GetVfxInstance(VehicleVfxManager.GameVfxType.Dust);
                if (dustParticleObject != null)
                {
                    dustParticleObjects.Add(dustParticleObject);
                    dustParticleObject.transform.SetParent(node, false);

                    dustParticleObject.transform.localPosition = Vector3.zero;

                    ParticleSystem[] particleSystems = dustParticleObject.GetComponentsInChildren<ParticleSystem>(true);
                    dustParticleSystems.AddRange(particleSystems);
                }
            }

            if (exhaustVfx != VehicleVfxManager.GameVfxType.Nothing)
            {

                foreach (Transform node in exhaustNodes)
                {
                    GameObject exhaustParticleObject = vehicleVfxManager.GetVfxInstance(exhaustVfx);
                    if (exhaustParticleObject != null)
                    {
                        exhaustParticleObjects.Add(exhaustParticleObject);
                        exhaustParticleObject.transform.SetParent(node, false);

                        exhaustParticleObject.transform.localPosition = Vector3.zero;

                        ParticleSystem[] particleSystems = exhaustParticleObject.GetComponentsInChildren<ParticleSystem>(true);
                        exhaustParticleSystems.AddRange(particleSystems);
                    }
                }
            }
            if (driveVfx != VehicleVfxManager.GameVfxType.Nothing)
            {

                foreach (Transform node in driveEffectsNodes)
                {
                    GameObject driveVfxObject = vehicleVfxManager.GetVfxInstance(driveVfx);
                    if (driveVfxObject != null)
                    {
                        driveParticleObjects.Add(driveVfxObject);
                        driveVfxObject.transform.SetParent(node, false);

                        driveVfxObject.transform.localPosition = Vector3.zero;

                        ParticleSystem[] particleSystems = driveVfxObject.GetComponentsInChildren<ParticleSystem>(true);
                        driveParticleSystems.AddRange(particleSystems);
                    }
                }
            }

            EnableVehicleMovingVfx(true);
        }

        public virtual void ResetModel()
        {

        }
        
        /// <summary>
        /// In play mode the array is filled once and refilled only if it is empty; outside play
        /// mode it is refreshed on every call.
        /// </summary>
        private void CacheColliders()
        {
            if (colliders == null || colliders.Length == 0 || Application.isPlaying == false)
            {
                colliders = GetComponentsInChildren<Collider>();
            }
        }

        /// <summary>
        /// Turns the model to face world forward for the measurement, so the world-axis-aligned
        /// collider bounds match its unrotated shape, then restores the rotation. Seeding from the
        /// first collider keeps the box from stretching to the origin. With no colliders, the
        /// result is an empty Bounds at the origin.
        /// </summary>
        private void CalculateDimensions()
        {
            CacheColliders();

            Quaternion originalRotation = transform.rotation;
            transform.forward = Vector3.forward;

            localBounds = colliders.Length > 0 ? colliders[0].bounds : new Bounds();
            foreach (Collider collider in colliders)
            {
                Bounds colliderBounds = collider.bounds;
                localBounds.Encapsulate(colliderBounds);
            }

            transform.rotation = originalRotation;
        }

        /// <summary>
        /// Recomputed when the cached size is zero, meaning not yet measured or no colliders, or
        /// outside play mode; otherwise the cached value is returned.
        /// </summary>
        public Bounds LocalBounds
        {
            get
            {
                if (localBounds.size.magnitude == 0.0f || Application.isPlaying == false)
                {
                    CalculateDimensions();
                }
                return localBounds;
            }
        }
    }
}
