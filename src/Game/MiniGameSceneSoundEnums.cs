/*
 * Enumerates the mini-game sound types; each value keys the sound data, the cache copy counts and
 * the per-type playback throttles.
 */
using Game;

namespace Game {
    public class MiniGameSceneSoundEnums
    {

        public enum MiniGameSceneSoundType
        {
            VehicleSkid,
            VehicleImpact,
            AccelerationGeneric,
            AccelerationHeavy,
            VehicleHorn,
            ExplosionLarge,
            ExplosionMedium,
            ExplosionSmall,
            VehiclePass,
            VehiclePassBonus
        }
    }
}
