using UnityEngine;

namespace Game
{
    /// <summary>
    /// Mini-game model: hands damage and the body to its dynamic parts, and records a near miss
    /// with crossing traffic during one drive, until the car has crossed the junction.
    /// </summary>
    public class VehicleModelMiniGame : VehicleModel
    {
        private VehicleDynamicObjects[] dynamicObjects = new VehicleDynamicObjects[0];

        private bool detectingProximity;

        public bool HasComeCloseToOtherVehicle { get; private set; }

        /// <summary>
        /// A near miss belongs to one drive, so it is cleared each time the car comes back into play.
        /// </summary>
        private void OnEnable()
        {
            HasComeCloseToOtherVehicle = false;
            detectingProximity = true;
        }

        public void InitialiseVehicleComponents(MiniGameVehicleDamage vehicleDamage, Rigidbody vehicleRigidbody)
        {
            dynamicObjects = GetComponentsInChildren<VehicleDynamicObjects>(true);
            foreach (VehicleDynamicObjects dynamicObject in dynamicObjects)
            {
                dynamicObject.Initialise(vehicleDamage, vehicleRigidbody);
            }
        }

        /// <summary>
        /// Adds a trigger of the given radius that reports other objects tagged like this model.
        /// </summary>
        public void AddProximityDetector(float nearMissProximity)
        {
            GameObject detectorObject = new GameObject("ProximityDetector");
            detectorObject.transform.SetParent(transform, false);

            SphereCollider trigger = detectorObject.AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            trigger.radius = nearMissProximity;

            MiniGameVehicleProximityDetection detection = detectorObject.AddComponent<MiniGameVehicleProximityDetection>();
            detection.AddMatchingCollisionObjectTag(gameObject.tag);
            detection.VehicleProximityDetectedEvent += VehicleProximityDetectedListener;
        }

        private void VehicleProximityDetectedListener()
        {
            if (detectingProximity)
                HasComeCloseToOtherVehicle = true;
        }

        public void OnCrossedJunction()
        {
            detectingProximity = false;
        }

        public override void ResetModel()
        {
            base.ResetModel();
            foreach (VehicleDynamicObjects dynamicObject in dynamicObjects)
            {
                dynamicObject.ResetDynamicObjects();
            }
        }
    }
}
