using static BridaNex.Helper;

namespace CLI
{
    /// <summary>
    /// GPU average daylight factor calculation on the native daylight application (the CPU engine
    /// of this type is RayADFCalc).
    /// </summary>
    class ADFCalculation : DfNativeCalculationBase
    {
        public unsafe ADFCalculation(int width, int height) : base(width, height)
        {
            if (m_nativeMD == null)
                m_nativeMD = NativeModelHolder.Construct();
            DFApplication* appMemory = (DFApplication*)Module1.@new(1136ul);
            bool appConstructed = false;
            try
            {
                if (appMemory != null)
                    m_nativeInstance = Module1.RunDaylightCalculation(appMemory, width, height, (SELLARIOCuda.CalcType)CalculationType.ADF, tdr_delay);
                appConstructed = true;
            }
            finally
            {
                if (!appConstructed)
                    Module1.delete(appMemory, 1136ul);
            }
        }
    }
}
