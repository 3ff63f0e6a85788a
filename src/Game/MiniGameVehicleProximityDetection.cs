using System;
using UnityEngine;

using NeonPlay.Collections.Generic;

namespace Game
{
	public class MiniGameVehicleProximityDetection : MonoBehaviour
	{
		/// <summary>
		/// Empty until tags are added, so nothing is detected by default.
		/// </summary>
		private List<string> matchingCollisionTags = new List<string>();
		public event Action VehicleProximityDetectedEvent;

		public void AddMatchingCollisionObjectTag( string objectTag )
		{
			matchingCollisionTags.Add( objectTag );
		}

		private void OnTriggerEnter( Collider collider )
		{
			if ( matchingCollisionTags.Contains( collider.gameObject.tag ) )
			{
				// IMPORTANT -- 0.9f is arbitary. Make sure cars arnt being caught in this if they are transitioning due to a junction crossing.
				if ( Vector3.Dot( transform.forward , collider.transform.forward ) < 0.9f )
				{
					if ( VehicleProximityDetectedEvent != null )
					{
						VehicleProximityDetectedEvent();
					}
				}
			}
		}
	}
}
