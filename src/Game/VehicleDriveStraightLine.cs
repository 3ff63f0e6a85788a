/*
 * Moves a drive's transform directly to its current fraction along a straight route, with the
 * constructor values passed through unchanged.
 */
using UnityEngine;

namespace Game
{
	public class VehicleDriveStraightLine : VehicleDriveOnRails
	{
		public VehicleDriveStraightLine(
			Transform vehicleTransform,
			float vehicleTopSpeedInUnitsPerSecond,
			float vehicleAccelerationTimeToReachTopSpeed,
			float vehicleBrakeTimeToComeToHaltFromTopSpeed,
			float vehicleMinWorldDistanceFromOtherVehicle)
			: base(
			vehicleTransform, vehicleTopSpeedInUnitsPerSecond, vehicleAccelerationTimeToReachTopSpeed,
			vehicleBrakeTimeToComeToHaltFromTopSpeed, vehicleMinWorldDistanceFromOtherVehicle) { }

		protected override void UpdateVehicleTransform()
		{
			// Does nothing until SetRoute has set a route.
			if ( commonRoute == null )
			{
				return;
			}
			transform.position = commonRoute.GetPositionOnRoute( fractionAlongRoute );
		}
	}
}
