/*
 * Holds the pointer to a native DF application, creates nothing itself, and frees that pointer
 * when Dispose runs, through DisposeInner. The constructor replaces the default TDR delay with
 * GetTdrDelay. LoadScene only resets the loaded-model marker, which is static and so shared by
 * every instance.
 */
using BridaNex;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.CBDM;
using System;
using System.Runtime.InteropServices;
using static BridaNex.Helper;

namespace CLI
{
    internal partial class DfNativeCalculationBase : DrasaVan.BusinessLayer.Calculation.CalculationBll, IDisposable
    {
        protected unsafe DFApplication* m_nativeInstance;
        protected static unsafe ModelDetails* m_nativeMD = null;

        public DfNativeCalculationBase(int width, int height):base(width, height)
        {
            // The field initializer's 2 is set before the base constructor runs, and this line
            // overwrites it, so the 2 never survives construction.
            tdr_delay = GetTdrDelay();
        }

        protected int tdr_delay = 2;

        public override unsafe void LoadScene(DrasaVan.DataAccessLayer.Framework.ModelDetails md)
        {
            // Sets the marker back to its starting value of (GROUPS)(-1). Any other group leaves
            // the marker unchanged.
            if (md.GroupName == GROUPS.EXISTING || md.GroupName == GROUPS.PROPOSED)
                m_LoadedModel = (GROUPS)(-1);
        }

        #region IDisposable

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            if (disposing)
            {
                DisposeInner();
            }
        }

        public sealed override void Dispose()
        {
            Dispose(true);
             System.GC.SuppressFinalize(this);
        }
        #endregion

        protected static GROUPS m_LoadedModel = (GROUPS)(-1);
    }
}
