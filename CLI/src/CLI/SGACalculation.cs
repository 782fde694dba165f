using static BridaNex.Helper;

namespace CLI
{
    /// <summary>
    /// GPU glare (SGA) calculation on the native SGA application; the results are
    /// processed by the regulation's CBDM post-process (as RaySGACalc does on the CPU).
    /// </summary>
    class SGACalculation : SDACalculation
    {
        public unsafe SGACalculation(int width, int height, Regulations regulation, CalculationType calctype, int viewsPerPoint)
            : base(width, height, regulation, calctype, (app, tdr) => Module1.RunSgaCalculation((SGAApplication*)app, width, height, (SELLARIOCuda.CalcType)calctype, tdr))
        {
        }
    }
}
