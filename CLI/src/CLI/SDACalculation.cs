using static BridaNex.Helper;

namespace CLI
{
    /// <summary>
    /// GPU spatial daylight autonomy calculation on the native SDA application; the results are
    /// processed by the regulation's CBDM post-process (as ClimateDaylightCalc does on the CPU).
    /// </summary>
    class SDACalculation : AseCalculationBase
    {
        private unsafe void* m_sdaInstance;

        public unsafe SDACalculation(int width, int height, Regulations regulation, CalculationType calctype)
            : this(width, height, regulation, calctype, (app, tdr) => Module1.RunSdaCalculation((SDAApplication*)app, width, height, (SELLARIOCuda.CalcType)calctype, tdr))
        {
        }

        /// <summary>
        /// Runs the calculation on the native application that run starts (DIBREEAM and SGA share this class's lifetime).
        /// </summary>
        protected unsafe SDACalculation(int width, int height, Regulations regulation, CalculationType calctype, NativeRun run) : base(width, height, regulation, calctype)
        {
            m_sdaInstance = CalculationBase.StartNative(run, tdr_delay);
        }

        protected override void Initialize(int iterations, int minbounces, int maxbounces)
        {
            throw new System.NotSupportedException(CalculationBase.NativeCalculationMissing);
        }

        protected override unsafe void Dispose(bool disposing)
        {
            if (disposing && m_sdaInstance != null)
            {
                Module1.delete(m_sdaInstance);
                m_sdaInstance = null;
            }
            base.Dispose(disposing);
        }
    }
}
