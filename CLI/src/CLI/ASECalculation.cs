/*
 * Starts the native ASE application for the given calc type, on top of the shared model and
 * post-processor that AseCalculationBase sets up.
 */
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.DataAccessLayer.Framework;

using DrasaVan.BusinessLayer.Settings;

using BridaNex;

using System.Runtime;
using DrasaVan.BusinessLayer.CBDM;

namespace CLI
{
    class ASECalculation : AseCalculationBase
    {
        /// <summary>
        /// The base constructor runs first and builds the shared native model. A 1592-byte
        /// application is then started with calctype cast to the native enum, which keeps its
        /// numeric value. The memory is freed if starting throws, and any failure runs
        /// base.Dispose(true).
        /// </summary>
        public unsafe ASECalculation(int width, int height, BridaNex.Helper.Regulations regulation, BridaNex.Helper.CalculationType calctype) : base(width, height, regulation, calctype)
        {
            bool constructed = false;
            try
            {
                ASEApplication* appMemory = (ASEApplication*)Module1.@new(1592ul);
                ASEApplication* app = null;
                bool appConstructed = false;
                try
                {
                    if (appMemory != null)
                        app = Module1.RunAseCalculation(appMemory, width, height, (SELLARIOCuda.CalcType) calctype, tdr_delay);
                    appConstructed = true;
                }
                finally
                {
                    if (!appConstructed)
                        Module1.delete(appMemory, 1592ul);
                }
                m_nativeInstance = app;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        protected override void Initialize(int iterations, int minbounces, int maxbounces)
        {
            // The path tracer's iterations and bounces are set in the native ASE application.
            throw new System.NotSupportedException(CalculationBase.NativeCalculationMissing);
        }
    }
}
