/*
 * Adds a one-shot explosion to damageable objects. After the base damage step, an object at
 * maximum damage explodes if the hit was large enough or skipped the minimum check. Explode sends
 * an explosion notification and swaps the appearance, and ResetDamage rearms it.
 */
using UnityEngine;
using NeonPlay;

namespace Game
{
    public abstract class MiniGameObjectDamageWithExplosion : MiniGameObjectDamage
    {
        protected string explosionId;
        public string ExplosionID { get { return explosionId; } }

        protected virtual Vector3 ExplosionPosition { get { return transform.position; } }

        private bool hasExploded = false;
        private float minInstantExplosionDamageIncrement;
        protected float MinInstantExplosionDamageIncrement {get{ return minInstantExplosionDamageIncrement; }}
        private Vector2 explosionDelayTimeRange;
        protected Vector2 ExplosionDelayTimeRange {get{ return explosionDelayTimeRange; }}

        /// <summary>
        /// Subclasses call this to set the explosion id and thresholds. The delay range is stored
        /// and exposed to subclasses.
        /// </summary>
        protected void SetExplosionValues(string initialExplosionId, 
                                            float initialMinInstantExplosionDamageIncrement, 
                                            Vector2 initialExplosionDelayTimeRange)
        {
            explosionId = initialExplosionId;
            minInstantExplosionDamageIncrement = initialMinInstantExplosionDamageIncrement;
            explosionDelayTimeRange = initialExplosionDelayTimeRange;
        }

        protected virtual void Explode()
        {
            // hasExploded is what stops later IncrementDamage calls at maximum damage from
            // exploding again.
            hasExploded = true;
            notifier.Trigger(new NotificationExplosion(explosionId, ExplosionPosition, false, true, transform));

            ChangeAppearanceToExploded();
        }

        protected abstract void UpdatePreExplodedAppearance(float fractionTowardExplosion);
        protected abstract void ChangeAppearanceToExploded();

        public void SetExplosionType(string setExplosionId)
        {
            explosionId = setExplosionId;
        }

        protected override void IncrementDamage(float damage, bool fromCollision, bool ignoreMinDamageIncrement)
        {
            base.IncrementDamage(damage, fromCollision, ignoreMinDamageIncrement);

            // With a minimum of 10, a hit of 12 that reaches the maximum explodes and a hit of 8
            // does not. A later hit of 10 or more, or a call that ignores the minimum, still
            // explodes it, because this check runs even when the base drops the hit.
            if (!hasExploded && HasReachedMaxDamage)
            {
                if (damage >= MinInstantExplosionDamageIncrement || ignoreMinDamageIncrement)
                {
                    Explode();
                }
            }
        }

        protected override void OnReachedMaxDamage()
        {
            
        }

        public override void ResetDamage()
        {
            base.ResetDamage();


            hasExploded = false;
        }
    }
}
