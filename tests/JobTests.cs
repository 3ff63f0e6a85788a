/*
 * Exercises the traffic-light game end to end through a Session from World, which starts the game,
 * runs simulated time with Wait, RunFrame and WaitUntil, and feeds input with Tap and
 * notifications with Trigger. WaitUntil's result tells whether its condition came true within the
 * given seconds, so each wait is wrapped in Assert.True. Record subscribes to one notification
 * type and returns a list that keeps growing, optionally running a callback as each one arrives,
 * so recording must begin before the action whose notifications are counted. Each test builds its
 * own session and reads the scene objects, vehicles and statistics it exposes, with Find and Set
 * reaching into components by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using Game;
using NeonPlay;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One test a job, driven through the game as the start joins it.
    /// </summary>
    public class JobTests
    {
        // The player's stop line, z = -6 on lanes from z = -40 to z = 40.
        private const float StopLine = 34f / 80f;

        [Fact]
        public void Start_caches_the_cars_and_play_starts_a_round_with_traffic()
        {
            Session session = World.Start();
            // Start leaves the game on the title screen, and 200 pooled vehicles already exist
            // before any round is played.
            Assert.Equal(Template.TemplateGameManager.FlowState.Title, session.GameManager.State);
            Assert.Equal(200, session.Vehicles.Count());

            // Play returns whether a round began; it opens with the player's light on stop, the
            // crossing light on go, and the HUD still mostly transparent.
            Assert.True(session.Play());
            Assert.False(session.Scene.PlayerLight.InGoState);
            Assert.True(session.Scene.CrossingLight.InGoState);
            Assert.True(session.Scene.Hud.alpha < 0.5f);

            session.Wait(4);
            Assert.True(session.Scene.Hud.alpha > 0.99f);
            // Cars(true) gives player-road cars and Cars(false) crossing-road cars; four seconds
            // in, the HUD has faded in fully and all three player lanes hold traffic.
            Assert.Equal(3, session.Cars(true).Select(v => v.LaneId).Distinct().Count());
            Assert.NotEmpty(session.Cars(false));
        }

        [Fact]
        public void Traffic_queues_at_the_red_light_behind_the_car_ahead_and_leaves_on_green()
        {
            Session session = World.StartQuietRound();
            // A car first measured away from the origin is as long as its model.
            VehicleMiniGame measured = (VehicleMiniGame)session.Gameplay.VehiclePoolManager.GetVehicle("compact");
            measured.transform.position = new Vector3(40, 0, 40);
            Assert.Equal(4f, measured.VehicleModel.LocalBounds.size.z, 3);
            // Fourteen seconds on red lets every lane queue at least two cars.
            session.Wait(14);

            var fronts = new List<VehicleMiniGame>();
            for (int laneId = 0; laneId < 3; laneId++)
            {
                List<VehicleMiniGame> queue = session.Lane(laneId);
                Assert.True(queue.Count >= 2);
                Assert.Equal(0f, queue[0].Drive.CurrentSpeed);
                // Front and rear positions are fractions of the 80-unit lane, so the first car
                // must stop no more than 0.05 (4 units) short of StopLine and never past it beyond
                // rounding.
                Assert.InRange(queue[0].DriveMiniGame.VehicleFrontPosition, StopLine - 0.05f, StopLine + 0.0001f);
                for (int i = 1; i < queue.Count; i++)
                {
                    // Each following car keeps at least 1.5 world units, 1.5 / 80 ≈ 0.019 of the
                    // lane, behind the rear of the car ahead.
                    Assert.True(queue[i].DriveMiniGame.VehicleFrontPosition <= queue[i - 1].DriveMiniGame.VehicleRearPosition - 1.5f / 80f + 0.0001f);
                }
                fronts.Add(queue[0]);
            }

            // This tap turns the light green: within a second every front car moves, and within 15
            // seconds all have left the junction and been deactivated.
            session.Tap();
            session.Wait(1);
            Assert.All(fronts, front => Assert.True(front.Drive.CurrentSpeed > 0));
            Assert.True(session.WaitUntil(() => fronts.All(front => !front.IsVehicleActive), 15));

            // A car that stopped for an obstacle it saw ahead forgets it on its next drive: it
            // stops at the red light, its stop event raised again, and leaves on green.
            session.Scene.PlayerRoad.EnableSpawnVehicles(false);
            // With spawning off and the player lanes empty, the test car's drive is the only one
            // on that road.
            Assert.True(session.WaitUntil(() => session.Cars(true).Count == 0, 15));
            VehicleMiniGame van = session.StallVanInJunction();
            VehicleMiniGame car = fronts[1];
            int stops = 0;
            car.Drive.HasStoppedEvent += () => stops++;
            // The raycast runs while the stalled van blocks the junction, so the car holds an
            // obstacle before it is respawned in lane 1.
            car.RaycastForObstacles();
            session.Scene.PlayerRoad.LaneControllers[1].SpawnVehicle(car, 1.5f);
            // The light is still green here, so this first stop, past StopLine, is for the van and
            // not for the light.
            Assert.True(session.WaitUntil(() => stops == 1, 10));
            Assert.True(car.DriveMiniGame.VehicleFrontPosition > StopLine);
            van.ResetVehicle();
            // With the van gone, this tap turns the light red, so the second stop can come only
            // from the light; the tap after turns it green again.
            session.Tap();
            session.Scene.PlayerRoad.LaneControllers[1].SpawnVehicle(car, 1.5f);
            Assert.True(session.WaitUntil(() => stops == 2, 10));
            session.Tap();
            Assert.True(session.WaitUntil(() => car.DriveMiniGame.HasPassedJunction, 10));
        }

        [Fact]
        public void Tap_toggles_the_player_light_counts_greens_and_cancels_the_lane_full_timer()
        {
            Session session = World.Start();
            // Before Play a tap changes nothing: the light stays on stop.
            session.Tap();
            Assert.False(session.Scene.PlayerLight.InGoState);

            // Recorded before Play so that every green of the round is seen; the counter in the
            // notifications must read 1 and then 2, so turning back to red is not counted.
            var greens = session.Record<NotificationTrafficLightGreen>();
            session.Play();
            session.Tap();
            Assert.True(session.Scene.PlayerLight.InGoState);
            session.Tap();
            Assert.False(session.Scene.PlayerLight.InGoState);

            // A lane-full notification while the light is red shows the timer after one frame, and
            // the next tap both turns green and hides it.
            session.Trigger(new NotificationLaneFull());
            session.RunFrame();
            Assert.True(session.Scene.LaneFullTimerUi.activeSelf);
            session.Tap();
            Assert.True(session.Scene.PlayerLight.InGoState);
            Assert.False(session.Scene.LaneFullTimerUi.activeSelf);
            Assert.Equal(new[] { 1, 2 }, greens.Select(n => n.totalTimesSetToGreen));

            // A full lane does not start the timer while the light is on go.
            session.Trigger(new NotificationLaneFull());
            session.RunFrame();
            Assert.False(session.Scene.LaneFullTimerUi.activeSelf);
        }

        [Fact]
        public void A_player_car_passing_the_junction_scores_its_value_plus_the_bonus_and_the_hud_counts_up()
        {
            Session session = World.StartQuietRound();
            // Ten seconds on red brings the front cars to a stop, which HasBeenStationary later
            // confirms for the first car to pass.
            session.Wait(10);
            var scores = new List<int>();
            // The callback reads the score as each pass arrives, so scores[0] is the score just
            // after the first pass and before any later one.
            var passes = session.Record<NotificationVehiclePassedJunction>(n => scores.Add(session.Statistics.Score));
            session.Tap();

            Assert.True(session.WaitUntil(() => passes.Count > 0, 10));
            Assert.True(passes[0].Vehicle.HasBeenStationary);
            // 10 + 10: the car's value of 10 plus the bonus, which starts each round at 10.
            Assert.Equal(10 + 10, scores[0]);
            session.RunFrame();
            // One frame after the pass the HUD is mid count-up, showing more than 0 but less than
            // the score, and it reaches the score within three seconds.
            Assert.InRange(int.Parse(session.Scene.ScoreText.text), 1, session.Statistics.Score - 1);
            Assert.True(session.WaitUntil(() => session.Scene.ScoreText.text == session.Statistics.Score.ToString(), 3));
        }

        [Fact]
        public void A_car_that_never_stops_raises_the_bonus_and_an_icon_flies_to_the_hud()
        {
            Session session = World.StartQuietRound();
            // Tapping at once lets the first car reach a green light and pass without stopping.
            session.Tap();
            var scores = new List<int>();
            var bonuses = session.Record<NotificationBonusIncremented>();
            var passes = session.Record<NotificationVehiclePassedJunction>(n => scores.Add(session.Statistics.Score));

            Assert.True(session.WaitUntil(() => passes.Count > 0, 10));
            Assert.False(passes[0].Vehicle.HasBeenStationary);
            // The non-stop bonus score, then the car's value plus the bonus already raised to 11.
            Assert.Equal(5 + 10 + 11, scores[0]);
            // The bonus rises from 10 to 11 and the notification carries the lane of the car that
            // earned it.
            Assert.Equal(11, bonuses[0].CurrentBonusValue);
            Assert.Equal(passes[0].Vehicle.LaneId, bonuses[0].LaneId);
            Assert.Contains(session.Scene.BonusIcons, icon => icon.IsActive);
            // While an icon flies the text still shows the old bonus; it reads "= 11" once the
            // icon lands, and the next frame scales the pulse above 1.
            Assert.Equal("= 10", session.Scene.BonusText.text);

            Assert.True(session.WaitUntil(() => session.Scene.BonusText.text == "= 11", 3));
            session.RunFrame();
            Assert.True(session.Scene.BonusPulse.localScale.x > 1f);

            // Icons that hold for longer than a second still fly in, and a bonus with no free
            // icon counts at once.
            session.Scene.PlayerRoad.EnableSpawnVehicles(false);
            Assert.True(session.WaitUntil(() => session.Cars(true).Count == 0 && !session.Scene.BonusIcons.Any(icon => icon.IsActive), 15));
            // shown is the bonus figure after the two-character "= " prefix.
            int shown = int.Parse(session.Scene.BonusText.text.Substring(2));
            foreach (CollectedBonusUiElement icon in session.Scene.BonusIcons)
                icon.Set("scaleCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1.5f, 1)));
            // Sends one more bonus than there are icons, with values counting up from shown + 1,
            // all for lane 0.
            for (int i = 0; i <= session.Scene.BonusIcons.Length; i++)
                session.Trigger(new NotificationBonusIncremented(shown + 1 + i, 0));
            Assert.Equal("= " + (shown + 1), session.Scene.BonusText.text);
            Assert.True(session.WaitUntil(() => session.Scene.BonusText.text == "= " + (shown + 6), 4));
        }

        [Fact]
        public void A_near_miss_with_crossing_traffic_pays_its_bonus_but_cars_side_by_side_do_not()
        {
            Session session = World.Start();
            session.Play();
            // Cross traffic waits at its own line beside lane 0 while the player's cars go.
            session.Gameplay.GameTrafficLightControl.SetBothSetsOfLightsToGo(false);
            // First wait until a crossing car stands at its line, then four seconds more with the
            // player's light still red.
            Assert.True(session.WaitUntil(() => session.Cars(false).Any(v => v.Drive.CurrentSpeed == 0), 15));
            session.Wait(4);

            // Where over the recorded list is deferred, so enumerating it later also sees
            // notifications that arrive after this line.
            var nearMisses = session.Record<NotificationMiniGameBonusCompleted>().Where(n => n.BonusType == GameplayManager.BonusType.NearMiss);
            var closePasses = new Dictionary<int, bool>();
            // The dictionary keeps only the latest pass per lane, so each entry says whether that
            // lane's most recent car to pass came close to another vehicle.
            session.Record<NotificationVehiclePassedJunction>(n => closePasses[n.Vehicle.LaneId] = n.Vehicle.VehicleModel.HasComeCloseToOtherVehicle);
            session.Tap();
            session.Wait(4);

            // Only lane 0 passes beside the waiting cross traffic; lanes 1 and 2 pass alongside
            // each other, which must not count as close.
            Assert.True(closePasses[0]);
            Assert.False(closePasses[1]);
            Assert.False(closePasses[2]);
            Assert.NotEmpty(nearMisses);
        }

        [Fact]
        public void Rush_hour_pays_once_per_green_phase_when_every_lane_passes_three_cars()
        {
            Session session = World.StartQuietRound();
            // Deferred like the list it filters, so rushHours.Count() gives the running total: 1
            // after the first phase, 2 after the second.
            var rushHours = session.Record<NotificationMiniGameBonusCompleted>().Where(n => n.BonusType == GameplayManager.BonusType.RushHour);
            var passes = session.Record<NotificationVehiclePassedJunction>();

            for (int phase = 1; phase <= 2; phase++)
            {
                session.Wait(14);
                Assert.All(new[] { 0, 1, 2 }, laneId => Assert.True(session.Lane(laneId).Count >= 3));
                // Clearing per phase makes the 12 awaited passes belong to this green alone.
                passes.Clear();
                session.Tap();
                Assert.True(session.WaitUntil(() => passes.Count >= 12, 20));
                Assert.Equal(phase, rushHours.Count());
                // Back to red, so the lanes queue again and the next green can earn its own rush
                // hour.
                session.Tap();
            }
        }

        [Fact]
        public void A_full_lane_on_red_shows_the_timer_with_horns_and_ends_the_round_as_a_jam()
        {
            Session session = World.StartQuietRound();
            // With no tap the light stays red and traffic builds until a lane is full, waiting up
            // to 60 seconds.
            Assert.True(session.WaitUntil(() => session.Scene.LaneFullTimerUi.activeSelf, 60));
            // TakeClipsHeard drains the clip log, so the next call returns only clips heard after
            // this one.
            session.TakeClipsHeard();
            session.Wait(4.5f);
            Assert.Equal(GameplayManager.GameState.PlayingGame, session.Gameplay.State);
            // At 4.5 s the fill is between 0.85 and 0.95 and play continues; 0.6 s later the state
            // is TrafficJam, so the timer runs out between 4.5 and 5.1 s.
            Assert.InRange(session.Scene.LaneFullFill.fillAmount, 0.85f, 0.95f);
            Assert.Contains(session.TakeClipsHeard(), clip => clip.StartsWith("horn"));

            session.Wait(0.6f);
            Assert.Equal(GameplayManager.GameState.TrafficJam, session.Gameplay.State);
            var carsAtJam = session.Vehicles.Where(v => v.IsVehicleActive).ToList();
            session.Wait(5);
            // Five seconds after the jam exactly the same cars are active: none removed, none
            // added.
            Assert.Equal(carsAtJam, session.Vehicles.Where(v => v.IsVehicleActive).ToList());
            Assert.Equal("TrafficJam", session.CameraPose);
            Assert.True(session.GameManager.IsContinueScreenShowing);
        }

        [Fact]
        public void A_crash_ends_the_round_and_the_continue_screen_shows_the_bonus_a_second_later()
        {
            Session session = World.StartQuietRound();
            session.Tap();
            // A minute in, the spawn gaps have shrunk to their least, so lanes spawn often.
            session.Wait(60);
            // The van stalled in the junction lies in the path of the green-light traffic.
            session.StallVanInJunction();
            var passes = session.Record<NotificationVehiclePassedJunction>();
            var ended = session.Record<NotificationGamePlayEnded>();

            Assert.True(session.WaitUntil(() => session.Gameplay.State == GameplayManager.GameState.CrashedVehicle, 5));
            // The crash turns the player's light to stop and keeps it there: the following tap
            // does not turn it green.
            Assert.False(session.Scene.PlayerLight.InGoState);
            session.Tap();
            Assert.False(session.Scene.PlayerLight.InGoState);
            // Only the first collision ends the round.
            session.Trigger(new NotificationVehicleCollision(session.Vehicles.Last()));
            Assert.Single(ended);

            var seen = new HashSet<VehicleMiniGame>(session.Vehicles.Where(v => v.IsVehicleActive));
            int passesAtCrash = passes.Count;
            // Not shown at 0.9 s, shown by 1.1 s, which places the continue screen at about one
            // second after the crash check.
            session.Wait(0.9f);
            Assert.False(session.GameManager.IsContinueScreenShowing);
            session.Wait(0.2f);
            Assert.True(session.GameManager.IsContinueScreenShowing);
            // The continue text is the bonus total followed by "x", with a line break on each
            // side.
            Assert.Equal("\n" + session.Statistics.BonusTotal + "x\n", session.GameManager.ContinueScreenText);

            session.Wait(1);
            // New cars still appear during the first second after the crash screen, but none that
            // were not seen by then appear over the next five.
            Assert.Contains(session.Vehicles, v => v.IsVehicleActive && !seen.Contains(v));
            seen.UnionWith(session.Vehicles.Where(v => v.IsVehicleActive));
            session.Wait(5);
            Assert.DoesNotContain(session.Vehicles, v => v.IsVehicleActive && !seen.Contains(v));
            // Cars now ignore the rules: those crossing the junction no longer score.
            Assert.Equal(passesAtCrash, passes.Count);
            Assert.Equal("Crash", session.CameraPose);
        }

        [Fact]
        public void Continue_keeps_score_and_bonus_and_prepopulates_the_lanes_while_play_starts_from_zero()
        {
            Session session = World.StartQuietRound();
            session.Tap();
            // Six seconds of green give a score and raise the bonus above its starting 10.
            session.Wait(6);
            int score = session.Statistics.Score;
            int bonus = session.Statistics.BonusTotal;
            Assert.True(score > 0 && bonus > 10);
            // EndRound finishes the round so that Continue or Play can start another.
            session.EndRound();

            Assert.True(session.GameManager.Continue());
            Assert.Equal(score, session.Statistics.Score);
            Assert.Equal(bonus, session.Statistics.BonusTotal);
            // Continue fills the lanes at once: nine player cars and one crossing car.
            Assert.Equal(9, session.Cars(true).Count);
            Assert.Single(session.Cars(false));
            // The bonus text picks up the carried bonus only after a frame.
            session.RunFrame();
            Assert.Equal("= " + bonus, session.Scene.BonusText.text);

            session.EndRound();
            // Play, unlike Continue, resets everything: score 0, bonus 10, and both HUD texts.
            Assert.True(session.Play());
            Assert.Equal(0, session.Statistics.Score);
            Assert.Equal(10, session.Statistics.BonusTotal);
            Assert.Equal("= 10", session.Scene.BonusText.text);
            Assert.Equal("0", session.Scene.ScoreText.text);
        }

        [Fact]
        public void Damage_smokes_at_a_third_burns_from_two_thirds_and_explodes_while_impacts_spark_and_splat()
        {
            Session session = World.Start();
            session.Play();
            MiniGameParkedVehicleDamage parked = session.Scene.ParkedCar;
            var explosions = session.Record<NotificationExplosion>();

            // 25 damage starts the small smoke; a second 25, 50 in all, stops it and starts smoke
            // with fire.
            parked.ReceivedExternalForceDamage(25);
            ParticleSystem smoke = parked.Find<ParticleSystem>("SmokeSmall");
            Assert.True(smoke.IsAlive());
            parked.ReceivedExternalForceDamage(25);
            Assert.False(smoke.IsAlive());
            Assert.True(parked.Find<ParticleSystem>("SmokeAndFireSmall").IsAlive());

            session.Wait(1);
            // While burning, damage keeps rising, about 5 in one second, and within five more
            // seconds the car blows with the small explosion.
            Assert.InRange(parked.CurrentDamage, 54f, 56f);
            Assert.True(session.WaitUntil(() => explosions.Count > 0, 5));
            Assert.Equal("Small", explosions[0].ExplosionId);

            // Crossing spawns are stopped and time passed before the green so that only player
            // traffic reaches the stalled van.
            session.Scene.CrossingRoad.EnableSpawnVehicles(false);
            session.Wait(8);
            session.Tap();
            session.Wait(2.5f);
            VehicleMiniGame van = session.StallVanInJunction();
            Assert.True(session.WaitUntil(() => van.VehicleDamage.CurrentDamage > 0, 5));
            // The van's hit leaves sparks on it.
            Assert.NotNull(van.Find<ParticleSystem>("Sparks"));
            // The milk splat stays where it landed instead of following the van.
            Assert.Contains(session.Initialiser.GetManager<VehicleVfxManager>().GetComponentsInChildren<ParticleSystem>(),
                splat => splat.name.StartsWith("MilkSplat") && (splat.transform.position - van.VehicleModel.crashEffectsNodes[0].position).magnitude < 0.01f);
        }
    
        [Fact]
        public void Explosions_push_and_damage_by_distance_and_petrol_pumps_go_off_one_after_another()
        {
            Session session = World.Start();
            session.Play();
            session.Wait(1);
            MiniGameParkedVehicleDamage parked = session.Scene.ParkedCar;
            PetrolStationDamageComponent[] pumps = session.Scene.Pumps;
            var explosionTimes = new List<float>();
            var explosions = session.Record<NotificationExplosion>(n => explosionTimes.Add(Time.time));
            session.TakeClipsHeard();

            // Large: radius 12, force 25; the parked car is 3 away and the pumps out of reach.
            session.Trigger(new NotificationExplosion("Large", parked.transform.position + new Vector3(3, 0, 0)));
            // Damage falls off linearly with distance: (1 - 3 / 12) × 25 = 0.75 × 25 = 18.75.
            Assert.Equal((1 - 3f / 12f) * 25f, parked.CurrentDamage, 3);
            Assert.True(parked.GetComponent<Rigidbody>().velocity.magnitude > 0);
            Assert.All(pumps, pump => Assert.Equal(0f, pump.CurrentDamage));
            Assert.NotNull(session.Initialiser.GetManager<MiniGameVfxManager>().GetComponentsInChildren<ParticleSystem>()
                .FirstOrDefault(p => p.name.StartsWith("ExplosionLarge")));
            // The explosion's sound is heard only after a frame has run.
            session.RunFrame();
            Assert.Contains("explosion_large", session.TakeClipsHeard());

            // Small, next to the first pump only: it blows, then the others follow it.
            explosionTimes.Clear();
            session.Trigger(new NotificationExplosion("Small", pumps[0].transform.position + new Vector3(0, 0, 2)));
            Assert.NotNull(pumps[0].Find<ParticleSystem>("SmokeAndFireMedium"));
            // Two explosions at once: the triggered one and the first pump's own, placed at its
            // ExplosionPoint marker, while the farthest pump is untouched.
            Assert.Equal(2, explosionTimes.Count);
            Vector3 marker = pumps[0].Find<Transform>("ExplosionPoint").position;
            Assert.Contains(explosions, n => n.ObjectTransform == pumps[0].transform && n.Position == marker);
            Assert.Equal(0f, pumps[2].CurrentDamage);
            session.Wait(1);
            // Within a second two more follow, each 0.19 to 0.61 s after the first.
            Assert.Equal(4, explosionTimes.Count);
            Assert.All(explosionTimes.Skip(2), time => Assert.InRange(time - explosionTimes[0], 0.19f, 0.61f));

            session.EndRound();
            Assert.True(session.Continue());
            // Continue restores the parked car: damage back to 0 and the car back at (9, 0, -9).
            Assert.Equal(0f, parked.CurrentDamage);
            Assert.Equal(new Vector3(9, 0, -9), parked.transform.position);

            var explosionInfo = new ExplosionManager.ExplosionInfo();
            // A new ExplosionInfo holds exactly the one rigidbody added to it.
            explosionInfo.AddRigidbody(parked.GetComponent<Rigidbody>());
            Assert.Single(explosionInfo.AffectedRigidbodies);
        }

        [Fact]
        public void A_loose_part_flies_off_on_the_first_damage_and_is_back_after_a_reset()
        {
            Session session = World.StartQuietRound();
            var truck = (VehicleMiniGame)session.Gameplay.VehiclePoolManager.GetVehicle("truck");
            session.Scene.PlayerRoad.LaneControllers[0].SpawnVehicle(truck, 1.5f);
            session.Wait(1);
            Rigidbody ladder = truck.Find<Rigidbody>("LooseLadder");
            Transform model = ladder.transform.parent;
            // Before any damage the ladder is kinematic and parented under the truck's model.
            Assert.True(ladder.isKinematic);

            // Any damage, here 10, detaches the ladder from its parent and hands it to physics.
            truck.VehicleDamage.ReceivedExternalForceDamage(10);
            Assert.Null(ladder.transform.parent);
            Assert.False(ladder.isKinematic);

            session.EndRound();
            session.Play();
            // A new round puts the ladder back under the same model and kinematic again.
            Assert.Equal(model, ladder.transform.parent);
            Assert.True(ladder.isKinematic);
        }

        [Fact]
        public void Sounds_play_on_their_notifications_each_type_throttled_and_limited_to_its_cached_copies()
        {
            Session session = World.Start();
            session.Play();
            session.Wait(1);
            session.TakeClipsHeard();
            var horn = new NotificationPlayMiniGameSceneSound(MiniGameSceneSoundEnums.MiniGameSceneSoundType.VehicleHorn);

            // Horns: at least 0.3 s apart.
            session.Trigger(horn);
            session.Wait(0.2f);
            session.Trigger(horn);
            session.Wait(0.2f);
            session.Trigger(horn);
            session.RunFrame();
            // Horns at 0, 0.2 and 0.4 s: the one at 0.2 s comes too soon after the first and is
            // dropped, the one at 0.4 s plays, so two are heard.
            Assert.Equal(2, session.TakeClipsHeard().Count(clip => clip.StartsWith("horn")));

            // The skid has one cached copy, still playing when its 0.5 s throttle has passed.
            var skid = new NotificationPlayMiniGameSceneSound(MiniGameSceneSoundEnums.MiniGameSceneSoundType.VehicleSkid);
            session.Trigger(skid);
            session.Wait(0.55f);
            session.Trigger(skid);
            session.Wait(0.6f);
            session.Trigger(skid);
            session.RunFrame();
            // Skids at 0, 0.55 and 1.15 s: the first plays, the second is past the throttle but
            // its only copy is still busy, the third plays, giving two.
            Assert.Equal(2, session.TakeClipsHeard().Count(clip => clip == "skid"));

            // The parked car's impact sound needs a hit of 15, above its minimum increment of 2.
            session.Scene.ParkedCar.ReceivedExternalForceDamage(10);
            session.RunFrame();
            Assert.DoesNotContain(session.TakeClipsHeard(), clip => clip.StartsWith("impact"));
            session.Scene.ParkedCar.ReceivedExternalForceDamage(15);
            session.RunFrame();
            Assert.Contains(session.TakeClipsHeard(), clip => clip.StartsWith("impact"));
        }

        [Fact]
        public void Onboarding_holds_traffic_and_the_light_until_a_tap_after_two_seconds_on_the_first_session_only()
        {
            // A fresh prefs folder starts with no first-session flag stored, and the second Start
            // reuses it to read what the first wrote.
            string prefs = World.NewPrefsFolder();
            Session session = World.Start(firstSession: true, prefsFolder: prefs);
            session.Play();
            Assert.True(session.Scene.Onboarding.activeInHierarchy);
            session.Wait(1);
            // A tap after one second is ignored: two seconds later onboarding still shows, the
            // light is on stop and no player cars exist.
            session.Tap();
            session.Wait(2);
            Assert.True(session.Scene.Onboarding.activeInHierarchy);
            Assert.False(session.Scene.PlayerLight.InGoState);
            Assert.Empty(session.Cars(true));

            // Neither of these taps turns the light green; onboarding then closes within two
            // seconds, cars arrive, and only the tap after that turns green.
            session.Tap();
            session.Tap();
            Assert.False(session.Scene.PlayerLight.InGoState);
            Assert.True(session.WaitUntil(() => !session.Scene.Onboarding.activeInHierarchy, 2));
            Assert.True(session.WaitUntil(() => session.Cars(true).Count > 0, 3));
            session.Tap();
            Assert.True(session.Scene.PlayerLight.InGoState);
            // The default of 1 makes the check fail unless 0 was actually stored when onboarding
            // ended.
            Assert.Equal(0, PlayerPrefs.GetInt("FirstSessionKey", 1));

            // firstSession is requested again with the same folder, yet onboarding is skipped
            // because the stored flag says otherwise.
            session = World.Start(firstSession: true, prefsFolder: prefs);
            session.Play();
            session.Wait(1);
            Assert.False(session.Scene.Onboarding.activeInHierarchy);
            Assert.NotEmpty(session.Cars(true));
        }

        [Fact]
        public void A_low_memory_android_device_gets_the_performance_boost()
        {
            Session session = World.Start(lowMemoryAndroid: true);
            // A low-memory Android start changes global time, particle and physics settings, turns
            // the banner off, swaps trees for a flat backdrop and shows low-detail car models.
            Assert.Equal(0.04f, Time.fixedDeltaTime);
            Assert.Equal(0.1f, Time.maximumParticleDeltaTime);
            Assert.Equal(3, Physics.defaultSolverIterations);
            Assert.Equal(RuntimeConfiguration.BannerSetting.Disabled, RuntimeConfiguration.gameBannerSetting);
            Assert.False(session.Scene.Trees.activeSelf);
            Assert.True(session.Scene.FlatBackdrop.activeSelf);
            VehicleMiniGame car = session.Vehicles.First();
            Assert.False(car.Find<Renderer>("HighDetail").gameObject.activeSelf);
            Assert.True(car.Find<Renderer>("LowDetail").gameObject.activeSelf);

            // A normal start sets the banner back on and keeps the high-detail models.
            session = World.Start();
            Assert.Equal(RuntimeConfiguration.BannerSetting.Enabled, RuntimeConfiguration.gameBannerSetting);
            Assert.True(session.Vehicles.First().Find<Renderer>("HighDetail").gameObject.activeSelf);
        }

        [Fact]
        public void Statistics_count_passes_and_crashes_per_type_and_exploded_cars()
        {
            Session session = World.StartQuietRound();
            session.Tap();
            session.Wait(8);
            MiniGameSessionStatisticsManager statistics = session.Statistics;
            Assert.True(statistics.TotalVehiclesInPlayerLanePassed > 0);
            // The per-type totals for compact, van and truck must add up to the overall total, so
            // every car that passed is one of these three types.
            Assert.Equal(statistics.TotalVehiclesInPlayerLanePassed, new[] { "compact", "van", "truck" }.Sum(statistics.GetTotalVehiclesOfTypePassed));

            var collisions = session.Record<NotificationVehicleCollision>();
            session.StallVanInJunction();
            Assert.True(session.WaitUntil(() => collisions.Count > 0, 5));
            VehicleMiniGame crashed = collisions[0].Vehicle;
            // The crash is recorded by both vehicle type and object instance, each list holding
            // just the one crashed car.
            Assert.Equal(new[] { crashed.VehicleId }, statistics.CrashedVehicleIds);
            Assert.Equal(new[] { crashed.gameObject.GetInstanceID() }, statistics.CrashedVehicleObjectIds);
            Assert.Equal(1, statistics.GetTotalVehiclesOfTypeCrashed(crashed.VehicleId));

            // 70 damage blows the parked car up at once; the crashed car then taking 100 brings
            // exploded vehicles to two.
            session.Scene.ParkedCar.ReceivedExternalForceDamage(70);
            Assert.Equal(1, statistics.VehiclesExploded);
            crashed.VehicleDamage.ReceivedExternalForceDamage(100);
            Assert.Equal(2, statistics.VehiclesExploded);
        }

        [Fact]
        public void Calls_for_the_wider_game_force_a_chosen_car_stop_the_player_road_and_swap_or_release_a_car()
        {
            Session session = World.StartQuietRound();
            session.Wait(1);
            List<GameLaneController> lanes = session.Scene.PlayerRoad.LaneControllers;
            var before = new HashSet<VehicleMiniGame>(session.Cars(true));
            // A truck is forced into one random lane; once every lane has a new car, at least one
            // of those first new cars must be a truck.
            session.Scene.PlayerRoad.ForceRandomLaneToSpawnVehicle("truck");
            Func<GameLaneController, VehicleMiniGame> firstNew = lane => session.Lane(lane.LaneId).FirstOrDefault(v => !before.Contains(v));
            Assert.True(session.WaitUntil(() => lanes.All(lane => firstNew(lane) != null), 10));
            // The lanes' own timed spawns draw at random, apart from the forced lane's next one.
            Assert.Contains("truck", lanes.Select(lane => firstNew(lane).VehicleId));

            session.Gameplay.RoadManager.DisablePlayerRoad();
            before = new HashSet<VehicleMiniGame>(session.Cars(true));
            session.Wait(8);
            // With the player road disabled, no new player car appears in eight seconds.
            Assert.All(session.Cars(true), car => Assert.Contains(car, before));

            VehicleMiniGame swapped = before.First();
            // DestroyThisAndAddComponent returns the added CanvasGroup; after a frame the vehicle
            // component is gone from that object, and likewise from the one unregistered from the
            // pool.
            CanvasGroup replacement = swapped.DestroyThisAndAddComponent<CanvasGroup>();
            VehicleMiniGame released = before.Last();
            session.Gameplay.VehiclePoolManager.UnregisterVehicle(released);
            session.RunFrame();
            Assert.Same(replacement, swapped.gameObject.GetComponent<CanvasGroup>());
            Assert.Null(swapped.gameObject.GetComponent<VehicleMiniGame>());
            Assert.Null(released.gameObject.GetComponent<VehicleMiniGame>());
        }

        [Fact]
        public void Effect_helpers_keep_smoke_upright_remove_spent_particles_and_hide_the_logo_after_a_round()
        {
            Session session = World.Start();
            // The steam effect exists before play begins.
            Assert.NotNull(session.Scene.Steam);
            session.Play();
            MiniGameParkedVehicleDamage parked = session.Scene.ParkedCar;
            parked.ReceivedExternalForceDamage(25);
            // Turning the car to face +x after its smoke starts must not tilt the smoke, which a
            // frame later still points straight up.
            parked.transform.forward = new Vector3(1, 0, 0);
            session.RunFrame();
            Assert.True((parked.Find<Transform>("SmokeSmall").forward - Vector3.up).magnitude < 0.001f);

            session.Wait(3.5f);
            // Comparing with == rather than Assert.Null lets the Object type's equality operator
            // decide, which in Unity treats a destroyed object as null.
            Assert.True(session.Scene.Steam == null);

            session.EndRound();
            // After the round the logo is active but its image is fully transparent.
            Assert.True(session.Scene.Logo.activeInHierarchy);
            Assert.Equal(0f, session.Scene.LogoImage.color.a);
        }
}
}
