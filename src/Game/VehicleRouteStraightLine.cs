/*
 * Defines a route as the straight segment between two transforms, with fraction 0 at the start and
 * 1 at the end.
 */
using UnityEngine;

namespace Game
{
	public class VehicleRouteStraightLine : VehicleRoute
	{
		[SerializeField]
		protected Transform routeStart;
		[SerializeField]
		protected Transform routeEnd;

		// --------------------------------- Interface ----------------------------------

		public override Vector3 RouteStartPosition
		{
			get
			{
				return routeStart.position;
			}
		}
		public override Vector3 RouteEndPosition
		{
			get
			{
				return routeEnd.position;
			}
		}

		public override Vector3 GetPositionOnRoute(float fractionOnRoute)
		{
			// Vector3.Lerp clamps the fraction, so values outside 0 to 1 stay at the ends.
			return Vector3.Lerp( RouteStartPosition, RouteEndPosition, fractionOnRoute );
		}

		protected override void CalculateAndSetRouteLength()
		{
			routeLength = (routeEnd.position - routeStart.position).magnitude;
		}

		protected override void CalculateAndSetStartRouteVector()
		{
			startRouteVector = (routeEnd.position - routeStart.position).normalized;
		}

		public override float GetPositionAsFractionOnRoute( Vector3 position )
		{
			Vector3 posOnRoute = position - routeStart.position;
			// The projection length is unsigned. With start (0,0,0) and end (10,0,0), the point
			// (4,3,0) gives 0.4, and (-2,0,0) behind the start gives 0.2. It relies on Initialise
			// having set the direction.
			return Vector3.Project( posOnRoute, startRouteVector ).magnitude / routeLength;
		}
	}
}
