/*
 * Damage component for petrol station pieces that explodes at a marker transform and chains to its
 * siblings. When the first sibling under the same parent explodes, it schedules each other sibling
 * to hit max damage after a random 0.2 to 0.6 second wait, and ResetDamage stops chains that are
 * still waiting.
 */
using System.Collections;
using NeonPlay;
using UnityEngine;

namespace Game
{
	public class PetrolStationDamageComponent : MiniGameObjectDamageWithExplosion
	{
		[SerializeField] private ExplosionManager.ExplosionType explosionType;
		[SerializeField] private Transform explosionPositionMarker;

		private bool blockOtherExplosions;

		
		protected override float MaxDamage
		{
			get { return 2f; }
		}

		protected override Vector3 ExplosionPosition
		{
			get { return explosionPositionMarker.transform.position; }
		}

		public override float MinDamageIncrement
		{
			get { return 1f; }
		}

		public override void OnInitialise(GameplayManager ownerManager)
		{
			base.OnInitialise(ownerManager);
			
			// Passes the enum member's name (Small, Medium or Large) as a string.
			SetExplosionValues(explosionType.ToString(), 0f, Vector2.zero);
		}

		protected override void UpdatePreExplodedAppearance(float fractionTowardExplosion){}
		protected override void ChangeAppearanceToExploded(){}

		protected override bool IsValidCollision(Collision collision)
		{
			return true;
		}

		protected override void CollisionDetected(float collisionImpulse, ContactPoint[] contactPoints){}
		
		protected override void Explode()
		{
			base.Explode();

			// Cleared so the delayed explosions scheduled below are allowed to fire.
			blockOtherExplosions = false;
			var allDamageComponents = transform.parent.GetComponentsInChildren<PetrolStationDamageComponent>();

			var amountExploding = 0;
			foreach (var c in allDamageComponents)
			{
				if (c.HasReachedMaxDamage)
				{
					amountExploding += 1;
				}
			}
			
			// The count includes this component, so a value of 1 means this is the first to reach
			// max damage and it starts the chain; siblings that explode later see 2 or more and
			// schedule nothing new.
			if (amountExploding == 1)
			{
				DelayOtherExplosions(allDamageComponents);
			}
		}
		
		private void DelayOtherExplosions(PetrolStationDamageComponent[] otherDamageComponents)
		{
			foreach (var otherComponent in otherDamageComponents)
			{
				// Instance IDs are compared so that this component never schedules itself.
				if (otherComponent.GetInstanceID() != this.GetInstanceID())
				{
					StartCoroutine(DelayExplosion(otherComponent));
				}
			}
		}

		private IEnumerator DelayExplosion(PetrolStationDamageComponent otherDamageComponent)
		{
			yield return new WaitForSeconds(Random.Range(0.2f,0.6f));
			// After the wait, the flag checked is this component's, and ResetDamage sets it, so a
			// reset during the wait cancels the sibling's explosion.
			if (!blockOtherExplosions)
			{
				otherDamageComponent.ManuallCallHitMaxDamage();
			}
		}

		public override void ResetDamage()
		{
			base.ResetDamage();
			blockOtherExplosions = true;
			
		}
	}
}
