namespace Game
{
    /// <summary>
    /// Reach and strength of one explosion size.
    /// </summary>
    public class DataStorageExplosion
    {
        public float radius;
        public float force;
        public float upwardsModifier;
    }
}
