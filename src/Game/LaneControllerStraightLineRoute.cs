/*
 * Gives on-rails lanes a straight-line route. Initialise sets up the route after the base setup.
 * Each spawned vehicle gets that route, the lane's top speed and the spacing, starts driving, and
 * has its transform recorded before the base chain runs.
 */
using UnityEngine;

namespace Game {
///<summary>Manages the traffic moving along a route, and provides input to the vehicle to control its drive.</summary>
public abstract class LaneControllerStraightLineRoute : LaneControllerOnRails {

    protected abstract float VehicleTopSpeed { get; }

    protected abstract VehicleRouteStraightLine StraightLineVehicleRoute { get; }

    protected LaneControllerStraightLineRoute()
    {
    }

    VehicleStraightLine LastStraightLineVehicleSpawned { get { return (VehicleStraightLine)lastSpawnedVehicle; } }

    public override void Initialise(float initialSpawnVehicleRequiredWorldSpace, float minDistanceBetweenVehicles, VehiclePoolManager initialVehiclePoolManager)
    {
        base.Initialise(initialSpawnVehicleRequiredWorldSpace, minDistanceBetweenVehicles, initialVehiclePoolManager);

        StraightLineVehicleRoute.Initialise();
    }

    protected override Vector3 SpawnPosition{ get{ return StraightLineVehicleRoute.RouteStartPosition; } }

    public override void SpawnVehicle(Vehicle newSpawnVehicle, float minDistanceBetweenVehicles)
    {
        VehicleStraightLine newSpawnStraightLineVehicle = newSpawnVehicle as VehicleStraightLine;

        newSpawnStraightLineVehicle.SetRoute(StraightLineVehicleRoute, VehicleTopSpeed, minDistanceBetweenVehicles);
        newSpawnStraightLineVehicle.BeginDrive();
        
        lastVehicleSpawnedTransform = newSpawnStraightLineVehicle.transform;
    
        // The on-rails base then links this vehicle behind the previous one. It reads that vehicle
        // before LaneController overwrites lastSpawnedVehicle with this one.
        base.SpawnVehicle(newSpawnVehicle, minDistanceBetweenVehicles);
    }        
}
}
