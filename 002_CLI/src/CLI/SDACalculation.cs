using static BridaNex.Helper;

namespace CLI
{
    /// <summary>
    /// GPU spatial daylight autonomy calculation on the native SDA application; the results are
    /// processed by the regulation's CBDM post-process (as ClimateDaylightCalc does on the CPU).
    /// </summary>
    class SDACalculation : AseCalculationBase
    {
        private unsafe SDAApplication* m_sdaInstance;

        public unsafe SDACalculation(int width, int height, Regulations regulation, CalculationType calctype) : base(width, height, regulation, calctype)
        {
            SDAApplication* appMemory = (SDAApplication*)Module1.@new(CalculationBase.NativeApplicationSize);
            bool appConstructed = false;
            try
            {
                if (appMemory != null)
                    m_sdaInstance = Module1.RunSdaCalculation(appMemory, width, height, (SELLARIOCuda.CalcType)calctype, tdr_delay);
                appConstructed = true;
            }
            finally
            {
                if (!appConstructed)
                    Module1.delete(appMemory, CalculationBase.NativeApplicationSize);
            }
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
