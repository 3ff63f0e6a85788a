/*
 * Holds two object lists set in the inspector; entering performance boost mode deactivates the
 * first list and then activates the second.
 */
using UnityEngine;
using NeonPlay;

namespace Game
{
	public class ScenePerformanceControl : ManagedBehaviour<PerformanceManager>
	{
		[SerializeField] GameObject[] performanceBoostDisableObjects;
		[SerializeField] GameObject[] performanceBoostEnableObjects;

		public void SetToPerformanceBoostMode(){
			foreach( GameObject go in performanceBoostDisableObjects ){
				go.SetActive( false );
			}
			foreach( GameObject go in performanceBoostEnableObjects ){
				go.SetActive( true );
			}
		}
	}
}
