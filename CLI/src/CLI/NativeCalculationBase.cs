/*
 * Holds the pointer to a native ASE application and frees it when Dispose runs, through
 * DisposeInner. GetTdrDelay replaces the TDR delay during construction. LoadScene does no loading
 * here; it only resets the static loaded-model marker.
 */
using System;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.BusinessLayer.Calculation;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using System.Runtime.InteropServices;
using static BridaNex.Helper;

namespace CLI
{
    internal partial class NativeCalculationBase : DrasaVan.BusinessLayer.Calculation.CalculationBll, IDisposable
    {
        protected unsafe ASEApplication* m_nativeInstance;
        protected static unsafe ModelDetails* m_nativeMD = null;

        public NativeCalculationBase(int width, int height):base(width, height)
        {
            // The field initializer runs first, so its 2 is always overwritten by this call's
            // result.
            tdr_delay = GetTdrDelay();
        }

        protected int tdr_delay = 2;

        public override unsafe void LoadScene(DrasaVan.DataAccessLayer.Framework.ModelDetails md)
        {
            // m_LoadedModel is static, so this reset applies to every NativeCalculationBase at
            // once. It returns the marker to its initial (GROUPS)(-1).
            if (md.GroupName == GROUPS.EXISTING || md.GroupName == GROUPS.PROPOSED)
                m_LoadedModel = (GROUPS)(-1);
        }

        #region IDisposable

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
        {
            if (disposing)
            {
                // Only the managed Dispose path frees the native application; a call with
                // disposing false releases nothing.
                this.DisposeInner();
            }
        }

        public sealed override void Dispose()
        {
            this.Dispose(true);
             System.GC.SuppressFinalize(this);
        }
        #endregion

        protected static GROUPS m_LoadedModel = (GROUPS)(-1);
    }
}
