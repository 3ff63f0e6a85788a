/*
 * Drives a vehicle in a straight line along a mini-game route. The inherited route logic decides
 * speed and stop targets, and each FixedUpdate turns the speed into a Rigidbody velocity. A
 * braking listener raises EmergencyBrakeEvent when the vehicle must stop hard at near top speed.
 * Once RaycastForObstacles is called, the obstacle stop position comes from a forward raycast, not
 * from the linked vehicle in front. The first hit within braking range is latched until
 * ResetDrive. TotalStationaryTime accumulates while stopping below half top speed.
 */
using UnityEngine;

namespace Game
{
	/// <summary>
	/// Custom drive for the mini game. 
	/// Follows a spline for movement, and takes instruction from a FSM on when to drive, brake and near a junction or trafic light.
	/// </summary>
	public class VehicleDriveMiniGame : VehicleDriveStraightLine
	{
		#region Events
		// ----------------------------------------- Events ------------------------------------------
		public event System.Action EmergencyBrakeEvent;

		#endregion

		#region Fields
		// -------------------------------------- Cached Fields --------------------------------------
		private VehicleRouteMiniGame route;
		private Rigidbody rigidbody;

		private const float fractionOfTopSpeedConsideredStationary = 0.5f;

		/// <summary>
		/// Set once by RaycastForObstacles; ResetDrive clears only the latched result, not this
		/// flag.
		/// </summary>
		private bool raycastForObstacles;
		private bool raycastResultedInStop;
		private float raycastStopPosition;

		#endregion

		#region Constructors
		// ---------------------------------------- Constructors -----------------------------------------
		public VehicleDriveMiniGame(
			Transform vehicleTransform,
			float vehicleTopSpeedInUnitsPerSecond,
			float vehicleAccelerationTimeToReachTopSpeed,
			float vehicleBrakeTimeToComeToHaltFromTopSpeed,
			float vehicleMinWorldDistanceFromOtherVehicle,
			Rigidbody vehicleRigidbody)
			: base(
			vehicleTransform, vehicleTopSpeedInUnitsPerSecond, vehicleAccelerationTimeToReachTopSpeed,
			vehicleBrakeTimeToComeToHaltFromTopSpeed, vehicleMinWorldDistanceFromOtherVehicle)
		{
			rigidbody = vehicleRigidbody;
			StartedToBrakeEvent += StartedToBrakeEventListener;
		}

		#endregion

		#region Interface
		// ------------------------------------------- Interface --------------------------------------------

		private float StationaryUpperThreshold
		{
			get
			{
				// Example: a top speed of 0.2 route fractions per second gives a threshold of 0.1.
				return TopSpeed * fractionOfTopSpeedConsideredStationary;
			}
		}
		public float TotalStationaryTime { get; private set; }

		public VehicleMiniGame VehicleInFront
		{
			get
			{
				return (VehicleMiniGame)vehicleInFront;
			}
		}

		public Vector3 VehicleFrontWorldPosition
		{
			get
			{
				// Half the vehicle length along the route direction gives the front, raised 0.1
				// units.
				return transform.position
					+ route.NormalizedStartRouteVector * vehicleLength * .5f
					+ Vector3.up * 0.1f;
			}
		}

		public override void SetRoute(
			VehicleRoute vehicleRoute,
			float topSpeed,
			float vehicleLength,
			float vehicleMinDistanceFromVehicleInFront)
		{
			base.SetRoute(vehicleRoute, topSpeed, vehicleLength, vehicleMinDistanceFromVehicleInFront);
			route = vehicleRoute as VehicleRouteMiniGame;
			transform.forward = route.NormalizedStartRouteVector;
		}

		private void StartedToBrakeEventListener()
		{
			// Example: with maxBrakeDistance 0.2 and 0.1 left to the stop target, the ratio is
			// 0.5, which is below 0.55, so the emergency event fires.
			bool isMovingQuikly = ( CurrentSpeedFraction >= 0.95f );
			if ( isMovingQuikly )
			{
				float distanceToStopPosition = stopPositionTarget - VehicleFrontPosition;
				float distanceRelativeMaxBreak = distanceToStopPosition / maxBrakeDistance;
				if ( distanceRelativeMaxBreak < 0.55f )
				{
					EmergencyBrakeEvent.Invoke();
				}
			}
		}
		protected override void UpdateCarDrive()
		{
			// Drops the link as soon as the vehicle in front stops driving, so it no longer sets a
			// stop position.
			if ( VehicleInFront != null )
			{
				if ( VehicleInFront.Drive.DriveModeEnabled == false )
				{
					RemoveLinkToVehicleInFront();
				}
			}

			base.UpdateCarDrive();

			// The route direction is reapplied after the base update moves the vehicle.
			transform.forward = route.NormalizedStartRouteVector;

			// Add time to stationary if needed
			if ( CurrentDriveState == DriveState.stopping && CurrentSpeed < StationaryUpperThreshold )
			{
				TotalStationaryTime += Time.deltaTime;
			}
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();
			if ( DriveModeEnabled )
			{
				// CurrentSpeed is in route fractions per second, so multiplying by the route
				// length gives world units. For example, 0.1 × 50 gives 5 units per second along
				// the route.
				rigidbody.velocity = CurrentSpeed * ( route.NormalizedStartRouteVector * route.RouteLength );
			}
		}

		public void RaycastForObstacles()
		{
			raycastForObstacles = true;
		}


		/// <summary>
		/// Calculates if there is an obstacle infront of this vehicle that it should stop infront of.
		/// </summary>
		/// <returns>Position it should stop in fraction along the route.</returns>
		protected override float GetOtherVehicleStopPosition()
		{
			float position = float.PositiveInfinity;
			if ( raycastForObstacles )
			{
				// A latched stop is returned without casting again.
				if ( raycastResultedInStop )
				{
					position = raycastStopPosition;
					return position;
				}

				RaycastHit hit;

				// Only the layer of this vehicle.
				if ( Physics.Raycast( VehicleFrontWorldPosition , transform.forward , out hit , route.RouteLength , 1 << transform.gameObject.layer ) )
				{
					if ( hit.collider.isTrigger == false )
					{
						position = route.GetPositionAsFractionOnRoute( hit.point ) - minDistanceFromOtherVehicle - vehiclePositionToFrontLengthAsFractionOfRoute;

						// This should be done to match the maxBreakDistance method on the vehicle
						if ( ( hit.point - VehicleFrontWorldPosition ).magnitude <= maxBrakeDistance * route.RouteLength )
						{
							raycastResultedInStop = true;
							raycastStopPosition = position;
							return position;
						}
					}
				}

				// Trigger hits, hits beyond braking range, and misses give infinity and are not
				// latched, so the next call casts again.
				return position;
			}
			return base.GetOtherVehicleStopPosition();
		}

		public bool HasPassedJunction
		{
			get
			{
				if ( route == null )
				{
					return false;
				}
				// Compares the rear, so the whole vehicle must be past the junction.
				return VehicleRearPosition > route.PassedJunctionFractionPositionOnRoute;
			}
		}

		public bool HasPassedTrafficLight
		{
			get
			{
				if ( route == null )
				{
					return false;
				}
				return VehicleFrontPosition > route.PassedTrafficLightFractionPositionOnRoute;
			}
		}

		public bool CheckIfCollisionIsValid()
		{
			// Uses the vehicle's centre position, not its front.
			float fraction = route.GetPositionAsFractionOnRoute( transform.position );
			bool valid = ( fraction <= stopPositionTarget );
			return valid;
		}

		public override void ResetDrive()
		{
			base.ResetDrive();
			rigidbody.velocity = Vector3.zero;
			TotalStationaryTime = 0;
			raycastResultedInStop = false;
		}

		#endregion
	}
}
