/*
 * Runs one round of the traffic mini game as a small state machine: the state stays Start until
 * StartGameplay moves it to PlayingGame, and then a vehicle collision or an expired lane-full
 * timer ends the round as CrashedVehicle or TrafficJam. SetupGameplayManager must run first,
 * because it finds the traffic light, HUD, camera, lane-full timer, horn, bonus UI and damage
 * components in the loaded scene and registers them as behaviours owned by this manager. Ending a
 * round freezes the score and hides the HUD, and a one-second timer then invokes OnEndGameplay.
 * ResetGame clears roads, pools, VFX, statistics and damage, and cancels any end timers still
 * pending.
 */
using System;
using NeonPlay;
using NeonPlay.AssetManagement;
using UnityEngine;
using NeonPlay.Collections.Generic;
using NeonPlay.SceneManager;
using NeonPlay.Timing;
using NeonPlay.NotificationManagement;
using NeonPlay.Timing.Timer;

namespace Game
{
    public class GameplayManager : Manager
    {
        /// <summary>
        /// Start is only the initial value; StartGameplay sets PlayingGame, and EndGameplayFail
        /// stores CrashedVehicle or TrafficJam.
        /// </summary>
        public enum GameState { Start, PlayingGame, CrashedVehicle, TrafficJam }
        public enum BonusType { Undefined, NonStop, NearMiss, RushHour }
        
        /// <summary>
        /// Static, so the flag outlives manager instances; StartGameplay sets it to true and
        /// nothing in this class sets it back to false.
        /// </summary>
        private static bool hasPlayedThisSession = false;

        public GameState State { get; private set; }

        /// <summary>
        /// Invoked directly by DelayEndGameActionTimerComplete; GameManager subscribes to it during
        /// its own initialisation.
        /// </summary>
        public Action OnEndGameplay;
        
        private CollectedBonusUiController bonusUiController;
        
        /// <summary>
        /// Rebuilt on each EstablishReferences call and walked by ResetGame to restore every
        /// damageable object.
        /// </summary>
        private List<MiniGameObjectDamage> objectDamageComponents; 
        
        private LaneFullTimer laneFullTimer;
        private MiniGameSceneSoundController sceneSoundController;
        private LaneFullHornController laneFullHornController;
        
        /// <summary>
        /// After a crash, traffic keeps spawning for keepSpawningTrafficAfterCrashDurationInSeconds
        /// (2 s), while OnEndGameplay fires after delayEndGameAction (1 s), so spawning outlasts
        /// the end callback by one second.
        /// </summary>
        private UpdateDependentTimer endGameplayTrafficKeepSpawningTimer;
        private UpdateDependentTimer delayEndGameActionTimer;
        private const int keepSpawningTrafficAfterCrashDurationInSeconds = 2; 
        private const double delayEndGameAction = 1;

        public static bool HasPlayedThisSession 
        { 
            get{ return hasPlayedThisSession ; }
        }

        private GameCamera gameCamera;
        
        public AssetManager AssetManager
        {
            get { return Initialiser.GetManager<AssetManager>(); }
        }        

        public VehiclePoolManagerGame VehiclePoolManager
        {
            get { return Initialiser.GetManager<VehiclePoolManagerGame>(); }
        }

        public RoadManagerGame RoadManager
        {
            get { return Initialiser.GetManager<RoadManagerGame>(); }
        }

        public MiniGameSessionStatisticsManager MiniGameStatistics
        {
            get { return Initialiser.GetManager<MiniGameSessionStatisticsManager>(); }
        }

        public MiniGameVfxManager MiniGameVfxManager
        {
            get { return Initialiser.GetManager<MiniGameVfxManager>(); }
        }

        public VehicleVfxManager VehicleVfxManager
        {
            get { return Initialiser.GetManager<VehicleVfxManager>(); }
        }
        
        public DataManager DataManager
        {
            get { return Initialiser.GetManager<DataManager>(); }
        }

        public TimingManager TimingManager
        {
            get { return Initialiser.GetManager<TimingManager>(); }
        }

        public GameHud GameHud { get; private set; }
        public GameTrafficLightControl GameTrafficLightControl { get; private set; }

        public int CurrentDifficultyLevel
        {
            get { return 9; }
        }
        
        /// <summary>
        /// Keeps the behaviour disabled until OnLoadSceneAssetsComplete sets enabled to true, once
        /// the scene assets are ready.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            enabled = false;
        }

        protected override void OnInitialise()
        {
            base.OnInitialise();
            State = GameState.Start;
            
            Listen<NotificationVehicleCollision>( this, VehicleCollisionListener );
            Listen<NotificationLoadSceneAssetsComplete>( this, OnLoadSceneAssetsComplete );
            Listen<NotificationLaneFull>( this, LaneFullEventListener );

            Listen<NotificationVehiclePassedJunction>(this, VehiclePassedJunctionListener);

            // Every vehicle the pool sets up is registered as a behaviour owned by this manager.
            VehiclePoolManager.OnSetupVehicleMiniGame += OnSetupVehicleMiniGameListener;
        }
        
        private void OnSetupVehicleMiniGameListener(VehicleMiniGame vehicle)
        {
            RegisterManagedBehaviour<GameplayManager, VehicleMiniGame>(vehicle);
        }

        #region SceneLoading

        /// <summary>
        /// Order matters: references are found before RoadManager is set up, and the sound
        /// controller is created afterwards; each call creates another SceneSoundController
        /// GameObject.
        /// </summary>
        public void SetupGameplayManager( IScene scene, AssetManager.IHandle parentHandle )
        {
            OnAssetSceneLoaded( scene, parentHandle );

            GameObject[] rootGameList = scene.RootGameObjectList;
            EstablishReferences( rootGameList, parentHandle );
            
            RoadManager.SetupRoadManager(scene);

            var laneList = new List<int>();
            foreach (var lane in RoadManager.PlayerRoadController.LaneControllers)
            {
                laneList.Add(lane.LaneId);
            }

            var soundControllerGameObject = new GameObject("SceneSoundController");
            sceneSoundController = soundControllerGameObject.AddComponent<MiniGameSceneSoundController>();
            RegisterManagedBehaviour<GameplayManager, MiniGameSceneSoundController>(sceneSoundController);
            sceneSoundController.Setup(DataManager);
            
            CacheAudio();
        }

        private void CacheAudio()
        {
        }
        
        private void OnLoadSceneAssetsComplete(NotificationLoadSceneAssetsComplete notification)
        {
            enabled = true;
            // Brings the HUD light into line with the light's state at the moment loading
            // completes.
            UpdateHudTrafficLight(GameTrafficLightControl.IsPlayerLightInGoState);
        }

        public void EstablishReferences( GameObject[] sceneRootGameObjects, AssetManager.IHandle parentHandle )
        {
            // Only the damage list is rebuilt here; the other references are filled only while
            // still null, so the first root object that contains one wins and later calls keep it.
            objectDamageComponents = new List<MiniGameObjectDamage>();
            
            foreach ( GameObject rootGameObject in sceneRootGameObjects )
            {
                EstablishChildReferences( rootGameObject );
            }         
        }

        private void EstablishChildReferences( GameObject parentObject )
        {
            if ( GameTrafficLightControl == null )
            {
                // includeInactive is true here and for LaneFullTimer, so disabled objects are
                // found too; the horn, camera, HUD and bonus UI lookups use the default search,
                // which only finds active objects.
                GameTrafficLightControl gameTrafficLightController = parentObject.GetComponentInChildren<GameTrafficLightControl>( true );
                if ( gameTrafficLightController != null )
                {
                    GameTrafficLightControl = gameTrafficLightController;
                    GameTrafficLightControl.UserLightStateToggledEvent += UserLightStateToggledListener;
                    RegisterManagedBehaviour<GameplayManager, GameTrafficLightControl>( GameTrafficLightControl );
                    // Player input stays ignored until StartGameplay turns it on.
                    GameTrafficLightControl.IgnoreUserControl(true);
                }
            }
            
            // This local shadows the field; the components are appended to the field through
            // this.objectDamageComponents.
            var objectDamageComponents = parentObject.GetComponentsInChildren<MiniGameObjectDamage>();
            if (objectDamageComponents.Length > 0)
            {
                foreach (var damageComponent in objectDamageComponents)
                {
                    RegisterManagedBehaviour<GameplayManager, MiniGameObjectDamage>(damageComponent);
                    // Each damage component gets the shared notifier and the VFX managers before
                    // any round can damage it.
                    damageComponent.notifier = Initialiser.NotificationManager;
                    damageComponent.SetManagers(MiniGameVfxManager, VehicleVfxManager);
                }
                
                this.objectDamageComponents.AddRange(objectDamageComponents);
            }

            if ( this.laneFullTimer == null )
            {
                LaneFullTimer laneFullTimer = parentObject.GetComponentInChildren<LaneFullTimer>( true );
                if ( laneFullTimer != null )
                {
                    this.laneFullTimer = laneFullTimer;
                    this.laneFullTimer.TimerExpiredEvent += LaneFullTimerEnded;
                    RegisterManagedBehaviour<GameplayManager, LaneFullTimer>( this.laneFullTimer );
                }
            }

            if (laneFullHornController == null)
            {
                var laneFullHorn = parentObject.GetComponentInChildren<LaneFullHornController>();
                if (laneFullHorn != null)
                {
                    this.laneFullHornController = laneFullHorn;
                    this.RegisterManagedBehaviour<GameplayManager, LaneFullHornController>(laneFullHornController);
                }
            }
            
            if (gameCamera == null)
            {
                gameCamera = parentObject.GetComponentInChildren<GameCamera>();
            }

            
            if ( GameHud == null )
            {
                GameHud = parentObject.GetComponentInChildren<GameHud>();
                if ( GameHud != null )
                {
                    RegisterManagedBehaviour<GameplayManager, GameHud>( GameHud );
                    // Hidden instantly at load time; StartGameplay shows it.
                    GameHud.Display( false, true );
                }
            }
            
            if ( bonusUiController == null )
            {
                bonusUiController = parentObject.GetComponentInChildren<CollectedBonusUiController>();
                if ( bonusUiController != null )
                {
                    RegisterManagedBehaviour<GameplayManager, CollectedBonusUiController>( bonusUiController );
                }
            }
        }
        
        #endregion SceneLoading
        #region GameControl

        /// <summary>
        /// Relies on SetupGameplayManager having found the traffic light, HUD, lane-full timer and
        /// horn. The light starts in its non-go state before user control is enabled, and any
        /// lane-full timer and honking left from the previous round are cancelled.
        /// </summary>
        public void StartGameplay( bool continuing )
        {
            State = GameState.PlayingGame;
            MiniGameStatistics.AllowUpdateScore(true);

            RoadManager.StartTraffic(continuing);

            GameTrafficLightControl.SetPlayerLightToGo(false);
            GameTrafficLightControl.IgnoreUserControl(false);
            
            GameHud.Display( true, false );
            CancelLaneFullTimer();
            
            Trigger( new NotificationGamePlayStarted() );
            hasPlayedThisSession = true;
        }
        
        /// <summary>
        /// GameManager calls this right before StartGameplay, and its statistics reset does not
        /// pass resetScore, unlike GameManager.ResetGame.
        /// </summary>
        public void ResetGame()
        {
            RoadManager.ResetRoads();
            
            VehiclePoolManager.ResetPool();
            VehicleVfxManager.ResetAllVfx();
            MiniGameVfxManager.ResetAllVfx();
            
            gameCamera.TransitionCamera(GameCamera.CameraTransition.Default);
            
            MiniGameStatistics.ResetStatistics();
            GameHud.ResetHud(MiniGameStatistics.Score);
            
            foreach (var objectDamage in objectDamageComponents)
            {
                objectDamage.ResetDamage();
            }

            // Pending end timers are cancelled so a previous round cannot end the new one: a reset
            // 0.4 s after a crash leaves the delay timer with 0.6 s remaining, so it is cancelled
            // and OnEndGameplay does not fire mid-round.
            if (endGameplayTrafficKeepSpawningTimer != null)
            {
                if (endGameplayTrafficKeepSpawningTimer.timeRemaining.TotalMilliseconds > 0)
                {
                    endGameplayTrafficKeepSpawningTimer.Cancel();
                }
            }

            if (delayEndGameActionTimer != null)
            {
                if (delayEndGameActionTimer.timeRemaining.TotalMilliseconds > 0)
                {
                    delayEndGameActionTimer.Cancel();
                }
            }
        }
        
        private void ContinueToResults()
        {
        }
        
        /// <summary>
        /// State is set first, so later collisions and lane-full expiries see a state other than
        /// PlayingGame and are ignored. A crash forces the light to its non-go state, puts spawned
        /// vehicles outside the normal rules, keeps spawning for 2 s and moves the camera to the
        /// crash view. A traffic jam stops spawning at once and uses the jam camera. In both cases
        /// the HUD fades out, scoring freezes and the one-second end timer starts.
        /// </summary>
        private void EndGameplayFail(GameState gameState)
        {
            State = gameState;
            Trigger(new NotificationStopDriving());
            
            GameTrafficLightControl.IgnoreUserControl(true);
            if (gameState == GameState.CrashedVehicle)
            {
                GameTrafficLightControl.SetPlayerLightToGo(false);
                VehiclePoolManager.ApplyOutsideOfNormalGameRulesToSpawnedVehicles();
            }
            
            GameHud.Display(false, instant: false);
            MiniGameStatistics.AllowUpdateScore(false);
            
            if (gameState == GameState.CrashedVehicle)
            {
                EnableKeepSpawningVehiclesTimer();
                
                gameCamera.TransitionCamera(GameCamera.CameraTransition.Crash);
            }
            
            delayEndGameActionTimer = new UpdateDependentTimer( TimeSpan.FromSeconds( delayEndGameAction ),
                new UpdateDependentTimer.Callbacks( DelayEndGameActionTimerComplete ));
            TimingManager.StartTimer( delayEndGameActionTimer );
            
            if (gameState == GameState.TrafficJam)
            {
                RoadManager.EnableSpawnVehicles(false);
                
                gameCamera.TransitionCamera(GameCamera.CameraTransition.TrafficJam);
            }
            
            Trigger(new NotificationGamePlayEnded());
        }

        public void EnableKeepSpawningVehiclesTimer()
        {
            endGameplayTrafficKeepSpawningTimer = new UpdateDependentTimer( TimeSpan.FromSeconds( keepSpawningTrafficAfterCrashDurationInSeconds ),
                new UpdateDependentTimer.Callbacks( KeepSpawningVehiclesAfterCrashTimerExpiredCallback ) );
            TimingManager.StartTimer( endGameplayTrafficKeepSpawningTimer );
        }
        
        /// <summary>
        /// Ends the 2 s of extra crash traffic started by EnableKeepSpawningVehiclesTimer.
        /// </summary>
        private void KeepSpawningVehiclesAfterCrashTimerExpiredCallback(UpdateDependentTimer timer)
        {
            RoadManager.EnableSpawnVehicles(false);
        }
            
        /// <summary>
        /// Hands control back to GameManager one second after the failure.
        /// </summary>
        private void DelayEndGameActionTimerComplete(UpdateDependentTimer timer)
        {
            OnEndGameplay();
        }
        

        #endregion GameControl
        
        #region Notifications

        /// <summary>
        /// Only the first collision during play ends the round; collisions in any other state do
        /// nothing here.
        /// </summary>
        private void VehicleCollisionListener(NotificationVehicleCollision notification)
        {
            if ( State == GameState.PlayingGame )
            {
                EndGameplayFail( GameState.CrashedVehicle );
            }
        }
        
        private void VehiclePassedJunctionListener(NotificationVehiclePassedJunction notification)
        {
            if (notification.Vehicle.IsInPlayerLane)
            {
            }
        }
        
        /// <summary>
        /// A full lane matters only while the player's light is not at go; with the light at go,
        /// the notification is ignored.
        /// </summary>
        private void LaneFullEventListener( NotificationLaneFull notification )
        {
            if ( State == GameState.PlayingGame && !GameTrafficLightControl.IsPlayerLightInGoState )
            {
                StartLaneFullTimer();
            }
        }

        #endregion Notifications
        #region LaneFullTimer

        private void StartLaneFullTimer()
        {
            laneFullTimer.EnableTimer();
            laneFullHornController.BeginHonking();
        }

        private void CancelLaneFullTimer()
        {
            laneFullTimer.DisableTimer();
            laneFullHornController.EndHonking();
        }
        
        /// <summary>
        /// Subscribed to the timer's TimerExpiredEvent; the honking stops even when the round has
        /// already ended by other means.
        /// </summary>
        public void LaneFullTimerEnded()
        {
            if ( State == GameState.PlayingGame )
            {
                EndGameplayFail( GameState.TrafficJam );
            }
			
            laneFullHornController.EndHonking();
        }

        #endregion LaneFullTimer
        
        #region GameTrafficLightControl

        /// <summary>
        /// A toggle in either direction cancels the lane-full timer and the horn; only a new
        /// NotificationLaneFull restarts them.
        /// </summary>
        private void UserLightStateToggledListener(bool inGoState)
        {
            UpdateHudTrafficLight(inGoState);
            CancelLaneFullTimer();
        }
        
        private void UpdateHudTrafficLight(bool inGoState)
        {
            
        }
        
        #endregion GameTrafficLightControl
    }
}
