/*
 * Adds the mini game on top of TemplateGameManager: it acquires the managers the game needs, hands
 * scene setup and round start to GameplayManager, and copies score updates into Score. DataManager
 * loads its assets right after it is acquired, before the later managers are acquired. When
 * GameplayManager raises OnEndGameplay, the bonus total goes into the continue description and the
 * game stops. Each start resets gameplay before starting it.
 */
using NeonPlay;
using NeonPlay.AssetManagement;
using NeonPlay.AudioManagement;
using NeonPlay.NotificationManagement;
using NeonPlay.Timing;
using UnityEngine;
using NeonPlay.SceneManager;
using Template;

namespace Game
{
	public class GameManager : TemplateGameManager
	{
		private GameplayManager gameplayManager;
		private MiniGameSessionStatisticsManager sessionStatisticsManager;
		/// <summary>
		/// Kept only so that SetupScene can read the performance boost flag.
		/// </summary>
		private PerformanceManager performanceManager;

		protected override void OnInitialise()
		{
			base.OnInitialise();
			
			Initialiser.AcquireManager<AssetManager>();

			var dataManager = Initialiser.AcquireManager<DataManager>();
			dataManager.LoadAssets();
			
			Initialiser.AcquireManager<TouchManager>();
			Initialiser.AcquireManager<TimingManager>();
			Initialiser.AcquireManager<AudioManager>();

			Initialiser.AcquireManager<TrafficPanicUiManager>();
			Initialiser.AcquireManager<MiniGameVfxManager>();
			Initialiser.AcquireManager<VehicleVfxManager>();
			Initialiser.AcquireManager<VehiclePoolManagerGame>();
			Initialiser.AcquireManager<RoadManagerGame>();
			
			Initialiser.AcquireManager<OnboardingManager>();
			
			Initialiser.AcquireManager<ExplosionManager>();

			performanceManager = Initialiser.AcquireManager<PerformanceManager>();
			
			gameplayManager = Initialiser.AcquireManager<GameplayManager>();
			// GameplayManager invokes this delegate one second after a round fails, and that is
			// what stops the game.
			gameplayManager.OnEndGameplay += OnEndGameplayListener;
			
			sessionStatisticsManager = Initialiser.AcquireManager<MiniGameSessionStatisticsManager>();
			
			Listen<NotificationInGameScoreUpdated>( this, NotificationInGameScoreUpdatedListener );
		}

		protected override bool ContinueGameAllowed
		{
			get{ return true; }
		}
		
		#region SceneOpening

		protected override void LoadAssets( AssetManager.IHandle parentHandle )
		{
		}

		/// <summary>
		/// Runs once the scene exists, so GameplayManager can search the scene's root objects for
		/// its controllers.
		/// </summary>
		protected override void LoadAssetsAfterScene( IScene scene, AssetManager.IHandle parentHandle )
		{
			gameplayManager.SetupGameplayManager(scene, parentHandle);
		}

		protected override void SetupScene( IScene scene )
		{
			// Disable banners
			if (performanceManager.InPerformanceBoostMode)
			{
				// Only ever writes Disabled; outside boost mode the banner setting is left as it
				// was.
				RuntimeConfiguration.gameBannerSetting = RuntimeConfiguration.BannerSetting.Disabled;
			}
		}

		#endregion SceneOpening
		
		#region GameStateControl
		
		protected override void StartGame( bool continuing )
		{
			// ResetGame runs first so roads, pools, VFX, statistics and damage are clean before
			// traffic restarts.
			gameplayManager.ResetGame();
			gameplayManager.StartGameplay(continuing);
		}

		public override void StopGame()
		{			
			base.StopGame();
		}

		public override void ResetGame()
		{
			// resetScore: true also clears the score, whereas GameplayManager.ResetGame calls
			// ResetStatistics without that argument.
			sessionStatisticsManager.ResetStatistics(resetScore: true);
		}

		protected override void AddExtraLife()
		{			
		}

		protected override void Pause( bool pause )
		{
			
		}
		
		#endregion GameStateControl
		
		#region Notifications
		
		private void NotificationInGameScoreUpdatedListener(NotificationInGameScoreUpdated notification)
		{
			Score = notification.currentScore;
		}
		
		#endregion Notifications

		#region Event Listeners

		private void OnEndGameplayListener()
		{
			// With BonusTotal 3 the text is "\n3x\n", putting the multiplier on its own line.
			UiConfiguration.ContinueDescriptionParameter = "\n" + sessionStatisticsManager.BonusTotal + "x\n";
			StopGame();
		}
		#endregion Event Listeners
	}
}
