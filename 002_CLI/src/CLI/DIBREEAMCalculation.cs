using static BridaNex.Helper;

namespace CLI
{
    /// <summary>
    /// GPU BREEAM daylight (DI) calculation on the native DIBREEAM application; the results are
    /// processed by the regulation's CBDM post-process (as ClimateDaylightCalc does on the CPU).
    /// </summary>
    class DIBREEAMCalculation : AseCalculationBase
    {
        private unsafe DIBREEAMApplication* m_diInstance;

        public unsafe DIBREEAMCalculation(int width, int height, Regulations regulation, CalculationType calctype) : base(width, height, regulation, calctype)
        {
            DIBREEAMApplication* appMemory = (DIBREEAMApplication*)Module1.@new(CalculationBase.NativeApplicationSize);
            bool appConstructed = false;
            try
            {
                if (appMemory != null)
                    m_diInstance = Module1.RunDibreeamCalculation(appMemory, width, height, (SELLARIOCuda.CalcType)calctype, tdr_delay);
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
            if (disposing && m_diInstance != null)
            {
                Module1.delete(m_diInstance);
                m_diInstance = null;
            }
            base.Dispose(disposing);
        }
    }
}
