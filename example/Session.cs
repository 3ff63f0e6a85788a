using System;
using System.Collections.Generic;
using System.Globalization;
using Game;
using NeonPlay;
using Template;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The engine's part of a run: builds the scene and prefabs, starts the game through the
    /// template, runs frames of 1/30 s of game time, turns taps into pointer presses, and reads
    /// back what the screen and the speaker show.
    /// </summary>
    public class Session
    {
        public const float FrameTime = 1f / 30f;

        public readonly JunctionScene Scene;
        public readonly Initialiser Initialiser;
        public readonly GameManager GameManager;

        private readonly List<string> clipsHeard = new List<string>();

        public Session()
        {
            Scene = JunctionScene.Build();
            Initialiser = new Initialiser();
            GameManager = Initialiser.AcquireManager<GameManager>();
            Prefabs.Register(Initialiser.GetManager<DataManager>());
            GameManager.OpenScene();
            Wait(0.2f);
        }

        public GameplayManager Gameplay
        {
            get { return Initialiser.GetManager<GameplayManager>(); }
        }

        public MiniGameSessionStatisticsManager Statistics
        {
            get { return Initialiser.GetManager<MiniGameSessionStatisticsManager>(); }
        }

        public bool Play()
        {
            bool played = GameManager.Play();
            RunFrame();
            return played;
        }

        public bool Continue()
        {
            bool continued = GameManager.Continue();
            RunFrame();
            return continued;
        }

        public void Quit()
        {
            GameManager.Quit();
        }

        public void Tap()
        {
            Input.PressPointer();
            RunFrame();
            Input.LiftPointer();
            RunFrame();
        }

        public void Wait(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++)
            {
                RunFrame();
            }
        }

        public void RunFrame()
        {
            // The title logo belongs to the menu screens, shown whenever a round is not being played.
            bool showMenu = GameManager.State != TemplateGameManager.FlowState.Playing;
            if (Scene.Logo.activeSelf != showMenu)
                Scene.Logo.SetActive(showMenu);

            PlayerLoop.RunFrame(FrameTime);
            clipsHeard.AddRange(AudioListener.TakeHeardClips());
        }

        public IEnumerable<VehicleMiniGame> Vehicles
        {
            get
            {
                foreach (GameObject root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects())
                {
                    VehicleMiniGame vehicle = root.GetComponent<VehicleMiniGame>();
                    if (vehicle != null)
                        yield return vehicle;
                }
            }
        }

        public string CameraPose
        {
            get
            {
                Transform nearest = Scene.CameraPoses[0];
                foreach (Transform pose in Scene.CameraPoses)
                {
                    if ((pose.position - Scene.Camera.position).magnitude < (nearest.position - Scene.Camera.position).magnitude)
                        nearest = pose;
                }
                return nearest.name.Replace("CameraPose", "");
            }
        }

        /// <summary>
        /// The clips the speaker played since the last call.
        /// </summary>
        public string[] TakeClipsHeard()
        {
            string[] clips = clipsHeard.ToArray();
            clipsHeard.Clear();
            return clips;
        }

        /// <summary>
        /// One line of what the screen and speaker show, then the clips heard are forgotten.
        /// </summary>
        public string Status()
        {
            int playerCars = 0;
            int crossingCars = 0;
            foreach (VehicleMiniGame vehicle in Vehicles)
            {
                if (vehicle.IsVehicleActive)
                {
                    if (vehicle.IsInPlayerLane)
                        playerCars++;
                    else
                        crossingCars++;
                }
            }

            string line = string.Format(CultureInfo.InvariantCulture,
                "t={0:0.0} round={1}/{2} score={3} bonus=\"{4}\" hud={5} onboarding={6} light={7} crossing={8} cars={9}+{10} laneFull={11} camera={12} logo={13} clips=[{14}]",
                Time.time, GameManager.State, Gameplay.State, Scene.ScoreText.text, Scene.BonusText.text,
                Shown(Scene.Hud.alpha > 0.5f), Shown(Scene.Onboarding.activeInHierarchy),
                Scene.PlayerLight.InGoState ? "GO" : "STOP", Scene.CrossingLight.InGoState ? "GO" : "STOP",
                playerCars, crossingCars,
                Scene.LaneFullTimerUi.activeSelf ? string.Format(CultureInfo.InvariantCulture, "shown {0:0}%", Scene.LaneFullFill.fillAmount * 100) : "hidden",
                CameraPose, Shown(Scene.Logo.activeInHierarchy && Scene.LogoImage.color.a > 0), string.Join(",", TakeClipsHeard()));
            if (GameManager.IsContinueScreenShowing)
                line += " continue=\"" + GameManager.ContinueScreenText.Replace("\n", "\\n") + "\"";
            return line;
        }

        private static string Shown(bool shown)
        {
            return shown ? "shown" : "hidden";
        }
    }
}
