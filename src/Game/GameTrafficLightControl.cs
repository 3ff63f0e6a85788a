/*
 * Handles the pair of traffic lights at the junction. After an asset scene loads, it finds both
 * lights among the scene's TrafficLight components, sets the player's light to stop and the
 * crossing light to go, then flips the player's light on each first touch unless user control is
 * being ignored. Each flip invokes UserLightStateToggledEvent and sends a green or red
 * notification, and green notifications carry a running count of switches to go. Other code can
 * also force the player's light or both lights.
 */
using UnityEngine;
using Game;
using NeonPlay.NotificationManagement;
using NeonPlay.AudioManagement;
using System;
using NeonPlay;

namespace Game {
	public class GameTrafficLightControl : ManagedBehaviour<GameplayManager>, INotificationListener
	{
        /// <summary>
        /// Invoked with the new go state on every toggle, without a null check, so a listener must
        /// be attached before the first touch.
        /// </summary>
        public Action<bool> UserLightStateToggledEvent;

        [SerializeField] TrafficLight userControlledTrafficLight;
		[SerializeField] TrafficLight crossingLaneTrafficLight;

        bool ignoreUserControl;

		int totalTimesLightsSetToGreen;

		AudioManager AudioManager{ get{ return Initialiser.GetManager<AudioManager>(); } }

		const string lightOnAudioClipName = "click1";
		const string lightOffAudioClipName = "click2";

		public override void OnInitialise(GameplayManager ownerManager)
		{
			base.OnInitialise(ownerManager);
			
			SubscribeToTouchNotifications();

			CacheAudio();
		}

		void CacheAudio(){
		}

		void SubscribeToTouchNotifications()
		{
			this.Listen<NotificationFirstTouchBegun>(FirstTouchBegunListener);
			
			this.Listen<NotificationAssetSceneLoaded>(AssetSceneLoadedListener);
		}
				
		void AssetSceneLoadedListener(NotificationAssetSceneLoaded notification)
		{
			EstablishSceneObjectReferences(notification.loadedScene.RootGameObjectList);
		}
		
		void EstablishSceneObjectReferences(GameObject[] rootGameObjects)
		{
			foreach(GameObject go in rootGameObjects)
			{
				EstablishSceneObjectChildReferences(go);
			}

			// Runs only after every root has been searched, so both lights must exist somewhere in
			// the loaded scene.
			SetStartConditions();
		}
		
		public void EstablishSceneObjectChildReferences(GameObject parentObject)
		{
			// Inactive objects are included, and if several lights share a role, the last one
			// found is kept.
			TrafficLight[] trafficLights = parentObject.GetComponentsInChildren<TrafficLight>( true );
			
			foreach( TrafficLight trafficLight in trafficLights )
			{
				if (trafficLight.IsUserControlled){
					userControlledTrafficLight = trafficLight;
				} else {
					crossingLaneTrafficLight = trafficLight;
				}
			}
		}

		public void SetStartConditions(){
			userControlledTrafficLight.SetToGo( false );
			crossingLaneTrafficLight.SetToGo( true );
		}

		void FirstTouchBegunListener(NotificationFirstTouchBegun notification)
		{
			if( !ignoreUserControl ){

				userControlledTrafficLight.ToggleState();

                UserLightStateToggledEvent.Invoke(userControlledTrafficLight.InGoState);
                	
				if(userControlledTrafficLight.InGoState)
				{
					// Counts only switches to go and is not reset in this class, so the third
					// green of a run reports 3.
					totalTimesLightsSetToGreen++;
					NotificationTrafficLightGreen notificationTrafficLightGreen = new NotificationTrafficLightGreen(totalTimesLightsSetToGreen);
					Trigger(notificationTrafficLightGreen);
				} else {
					NotificationTrafficLightRed notificationTrafficLightRed = new NotificationTrafficLightRed();
					Trigger( notificationTrafficLightRed );
				}
			} 
		}

		public void IgnoreUserControl( bool ignore )
		{
			// While true, first touches are dropped entirely; the lights can still be set through
			// the methods below.
			ignoreUserControl = ignore;
		}

		public void SetPlayerLightToGo( bool go )
		{
			userControlledTrafficLight.SetToGo( go );
		}

		public void SetBothSetsOfLightsToGo( bool go )
		{
			SetPlayerLightToGo( go );
			crossingLaneTrafficLight.SetToGo( go );
		}

        public bool IsPlayerLightInGoState
        {
            get
            {
                return userControlledTrafficLight.InGoState;
            }
        }
	}
}
