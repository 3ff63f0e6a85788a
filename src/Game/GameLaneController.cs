/*
 * Runs one lane of the mini game. It takes spawn timing and top speed from the player or the
 * crossing-lane fields of the difficulty data, fills the lane with vehicles at set positions, and
 * tags each spawned vehicle with its lane. SetLaneData must run before Initialise, because the
 * base Initialise calls InitialiseSpawnTimer, which reads the difficulty data and the lane flag. A
 * spawn passes down through the straight-line, on-rails and base controllers before this class
 * sets the vehicle's lane fields. A one-shot forced ID can replace the next random pick.
 */
using NeonPlay;
using UnityEngine;

namespace Game {
	public class GameLaneController : LaneControllerStraightLineRoute {

		[SerializeField] protected VehicleRouteMiniGame vehicleRoute;

		[SerializeField] int laneId;
		bool isPlayerLane;

        bool forceVehicleSpawn;
        string forceVehicleSpawnVehicleId;        

		/// <summary>
		/// Fractions along the route, one vehicle per entry; an empty array leaves the lane with no
		/// vehicles.
		/// </summary>
		[SerializeField] float[] prePopulationPositions;

		DataStorageMiniGameNode.MiniGameDifficulty difficultyMeta;
		
		VehiclePoolManagerGame VehiclePoolManagerGame{ get{ return vehiclePoolManager as VehiclePoolManagerGame; } }
		
		/// <summary>
		/// Player lanes use vehicleTopSpeed and all other lanes use intersectingVehicleTopSpeed;
		/// the value is read each time a spawned vehicle is given its route.
		/// </summary>
		protected override float VehicleTopSpeed {  get{ return isPlayerLane ? difficultyMeta.vehicleTopSpeed : difficultyMeta.intersectingVehicleTopSpeed;  } }

		public int LaneId { 
			get{
				return laneId;
			}
		}
		
		protected override VehicleRouteStraightLine StraightLineVehicleRoute {
			get {
				return vehicleRoute;
			}
		}
		protected override Vector3 SpawnPosition {
			get {
				return vehicleRoute.RouteStartPosition;
			}
		}

		public override void Initialise(float initialSpawnVehicleRequiredWorldSpace, float minDistanceBetweenVehicles, VehiclePoolManager initialVehiclePoolManager)
		{
			base.Initialise(initialSpawnVehicleRequiredWorldSpace, minDistanceBetweenVehicles, initialVehiclePoolManager);

			// Throws InvalidCastException unless the manager passed in is a
			// VehiclePoolManagerGame, which PrePopulateLane needs for its random vehicles.
			vehiclePoolManager = (VehiclePoolManagerGame)initialVehiclePoolManager;
		}

		public void SetLaneData( DataStorageMiniGameNode.MiniGameDifficulty initialDifficultyMeta, bool initialIsPlayerLane ){
			difficultyMeta = initialDifficultyMeta;
			isPlayerLane = initialIsPlayerLane;
		}
		
		/// <summary>
		/// Both branches build the same timer type and differ only in taking the player or the
		/// enemy fields of the difficulty data.
		/// </summary>
		protected override void InitialiseSpawnTimer()
		{			
			if( isPlayerLane ){
				float minSpawnTime = difficultyMeta.playerMinSpawnTime;
				float maxSpawnTime = difficultyMeta.playerMaxSpawnTime;
				float timeToMaxDifficulty = difficultyMeta.playerTimeToMaxDifficulty;
				float additionalSpawnTimeMultiplier = difficultyMeta.playerAdditionalSpawnTimeMultiplier;
				spawnTimer = new VehicleSpawnTimerTPLLaneStyle( minSpawnTime, maxSpawnTime, timeToMaxDifficulty, additionalSpawnTimeMultiplier );
			} else {
				float minSpawnTime = difficultyMeta.enemyMinSpawnTime;
				float maxSpawnTime = difficultyMeta.enemyMaxSpawnTime;
				float timeToMaxDifficulty = difficultyMeta.enemyTimeToMaxDifficulty;
				float additionalSpawnTimeMultiplier = difficultyMeta.enemyAdditionalSpawnTimeMultiplier;
				spawnTimer = new VehicleSpawnTimerTPLLaneStyle( minSpawnTime, maxSpawnTime, timeToMaxDifficulty, additionalSpawnTimeMultiplier );
			}
		}
		
		protected override void PrePopulateLane()
		{		
			int totalVehiclesInLane = prePopulationPositions.Length;
			
			// NB. the prepopulation positions are iterated backwards so that the front vehicles are set up first
			for( int i = totalVehiclesInLane - 1; i > -1; i-- ){
				
				float prePopulationPosition = prePopulationPositions[i];

				VehicleMiniGame newSpawnVehicle = (VehicleMiniGame)VehiclePoolManagerGame.GetRandomVehicle();
				
				SpawnVehicle( newSpawnVehicle, minDistanceBetweenVehicles );
				
				// The fraction is set after SpawnVehicle, which is where the vehicle gets its
				// route and starts driving.
				newSpawnVehicle.DriveMiniGame.SetFractionAlongRoute( prePopulationPosition );
			}
			
			// StartTraffic has already called ResetAndStart before PrePopulateLane, so this first
			// spawn time is set after the timer's reset.
			spawnTimer.ManuallySetFirstSpawnTime( Mathf.Infinity );
		}

        public override void SpawnVehicle(float minDistanceBetweenVehicles)
        {
            // A forced ID applies to one spawn only and replaces the random pick.
            if (forceVehicleSpawn)
            {    
                // The flag is cleared before the spawn, so an ID the pool can't supply is dropped
                // rather than retried on the next spawn.
                forceVehicleSpawn = false;

                // Spawns the forced ID through the base's ID form.
                SpawnVehicle(forceVehicleSpawnVehicleId, minDistanceBetweenVehicles);
            }
            else
            {
                base.SpawnVehicle(minDistanceBetweenVehicles);
            }                           
        }

        public void ForceSpawnVehicle(string vehicleId)
        {
            forceVehicleSpawn = true;
            // A second call before the next spawn replaces the stored ID, so only one forced spawn
            // is ever queued.
            forceVehicleSpawnVehicleId = vehicleId;
        }

        public override void SpawnVehicle(Vehicle newSpawnVehicle, float minDistanceBetweenVehicles)
        {
            base.SpawnVehicle(newSpawnVehicle, minDistanceBetweenVehicles);
            
            VehicleMiniGame vehicleMiniGame = newSpawnVehicle as VehicleMiniGame;

            // Set after the base chain has activated and routed the vehicle. Every vehicle spawned
            // in this lane must be a VehicleMiniGame, since the as cast gives null otherwise.
            vehicleMiniGame.SetIsInPlayerLane(isPlayerLane);
            vehicleMiniGame.SetLane(laneId);
        }
    }
}
