/*
 * Lane spawn timer with a difficulty ramp. The first delay is random, up to half the minimum spawn
 * time. Each later delay is drawn between the minimum and maximum plus an extra amount, which
 * shrinks to zero as the elapsed time reaches enemyTimeToMaxDifficulty.
 */
using UnityEngine;

namespace Game
{
    public class VehicleSpawnTimerTPLLaneStyle : VehicleSpawnTimer
    {
        protected float minimumSpawnTime;
        protected float maximumSpawnTime;

        private float enemyTimeToMaxDifficulty;
        private float additionalSpawnTimeMultiplier;

        public VehicleSpawnTimerTPLLaneStyle(float initialMinimumSpawnTime, float initialMaximumSpawnTime, float initialEnemyTimeToMaxDifficulty, float initialAdditionalSpawnTimerMultiplier)
        {
            minimumSpawnTime = initialMinimumSpawnTime;
            maximumSpawnTime = initialMaximumSpawnTime;
            enemyTimeToMaxDifficulty = initialEnemyTimeToMaxDifficulty;
            additionalSpawnTimeMultiplier = initialAdditionalSpawnTimerMultiplier;
        }

        private float DiffRamp
        {
            get 
            { 
                // Example: a time to max of 60, a multiplier of 2 and 15 s elapsed give (60 - 15)
                // / 60 = 0.75, times 2 = 1.5 s extra; from 60 s on, the clamp makes the extra 0.
                float diffRamp = Mathf.Clamp01((enemyTimeToMaxDifficulty - timeSinceSpawnTimerFirstSet) / (enemyTimeToMaxDifficulty)) * additionalSpawnTimeMultiplier;        
                return diffRamp; 
            }
        }

        protected override void SetTimerForNextSpawn(bool settingForFirstTime)
        {
            if (settingForFirstTime)
            {
                SetInitialTimer();
            }
            else
            {
                SetSubsequentTimer();
            }
        }

        private void SetInitialTimer()
        {
            // Float Random.Range: a minimum of 4 gives a first delay between 0 and 2 seconds.
            nextSpawnTimer = UnityEngine.Random.Range(0, minimumSpawnTime * 0.5f);
        }

        private void SetSubsequentTimer()
        {
            nextSpawnTimer = UnityEngine.Random.Range(minimumSpawnTime + DiffRamp, maximumSpawnTime + DiffRamp);
        }
    }
}
