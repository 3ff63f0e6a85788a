using System;
using UnityEngine;

namespace Game
{
	/// <summary> 
	/// Base class for all vehicles that drive on a specfic route that was predetermined by the game.
	/// </summary>
	public abstract class VehicleOnRails : Vehicle
	{
		/// <summary>
		/// Public delegate field, so any caller may replace or invoke it directly.
		/// </summary>
		public Action OnReachedEndOfRoute;
		private VehicleDriveOnRails DriveMiniGame;

		public abstract void VehicleReachedEndOfRoute();

		#region Interface

		protected override void SetVehicleDrive( VehicleDrive vehicleDrive )
		{
			base.SetVehicleDrive( vehicleDrive );
			DriveMiniGame = vehicleDrive as VehicleDriveOnRails;
		}

		public float RearPosition
		{
			get
			{
				return DriveMiniGame.VehicleRearPosition;
			}
		}

		public Vector3 RearPhysicalPosition
		{
			get
			{
				return DriveMiniGame.PhysicalRearPosition;
			}
		}

		public override void Update()
		{
			base.Update();
			// Fires each frame while at the end with the drive on; the subclass must disable the
			// vehicle to stop repeats.
			if ( DriveMiniGame.HasReachedEndOfRoute && DriveMiniGame.DriveModeEnabled )
			{
				// Inform other objects (vehicles) that are linked to this one of the event.
				if ( OnReachedEndOfRoute != null )
				{
					// Raised before VehicleReachedEndOfRoute so followers unlink while this
					// vehicle is still active.
					OnReachedEndOfRoute();
				}
				VehicleReachedEndOfRoute();
			}
		}

		public virtual void SetRoute(VehicleRoute vehicleRoute, float topSpeed, float minDistanceFromVehicleInFront)
		{
			gameObject.SetActive(true);
			// Vehicle length comes from the model bounds, so the model must exist first.
			DriveMiniGame.SetRoute( vehicleRoute, topSpeed, vehicleModel.LocalBounds.size.z, minDistanceFromVehicleInFront );
		}

		public void SetFractionAlongRoute( float fraction )
		{
			DriveMiniGame.SetFractionAlongRoute( fraction );
		}

		public void SetVehicleInFront( VehicleOnRails vehicleInFront )
		{
			DriveMiniGame.SetVehicleInFront( vehicleInFront );
		}

		#endregion
	}
}
