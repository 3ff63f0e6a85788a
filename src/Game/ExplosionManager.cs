/*
 * Turns NotificationExplosion messages into an explosion: a blast VFX, optional smoke attached to
 * a transform, an impulse on every rigidbody inside the configured radius, and distance-scaled
 * damage to bodies that carry MiniGameObjectDamage. OnInitialise subscribes the listener, which
 * forwards the notification fields to Explode. Explode reads radius, force and upwards modifier
 * from DataManager.ExplosionMap by the explosion id, and derives the VFX enum member from the same
 * id. After the physics pass it triggers a notification listing the damaged bodies, but only when
 * a blast VFX instance was obtained, and it always triggers a sound notification named after the
 * VFX.
 */
using System;
using NeonPlay;
using NeonPlay.AssetManagement;
using NeonPlay.Collections.Generic;
using NeonPlay.NotificationManagement;
using UnityEngine;

namespace Game
{
    public class ExplosionManager : Manager, INotificationListener
    {
        public enum ExplosionType
        {
            Small,
            Medium,
            Large,
        }

        /// <summary>
        /// Looked up through Initialiser on every access rather than cached in a field.
        /// </summary>
        private AssetManager AssetManager
        {
            get { return Initialiser.GetManager<AssetManager>(); }
        }

        private DataManager DataManager
        {
            get { return Initialiser.GetManager<DataManager>(); }
        }

        private MiniGameVfxManager VfxManager
        {
            get { return Initialiser.GetManager<MiniGameVfxManager>(); }
        }

        protected override void OnInitialise()
        {
            base.OnInitialise();

            Listen<NotificationExplosion>(this, ExplosionListener);
        }

        private void ExplosionListener(NotificationExplosion notification)
        {
            Explode(notification.ExplosionId, notification.Position, 
                notification.IgnoreMass, notification.IncludeSmoke, notification.ObjectTransform);
        }

        private void Explode(string explosionId, Vector3 position, bool ignoreMass = false, bool includeSmoke = false, 
            Transform smokeParentTransform = null)
        {
            var explosionData = DataManager.ExplosionMap[explosionId];

            // The id is prefixed with "Explosion" and parsed, so the id "Large" gives
            // GameVfxType.ExplosionLarge; Enum.Parse throws ArgumentException when no member has
            // that name, so each id used here needs a matching VFX member.
            var vfxName = "Explosion" + explosionId;
            var explosionVfx = (MiniGameVfxManager.GameVfxType) Enum.Parse(typeof(MiniGameVfxManager.GameVfxType), vfxName);

            // Smoke size follows blast size: ExplosionLarge and ExplosionMedium get their matching
            // smoke, and every other explosion VFX falls back to the small smoke.
            var smokeVfx = MiniGameVfxManager.GameVfxType.SmokeAndFireSmall;
            switch (explosionVfx)
            {
                case MiniGameVfxManager.GameVfxType.ExplosionLarge:
                    smokeVfx = MiniGameVfxManager.GameVfxType.SmokeAndFireLarge;
                    break;
                case MiniGameVfxManager.GameVfxType.ExplosionMedium:
                    smokeVfx = MiniGameVfxManager.GameVfxType.SmokeAndFireMedium;
                    break;
            }
        
            // Add smoke
            if (includeSmoke)
            {
                var smokeVfxInstance = VfxManager.GetVfxInstance(smokeVfx);

                if (smokeVfxInstance != null)
                {
                    // Zero local position makes the smoke sit on and move with the given
                    // transform; with a null parent it becomes a root object placed at the world
                    // origin.
                    smokeVfxInstance.transform.parent = smokeParentTransform;
                    smokeVfxInstance.transform.localPosition = Vector3.zero;
                }
            }
        
            // Add Explosion physics
            var colliders = Physics.OverlapSphere(position, explosionData.radius);

            // OverlapSphere returns one entry per collider, so a body with several colliders in
            // range appears several times; this list makes force and damage apply to it only once.
            var affectedRigidbodies = new List<Rigidbody>();
            // Only bodies that actually received damage are collected here, and they are what the
            // hit notification carries.
            var rigidbodiesToReceiveDamage = new List<Rigidbody>();

            foreach (var col in colliders)
            {
                var nextRigidbody = col.attachedRigidbody;
            
                if (nextRigidbody != null)
                {
                    if (!affectedRigidbodies.Contains(nextRigidbody))
                    {
                        affectedRigidbodies.Add(nextRigidbody);
                    
                        // Apply force
                        ApplyForceToRigidbody(nextRigidbody, position, explosionData, ignoreMass);
                        
                        // Apply damage
                        var objectDamageComponent = nextRigidbody.gameObject.GetComponent<MiniGameObjectDamage>();
                        if (objectDamageComponent != null)
                        {
                            // Distance is measured from the collider's transform and falls off
                            // linearly: with radius 5 and distance 2, InverseLerp gives 0.4 and
                            // damage is 0.6 × force; InverseLerp clamps to 1 at or beyond the
                            // radius, giving 0 damage.
                            var distance = (col.transform.position - position).magnitude;
                            var sqrDistanceForce = Mathf.InverseLerp(0, explosionData.radius, distance);
                            var damage = (1-sqrDistanceForce) * explosionData.force;

                            objectDamageComponent.ReceivedExternalForceDamage(damage);
                            
                            rigidbodiesToReceiveDamage.Add(nextRigidbody);
                        }
                    }
                }
            }
        
            // Play vfx
            var vfxInstance = VfxManager.GetVfxInstance(explosionVfx);

            if (vfxInstance != null)
            {
                vfxInstance.transform.position = position;

                // Raised only when the VFX pool returned an instance, while the sound notification
                // below is raised in every case, possibly carrying a null instance.
                Trigger(new NotificationRigidbodiesHitByExplosion(position, rigidbodiesToReceiveDamage));
            }
        
            Trigger(new NotificationPlayMiniGameSceneSound(vfxName, vfxInstance));
        }

        /// <summary>
        /// With ignoreMass the force is multiplied by mass, and an impulse changes velocity by
        /// impulse ÷ mass, so at a given distance every body gets the same velocity change; for
        /// example, force 10 on mass 4 becomes impulse 40, which is still a change of 10.
        /// </summary>
        protected virtual void ApplyForceToRigidbody(Rigidbody rigidbody, Vector3 position, 
            DataStorageExplosion explosionData, bool ignoreMass = false)
        {
            var explosionForce = explosionData.force;
            if (ignoreMass)
            {
                explosionForce *= rigidbody.mass;
            }

            rigidbody.AddExplosionForce(explosionForce, position, explosionData.radius, explosionData.upwardsModifier, ForceMode.Impulse);
        }

        /// <summary>
        /// Collects the bodies an explosion affected, starting from an empty list.
        /// </summary>
        public class ExplosionInfo
        {
            /// <summary>
            /// The private setter and the initialiser keep the list non-null; outside this class it
            /// only grows through AddRigidbody.
            /// </summary>
            public List<Rigidbody> AffectedRigidbodies
            { get; private set; } = new List<Rigidbody>();

            public void AddRigidbody(Rigidbody addRigidbody)
            {
                AffectedRigidbodies.Add(addRigidbody);
            }
        }
    }
}
