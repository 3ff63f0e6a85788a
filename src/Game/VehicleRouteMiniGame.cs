/*
 * Extends the straight route with two progress markers. After base initialisation it converts a
 * junction transform into a route fraction. It also exposes the first traffic light's stop
 * fraction as the point past which a vehicle has cleared the light.
 */
using UnityEngine;

namespace Game
{
	public class VehicleRouteMiniGame : VehicleRouteStraightLine
	{
		[SerializeField]
		private Transform passedJunctionTransform;

		private float passedJunctionFractionPositionOnRoute;

		#region Interface

		public float PassedJunctionFractionPositionOnRoute
		{
			get
			{
				return passedJunctionFractionPositionOnRoute;
			}
		}

		public float PassedTrafficLightFractionPositionOnRoute 
		{
			get
			{
				// Needs at least one traffic light and a prior Initialise call; index 0 follows
				// the list order.
				return trafficLightRouteInfos[ 0 ].StopPoint;
			}
		}

		public override void Initialise ()
		{
			base.Initialise();

			CalculatePassedJunctionPositionOnRoute();
		}

		private void CalculatePassedJunctionPositionOnRoute()
		{
			passedJunctionFractionPositionOnRoute = GetPositionAsFractionOnRoute( passedJunctionTransform.position );
		}

		#endregion
	}
}
