using UnityEngine;

namespace Game
{
	/// <summary> 
	/// Any drive along a route, however the vehicle is simply placed on the route manually, once initialised.
	/// </summary>
	public abstract class VehicleDriveOnRails : VehicleDrive
	{
		/// <summary>
		/// Slot 0 holds the traffic light stop and slot 1 the vehicle stop; both are rewritten
		/// every evaluation and the nearest wins.
		/// </summary>
		private float[] stopPositions = new float[]
		{
			float.PositiveInfinity,
			float.PositiveInfinity
		};

		/// <summary>
		/// Route fraction the front of the vehicle must not pass. Infinity means nothing ahead to
		/// stop for.
		/// </summary>
		protected float stopPositionTarget;

		private float accelerationSpeed = 0f;
		protected float fractionAlongRoute = 0f;
		protected VehicleRoute commonRoute;
		/// <summary>
		/// Half the vehicle length as a route fraction, e.g. length 4 on a route of 100 gives 0.02.
		/// </summary>
		protected float vehiclePositionToFrontLengthAsFractionOfRoute;
		protected float vehiclePositionToRearLengthAsFractionOfRoute;

		private float brakeSpeed;
		protected float maxBrakeDistance;
		protected float topSpeedInUnitsPerSecond;

		protected float accelerationTimeToReachTopSpeed;
		protected float minDistanceFromOtherVehicle;
		protected float brakeTimeToComeToHaltFromTopSpeed;

		protected float vehicleLength;

		protected VehicleOnRails vehicleInFront;

		#region Constructors

		// -------------------------------------- Constructors --------------------------------------

		public VehicleDriveOnRails(
			Transform vehicleTransform,
			float vehicleTopSpeedInUnitsPerSecond,
			float vehicleAccelerationTimeToReachTopSpeed,
			float vehicleBrakeTimeToComeToHaltFromTopSpeed,
			float vehicleMinWorldDistanceFromOtherVehicle)
			: base(vehicleTransform, vehicleTopSpeedInUnitsPerSecond)
		{
			topSpeedInUnitsPerSecond = vehicleTopSpeedInUnitsPerSecond;
			accelerationTimeToReachTopSpeed = vehicleAccelerationTimeToReachTopSpeed;
			// The given brake time is stretched by 2.75, so a vehicle given 2 seconds brakes over
			// 5.5 seconds.
			brakeTimeToComeToHaltFromTopSpeed = vehicleBrakeTimeToComeToHaltFromTopSpeed * 2.75f;
			minDistanceFromOtherVehicle = vehicleMinWorldDistanceFromOtherVehicle;
		}

		#endregion

		#region Properties
		// ---------------------------------------- Properties ---------------------------------------

		protected override float AccelerationSpeed
		{
			get
			{
				return accelerationSpeed;
			}
		}

		public bool HasReachedEndOfRoute
		{
			get
			{
				return fractionAlongRoute >= 1f;
			}
		}

		/// <summary>
		/// Position relative to the route where the front of the vehicle is.
		/// </summary>
		public float VehicleFrontPosition
		{
			get
			{
				return fractionAlongRoute + vehiclePositionToFrontLengthAsFractionOfRoute;
			}
		}

		/// <summary>
		/// Position relative to the route where the rear of the vehicle is.
		/// </summary>
		public float VehicleRearPosition
		{
			get
			{
				return fractionAlongRoute + vehiclePositionToRearLengthAsFractionOfRoute;
			}
		}

		public Vector3 PhysicalRearPosition
		{
			get
			{
				return commonRoute.GetPositionOnRoute( VehicleRearPosition );
			}
		}

		public Vector3 PhysicalFrontPosition
		{
			get
			{
				return commonRoute.GetPositionOnRoute( VehicleFrontPosition );
			}
		}

		/// <summary>
		/// How strongly the drive is braking.
		/// This value is returned to InstantaniousSpeed, and will determine how strongly the drive will decelerate,
		/// hence, should only return a negative value when wanting to brake.
		/// Otherwise return a postive or zero value.
		/// </summary>
		protected override float BrakePower
		{
			get
			{
				if ( CurrentSpeed == 0f )
				{
					return 0;
				}
				// Distance is in route fractions, the same units as maxBrakeDistance.
				float distanceToStopPosition = stopPositionTarget - VehicleFrontPosition;
				if ( distanceToStopPosition > maxBrakeDistance )
				{
					return 0f;
				}
				float speedFraction = CurrentSpeed / TopSpeed;
				// Grows as the stop nears, e.g. maxBrakeDistance 0.1 with 0.05 left gives 2,
				// doubling the power.
				float brakeFraction = maxBrakeDistance / distanceToStopPosition;
				float power = brakeSpeed * 0.5f * brakeFraction * speedFraction;
				return power;
			}
		}

		#endregion
		#region Methods
		// --------------------------------------- Methods --------------------------------------



		/// <summary>
		/// Sets the route used to calculate vehicle position and speed along.
		/// </summary>
		/// <param name="vehicleRoute"> The route to set too.</param>
		/// <param name="topSpeed">The speed at which the vehicle will travel along the route. </param>
		/// <param name="setVehicleLength">Length of the vehicle.</param>
		/// <param name="vehicleMinWorldDistanceFromOtherVehicle"> How close this vehicle should get to a vehicle infront of it on the same route.</param>
		public virtual void SetRoute(VehicleRoute vehicleRoute, float topSpeed, float setVehicleLength, float vehicleMinWorldDistanceFromOtherVehicle)
		{
			commonRoute = vehicleRoute;
			transform.forward = vehicleRoute.NormalizedStartRouteVector;
			// Every route-relative value below is divided by RouteLength, so speeds become
			// fractions per second and depend on this route.
			vehiclePositionToFrontLengthAsFractionOfRoute = setVehicleLength * 0.5f / vehicleRoute.RouteLength;
			vehiclePositionToRearLengthAsFractionOfRoute = -vehiclePositionToFrontLengthAsFractionOfRoute;
			topSpeedInUnitsPerSecond = topSpeed;
			baseTopSpeed = topSpeedInUnitsPerSecond / vehicleRoute.RouteLength;
			// TopSpeed must already be the route-relative speed set just above, so keep
			// baseTopSpeed before these three lines.
			accelerationSpeed = TopSpeed / accelerationTimeToReachTopSpeed;
			brakeSpeed = TopSpeed / brakeTimeToComeToHaltFromTopSpeed;
			// Distance covered braking linearly from top speed to zero, e.g. 0.2 per second over
			// 5.5 seconds gives 0.55 of the route.
			maxBrakeDistance = ( TopSpeed * 0.5f ) * brakeTimeToComeToHaltFromTopSpeed;
			vehicleLength = setVehicleLength;
			// Converted to a route fraction, replacing the world distance set in the constructor.
			minDistanceFromOtherVehicle = vehicleMinWorldDistanceFromOtherVehicle / vehicleRoute.RouteLength;
			// Until the first stop evaluation the vehicle stops at the end of the route.
			stopPositionTarget = 1f;
		}

		#region Cruise
		// -------------------- Cruise --------------------

		protected override bool EvaluateShouldVehicleStop()
		{
			stopPositions[ 0 ] = GetTrafficLightStopPosition();
			stopPositions[ 1 ] = GetOtherVehicleStopPosition();

			// Reset each time so a cleared light or a departed vehicle no longer holds the target.
			stopPositionTarget = float.PositiveInfinity;
			for ( int i = 0; i < stopPositions.Length; i++ )
			{
				if ( stopPositions[ i ] < stopPositionTarget )
				{
					stopPositionTarget = stopPositions[ i ];
				}
			}

			return EvaluateShouldStopForPositionGivenSpeed( stopPositionTarget );
		}
		protected virtual float GetTrafficLightStopPosition()
		{
			return commonRoute.GetNextStoppedTrafficLightStopPosition( VehicleFrontPosition );
		}

		/// <summary>
		/// Calculates if the drive should start braking given a specified stopPosition.
		/// It calculates this as a ratio of the current speed either being too high before the stop position,
		/// or if not moving the stop position is too close to tell if the vehicle should start moving yet.
		/// </summary>
		protected bool EvaluateShouldStopForPositionGivenSpeed( float stopPosition )
		{
			bool shouldBreak = false;
			// A stationary vehicle with the stop still ahead stays allowed to move off instead of
			// braking in place.
			if ( stopPosition > VehicleFrontPosition && CurrentSpeed == 0 )
			{
				return false;
			}
			float distanceToStopPosition = stopPosition - VehicleFrontPosition;
			// Stopping distance scales linearly with speed, e.g. half speed needs half of
			// maxBrakeDistance.
			float distanceNeededToBreakAtCurrentSpeed = maxBrakeDistance * CurrentSpeedFraction;
			shouldBreak = distanceToStopPosition <= distanceNeededToBreakAtCurrentSpeed;
			return shouldBreak;
		}

		#endregion

		protected override void UpdateCarDrive()
		{
			base.UpdateCarDrive();

			fractionAlongRoute += Time.deltaTime * CurrentSpeed;
			// Clamps the front onto the stop target so a large frame step cannot carry the vehicle
			// past it.
			if ( VehicleFrontPosition >= stopPositionTarget )
			{
				fractionAlongRoute = stopPositionTarget - vehiclePositionToFrontLengthAsFractionOfRoute;
				CurrentSpeed = 0f;
			}
		}

		public override void ResetDrive()
		{
			fractionAlongRoute = 0f;
			// Unsubscribes before the base reset so the old vehicle ahead no longer calls into
			// this drive.
			RemoveLinkToVehicleInFront();
			base.ResetDrive();
		}

		/// <summary>
		/// Sets the fraction along the route this vehicle is.
		/// </summary>
		/// <param name="fraction"> Value between 0 and 1 of what percentage along the route this vehicle should be.</param>
		public virtual void SetFractionAlongRoute(float fraction)
		{
			fractionAlongRoute = fraction;
			UpdateVehicleTransform();
		}

		/// <summary>
		/// Set the vehicle that is in front of this vehicle on the route, used to stop collisions. 
		/// The vehicle in front will also fire an event to alert this drive instance for once it completes its route and should be disabled.
		/// This class will also remove its link to the vehicle in front once this event is fired.
		/// </summary>
		public virtual void SetVehicleInFront(VehicleOnRails inFrontVehicle)
		{
			vehicleInFront = inFrontVehicle;
			if ( inFrontVehicle != null )
			{
				// Each call adds another subscription and does not drop an earlier link; call
				// RemoveLinkToVehicleInFront before relinking.
				inFrontVehicle.OnReachedEndOfRoute += OnVehicleInFrontEndOfRouteListener;
			}
		}

		private void OnVehicleInFrontEndOfRouteListener()
		{
			RemoveLinkToVehicleInFront();
		}

		public void RemoveLinkToVehicleInFront()
		{
			if ( vehicleInFront != null )
			{
				vehicleInFront.OnReachedEndOfRoute -= OnVehicleInFrontEndOfRouteListener;
				vehicleInFront = null;
			}
		}

		protected virtual float GetOtherVehicleStopPosition()
		{
			float position = float.PositiveInfinity;

			if ( vehicleInFront == null )
			{
				return position;
			}

			// If the vehicle in front is disabled, the event wasn't picked up.
			// Check if vehicle is active and break the link here if not.
			if ( vehicleInFront.IsVehicleActive == false )
			{
				RemoveLinkToVehicleInFront();
				return position;
			}

			// If the vehicle in front is moving...
			if ( Mathf.Approximately( vehicleInFront.Drive.CurrentSpeed, 0 ) == false )
			{
				// ...and going at the same speed or faster, there is no need to stop for it.
				if ( vehicleInFront.Drive.CurrentSpeed > CurrentSpeed || Mathf.Approximately( vehicleInFront.Drive.CurrentSpeed, CurrentSpeed ) )
				{
					return position;
				}
			}

			// Stop a gap short of the rear of the vehicle ahead, in route fractions.
			position = vehicleInFront.RearPosition - minDistanceFromOtherVehicle;

			return position;
		}

		#endregion
	}
}
