/*
 * Runs one traffic vehicle in the mini-game. Setup builds a VehicleDriveMiniGame, hands it to the
 * base class and wires drive and damage events to sound notifications and to EndDrive. Each Update
 * records the green-light wave until the light is passed and, on first crossing the junction in a
 * drive, notifies listeners. OnCollisionEnter decides whether a contact on the same layer counts
 * as a crash, ends the drive at most once per drive and passes every crash to the damage
 * component. Setup must run before Update, collisions or model caching, because DriveMiniGame and
 * nearMissProximity are only set there.
 */
using NeonPlay;
using UnityEngine;

namespace Game
{
    public class VehicleMiniGame : VehicleStraightLine
    {
        public enum PositionState
        {
            notPastJunction,
            pastJunction
        }

        /// <summary>
        /// Defaults to notPastJunction, the enum's first value, and BeginDrive resets it; Update
        /// moves it to pastJunction once, so the junction handling runs once per drive.
        /// </summary>
        private PositionState positionState;

        [SerializeField]
        private Rigidbody vehicleRigidbody = null;

        /// <summary>
        /// Set by DontTriggerPassedJunctionNotification and cleared by ResetVehicle. While true,
        /// crossing the junction still advances positionState but skips OnCrossedJunction and the
        /// notification.
        /// </summary>
        private bool dontTriggerPassedJunctionNotification = false;

        [SerializeField]
        private MiniGameVehicleDamage vehicleDamage = null;

        private int vehicleScoreValue = 0;

        /// <summary>
        /// Radius handed to the model's proximity detector in CacheVehicleModelComponent; it stays
        /// 0 unless Setup runs first.
        /// </summary>
        private float nearMissProximity = 0.0f;

        private bool ignoreVehicleInFront = false;

        private bool strictCrashRulesLifted = false;

        /// <summary>
        /// True while a crash may still end the drive. The first crash or EndDrive clears it and
        /// BeginDrive restores it, so a burst of bumps ends the drive and sends
        /// NotificationVehicleCollision only once.
        /// </summary>
        private bool checkCollisionShouldEndDrive = true;

        /// <summary>
        /// Greens counted so far, from the latest NotificationTrafficLightGreen; Update copies it
        /// into TrafficLightGoWave.
        /// </summary>
        private int latestTrafficLightGoWave;

        public VehicleModelMiniGame VehicleModel
        {
            get
            {
                return (VehicleModelMiniGame)vehicleModel;
            }
        }

        public VehicleDriveMiniGame DriveMiniGame
        {
            get;
            private set;
        }

        public bool IsInPlayerLane
        {
            get;
            private set;
        }

        public int LaneId
        {
            get;
            private set;
        }

        public int TrafficLightGoWave
        {
            get;
            private set;
        }

        /// <summary>
        /// True once the drive has built up any stationary time at all, even a single frame's
        /// worth.
        /// </summary>
        public bool HasBeenStationary
        {
            get
            {
                return this.DriveMiniGame.TotalStationaryTime > 0.0f;
            }
        }

        public MiniGameVehicleDamage VehicleDamage
        {
            get
            {
                return vehicleDamage;
            }
        }

        /// <summary>
        /// Looked up through the initialiser on every access rather than cached.
        /// </summary>
        private MiniGameVfxManager MiniGameVfxManager
        {
            get
            {
                return Manager.Initialiser.GetManager<MiniGameVfxManager>();
            }
        }

        private VehicleVfxManager VehicleVfxManager
        {
            get
            {
                return Manager.Initialiser.GetManager<VehicleVfxManager>();
            }
        }

        public int VehicleScoreValue
        {
            get
            {
                return vehicleScoreValue;
            }
        }

        /// <summary>
        /// The drive and its event subscriptions are created before SetVehicleDrive hands the drive
        /// to the base class. The damage component is then given its managers, a back-reference and
        /// fixed tuning values along with the armour and explosion id. Mass goes straight onto the
        /// rigidbody, where it also selects the acceleration sound.
        /// </summary>
        public void Setup(float minDistanceFromVehicleInFront, float topSpeed, float timeToReachTopSpeed, float brakeTimeFromFullToNoSpeed, float mass, string explosionId, float armourValue, float nearMissProximity, int vehicleScoreValue)
        {
            this.nearMissProximity = nearMissProximity;
            this.vehicleScoreValue = vehicleScoreValue;

            DriveMiniGame = new VehicleDriveMiniGame(VehicleTransform, topSpeed, timeToReachTopSpeed, brakeTimeFromFullToNoSpeed, minDistanceFromVehicleInFront, vehicleRigidbody);
            DriveMiniGame.EmergencyBrakeEvent += Drive_EmergencyBrakeEvent;
            DriveMiniGame.StartedToAccelerateEvent += Drive_StartedToAccelerateEvent;

            SetVehicleDrive(DriveMiniGame);
            vehicleDamage.onReachedMaxDamageEvent += MaxDamageListener;
            vehicleDamage.SetManagers(MiniGameVfxManager, VehicleVfxManager);
            vehicleDamage.notifier = this;

            vehicleDamage.SetVehicleDamageValues(explosionId, armourValue, 5.0f, 3.0f, new Vector2(0.75f, 3.0f), 15.0f);
            vehicleRigidbody.mass = mass;
            vehicleDamage.hasTakenDamageEvent += HasTakenDamageListener;
            DriveMiniGame.StartedToBrakeEvent += StartedToBrakeListener;
        }

        public override void OnInitialise(GameplayManager ownerManager)
        {
            base.OnInitialise(ownerManager);
            // Every vehicle hears each green light, whether or not it is queued at that light.
            Listen<NotificationTrafficLightGreen>(TrafficLightGreenListener);
        }

        private void TrafficLightGreenListener(NotificationTrafficLightGreen notification)
        {
            latestTrafficLightGoWave = notification.totalTimesSetToGreen;
        }

        public void IgnoreVehicleInFront()
        {
            ignoreVehicleInFront = true;
        }

        public void LiftStrictCrashRules()
        {
            strictCrashRulesLifted = true;
        }

        private void Drive_StartedToAccelerateEvent()
        {
            // Chooses by rigidbody mass: 40 gives AccelerationHeavy, while exactly 30 gives
            // AccelerationGeneric because the test is strictly greater.
            MiniGameSceneSoundEnums.MiniGameSceneSoundType soundType = vehicleRigidbody.mass > 30.0f ? 
                MiniGameSceneSoundEnums.MiniGameSceneSoundType.AccelerationHeavy : MiniGameSceneSoundEnums.MiniGameSceneSoundType.AccelerationGeneric;
            Trigger(new NotificationPlayMiniGameSceneSound(soundType, null, 0.0f));
        }

        private void Drive_EmergencyBrakeEvent()
        {
            Trigger(new NotificationPlayMiniGameSceneSound(MiniGameSceneSoundEnums.MiniGameSceneSoundType.VehicleSkid, null, 0.0f));
        }

        public void DontTriggerPassedJunctionNotification()
        {
            dontTriggerPassedJunctionNotification = true;
        }

        private void StartedToBrakeListener()
        {
            
        }

        public void RaycastForObstacles()
        {
            DriveMiniGame.RaycastForObstacles();
        }

        private void MaxDamageListener()
        {

        }

        public override void Update()
        {
            base.Update();

            // The wave is taken until the car passes its light, so it keeps the green phase it left on.
            if (!DriveMiniGame.HasPassedTrafficLight)
            {
                TrafficLightGoWave = latestTrafficLightGoWave;
            }

            // Checked every frame, so a link to a leading vehicle made after IgnoreVehicleInFront
            // is dropped on the next Update.
            if (ignoreVehicleInFront && DriveMiniGame.VehicleInFront != null)
            {
                DriveMiniGame.RemoveLinkToVehicleInFront();
            }

            // Only while drive mode is on and the state is still notPastJunction, so later frames
            // past the junction do nothing here.
            if (DriveMiniGame.DriveModeEnabled && positionState == PositionState.notPastJunction && HasCrossedJunction)
            {
                positionState = PositionState.pastJunction;

                if (!dontTriggerPassedJunctionNotification)
                {
                    VehicleModel.OnCrossedJunction();
                    Trigger(new NotificationVehiclePassedJunction(this, this.transform.position));
                }
            }
        }

        public override void BeginDrive()
        {
            base.BeginDrive();
            positionState = PositionState.notPastJunction;
            checkCollisionShouldEndDrive = true;
        }

        /// <summary>
        /// Once the junction is crossed, base.EndDrive is skipped. In both cases the vehicle can
        /// take damage again afterwards and further collisions no longer end the drive.
        /// </summary>
        public override void EndDrive()
        {
            if (HasCrossedJunction == false)
            {
                base.EndDrive();
            }
            
            VehicleDamage.SetCanTakeDamage(true);

            checkCollisionShouldEndDrive = false;
        }

        public void SetIsInPlayerLane(bool inPlayerLane)
        {
            IsInPlayerLane = inPlayerLane;
        }

        public void SetLane(int laneId)
        {
            LaneId = laneId;
        }

        public bool HasCrossedJunction
        {
            get
            {
                return DriveMiniGame.HasPassedJunction;
            }
        }

        /// <summary>
        /// Any damage at all ends the drive, whatever its amount.
        /// </summary>
        private void HasTakenDamageListener(float damageTaken)
        {
            EndDrive();
        }

        /// <summary>
        /// Only contacts with objects on this vehicle's own layer are considered. Without the
        /// once-per-drive guard every such contact counts as a crash. Under strict rules, with
        /// drive mode on, three cases are excused: a player-lane vehicle before it passes its
        /// light, a hit on the vehicle it follows, and a hit between two player-lane vehicles. The
        /// last case returns before any damage. For example, a player-lane car queued at red that
        /// touches the car ahead is not a crash.
        /// </summary>
        private void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.layer == gameObject.layer)
            {
                bool crash = true;

                // look for non-children AND has not already ended brive. This is in case the vehicle
                // bumps into something quickly multiple times...
                if (checkCollisionShouldEndDrive)
                {
                    crash = DriveMiniGame.CheckIfCollisionIsValid();
                }
                
                if (!strictCrashRulesLifted && DriveMiniGame.DriveModeEnabled && crash)
                {
                    if (IsInPlayerLane && crash && !DriveMiniGame.HasPassedTrafficLight)
                    {
                        crash = false;
                    }

                    if (crash && DriveMiniGame.VehicleInFront != null && collision.transform.IsChildOf(DriveMiniGame.VehicleInFront.transform))
                    {
                        crash = false;
                    }

                    if (IsInPlayerLane && crash)
                    {
                        // Read from the other body's rigidbody object, so a hit on a child
                        // collider still finds that vehicle's component.
                        VehicleMiniGame otherVehicle = collision.rigidbody.GetComponent<VehicleMiniGame>();

                        if (otherVehicle != null && otherVehicle.IsInPlayerLane)
                        {
                            //ignore minigame-related-collisions with other player lane vehicles until player has passed junction.
                            return;
                        }
                    }
                }

                if (crash)
                {
                    // Only the first crash of a drive ends it and notifies; later crashes still
                    // reach the damage component.
                    if (checkCollisionShouldEndDrive)
                    {
                        checkCollisionShouldEndDrive = false;
                        EndDrive();

                        Trigger(new NotificationVehicleCollision(this));
                    }

                    VehicleDamage.ManuallyCallCollision(collision);
                }
            }
        }

        /// <summary>
        /// Also clears the three relaxed-rule flags that the pool manager sets. The pool's
        /// ResetPool calls this for every cached vehicle.
        /// </summary>
        public override void ResetVehicle()
        {
            base.ResetVehicle();
            VehicleDamage.ResetDamage();
            ignoreVehicleInFront = false;
            strictCrashRulesLifted = false;
            dontTriggerPassedJunctionNotification = false;
        }

        /// <summary>
        /// Gives the new model this vehicle's damage component and rigidbody, and a near-miss
        /// detector sized by nearMissProximity. The explosion effect is set from the VehicleModel
        /// property, which casts the base class's vehicleModel field rather than the component
        /// fetched here.
        /// </summary>
        protected override void CacheVehicleModelComponent(GameObject modelObject, bool useLowDetail)
        {
            base.CacheVehicleModelComponent(modelObject, useLowDetail);
            VehicleModelMiniGame vehicleModel = modelObject.GetComponent<VehicleModelMiniGame>();
            vehicleModel.InitialiseVehicleComponents(vehicleDamage, vehicleRigidbody);
            vehicleModel.AddProximityDetector(nearMissProximity);
            vehicleDamage.SetExplosionVfx(VehicleModel);
        }
    }
}
