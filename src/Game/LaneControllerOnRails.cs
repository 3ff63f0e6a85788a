using UnityEngine;

namespace Game {
///<summary>Manages the traffic moving along a route, and provides input to the vehicle to control its drive.</summary>
public abstract class LaneControllerOnRails : LaneController {

	protected LaneControllerOnRails()
    {
    }

	protected VehicleOnRails LastOnRailsVehicleSpawned{ get{ return (VehicleOnRails)lastSpawnedVehicle; } }

	/// <summary>
	/// Links each new vehicle to the one spawned before it, which will be ahead of it in the lane.
	/// </summary>
	public override void SpawnVehicle(Vehicle spawnVehicle, float minDistanceBetweenVehicles)
	{
		VehicleOnRails newSpawnVehicleOnRails = spawnVehicle as VehicleOnRails;

		// Read before the base call replaces the last spawned vehicle.
		newSpawnVehicleOnRails.SetVehicleInFront( LastOnRailsVehicleSpawned );
		base.SpawnVehicle(spawnVehicle, minDistanceBetweenVehicles);
	}
}
}
