/*
 * Keeps the per-session score and vehicle counts by listening for collision, junction-pass and
 * explosion notifications. While AllowUpdateScore is set to true, each player-lane junction pass
 * adds the vehicle's score value plus the current bonus total, along with any non-stop, near-miss
 * and rush-hour bonuses. Crashes are counted once per game object and once per vehicle ID. Each
 * change to Score sends a score-updated notification, so every bonus and every pass is reported as
 * a separate step.
 */
using UnityEngine;
using System;

using NeonPlay.NotificationManagement;
using NeonPlay.Collections.Generic;
using Game;
using NeonPlay;

namespace Game {

public class MiniGameSessionStatisticsManager : Manager
{
    /// <summary>
    /// Used both as the per-lane pass count a wave needs for the rush-hour bonus and as the number
    /// of lanes (IDs 0 to 2) that each wave tracks.
    /// </summary>
    const int rushHourTarget = 3;

    public int Score { get { return score; } set { score = value; Trigger(new NotificationInGameScoreUpdated(value)); } }

    private int score;
    
    /// <summary>
    /// bonusTotal starts at 10 when the score is reset, rises by one per non-stop pass, and is
    /// added to every scored player-lane pass.
    /// </summary>
    const int initialBonusValue = 10;

    public int BonusTotal { get { return bonusTotal;} }

    private int bonusTotal;

    public int VehiclesExploded { get { return vehiclesExploded; } }

    private int vehiclesExploded;

    private List<int> _crashedVehicleObjectIds;
    public IEnumerable<int> CrashedVehicleObjectIds { get { return this._crashedVehicleObjectIds; } }

    private List<string> _crashedVehicleIds;
    public List<string> CrashedVehicleIds { get { return this._crashedVehicleIds; } }

    bool updateScore;

    Dictionary<string, int> totalVehiclesOfTypePassed;
    Dictionary<string, int> totalVehiclesOfTypeCrashed;

    Dictionary<int, VehiclesPassedInWave> vehiclesPassedInWaveInfo;

    private DataManager DataManager { get { return Initialiser.GetManager<DataManager>(); } }

    public int TotalVehiclesInPlayerLanePassed { get; private set; }

    protected override void OnInitialise()
    {
        base.OnInitialise();

        // Passing true also sets the bonus to its start value and the score to zero.
        ResetStatistics(true);

        ListenForNotifications();
    }

    public void ResetStatistics(bool resetScore = false)
    {
        _crashedVehicleObjectIds = new List<int>();
        this._crashedVehicleIds = new List<string>();
        totalVehiclesOfTypePassed = new Dictionary<string, int>();
        totalVehiclesOfTypeCrashed = new Dictionary<string, int>();
        vehiclesPassedInWaveInfo = new Dictionary<int, VehiclesPassedInWave>();

        TotalVehiclesInPlayerLanePassed = 0;
        vehiclesExploded = 0;

        // Without resetScore, the score and bonus carry over, but the counts and wave records
        // above still start again.
        if (resetScore)
        {
            bonusTotal = initialBonusValue;
            Score = 0;
        }

        // Sent on every reset; when the score isn't reset, it carries the carried-over bonus.
        Trigger(new NotificationInitialBonusValueSet(bonusTotal));
    }

    void ListenForNotifications()
    {
        // notifications regarding vehicle events
        this.Listen<NotificationVehicleCollision>(VehicleCollisionListener);
        this.Listen<NotificationVehiclePassedJunction>(VehiclePassedJunctionListener);
        this.Listen<NotificationMiniGameVehicleExploded>(VehicleExplodedListener);
    }

    void VehicleCollisionListener(NotificationVehicleCollision notification)
    {
        VehicleMiniGame vehicle = notification.Vehicle;

        int vehicleInstanceID = vehicle.gameObject.GetInstanceID();

        // Keyed by instance ID, so repeated collisions of one vehicle count once towards its
        // type's crash total.
        if (!_crashedVehicleObjectIds.Contains(vehicleInstanceID))
        {
            _crashedVehicleObjectIds.Add(vehicleInstanceID);
            AddVehicleTypeToEventCount(vehicle.VehicleId, totalVehiclesOfTypeCrashed);
        }

        // Keeps each vehicle ID once. Two crashed vehicles with the same ID appear here once but
        // count twice in the type totals.
        if (!this._crashedVehicleIds.Contains(vehicle.VehicleId))
        {
            this._crashedVehicleIds.Add(vehicle.VehicleId);
        }
    }

    void VehiclePassedJunctionListener(NotificationVehiclePassedJunction notification)
    {
        if (!updateScore)
        {
            return;
        }

        VehicleMiniGame vehicle = notification.Vehicle;

        // collect score / applu bonuses if the vehicle passed through the player lane
        if (!vehicle.IsInPlayerLane)
        {
            return;
        }

        TotalVehiclesInPlayerLanePassed += 1;

        AddVehicleTypeToEventCount(vehicle.VehicleId, totalVehiclesOfTypePassed);

        int scoreGain = vehicle.VehicleScoreValue;

        // Worked example: bonusTotal is 10 and a vehicle worth 5 never stopped. The non-stop bonus
        // score is added, bonusTotal becomes 11, and the last step adds 5 + 11 = 16.
        if (!vehicle.HasBeenStationary)
        {
            BonusCollected(GameplayManager.BonusType.NonStop, DataManager.MiniGameData.nonStopBonusScore);

            Trigger(new NotificationPlayMiniGameSceneSound(MiniGameSceneSoundEnums.MiniGameSceneSoundType.VehiclePassBonus, null, 0.0f));
            bonusTotal += 1;
            Trigger(new NotificationBonusIncremented(bonusTotal, vehicle.LaneId));
        }

        if (vehicle.VehicleModel.HasComeCloseToOtherVehicle)
        {
            BonusCollected(GameplayManager.BonusType.NearMiss, DataManager.MiniGameData.nearMissBonusScore);
        }

        int trafficLightGoWave = vehicle.TrafficLightGoWave;

        // Each green wave gets its own record, created on the first pass of that wave.
        if (!vehiclesPassedInWaveInfo.ContainsKey(trafficLightGoWave))
        {
            vehiclesPassedInWaveInfo.Add(trafficLightGoWave, new VehiclesPassedInWave(rushHourTarget));
        }

        VehiclesPassedInWave vehiclesPassedInWave = vehiclesPassedInWaveInfo[trafficLightGoWave];

        // The wave's dictionary holds only keys 0 to rushHourTarget - 1, so any other lane ID
        // throws KeyNotFoundException.
        vehiclesPassedInWave.VehiclePassed(vehicle.LaneId);

        if (!vehiclesPassedInWave.MarkedAsComplete)
        {
            // Example: with 3, 4 and 3 passes in lanes 0, 1 and 2, the least is 3, so the bonus is
            // paid. MarkAsComplete stops it being paid again for that wave.
            if (vehiclesPassedInWave.LeastPassedThroughLaneTotal >= rushHourTarget)
            {
                vehiclesPassedInWave.MarkAsComplete();

                BonusCollected(GameplayManager.BonusType.RushHour, DataManager.MiniGameData.rushHourBonusScore);
            }
        }

        // Uses bonusTotal after any non-stop increment above, and sends one more score
        // notification after those of the bonuses.
        Score += scoreGain + bonusTotal;
    }

    void BonusCollected(GameplayManager.BonusType bonusType, int score)
    {
        Trigger(new NotificationMiniGameBonusCompleted(bonusType));
        this.Score += score;
    }

    void VehicleExplodedListener(NotificationMiniGameVehicleExploded notification)
    {
        vehiclesExploded++;
    }

    void AddVehicleTypeToEventCount(string vehicleTypeId, Dictionary<string, int> totalVehiclesOfTypeEventCount)
    {
        if (totalVehiclesOfTypeEventCount.ContainsKey(vehicleTypeId))
        {
            totalVehiclesOfTypeEventCount[vehicleTypeId]++;
            return;
        }

        totalVehiclesOfTypeEventCount.Add(vehicleTypeId, 1);
    }

    /// <summary>
    /// Returns 0 for a type with no events, since TryGetValue leaves the default 0 in the out
    /// value.
    /// </summary>
    int GetVehicleTypeEventCount(string vehicleTypeId, Dictionary<string, int> totalVehiclesOfTypeEventCount)
    {
        int vehiclesOfTypeEventCount = 0;

        totalVehiclesOfTypeEventCount.TryGetValue(vehicleTypeId, out vehiclesOfTypeEventCount);

        return vehiclesOfTypeEventCount;
    }

    public int GetTotalVehiclesOfTypePassed(string vehicleTypeId)
    {
        return GetVehicleTypeEventCount(vehicleTypeId, totalVehiclesOfTypePassed);
    }

    public int GetTotalVehiclesOfTypeCrashed(string vehicleTypeId)
    {
        return GetVehicleTypeEventCount(vehicleTypeId, totalVehiclesOfTypeCrashed);
    }

    public void AllowUpdateScore(bool update)
    {
        updateScore = update;
    }


    class VehiclesPassedInWave
    {
        Dictionary<int, int> totalPassedThroughEachLane;

        public VehiclesPassedInWave(int totalLanes)
        {
            totalPassedThroughEachLane = new Dictionary<int, int>();

            for (int i = 0; i < totalLanes; i++)
            {
                totalPassedThroughEachLane.Add(i, 0);
            }
        }

        public bool MarkedAsComplete { get; private set; }

        public void VehiclePassed(int laneId)
        {
            totalPassedThroughEachLane[laneId] += 1;
        }

        public int LeastPassedThroughLaneTotal
        {
            get
            {
                // Starts at int.MaxValue so that any lane total replaces it; with no lanes, that
                // value is returned.
                int leastPassedInLane = int.MaxValue;

                foreach (int laneId in totalPassedThroughEachLane.Keys)
                {
                    if (totalPassedThroughEachLane[laneId] < leastPassedInLane)
                    {
                        leastPassedInLane = totalPassedThroughEachLane[laneId];
                    }
                }

                return leastPassedInLane;
            }
        }

        public void MarkAsComplete()
        {
            MarkedAsComplete = true;
        }
    }
}
}
