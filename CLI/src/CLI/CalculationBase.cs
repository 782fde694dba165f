using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace CLI
{
    /// <summary>
    /// Starts a native application in the memory given, with the TDR delay.
    /// </summary>
    internal unsafe delegate void* NativeRun(void* appMemory, int tdrDelay);

    /// <summary>
    /// Native model shared by the window calculations (APSHCalculation).
    /// </summary>
    internal static class NativeModelHolder
    {
        internal static unsafe ModelDetails* m_nativeMD = null;

        /// <summary>
        /// Builds a native model in memory of the size the calculations allocate for it.
        /// </summary>
        internal static unsafe ModelDetails* Construct()
        {
            ModelDetails* mdMemory = (ModelDetails*)Module1.@new(512ul);
            bool mdConstructed = false;
            try
            {
                ModelDetails* md = mdMemory != null ? Module1.ConstructModelDetails(mdMemory) : null;
                mdConstructed = true;
                return md;
            }
            finally
            {
                if (!mdConstructed)
                    Module1.delete(mdMemory, 512ul);
            }
        }
    }

    /// <summary>
    /// Base of the GPU window calculations on the native VSC application: the native half renders
    /// the window diagrams into m_BriroliaTempFolder (one folder per group), the derived class
    /// reads them in PostProcessImages.
    /// </summary>
    internal abstract class CalculationBase : CalculationBll, IDisposable
    {
        internal const string NativeCalculationMissing = "The GPU calculation runs in the native CUDA library, which is not part of this build.";
        /// <summary>
        /// Memory allocated for a native application whose size the decompiled files don't give
        /// (they give 768 bytes for VSC, 1136 for DF, 1592 for ASE).
        /// </summary>
        internal const ulong NativeApplicationSize = 2048ul;

        /// <summary>
        /// Allocates a native application and starts it by run, freeing the memory if run throws.
        /// </summary>
        internal static unsafe void* StartNative(NativeRun run, int tdrDelay)
        {
            void* appMemory = Module1.@new(NativeApplicationSize);
            bool appConstructed = false;
            try
            {
                void* app = appMemory != null ? run(appMemory, tdrDelay) : null;
                appConstructed = true;
                return app;
            }
            finally
            {
                if (!appConstructed)
                    Module1.delete(appMemory, NativeApplicationSize);
            }
        }

        protected unsafe VSCApplication* m_nativeInstance;
        protected int tdr_delay = 2;
        protected int typeToIgnore;
        protected CalculationHelper calcHelper;
        protected string m_BriroliaTempFolder;
        protected int Backcolor = System.Drawing.Color.White.ToArgb();
        protected int[] BackgroundData;

        public CalculationBase(int width, int height) : base(width, height)
        {
            tdr_delay = GetTdrDelay();
            typeToIgnore = DrasaVan.BusinessLayer.Settings.Settings.Instance.ConfigSection.Calculation.EntityTypeToIgnore;
        }

        protected virtual void Init(List<GROUPS> renderGroups)
        {
            calcHelper = CalculationFactory.GetHelperInstance(this.CalcType, this);
            calcHelper.Init(renderGroups);
            if (calcHelper.imageHelper != null)
                BackgroundData = calcHelper.imageHelper.GetBackgroundData(Width, Height);
            m_BriroliaTempFolder = Path.Combine(GetTempFolder(), ModelName + "_Brirolia", calcHelper.strCalcType);
        }

        protected virtual void PostProcessImages(List<Window> wins) { }

        protected virtual unsafe void UpdateResultsWithImage(std.WindowAllocatorBp* cppWins, List<Window> wins, GROUPS renderGroup) { }

        public override int CalcWindows(List<Window> wins, List<GROUPS> renderGroups)
        {
            throw new NotSupportedException(NativeCalculationMissing);
        }

        protected int CalcWindowsWithoutImage(List<Window> wins, List<GROUPS> renderGroups)
        {
            throw new NotSupportedException(NativeCalculationMissing);
        }

        protected void CalcFacade2(List<Mesh> meshes, List<GROUPS> grps, bool vertexCalculation)
        {
            throw new NotSupportedException(NativeCalculationMissing);
        }

        protected unsafe void DisposeInner()
        {
            if (m_nativeInstance != null)
            {
                Module1.delete(m_nativeInstance);
                m_nativeInstance = null;
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                DisposeInner();
        }

        public sealed override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
