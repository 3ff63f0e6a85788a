// Framework replacement: small working stand-in of the framework template's game flow (not the real framework).
using NeonPlay;
using NeonPlay.AssetManagement;
using NeonPlay.NotificationManagement;
using NeonPlay.State;

namespace Template
{
    // Flow: OpenScene (Loading -> Title), Play (-> Playing), StopGame (-> Continue screen), Continue (-> Playing), Quit.
    public class TemplateGameManager : Manager
    {
        public enum FlowState
        {
            Loading,
            Title,
            Playing,
            Continue,
            Quit
        }

        private AssetManager.IHandle sceneLoadHandle;

        public FlowState State { get; private set; } = FlowState.Loading;

        public int Score { get; protected set; }

        public bool IsContinueScreenShowing => State == FlowState.Continue;

        public string ContinueScreenText { get; private set; }

        protected virtual bool ContinueGameAllowed => false;

        // Opens the engine's active scene: the hooks and managers load and set up, then the load-complete notification.
        public bool OpenScene()
        {
            if (State != FlowState.Loading || sceneLoadHandle != null)
            {
                return false;
            }
            AssetManager assetManager = Initialiser.AcquireManager<AssetManager>();
            IScene scene = Initialiser.AcquireManager<NeonPlay.AssetManagement.SceneManager>().ActiveScene;
            DefaultAsynchronousOperation sceneLoadOperation = new DefaultAsynchronousOperation();
            sceneLoadHandle = assetManager.CreateAssetLoadGroup(sceneLoadOperation, null);

            LoadAssets(sceneLoadHandle);
            LoadAssetsAfterScene(scene, sceneLoadHandle);
            Trigger(new NotificationAssetSceneLoaded { loadedScene = scene });
            foreach (Manager manager in Initialiser.AcquiredManagers)
            {
                manager.OnAssetSceneLoaded(scene, sceneLoadHandle);
                manager.OnLoadSceneAssets(sceneLoadHandle);
            }
            SetupScene(scene);

            if (sceneLoadHandle.IsComplete)
            {
                FinishLoading();
            }
            else
            {
                sceneLoadOperation.completionAction += FinishLoading;
            }
            return true;
        }

        public bool Play()
        {
            if (State != FlowState.Title && State != FlowState.Continue)
            {
                return false;
            }
            State = FlowState.Playing;
            ContinueScreenText = null;
            ResetGame();
            StartGame(false);
            return true;
        }

        public bool Continue()
        {
            if (State != FlowState.Continue || !ContinueGameAllowed)
            {
                return false;
            }
            State = FlowState.Playing;
            ContinueScreenText = null;
            AddExtraLife();
            StartGame(true);
            return true;
        }

        public bool Quit()
        {
            if (State == FlowState.Quit)
            {
                return false;
            }
            State = FlowState.Quit;
            Initialiser.ReleaseManagers();
            return true;
        }

        // The round is over: the continue screen shows with the configured description.
        public virtual void StopGame()
        {
            if (State != FlowState.Playing)
            {
                return;
            }
            State = FlowState.Continue;
            ContinueScreenText = UiConfiguration.ContinueDescriptionParameter;
        }

        public virtual void ResetGame()
        {
            Score = 0;
        }

        protected virtual void LoadAssets(AssetManager.IHandle parentHandle)
        {
        }

        protected virtual void LoadAssetsAfterScene(IScene scene, AssetManager.IHandle parentHandle)
        {
        }

        protected virtual void SetupScene(IScene scene)
        {
        }

        protected virtual void StartGame(bool continuing)
        {
        }

        protected virtual void AddExtraLife()
        {
        }

        protected virtual void Pause(bool pause)
        {
        }

        private void FinishLoading()
        {
            if (State != FlowState.Loading)
            {
                return;
            }
            State = FlowState.Title;
            Trigger(new NotificationLoadSceneAssetsComplete());
        }
    }
}
