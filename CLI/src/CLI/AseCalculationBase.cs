/*
 * Abstract base for ASE-type native calculations. It builds the shared native model once, stores
 * the calc type, and gets the CBDMPostProcess instance for that type and regulation, to which
 * result processing is forwarded. Derived classes supply Initialize and start their own native
 * application.
 */
using System;

using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.DataAccessLayer.Framework;

using DrasaVan.BusinessLayer.Settings;

using BridaNex;

using System.Runtime;
using DrasaVan.BusinessLayer.CBDM;
using static BridaNex.Helper;

namespace CLI
{
    abstract class AseCalculationBase : NativeCalculationBase
    {
        protected int totalCalcpoints = 0;
        protected bool materialsLoaded = false;
        protected int skysubdiv;
        protected System.ValueType skydim;
        protected System.ValueType skydim_d6;
        protected unsafe float* skymtx;
        protected unsafe float* skymtx_d;
        protected unsafe float* skymtx_d6;

        protected CBDMPostProcess cbdm_reg;
        protected BridaNex.Helper.CalculationType calculationType;

        protected MaterialSection iterationMaterialSection;


        protected abstract void Initialize(int iterations, int minbounces, int maxbounces);


        /// <summary>
        /// The model lives in a static on NativeCalculationBase, so it is allocated (512 bytes)
        /// only when that static is null. The memory is freed if construction throws, and if
        /// anything here fails, base.Dispose(true) runs.
        /// </summary>
        public unsafe AseCalculationBase(int width, int height, BridaNex.Helper.Regulations regulation, BridaNex.Helper.CalculationType calctype) : base(width, height)
        {
            bool constructed = false;
            try
            {
                if (NativeCalculationBase.m_nativeMD == null)
                {
                    ModelDetails* mdMemory = (ModelDetails*)Module1.@new(512ul);
                    ModelDetails* md = null;
                    bool mdConstructed = false;
                    try
                    {
                        if (mdMemory != null)
                            md = Module1.ConstructModelDetails(mdMemory);
                        mdConstructed = true;
                    }
                    finally
                    {
                        if (!mdConstructed)
                            Module1.delete(mdMemory, 512ul);
                    }
                    NativeCalculationBase.m_nativeMD = md;
                }
                this.calculationType = calctype;
                // One post-processor per calctype and regulation pair, fixed for this object's
                // lifetime.
                this.cbdm_reg = CBDMPostProcess.GetInstance(calctype, regulation);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Forwards to the post-processor chosen in the constructor.
        /// </summary>
        public override void ProcessResult(Room room, GROUPS gr, object options)
        {
            this.cbdm_reg.ProcessResults(room, gr, options);
        }
    }
}
