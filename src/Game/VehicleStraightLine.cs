/*
 * Runs a vehicle on a straight route that deactivates itself when it reaches the end.
 * SetVehicleDrive keeps a straight-line drive reference alongside the base one. BeginDrive enables
 * every child collider and makes the rigidbody non-kinematic, caching both lookups on first use.
 */
using UnityEngine;

namespace Game
{
	public class VehicleStraightLine : VehicleOnRails
	{
		private VehicleDriveStraightLine DriveMiniGame;

		private Collider[] cachedColliders;
		private Rigidbody cachedRigidbody;

		#region OnRail Methods

		public override void VehicleReachedEndOfRoute()
		{
			ActivateVehicle( false );
		}

		private void OnAfterRouteAnimationEndedListener()
		{
			ActivateVehicle( false );
		}

		private void EnableColliders ( bool enable )
		{
			if ( cachedColliders == null )
			{
				// Cached once, so colliders added to children later are not toggled.
				cachedColliders = GetComponentsInChildren<Collider>();
			}

			for ( int i = 0; i < cachedColliders.Length; i++ )
			{
				cachedColliders[ i ].enabled = enable;
			}
		}

		public override void SetRoute( VehicleRoute vehicleRoute , float topSpeed , float minDistanceFromVehicleInFront )
		{
			gameObject.SetActive( true );
			// A route that is not a straight line becomes null here.
			VehicleRouteStraightLine route = vehicleRoute as VehicleRouteStraightLine;

			DriveMiniGame.SetRoute( route , topSpeed , vehicleModel.LocalBounds.size.z , minDistanceFromVehicleInFront );
		}

		protected override void SetVehicleDrive( VehicleDrive vehicleDrive )
		{
			base.SetVehicleDrive( vehicleDrive );
			DriveMiniGame = vehicleDrive as VehicleDriveStraightLine;
		}

		public override void BeginDrive()
		{
			base.BeginDrive();
			EnableColliders( true );
			if ( cachedRigidbody == null )
			{
				cachedRigidbody = GetComponent<Rigidbody>();
			}
			cachedRigidbody.isKinematic = false;
		}

		#endregion
	}
}
