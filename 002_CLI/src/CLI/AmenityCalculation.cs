using System;
using DrasaVan.BusinessLayer.Calculation;
using static BridaNex.Helper;

namespace CLI
{
    /// <summary>
    /// GPU sunlight and amenity calculation on the native amenity application (the CPU engine
    /// of these types is RayAmenityCalc).
    /// </summary>
    class AmenityCalculation : CalculationBll, IDisposable
    {
        private unsafe AmenityApplication* m_nativeInstance;
        private int tdr_delay = 2;
        private int typeToIgnore;

        public unsafe AmenityCalculation(int width, int height) : base(width, height)
        {
            tdr_delay = GetTdrDelay();
            typeToIgnore = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.EntityTypeToIgnore;
            if (NativeModelHolder.m_nativeMD == null)
                NativeModelHolder.m_nativeMD = NativeModelHolder.Construct();
            AmenityApplication* appMemory = (AmenityApplication*)Module1.@new(CalculationBase.NativeApplicationSize);
            bool appConstructed = false;
            try
            {
                if (appMemory != null)
                    m_nativeInstance = Module1.RunAmenityCalculation(appMemory, width, height, tdr_delay, typeToIgnore);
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
