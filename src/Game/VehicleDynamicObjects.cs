/*
 * Switches a vehicle's parts from a resting state to custom behaviour once the vehicle takes
 * damage. Initialise subscribes to the damage event, and the first damage activates the parts with
 * the damage amount as strength. ResetDynamicObjects rearms them.
 */
using UnityEngine;

using NeonPlay;

namespace Game
{

	/// <summary>
	/// Controls a collection of objects that are 'dynamic', ie have custom behaviour applied to them when the vehicles is damaged.
	/// </summary>
	public abstract class VehicleDynamicObjects : UnityBehaviour
	{
		private MiniGameObjectDamage vehicleObjectDamage;
		protected Rigidbody parentVehicleRigidbody;

		protected abstract void ActivateDynamicObjects( float strength );
		protected abstract void DeactivateDynamicObjects();

		protected bool HasActivated { get; private set; }

		public override void Awake()
		{
			base.Awake();
			DeactivateDynamicObjects();
		}

		private void HasTakenDamageListener( float damageTaken )
		{
			Activate( damageTaken );
		}


		public void Initialise( MiniGameObjectDamage objectDamage, Rigidbody vehicleRigidbody )
		{
			vehicleObjectDamage = objectDamage;
			parentVehicleRigidbody = vehicleRigidbody;
			vehicleObjectDamage.hasTakenDamageEvent += HasTakenDamageListener;
		}

		protected void Activate(float damageTaken)
		{
			// The latch turns later damage into a no-op until ResetDynamicObjects clears it.
			if ( HasActivated == false )
			{
				HasActivated = true;
				ActivateDynamicObjects( damageTaken );
			}
		}

		public virtual void ResetDynamicObjects()
		{
			HasActivated = false;
			DeactivateDynamicObjects();
		}
	}
}
