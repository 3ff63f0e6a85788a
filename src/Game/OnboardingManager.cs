/*
 * Runs a one-time onboarding step when gameplay first starts. Vehicle spawning and touch control
 * of the player's light are paused, and the onboarding display is shown. After at least two
 * seconds, a single touch and lift ends the step over the next frames. The first-session flag
 * stored in PlayerPrefs is then cleared, so later sessions skip onboarding.
 */
using UnityEngine;
using System.Collections;
using NeonPlay;
using NeonPlay.NotificationManagement;


namespace Game {

public class OnboardingManager : Manager {
	
	GameplayManager gameplayManager;
	RoadManagerGame roadManager;
		
	public bool IsFirstSession{
		get{
			// With no stored key, the default of 1 counts as a first session.
			int isFirstSession = PlayerPrefs.GetInt( FirstSessionPrefsKey, 1 );
			return isFirstSession == 1;
		}
        set
        {
            PlayerPrefs.SetInt(FirstSessionPrefsKey, value ? 1 : 0);
        }
    }
	
	string FirstSessionPrefsKey = "FirstSessionKey";

    protected override void OnInitialise()
    {
        base.OnInitialise();

        gameplayManager = Initialiser.AcquireManager<GameplayManager>();
        roadManager = Initialiser.AcquireManager<RoadManagerGame>();

        this.Listen<NotificationGamePlayStarted>( NotificationGamePlayStartedListener );
    }

    void NotificationGamePlayStartedListener( NotificationGamePlayStarted notification )
    {
        if( IsFirstSession )
        {
            roadManager.EnableSpawnVehicles( false );
            gameplayManager.GameTrafficLightControl.IgnoreUserControl( true );

            gameplayManager.GameHud.OnboardingDisplay.Display( true );

            timeDisplayedOnboardingDisplay = Time.time;
            this.Listen<NotificationSingleTouchAndLift>( NotificationSingleTouchAndLiftListener );   
        }
    }

    void NotificationSingleTouchAndLiftListener( NotificationSingleTouchAndLift notification )
    {
        // Touches within two seconds of the display appearing are ignored, and the listener stays
        // active.
        if( Time.time > timeDisplayedOnboardingDisplay + minOnboardingDisplayTime )
        { 
            this.StopListener<NotificationSingleTouchAndLift>();
            StartCoroutine( DelayEndOnboarding() );
        }
    }

    float timeDisplayedOnboardingDisplay;
    const float minOnboardingDisplayTime = 2.0f;

    IEnumerator DelayEndOnboarding()
    {
        yield return null;
        
        roadManager.EnableSpawnVehicles( true );

        gameplayManager.GameHud.OnboardingDisplay.Display( false );
        
        // Spawning resumes and the display hides first; light control returns about a third of a
        // second later, and the flag is saved last.
        yield return new WaitForSeconds( 0.3333f ); 
        
        gameplayManager.GameTrafficLightControl.IgnoreUserControl( false );

        IsFirstSession = false;
    }
}
}
