/*
 * Vehicle damage for the mini-game. Damage moves the vehicle through smoke and fire stages, each
 * shown by a pooled particle effect parented to the vehicle. Once a visible stage is reached, the
 * vehicle keeps burning damage each frame until it hits the maximum and explodes. Collisions count
 * only after SetCanTakeDamage(true), and strong hits spawn sparks and crash effects.
 * SetVehicleDamageValues must run before any damage, since it fills the thresholds and particle
 * table.
 */
using UnityEngine;
using NeonPlay.Collections.Generic;
using System;
using NeonPlay;

namespace Game
{
    public class MiniGameVehicleDamage : MiniGameObjectDamageWithExplosion
    {
        [SerializeField] protected LayerMask floorLayerMask;

        protected const int minSparkForce = 2;

        private float maxDamage;
        protected override float MaxDamage { get { return maxDamage; } }

        private float minDamageIncrement;
        public override float MinDamageIncrement { get { return minDamageIncrement; } }

        private float minSoundDamage;

        /// <summary>
        /// Share of MaxDamage burned per second once smoke has started. With MaxDamage 70 that is
        /// 5.25 a second, so going from the smoke threshold at 23.1 to 70 takes about 9 seconds.
        /// </summary>
        private const float autoDamagePerSecondFraction = 0.075f;

        private VehicleVfxManager.GameVfxType crashVfx;
        private Transform[] crashEffectsNodes;

        /// <summary>
        /// Mean world position of the crash effect nodes, built by adding each node's position
        /// divided by the node count. An empty array gives the zero vector.
        /// </summary>
        public Vector3 CenteredEffectPosition { 
            get 
            {
                Vector3 centerPosition = Vector3.zero;
                int totalCount = crashEffectsNodes.Length;
                foreach(Transform node in crashEffectsNodes)
                {
                    centerPosition += node.position / totalCount;
                }
                return centerPosition;
            } 
        }

        public void SetExplosionVfx(VehicleModel vehicleModel)
        {
            crashVfx = vehicleModel.crashVfx;
            crashEffectsNodes = vehicleModel.crashEffectsNodes;
        }

        public override void Awake()
        {
            base.Awake();
        }

        #region Damage Threholds

        private float[] damageThresholds; // percent of total damage allowed before threshold is reached
        
        private enum DamageThresholdCategory
        {
            NoVisibleEffect,
            Smoke,
            Fire,
            Explode
        };

        private DamageThresholdCategory currentDamageThresholdCategory;
        private Dictionary<DamageThresholdCategory, ParticleSystem> damageThresholdParticles;

        #endregion

        protected override void Update()
        {
            base.Update();

            // Burn ticks pass ignoreMinDamageIncrement, so they count however small the frame time
            // is. The tick that reaches the maximum also triggers the explosion.
            if (!HasReachedMaxDamage && currentDamageThresholdCategory != DamageThresholdCategory.NoVisibleEffect)
            {
                IncrementDamage(Time.deltaTime * autoDamagePerSecondFraction * MaxDamage, false, true);
            }
        }

        private bool canTakeDamage;

        /// <summary>
        /// A collision counts only once damage has been enabled. Floor contact is found by testing
        /// the collider's layer bit against floorLayerMask.
        /// </summary>
        protected override bool IsValidCollision(Collision collision)
        {
            if (!canTakeDamage)
                return canTakeDamage;

            bool isFloorCollision = false;           
            isFloorCollision = (floorLayerMask.value & (1 << collision.gameObject.layer)) > 0;

            if (isFloorCollision && CurrentDamage == 0) // ignore the first damage from floor, so mini game can be clean from park
                return false;

            return true;
        }

        public void SetVehicleDamageValues(string initialExplosionId, 
                                            float initialMaxDamage, 
                                            float initialMinDamageIncrement, 
                                            float initialMinInstantExplosionDamageIncrement, 
                                            Vector2 initialExplosionDelayTimeRange,
                                            float initialMinSoundDamage)
        {
            maxDamage = initialMaxDamage;
            minDamageIncrement = initialMinDamageIncrement;

            SetExplosionValues (initialExplosionId,
                                initialMinInstantExplosionDamageIncrement,
                                initialExplosionDelayTimeRange);

            // Fractions of MaxDamage where the Smoke, Fire and Explode stages begin. With max 70,
            // smoke starts at 23.1 and fire at 46.2.
            damageThresholds = new float[] { 0.0f, 0.33f, 0.66f, 1.0f };


            damageThresholdParticles = new Dictionary<DamageThresholdCategory, ParticleSystem>();
            foreach(DamageThresholdCategory category in Enum.GetValues(typeof(DamageThresholdCategory)))
            {
                damageThresholdParticles.Add(category, null);
            }

            minSoundDamage = initialMinSoundDamage;
        }

        protected override void Explode()
        {
            base.Explode();
            // The vehicle-specific notification follows the base explosion notification, and
            // threshold particles are stopped after it.
            notifier.Trigger(new NotificationMiniGameVehicleExploded(this));

            DisableDamageThresholdParticles();
        }

        private void DisableDamageThresholdParticles()
        {
            foreach (ParticleSystem particles in damageThresholdParticles.Values)
            {
                if (particles != null)
                    particles.Stop(true);
            }
        }

        /// <summary>
        /// Hides the inherited Trigger, so notifications sent through it are dropped when Manager
        /// is null. Calls through notifier do not pass this check.
        /// </summary>
        protected new void Trigger(NeonPlay.NotificationManagement.INotification notification)
        {
            if (Manager != null)
            {
                base.Trigger(notification);
            }
        }

        protected override void UpdatePreExplodedAppearance(float fractionTowardExplosion)
        {

        }

        protected override void ChangeAppearanceToExploded()
        {

        }

        /// <summary>
        /// Runs the whole base chain first, so any explosion has already happened before stages are
        /// checked. The impact sound is decided on the raw damage even when the base dropped it, so
        /// a hit of 15 or more still sounds after maximum damage.
        /// </summary>
        protected override void IncrementDamage(float damage, bool fromCollision, bool ignoreMinDamageIncrement)
        {

            base.IncrementDamage(damage, fromCollision, ignoreMinDamageIncrement);

            // Walks the thresholds from highest to lowest and takes any that is above the current
            // stage and has been reached. At 50 of 70 (fraction 0.71) from NoVisibleEffect, index
            // 2 sets Fire, and index 1 then fails because it is not above Fire. The stage only
            // rises.
            if (!HasReachedMaxDamage)
            {
                for (int i = damageThresholds.Length - 1; i > -1; i--)
                {
                    if (i > (int)currentDamageThresholdCategory && TotalDamageFraction >= damageThresholds[i])
                    {
                        SetCurrentDamageThreshold((DamageThresholdCategory)i);
                    }
                }
            }


            // Hits smaller than minSoundDamage, burn ticks among them, play no impact sound.
            if (damage >= minSoundDamage)
                notifier.Trigger(new NotificationPlayMiniGameSceneSound(MiniGameSceneSoundEnums.MiniGameSceneSoundType.VehicleImpact, gameObject, 0.0f));
        }

        /// <summary>
        /// Stops every stored effect before taking a new one from the pool, so only the newest
        /// stage's particles play. If the pool returns nothing, the method returns before
        /// parenting.
        /// </summary>
        private void SetCurrentDamageThreshold(DamageThresholdCategory setDamageThreshold)
        {
            currentDamageThresholdCategory = setDamageThreshold;

            foreach(ParticleSystem particles in damageThresholdParticles.Values)
            {
                if (particles != null)
                    particles.Stop(true);
            }

            switch(currentDamageThresholdCategory)
            {
                case DamageThresholdCategory.Smoke:
                    GameObject smokeInstance = miniGameVfxManager.GetVfxInstance(MiniGameVfxManager.GameVfxType.SmokeSmall);
                    if (smokeInstance == null)
                        return;
                    damageThresholdParticles[currentDamageThresholdCategory] = smokeInstance.GetComponent<ParticleSystem>();
                break;

                case DamageThresholdCategory.Fire:
                    GameObject fireInstance = miniGameVfxManager.GetVfxInstance(MiniGameVfxManager.GameVfxType.SmokeAndFireSmall);
                    if (fireInstance == null)
                        return;
                    damageThresholdParticles[currentDamageThresholdCategory] = fireInstance.GetComponent<ParticleSystem>();
                break;
            }

            // The chosen effect is parented to the vehicle at its origin, so it moves with the
            // vehicle.
            GameObject particleGameObject = damageThresholdParticles[currentDamageThresholdCategory].gameObject;

            if (particleGameObject != null)
            {
                particleGameObject.transform.parent = transform;
                particleGameObject.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Floor hits with vertical relative speed under MinDamageIncrement count as zero. For the
        /// parked vehicle, a landing at 1.5 m/s downward does no damage, and the zero is then
        /// dropped by the minimum check and is too small for sparks.
        /// </summary>
        protected override float GetImpactMagnitudeFromCollision(Collision collision)
        {
            float magnitude = base.GetImpactMagnitudeFromCollision(collision);

            bool isFloorCollision = false;         
            isFloorCollision = (floorLayerMask.value & (1 << collision.gameObject.layer)) > 0;

            if (isFloorCollision)
            {
                if (Mathf.Abs(collision.relativeVelocity.y) < MinDamageIncrement)
                    magnitude = 0;
            }

            return magnitude;
        }

        /// <summary>
        /// Returns to the no-effect stage, stops its particles and disables damage, so
        /// SetCanTakeDamage(true) is needed before collisions count again.
        /// </summary>
        public override void ResetDamage()
        {
            base.ResetDamage();

            currentDamageThresholdCategory = DamageThresholdCategory.NoVisibleEffect;
            DisableDamageThresholdParticles();

            canTakeDamage = false;
        }

        public void SetCanTakeDamage(bool canTakeDamage)
        {
            this.canTakeDamage = canTakeDamage;
        }

        protected override void CollisionDetected(float collisionImpulse, ContactPoint[] contactPoints)
        {
            // Only impulses above 2 show effects. Sparks go at the mean contact point and are
            // parented to the vehicle.
            if (collisionImpulse > minSparkForce)
            {
                Vector3 totalForceOfImpanctPostion = CalculateAveragePositionFromContacts(contactPoints);

                GameObject sparks;
                sparks = miniGameVfxManager.GetVfxInstance(MiniGameVfxManager.GameVfxType.Sparks);
                if (sparks != null)
                {
                    sparks.transform.position = totalForceOfImpanctPostion;
                    sparks.transform.parent = transform;
                }

                Trigger(new NotificationVehicleDamage(this, totalForceOfImpanctPostion));

                if (crashVfx != VehicleVfxManager.GameVfxType.Nothing)
                {
                    foreach(Transform node in crashEffectsNodes)
                    {
                        GameObject effectGameObject;
                        effectGameObject = vehicleVfxManager.GetVfxInstance(crashVfx);

                        if (effectGameObject != null)
                        {
                            effectGameObject.transform.position = node.position;
                            effectGameObject.transform.rotation = node.rotation;

                            // Cement and milk splats are left unparented, so they stay where they
                            // were placed.
                            if (crashVfx != VehicleVfxManager.GameVfxType.CementSplat && 
                                crashVfx != VehicleVfxManager.GameVfxType.MilkSplat)
                                effectGameObject.transform.parent = this.transform;
                        }
                    }
                }
            }
        }
    }
}
