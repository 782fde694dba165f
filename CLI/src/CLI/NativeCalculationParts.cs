/*
 * Adds DisposeInner to both native calculation bases. It deletes the native application and nulls
 * the pointer. The DF base also gets a facade-mesh method that throws.
 */
using System;
using System.Collections.Generic;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace CLI
{
    // The halves of the partial native calculation bases that the decompiled files lack.
    internal partial class NativeCalculationBase
    {
        protected unsafe void DisposeInner()
        {
            if (m_nativeInstance != null)
            {
                Module1.delete(m_nativeInstance);
                // Nulling the pointer makes any second Dispose skip the delete.
                m_nativeInstance = null;
            }
        }
    }

    internal partial class DfNativeCalculationBase
    {
        protected unsafe void DisposeInner()
        {
            if (m_nativeInstance != null)
            {
                Module1.delete(m_nativeInstance);
                m_nativeInstance = null;
            }
        }

        protected void CalcFacadeMesh(List<Mesh> meshes, List<GROUPS> grps, bool vertexCalculation, float div)
        {
            // Throws NotSupportedException on every call, whatever the arguments.
            throw new NotSupportedException(CalculationBase.NativeCalculationMissing);
        }
    }
}
