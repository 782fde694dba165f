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
        private unsafe void* m_nativeInstance;
        private int tdr_delay = 2;

        public unsafe AmenityCalculation(int width, int height)
            : this(width, height, (app, tdr) => Module1.RunAmenityCalculation((AmenityApplication*)app, width, height, tdr, DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.EntityTypeToIgnore))
        {
        }

        /// <summary>
        /// Runs the calculation on the native application that run starts (ROL shares this class's lifetime).
        /// </summary>
        protected unsafe AmenityCalculation(int width, int height, NativeRun run) : base(width, height)
        {
            tdr_delay = GetTdrDelay();
            if (NativeModelHolder.m_nativeMD == null)
                NativeModelHolder.m_nativeMD = NativeModelHolder.Construct();
            m_nativeInstance = CalculationBase.StartNative(run, tdr_delay);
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
