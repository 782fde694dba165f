using static BridaNex.Helper;

namespace CLI
{
    /// <summary>
    /// GPU BREEAM daylight (DI) calculation on the native DIBREEAM application; the results are
    /// processed by the regulation's CBDM post-process (as ClimateDaylightCalc does on the CPU).
    /// </summary>
    class DIBREEAMCalculation : SDACalculation
    {
        public unsafe DIBREEAMCalculation(int width, int height, Regulations regulation, CalculationType calctype)
            : base(width, height, regulation, calctype, (app, tdr) => Module1.RunDibreeamCalculation((DIBREEAMApplication*)app, width, height, (SELLARIOCuda.CalcType)calctype, tdr))
        {
        }
    }
}
