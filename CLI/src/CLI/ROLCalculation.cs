using static BridaNex.Helper;

namespace CLI
{
    /// <summary>
    /// GPU daylight and sky visibility calculation on the native ROL application (the CPU engine
    /// of these types is RaySFCalc).
    /// </summary>
    class ROLCalculation : AmenityCalculation
    {
        public unsafe ROLCalculation(int width, int height)
            : base(width, height, (app, tdr) => Module1.RunRolCalculation((ROLApplication*)app, width, height, (SELLARIOCuda.CalcType)CalculationType.ROL, tdr))
        {
        }
    }
}
