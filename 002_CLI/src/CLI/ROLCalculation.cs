using System;
using DrasaVan.BusinessLayer.Calculation;
using static BridaNex.Helper;

namespace CLI
{
    /// <summary>
    /// GPU daylight and sky visibility calculation on the native ROL application (the CPU engine
    /// of these types is RaySFCalc).
    /// </summary>
    class ROLCalculation : CalculationBll, IDisposable
    {
        private unsafe ROLApplication* m_nativeInstance;
        private int tdr_delay = 2;

        public unsafe ROLCalculation(int width, int height) : base(width, height)
        {
            tdr_delay = GetTdrDelay();
            if (NativeModelHolder.m_nativeMD == null)
                NativeModelHolder.m_nativeMD = NativeModelHolder.Construct();
            ROLApplication* appMemory = (ROLApplication*)Module1.@new(CalculationBase.NativeApplicationSize);
            bool appConstructed = false;
            try
            {
                if (appMemory != null)
                    m_nativeInstance = Module1.RunRolCalculation(appMemory, width, height, (SELLARIOCuda.CalcType)CalculationType.ROL, tdr_delay);
                appConstructed = true;
            }
            finally
            {
                if (!appConstructed)
                    Module1.delete(appMemory, CalculationBase.NativeApplicationSize);
            }
        }

        public override unsafe void Dispose()
        {
            if (m_nativeInstance != null)
            {
                Module1.delete(m_nativeInstance);
                m_nativeInstance = null;
            }
        }
    }
}
