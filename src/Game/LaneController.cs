/*
 * Base for lane controllers. Once Initialise has given it a pool and a spawn timer, Update ticks
 * the timer while spawning is enabled. Each time the timer ends, it spawns a vehicle if the last
 * one has moved far enough from the spawn point; if not, and that vehicle is stopping, it raises
 * laneFullEvent. Subclasses supply the timer, the spawn point, pre-population and the per-vehicle
 * setup in their SpawnVehicle overrides.
 */
using System;
using UnityEngine;

namespace Game {

///<summary>Manages the traffic moving along a route, and provides input to the vehicle to control its drive.</summary>
public abstract class LaneController : MonoBehaviour {

	public Action laneFullEvent;
	
	protected Transform lastVehicleSpawnedTransform;
	protected Vehicle lastSpawnedVehicle;
	
	bool spawnVehicles;
	
	protected VehicleSpawnTimer spawnTimer;
	protected VehiclePoolManager vehiclePoolManager;

    protected float minDistanceBetweenVehicles;

    private float spawnVehicleRequiredWorldSpace;

    protected abstract Vector3 SpawnPosition { get; }

    protected LaneController()
    {
    }

    public virtual void Initialise(float initialSpawnVehicleRequiredWorldSpace, float minDistanceBetweenVehicles, VehiclePoolManager initialVehiclePoolManager)
    {    
        vehiclePoolManager = initialVehiclePoolManager;
        // The override must create spawnTimer here, because the subscription below uses it.
        InitialiseSpawnTimer();
        spawnVehicleRequiredWorldSpace = initialSpawnVehicleRequiredWorldSpace;
        this.minDistanceBetweenVehicles = minDistanceBetweenVehicles;

        spawnTimer.SpawnTimerEndedEvent += SpawnTimerEndedListener;
    }

    void SpawnTimerEndedListener()
    {
        
        if (!HasRoomToSpawn())
        {
            if (lastSpawnedVehicle.Drive.CurrentDriveState == VehicleDrive.DriveState.stopping && laneFullEvent != null)
            {
                laneFullEvent();
            }            
        }
        else
        {
            SpawnVehicle(minDistanceBetweenVehicles);
        }
    }
    
    public virtual void SpawnVehicle(float minDistanceBetweenVehicles)
    {
        Vehicle vehicle = vehiclePoolManager.GetRandomVehicle();

        if (vehicle != null)
            SpawnVehicle(vehicle, minDistanceBetweenVehicles);
    }

    public virtual void SpawnVehicle(string vehicleId, float minDistanceBetweenVehicles)
    {
        Vehicle vehicle = vehiclePoolManager.GetVehicle(vehicleId);

        if (vehicle != null)
            SpawnVehicle(vehicle, minDistanceBetweenVehicles);
    }
    
    public virtual void SpawnVehicle(Vehicle spawnVehicle, float minDistanceBetweenVehicles)
    {    
        spawnVehicle.ActivateVehicle(true);

        lastSpawnedVehicle = spawnVehicle;
    }

    bool HasRoomToSpawn()
    {
        if (lastVehicleSpawnedTransform == null)
        {
            return true;
        }

        // Example: with spawnVehicleRequiredWorldSpace at 5, a last vehicle whose rear is 4.9
        // units from the spawn point blocks spawning, and one at 5.1 allows it. Before any spawn,
        // or after Reset, the transform is null and spawning is allowed.
        return ((lastSpawnedVehicle.VehicleRearWorldPosition - SpawnPosition).magnitude > spawnVehicleRequiredWorldSpace);
    }
    
    public virtual void StartTraffic( bool prePopulate ){
		spawnVehicles = true;
		// The timer is restarted before pre-population, so a PrePopulateLane override can change
		// the first spawn time afterwards.
		spawnTimer.ResetAndStart();
		
		if( prePopulate )
			PrePopulateLane();
	}

	void Update()
	{
		if( spawnVehicles )
			spawnTimer.UpdateTimer();
	}
	
	protected abstract void InitialiseSpawnTimer();
	
	protected abstract void PrePopulateLane();

    public void Reset()
    {
        // Clearing the transform makes the next room check pass no matter where the old vehicles
        // are.
        lastVehicleSpawnedTransform = null;
        lastSpawnedVehicle = null;
    }

    public void EnableSpawnVehicles( bool enable ){
		spawnVehicles = enable;
	}
}
}
