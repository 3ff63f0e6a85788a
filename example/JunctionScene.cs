using System.Collections.Generic;
using Game;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds the junction scene in code, as the engine would load it: the camera and its poses,
    /// a player road of three lanes crossed by one lane of cross traffic, both lights, the
    /// lane-full timer and horn, the HUD and bonus icons, a parked car, a petrol station, and the
    /// title logo. Everything is built under one inactive root, then activated.
    /// </summary>
    public class JunctionScene
    {
        public GameObject Root;
        public Transform Camera;
        public Transform[] CameraPoses;
        public TrafficLight PlayerLight;
        public TrafficLight CrossingLight;
        public RoadControllerGame PlayerRoad;
        public RoadControllerGame CrossingRoad;
        public CanvasGroup Hud;
        public Text ScoreText;
        public Text BonusText;
        public RectTransform BonusPulse;
        public GameObject Onboarding;
        public CollectedBonusUiElement[] BonusIcons;
        public GameObject LaneFullTimerUi;
        public Image LaneFullFill;
        public GameObject Logo;
        public Image LogoImage;
        public MiniGameParkedVehicleDamage ParkedCar;
        public PetrolStationDamageComponent[] Pumps;
        public GameObject Trees;
        public GameObject FlatBackdrop;
        public GameObject Steam;

        private static readonly float[] playerLaneX = { -3.5f, 0f, 3.5f };

        public static JunctionScene Build()
        {
            JunctionScene scene = new JunctionScene();
            scene.Root = Prefabs.Create("JunctionScene");
            Transform root = scene.Root.transform;

            scene.BuildCamera(root);
            scene.BuildLights(root);
            scene.BuildRoads(root);
            scene.BuildHud(root);
            scene.BuildProps(root);

            scene.Root.SetActive(true);
            // Played on awake by the engine.
            scene.Steam.GetComponent<ParticleSystem>().Play();
            return scene;
        }

        private void BuildCamera(Transform root)
        {
            CameraPoses = new[]
            {
                Pose(root, "CameraPoseDefault", new Vector3(0, 45, -35), new Vector3(0, -45, 35)),
                Pose(root, "CameraPoseCrash", new Vector3(0, 18, -14), new Vector3(0, -18, 14)),
                Pose(root, "CameraPoseTrafficJam", new Vector3(0, 30, -60), new Vector3(0, -30, 40)),
            };
            GameObject camera = Prefabs.Create("MainCamera", root);
            camera.tag = "MainCamera";
            camera.transform.position = CameraPoses[0].position;
            camera.transform.forward = CameraPoses[0].forward;
            camera.AddComponent<UnityEngine.Camera>();
            camera.AddComponent<GameCamera>()
                .Set("defaultPose", CameraPoses[0])
                .Set("crashPose", CameraPoses[1])
                .Set("trafficJamPose", CameraPoses[2]);
            Camera = camera.transform;
        }

        private static Transform Pose(Transform root, string name, Vector3 position, Vector3 forward)
        {
            Transform pose = Prefabs.Create(name, root).transform;
            pose.position = position;
            pose.forward = forward;
            return pose;
        }

        private void BuildLights(Transform root)
        {
            PlayerLight = Light(root, "PlayerLight", true, new Vector3(6, 0, -6), new Vector3(0, 0, -6));
            CrossingLight = Light(root, "CrossingLight", false, new Vector3(-6, 0, 6), new Vector3(-6, 0, 0));
            Prefabs.Create("TrafficLightControl", root).AddComponent<GameTrafficLightControl>()
                .Set("userControlledTrafficLight", PlayerLight)
                .Set("crossingLaneTrafficLight", CrossingLight);
        }

        private static TrafficLight Light(Transform root, string name, bool userControlled, Vector3 position, Vector3 stopPosition)
        {
            GameObject light = Prefabs.Create(name, root, position.x, position.y, position.z);
            GameObject stop = Prefabs.Create("Stop", light.transform);
            stop.transform.position = stopPosition;
            return light.AddComponent<TrafficLight>()
                .Set("isUserControlled", userControlled)
                .Set("goRenderers", new[] { Prefabs.Create("GreenLamp", light.transform).AddComponent<Renderer>() })
                .Set("stopRenderers", new[] { Prefabs.Create("RedLamp", light.transform).AddComponent<Renderer>() })
                .Set("stopTransform", stop.transform);
        }

        private void BuildRoads(Transform root)
        {
            var playerLanes = new List<GameLaneController>();
            GameObject playerRoad = Prefabs.Create("PlayerRoad", root);
            for (int laneId = 0; laneId < playerLaneX.Length; laneId++)
            {
                float x = playerLaneX[laneId];
                playerLanes.Add(Lane(playerRoad.transform, "PlayerLane" + laneId, laneId, new Vector3(x, 0, -40), new Vector3(x, 0, 40),
                    new Vector3(x, 0, 4), PlayerLight, new[] { 0.22f, 0.30f, 0.38f }));
            }
            PlayerRoad = playerRoad.AddComponent<RoadControllerGame>().Set("laneControllers", playerLanes).Set("isPlayerRoad", true);

            GameObject crossingRoad = Prefabs.Create("CrossingRoad", root);
            var crossingLanes = new List<GameLaneController>
            {
                Lane(crossingRoad.transform, "CrossingLane0", 0, new Vector3(-40, 0, 0), new Vector3(40, 0, 0), new Vector3(8, 0, 0), CrossingLight, new[] { 0.1f })
            };
            CrossingRoad = crossingRoad.AddComponent<RoadControllerGame>().Set("laneControllers", crossingLanes).Set("isPlayerRoad", false);
        }

        private static GameLaneController Lane(Transform road, string name, int laneId, Vector3 start, Vector3 end, Vector3 passedJunction, TrafficLight light, float[] prePopulationPositions)
        {
            GameObject lane = Prefabs.Create(name, road);
            GameObject routeStart = Prefabs.Create("RouteStart", lane.transform);
            routeStart.transform.position = start;
            GameObject routeEnd = Prefabs.Create("RouteEnd", lane.transform);
            routeEnd.transform.position = end;
            GameObject junction = Prefabs.Create("PassedJunction", lane.transform);
            junction.transform.position = passedJunction;

            VehicleRouteMiniGame route = lane.AddComponent<VehicleRouteMiniGame>()
                .Set("routeStart", routeStart.transform)
                .Set("routeEnd", routeEnd.transform)
                .Set("passedJunctionTransform", junction.transform)
                .Set("trafficLights", new List<TrafficLight> { light });
            return lane.AddComponent<GameLaneController>()
                .Set("vehicleRoute", route)
                .Set("laneId", laneId)
                .Set("prePopulationPositions", prePopulationPositions);
        }

        private void BuildHud(Transform root)
        {
            GameObject laneFullTimer = Prefabs.Create("LaneFullTimer", root);
            LaneFullTimerUi = Prefabs.Create("LaneFullTimerUi", laneFullTimer.transform);
            LaneFullFill = LaneFullTimerUi.AddComponent<Image>();
            laneFullTimer.AddComponent<LaneFullTimer>()
                .Set("worldUiAnchor", Prefabs.Create("LaneFullAnchor", root, 0, 0, -30).transform)
                .Set("timerUiObject", LaneFullTimerUi)
                .Set("timerFilledImages", new[] { LaneFullFill });

            Prefabs.Create("LaneFullHorn", root).AddComponent<LaneFullHornController>()
                .Set("honkDelayRange", new Vector2(0.6f, 1.2f));

            GameObject hud = Prefabs.Create("Hud", root, 540, 1800, 0);
            Hud = hud.AddComponent<CanvasGroup>();
            ScoreText = Prefabs.Create("ScoreText", hud.transform).AddComponent<Text>();
            BonusText = Prefabs.Create("BonusText", hud.transform).AddComponent<Text>();
            GameObject pulse = Prefabs.Create("BonusPulse", hud.transform);
            BonusPulse = pulse.AddComponent<RectTransform>();
            CollectBonusEffect collectBonusEffect = pulse.AddComponent<CollectBonusEffect>()
                .Set("rectTransform", BonusPulse)
                .Set("animateCurve", new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.15f, 1.4f), new Keyframe(0.3f, 1)));
            Onboarding = Prefabs.Create("Onboarding", hud.transform);
            OnboardingDisplay onboardingDisplay = Onboarding.AddComponent<OnboardingDisplay>()
                .Set("canvasGroup", Onboarding.AddComponent<CanvasGroup>())
                .Set("transitionSpeed", 3f);
            hud.AddComponent<GameHud>()
                .Set("mainCanvasGroup", Hud)
                .Set("canvasFadeSpeed", 0.25f)
                .Set("textScore", ScoreText)
                .Set("scoreCountSpeed", 6f)
                .Set("textBonus", BonusText)
                .Set("collectBonusEffect", collectBonusEffect)
                .Set("onboardingDisplay", onboardingDisplay);

            GameObject bonusUi = Prefabs.Create("BonusUi", root, 900, 1800, 0);
            BonusIcons = new CollectedBonusUiElement[5];
            for (int i = 0; i < BonusIcons.Length; i++)
            {
                GameObject icon = Prefabs.Create("BonusIcon" + i, bonusUi.transform);
                icon.AddComponent<CanvasGroup>();
                BonusIcons[i] = icon.AddComponent<CollectedBonusUiElement>()
                    .Set("movementSpeed", 1.5f)
                    .Set("scaleCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.2f, 1.2f), new Keyframe(0.35f, 1)));
            }
            var markers = new Transform[playerLaneX.Length];
            for (int laneId = 0; laneId < markers.Length; laneId++)
            {
                markers[laneId] = Prefabs.Create("LanePassMarker" + laneId, root, playerLaneX[laneId], 0, 4).transform;
            }
            bonusUi.AddComponent<CollectedBonusUiController>().Set("lanePassMarkers", markers);

            Logo = Prefabs.Create("TitleLogo", root, 540, 1500, 0);
            LogoImage = Logo.AddComponent<Image>();
            Logo.AddComponent<HackHideLogoAfterGameplay>().Set("logoImage", LogoImage);
        }

        private void BuildProps(Transform root)
        {
            GameObject parked = Prefabs.Create("ParkedCar", root, 9, 0, -9);
            parked.AddComponent<BoxCollider>().center = new Vector3(0, 0.7f, 0);
            parked.GetComponent<BoxCollider>().size = new Vector3(1.8f, 1.4f, 4f);
            parked.AddComponent<Rigidbody>().mass = 20;
            ParkedCar = parked.AddComponent<MiniGameParkedVehicleDamage>();

            GameObject station = Prefabs.Create("PetrolStation", root, 25, 0, 6);
            Pumps = new PetrolStationDamageComponent[3];
            for (int i = 0; i < Pumps.Length; i++)
            {
                GameObject pump = Prefabs.Create("Pump" + i, station.transform, -10 + 10 * i, 0, 0);
                BoxCollider box = pump.AddComponent<BoxCollider>();
                box.size = new Vector3(1, 2, 1);
                box.center = new Vector3(0, 1, 0);
                Rigidbody body = pump.AddComponent<Rigidbody>();
                body.isKinematic = true;
                body.mass = 50;
                Pumps[i] = pump.AddComponent<PetrolStationDamageComponent>()
                    .Set("explosionType", ExplosionManager.ExplosionType.Medium)
                    .Set("explosionPositionMarker", Prefabs.Create("ExplosionPoint", pump.transform, 0, 2, 0).transform);
            }

            Steam = Prefabs.Create("Steam", station.transform, 0, 3, 0);
            ParticleSystem steam = Steam.AddComponent<ParticleSystem>();
            steam.loop = false;
            steam.duration = 3f;
            Steam.AddComponent<KillScript_Particles>().particleSystems = new List<ParticleSystem> { steam };

            Trees = Prefabs.Create("Trees", root);
            Trees.AddComponent<Renderer>();
            FlatBackdrop = Prefabs.Create("FlatBackdrop", root);
            FlatBackdrop.AddComponent<Renderer>();
            FlatBackdrop.SetActive(false);
            Prefabs.Create("PerformanceControl", root).AddComponent<ScenePerformanceControl>()
                .Set("performanceBoostDisableObjects", new[] { Trees })
                .Set("performanceBoostEnableObjects", new[] { FlatBackdrop });
        }
    }
}
