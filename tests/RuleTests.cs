/*
 * Checks game rules by driving a Session from World, in four separate facts: the rush hour bonus,
 * parked car damage, weighted vehicle draws and the spawn gap ramp. Each fact starts a fresh world
 * and records notifications into lists that fill as frames run, then asserts on them.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using Game;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules the jobs rest on, where a fault would not show in the job tests.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void Rush_hour_needs_three_cars_in_every_lane()
        {
            Session session = World.StartQuietRound();
            session.Scene.PlayerRoad.LaneControllers[2].EnableSpawnVehicles(false);
            // Where is lazy, so rushHours filters the recorded list again when Assert.Empty reads
            // it, after the frames have run.
            var rushHours = session.Record<NotificationMiniGameBonusCompleted>().Where(n => n.BonusType == GameplayManager.BonusType.RushHour);
            var passes = session.Record<NotificationVehiclePassedJunction>();
            session.Wait(14);
            session.Tap();

            // This runs frames for up to 20 seconds and succeeds once lanes 0 and 1 each have
            // three passes.
            Assert.True(session.WaitUntil(() => passes.Count(n => n.Vehicle.LaneId == 0) >= 3 && passes.Count(n => n.Vehicle.LaneId == 1) >= 3, 20));
            // No spawns come into lane 2, so it stays under three and the bonus must not fire.
            Assert.True(passes.Count(n => n.Vehicle.LaneId == 2) < 3);
            Assert.Empty(rushHours);
        }

        [Fact]
        public void Damage_drops_hits_at_the_minimum_and_explodes_at_the_maximum_only_from_a_large_enough_hit()
        {
            Session session = World.Start();
            session.Play();
            MiniGameParkedVehicleDamage parked = session.Scene.ParkedCar;
            var explosions = session.Record<NotificationExplosion>();

            // Parked cars: maximum 70, minimum increment 2, instant explosion from hits of 10.
            parked.ReceivedExternalForceDamage(2);
            // A hit of 2, the minimum increment, is dropped and damage stays at 0.
            Assert.Equal(0f, parked.CurrentDamage);
            parked.ReceivedExternalForceDamage(65);
            parked.ReceivedExternalForceDamage(6);
            // The 6 takes damage from 65 to 71, past 70, but a crossing hit under 10 only adds
            // damage.
            Assert.Equal(71f, parked.CurrentDamage);
            // The wait gives a delayed explosion time to be recorded.
            session.Wait(3);
            Assert.Empty(explosions);

            parked.ResetDamage();
            parked.ReceivedExternalForceDamage(65);
            parked.ReceivedExternalForceDamage(12);
            // The 12 crosses 70 and is at least 10, so exactly one explosion is recorded.
            Assert.Single(explosions);
        }

        [Fact]
        public void Cars_are_cached_and_drawn_by_spawn_weight()
        {
            Session session = World.Start();
            var cached = session.Vehicles.GroupBy(v => v.VehicleId).ToDictionary(g => g.Key, g => g.Count());
            Assert.Equal(new Dictionary<string, int> { { "compact", 100 }, { "van", 50 }, { "truck", 50 } }, cached);

            // Weights 2, 1, 1 give the ranges 0-1, 2 and 3, and the draw covers 3.
            var drawn = Enumerable.Range(0, 600).Select(i => session.Gameplay.VehiclePoolManager.GetRandomVehicle().VehicleId)
                .GroupBy(id => id).ToDictionary(g => g.Key, g => g.Count());
            // The expected counts are 600 × 2/4 = 300 compacts and 150 each of vans and trucks,
            // with room for chance.
            Assert.InRange(drawn["compact"], 255, 345);
            Assert.InRange(drawn["van"], 110, 190);
            Assert.InRange(drawn["truck"], 110, 190);

            // With every truck on the road, the draws give the other ids' free cars.
            foreach (VehicleMiniGame truck in session.Vehicles.Where(v => v.VehicleId == "truck"))
                truck.ActivateVehicle(true);
            // Every truck is active, so no draw may return one.
            Assert.All(Enumerable.Range(0, 100).Select(i => session.Gameplay.VehiclePoolManager.GetRandomVehicle()),
                vehicle => Assert.NotEqual("truck", vehicle.VehicleId));
        }

        [Fact]
        public void Spawn_gaps_start_wide_and_shrink_to_the_minimum_range_over_the_ramp()
        {
            // Time restarts, so spawn times count from zero.
            PlayerLoop.ResetWorld();
            var timer = new VehicleSpawnTimerTPLLaneStyle(1, 2, 10, 4);
            var spawns = new List<float>();
            timer.SpawnTimerEndedEvent += () => spawns.Add(Time.time);
            timer.ResetAndStart();
            for (int frame = 0; frame < 1200; frame++)
            {
                PlayerLoop.RunFrame(Session.FrameTime);
                // UpdateTimer runs after RunFrame, so it sees the advanced Time.time.
                timer.UpdateTimer();
            }

            // The FrameTime slack allows for spawns being seen only at frame ends.
            Assert.InRange(spawns[0], 0f, 0.5f + Session.FrameTime);
            Assert.InRange(spawns[1] - spawns[0], 4.5f, 6f + Session.FrameTime);
            // Each spawn is paired with the gap to the next, and only gaps starting after 10
            // seconds are kept.
            var lateGaps = spawns.Zip(spawns.Skip(1), (first, next) => (first, gap: next - first)).Where(pair => pair.first > 10);
            Assert.All(lateGaps, pair => Assert.InRange(pair.gap, 1f, 2f + Session.FrameTime));
        }
    }
}
