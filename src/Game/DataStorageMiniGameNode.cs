namespace Game
{
    /// <summary>
    /// Mini-game tuning read from the game data; distances are in world units, times in seconds.
    /// </summary>
    public class DataStorageMiniGameNode
    {
        public float spawnVehicleRequiredWorldSpace;
        public float vehicleMinDistanceFromVehicleInFront;
        public float vehicleAccelerationTimeToReachTopSpeed;
        public float vehicleBrakeTimeToComeToHaltFromTopSpeed;
        public float vehicleArmourMultiplier;
        public float nearMissProximity;
        public int nonStopBonusScore;
        public int nearMissBonusScore;
        public int rushHourBonusScore;
        public MiniGameDifficulty[] miniGameDifficultyLevels;

        /// <summary>
        /// Speeds and spawn timings of one difficulty level, for the player road and the crossing
        /// (enemy) road.
        /// </summary>
        public class MiniGameDifficulty
        {
            public float vehicleTopSpeed;
            public float intersectingVehicleTopSpeed;
            public float playerMinSpawnTime;
            public float playerMaxSpawnTime;
            public float playerTimeToMaxDifficulty;
            public float playerAdditionalSpawnTimeMultiplier;
            public float enemyMinSpawnTime;
            public float enemyMaxSpawnTime;
            public float enemyTimeToMaxDifficulty;
            public float enemyAdditionalSpawnTimeMultiplier;
        }
    }
}
