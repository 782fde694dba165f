using static BridaNex.Helper;

namespace CLI
{
    /// <summary>
    /// GPU glare (SGA) calculation on the native SGA application; the results are
    /// processed by the regulation's CBDM post-process (as RaySGACalc does on the CPU).
    /// </summary>
    class SGACalculation : AseCalculationBase
    {
        private unsafe SGAApplication* m_sgaInstance;

        public unsafe SGACalculation(int width, int height, Regulations regulation, CalculationType calctype, int viewsPerPoint) : base(width, height, regulation, calctype)
        {
            SGAApplication* appMemory = (SGAApplication*)Module1.@new(CalculationBase.NativeApplicationSize);
            bool appConstructed = false;
            try
            {
                if (appMemory != null)
                    m_sgaInstance = Module1.RunSgaCalculation(appMemory, width, height, (SELLARIOCuda.CalcType)calctype, tdr_delay);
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
            if (disposing && m_sgaInstance != null)
            {
                Module1.delete(m_sgaInstance);
                m_sgaInstance = null;
            }
            base.Dispose(disposing);
        }
    }
}
