/*
 * Puts a native render view behind the managed renderer contract. The constructor allocates a
 * block through Module1.@new and builds the view in it, NativeInstance exposes the resulting
 * pointer, and FreeResources deletes it. MaxIteration, Exposure, IsRendering and ImageMode only
 * store values. Iteration, FPS, ShadingType and every method except FreeResources throw
 * NotSupportedException with RendererMissing. FreeResources is the only release path for the view.
 */
using System;
using System.Collections.Generic;
using DrasaVan.DataAccessLayer.Framework.Cameras;
using DrasaVan.DataAccessLayer.Framework.Materials;
using static BridaNex.Helper;

namespace CLI
{
    using ModelDetails = DrasaVan.DataAccessLayer.Framework.ModelDetails;
    using ImageDetails = DrasaVan.DataAccessLayer.Framework.ImageDetails;
    using LightVector = DrasaVan.DataAccessLayer.Framework.LightVector;
    using LightVector4 = DrasaVan.DataAccessLayer.Framework.LightVector4;
    using Window = DrasaVan.DataAccessLayer.Framework.Window;
    using SkyType = BridaNex.Helper.SkyType;
    using ShadingMode = BridaNex.Helper.ShadingMode;

    /// <summary>
    /// The GPU renderer of the render form, over the native render view. Rendering runs in the
    /// native CUDA library, which is not part of this build: the view is created, and loading a
    /// model into it (Initialize, ReloadModel) or using it reports that.
    /// </summary>
    public class RenderWrapper : DrasaVan.BusinessLayer.Calculation.RenderWrapper
    {
        /// <summary>
        /// Shared message for every NotSupportedException this class throws through Missing.
        /// </summary>
        internal const string RendererMissing = "The GPU renderer runs in the native CUDA library, which is not part of this build.";

        /// <summary>
        /// Null until CreateRenderView returns. It is set back to null by FreeResources.
        /// </summary>
        private unsafe RenderApplication* m_nativeInstance;

        public unsafe RenderWrapper(int width, int height, ImageMode mode) : base(width, height, mode)
        {
            // Stored here so the overriding auto-property holds mode, whatever the base
            // constructor does with it.
            this.ImageMode = mode;
            // The size comes from CalculationBase.NativeApplicationSize, and the same size is
            // passed back if the block has to be freed below.
            RenderApplication* appMemory = (RenderApplication*)Module1.@new(CalculationBase.NativeApplicationSize);
            // Stays false only when CreateRenderView throws, which is the one case the finally
            // block handles.
            bool appConstructed = false;
            try
            {
                // A null allocation skips construction. m_nativeInstance then stays null,
                // appConstructed still becomes true, and nothing is freed.
                if (appMemory != null)
                    m_nativeInstance = Module1.CreateRenderView(appMemory, width, height);
                appConstructed = true;
            }
            finally
            {
                // Frees the raw block with its size when construction threw, so the exception
                // leaves no allocation behind.
                if (!appConstructed)
                    Module1.delete(appMemory, CalculationBase.NativeApplicationSize);
            }
        }

        /// <summary>
        /// Builds a new exception for each call, so separate throws never share one instance.
        /// </summary>
        private static NotSupportedException Missing() => new NotSupportedException(RendererMissing);

        public override int Iteration => throw Missing();
        /// <summary>
        /// These stored properties reach no native code. Reading one returns the last value set, or
        /// the default.
        /// </summary>
        public override int MaxIteration { get; set; }
        public override double Exposure { get; set; }
        public override bool IsRendering { get; set; }
        public override double FPS => throw Missing();
        /// <summary>
        /// Gives zero when allocation failed or after FreeResources has run.
        /// </summary>
        public override unsafe nint NativeInstance => (nint)m_nativeInstance;
        public override ImageMode ImageMode { get; set; }
        public override ShadingMode ShadingType => throw Missing();

        /// <summary>
        /// Neither Initialize nor ReloadModel touches the native view before throwing.
        /// </summary>
        public override void Initialize(ModelDetails md, ImageDetails settings) => throw Missing();
        public override void ReloadModel(ModelDetails md, ImageDetails settings) => throw Missing();
        public override void CopyFrom(DrasaVan.BusinessLayer.Calculation.RenderWrapper obj) => throw Missing();

        /// <summary>
        /// Deletes the view and nulls the pointer, so a second call, or a call after a failed
        /// allocation, does nothing.
        /// </summary>
        public override unsafe void FreeResources()
        {
            if (m_nativeInstance != null)
            {
                Module1.delete(m_nativeInstance);
                m_nativeInstance = null;
            }
        }

        /// <summary>
        /// Render never returns a frame. Callers get the same NotSupportedException as from
        /// Initialize.
        /// </summary>
        public override nint Render() => throw Missing();
        public override void HandleMouseEvents(int mouseX, int mouseY, int pressedOrReleased, int mouseButton, float mouseWheel) => throw Missing();
        public override void UpdateCameraType(CameraType type) => throw Missing();
        public override void UpdateCameraFov(int fov) => throw Missing();
        public override int GetCameraFov() => throw Missing();
        public override float GetCameraPhi() => throw Missing();
        public override float GetCameraTheta() => throw Missing();
        public override LightVector GetCameraLookAt() => throw Missing();
        public override LightVector GetCameraPosition() => throw Missing();
        public override void UpdateMaterial(MaterialParameters param) => throw Missing();
        public override void UpdateLayerVisibility(int index, bool vis) => throw Missing();
        public override void UpdateLayerVisibility(List<int> index, bool vis) => throw Missing();
        public override void UpdateFacadeLayer(int managedLayerId, bool vis) => throw Missing();
        public override void SetWindowLights(List<Window> windows) => throw Missing();
        public override void SetSkyType(SkyType sky, double skyrad, string envmapFilepath) => throw Missing();
        public override void Resize(int newWidth, int newHeight) => throw Missing();
        public override void CreateTonemapper(TonemapperOperator type) => throw Missing();
        public override void ShowVGround(bool show) => throw Missing();
        public override void SetShadingMode(ShadingMode mode) => throw Missing();
        public override void EnableSun(bool enable) => throw Missing();
        public override void SetSceneBVHType(int sceneBVHMode) => throw Missing();
        public override void SetSunSky(LightVector dir, double skyrad, double overcast, double turbidity) => throw Missing();
        public override void SetLegendColors(List<LightVector4> legends, bool isBand) => throw Missing();
        public override void SetShadowIntensity(double intensity) => throw Missing();
        public override void SetCameraTheta(double theta) => throw Missing();
        public override void SetCameraPhi(double phi) => throw Missing();
        public override void SetPathLength(int len) => throw Missing();
        public override int GetPathLength() => throw Missing();
        public override void Restart() => throw Missing();
        public override void ResetCameraView(double fov) => throw Missing();
        public override void SetCamera(Camera cam) => throw Missing();
        public override void SetSkyResolution(double dphi, double dteta) => throw Missing();
        public override void GetSkySunParams(out SkyType sky, out string envFilepath, out LightVector sundir, out double overcast, out double skyrad) => throw Missing();
    }
}
