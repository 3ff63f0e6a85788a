namespace Game
{
    /// <summary>
    /// Pooled effects attached to vehicles: drive dust and the splats some loads leave on a crash.
    /// </summary>
    public class VehicleVfxManager : VfxManager<VehicleVfxManager.GameVfxType>
    {
        public enum GameVfxType
        {
            Nothing,
            Dust,
            CementSplat,
            MilkSplat
        }

        protected override bool HasVfx(GameVfxType vfxType)
        {
            return vfxType != GameVfxType.Nothing;
        }
    }
}
