using UnityEngine;
using NeonPlay;

namespace Game
{
	/// <summary> 
	/// Base route class to be used by all vehicles driving along a route.
	/// </summary>
	public abstract class VehicleRoute : UnityBehaviour
	{
		// Traffic Light positions on the route, for stopping vehicles
		[SerializeField]
		protected System.Collections.Generic.List<TrafficLight> trafficLights;
		protected System.Collections.Generic.List<TrafficLightRouteInfo> trafficLightRouteInfos;

		protected float routeLength;
		protected Vector3 startRouteVector = Vector3.zero;

		#region Properties

		public abstract Vector3 RouteStartPosition { get; }
		public abstract Vector3 RouteEndPosition { get; }

		#endregion

		#region Abstract Methods
		public abstract Vector3 GetPositionOnRoute(float fractionAlongRoute);
		protected abstract void CalculateAndSetRouteLength();

		protected abstract void CalculateAndSetStartRouteVector();

		/// <summary>
		/// Takes a point in the world that is assumed to be somewhere on this route, and returns the fraction it is along the route.
		/// </summary>
		public abstract float GetPositionAsFractionOnRoute(Vector3 position);
		#endregion

		#region Public Methods

		public virtual void Initialise ()
		{
			// Length must come first, since traffic light fractions divide by it.
			CalculateAndSetRouteLength();
			CalculateAndSetStartRouteVector();
			InitialiseTrafficLightInfo();
		}

		private void InitialiseTrafficLightInfo ()
		{
			trafficLightRouteInfos = new System.Collections.Generic.List<TrafficLightRouteInfo>();
			for ( int i = 0; i < trafficLights.Count; i++ )
			{
				AddTrafficLightRouteInfo( trafficLights[ i ] );
			}
		}

		protected void AddTrafficLightRouteInfo(TrafficLight trafficLight )
		{
			// Calculate traffic light stop position
			float stopWorldPosition = GetPositionAsFractionOnRoute( trafficLight.StopPosition );

			// Create object with info
			trafficLightRouteInfos.Add( new TrafficLightRouteInfo( trafficLight , stopWorldPosition ) );
		}

		/// <summary>
		/// Returns the position on the route it should stop infront of, or float.PositiveInfinity if there are no traffic lights stopping you at this point.
		/// </summary>
		public float GetNextStoppedTrafficLightStopPosition ( float fractionAlongRoute)
		{
			float stopWorldPosition = float.PositiveInfinity;

			for ( int i = 0; i < trafficLightRouteInfos.Count; i++ )
			{
				TrafficLightRouteInfo routeInfo = trafficLightRouteInfos[ i ];
				// Check if it should stop for all stoping positions
				if ( routeInfo.TrafficLight.InGoState == false )
				{
					// If it should stop now, or it could stop now
					if ( fractionAlongRoute <= routeInfo.StopPoint || Mathf.Approximately( fractionAlongRoute, routeInfo.StopPoint ) )
					{
						// Set this stop worldPositon if its closer than the one already there.
						if ( stopWorldPosition > routeInfo.StopPoint )
						{
							stopWorldPosition = routeInfo.StopPoint;
						}
					}
				}
			}

			return stopWorldPosition;
		}

		#endregion

		#region Properties / Accessors

		public float RouteLength
		{
			get
			{
				return routeLength;
			}
		}

		public Vector3 NormalizedStartRouteVector
		{
			get
			{
				// Computed on demand when read before Initialise; a zero-length route recalculates
				// on every read.
				if ( startRouteVector == Vector3.zero )
				{
					CalculateAndSetStartRouteVector();
				}
				return startRouteVector;
			}
		}

		#endregion

		#region Helper Class Declarations

		protected class TrafficLightRouteInfo
		{
			public TrafficLightRouteInfo( TrafficLight trafficLight, float stopPoint )
			{
				TrafficLight = trafficLight;
				StopPoint = stopPoint;
			}

			public TrafficLight TrafficLight { get; private set; }

			public float StopPoint { get; private set; }
		}

		#endregion
	}
}
