namespace Game
{
    /// <summary>
    /// Pooled effects of the junction: explosions by size, smoke and fire, and impact sparks.
    /// </summary>
    public class MiniGameVfxManager : VfxManager<MiniGameVfxManager.GameVfxType>
    {
        public enum GameVfxType
        {
            ExplosionSmall,
            ExplosionMedium,
            ExplosionLarge,
            SmokeSmall,
            SmokeAndFireSmall,
            SmokeAndFireMedium,
            SmokeAndFireLarge,
            Sparks
        }
    }
}
