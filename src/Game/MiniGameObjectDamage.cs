/*
 * Base for mini-game objects that build up damage until a maximum. Collisions, external forces and
 * a manual call all feed IncrementDamage. It drops hits at or below the minimum increment and
 * raises hasTakenDamageEvent. Once the maximum is reached it raises onReachedMaxDamageEvent and
 * then OnReachedMaxDamage. Subclasses define the maximum, the minimum increment, which collisions
 * count and what a counted collision shows.
 */
using System;
using NeonPlay;
using NeonPlay.Execution;
using NeonPlay.NotificationManagement;
using UnityEngine;
using NeonPlay.Collections.Generic;

namespace Game
{
    public abstract class MiniGameObjectDamage : ManagedBehaviour<GameplayManager>
    {
        #region Variables

        public INotifier notifier { get; set; }

        /// <summary>
        /// When set, physics collisions are ignored, and damage comes only through
        /// ManuallyCallCollision and the other public entry points.
        /// </summary>
        [SerializeField] private bool dontUseOnCollisionEnter = false;

        public float CurrentDamage { get; protected set; }
        protected abstract float MaxDamage { get; }
        protected bool HasReachedMaxDamage { get { return CurrentDamage >= MaxDamage; } }
        protected float TotalDamageFraction { get { return CurrentDamage / MaxDamage; } }
        public abstract float MinDamageIncrement { get; }

        protected Rigidbody cachedRigidbody;
        protected MiniGameVfxManager miniGameVfxManager;
        protected VehicleVfxManager vehicleVfxManager;

        public Action<float> hasTakenDamageEvent;
        public Action onReachedMaxDamageEvent;

        #endregion

        #region Initial Methods

        public override void Awake()
        {
            base.Awake();
            cachedRigidbody = GetComponent<Rigidbody>();
        }

        #endregion

        #region Update And Collisions

        protected virtual void Update()
        {

        }

        /// <summary>
        /// Rejected damage raises no events. With MinDamageIncrement 2, a hit of 2 is dropped
        /// unless ignoreMinDamageIncrement is set, while 2.5 is added. The maximum is checked again
        /// after adding, so the max-damage callbacks fire on the crossing hit, and the early return
        /// stops them from firing again.
        /// </summary>
        protected virtual void IncrementDamage(float damage, bool fromCollision, bool ignoreMinDamageIncrement)
        {
            if (HasReachedMaxDamage)
                return;


            if (damage <= MinDamageIncrement && !ignoreMinDamageIncrement)
                return;


            CurrentDamage += damage;

            if (hasTakenDamageEvent != null)
                hasTakenDamageEvent(damage);

            if (HasReachedMaxDamage)
            {
                if (onReachedMaxDamageEvent != null)
                    onReachedMaxDamageEvent();

                OnReachedMaxDamage();
            }
        }

        public virtual void ReceivedExternalForceDamage(float force)
        {
            IncrementDamage(force, false, false);
        }

        public void SetManagers(MiniGameVfxManager setMiniGameVfxManager, VehicleVfxManager setVehicleVfxManager)
        {
            miniGameVfxManager = setMiniGameVfxManager;
            vehicleVfxManager = setVehicleVfxManager;
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (dontUseOnCollisionEnter)
                return;

            if (!IsValidCollision(collision))
                return;

            ResolveCollision(collision);

        }

        /// <summary>
        /// Damage is added before CollisionDetected runs, so subclasses see the updated
        /// CurrentDamage. Nothing runs once the maximum is reached.
        /// </summary>
        private void ResolveCollision(Collision collision)
        {
            if (HasReachedMaxDamage)
                return;

            float collisionImpulse = GetImpactMagnitudeFromCollision(collision);

            IncrementDamage(collisionImpulse, true, false);
            CollisionDetected(collisionImpulse, collision.contacts);
        }

        /// <summary>
        /// Skips both the dontUseOnCollisionEnter flag and IsValidCollision.
        /// </summary>
        public void ManuallyCallCollision(Collision collision)
        {
            ResolveCollision(collision);
        }

        /// <summary>
        /// Adding a full MaxDamage reaches the maximum from any current damage, as long as
        /// MaxDamage exceeds MinDamageIncrement.
        /// </summary>
        public void ManuallCallHitMaxDamage()
        {
            IncrementDamage(MaxDamage, false, false);
        }

        /// <summary>
        /// Scales relative velocity by the other body's mass over this one's. A 1000 kg car meeting
        /// a 500 kg body at 3 m/s gives 6, and a collider with no rigidbody gives the plain speed.
        /// </summary>
        protected virtual float GetImpactMagnitudeFromCollision(Collision collision)
        {
            Vector3 forceOfImpact = collision.relativeVelocity;

            float mass = 1;

            if (collision.rigidbody != null)
            {
                mass = 0;
                if (cachedRigidbody != null) // to avoid divide by 0 error, at the moment we use one way triggers so we won'y have a rigidbody
                {
                    mass = collision.rigidbody.mass / cachedRigidbody.mass;
                }
                else
                {
                    mass = collision.rigidbody.mass;
                }
            }

            forceOfImpact *= mass;

            return forceOfImpact.magnitude;
        }

        /// <summary>
        /// Sums the contact points and multiplies by one over their count, giving their mean
        /// position.
        /// </summary>
        protected Vector3 CalculateAveragePositionFromContacts(ContactPoint[] contactPoints)
        {
            Vector3 totalForceOfImpactPosition = Vector3.zero;
            
            for (int i = 0; i < contactPoints.Length; i++)
            {
                totalForceOfImpactPosition += contactPoints[i].point;
            }

            totalForceOfImpactPosition *= (1.0f / contactPoints.Length);

            return totalForceOfImpactPosition;
        }

        #endregion

        #region Abstract Methods

        protected abstract bool IsValidCollision(Collision collision);
        protected abstract void CollisionDetected(float collisionImpulse, ContactPoint[] contactPoints);
        protected abstract void OnReachedMaxDamage();

        #endregion


        public virtual void ResetDamage()
        {
            CurrentDamage = 0.0f;
        }
    }
}
