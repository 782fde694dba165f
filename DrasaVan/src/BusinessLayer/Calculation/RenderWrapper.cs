/*
 * Defines the contract for a renderer: the base class keeps only the image Width and Height from
 * its constructor, and every other property and method is abstract, so camera, sky, sun, material,
 * layer and rendering behaviour all come from a subclass. Callers work through this type, so one
 * subclass can replace another.
 */
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Cameras;
using DrasaVan.DataAccessLayer.Framework.Materials;
using System.Collections.Generic;

namespace DrasaVan.BusinessLayer.Calculation
{
    /// <summary>
    /// Abstract class for a renderer
    /// </summary>
    public abstract class RenderWrapper
    {
        /// <summary>
        /// Only the constructor sets these; Resize is abstract and nothing in this class updates
        /// them, so a subclass that resizes must keep them current itself if callers read them.
        /// </summary>
        public int Width;
        public int Height;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="mode"></param>
        public RenderWrapper(int width, int height, ImageMode mode)
        {
            Width = width;
            Height = height;
        }

        public abstract int Iteration { get; }
        public abstract int MaxIteration { get; set; }
        public abstract double Exposure { get; set; }
        public abstract bool IsRendering { get; set; }
        public abstract double FPS { get; }
        /// <summary>
        /// A pointer-sized handle whose meaning is set by the subclass, as is the nint that Render
        /// returns.
        /// </summary>
        public abstract nint NativeInstance { get; }
        public abstract ImageMode ImageMode { get; set; }
        public abstract ShadingMode ShadingType { get; }

        /// <summary>
        /// ReloadModel takes the same model and image details as Initialize.
        /// </summary>
        public abstract void Initialize(ModelDetails md, ImageDetails settings);
        /// <summary>
        /// The argument is typed as the base class, so an implementation may receive an instance of
        /// a different subclass.
        /// </summary>
        public abstract void CopyFrom(RenderWrapper obj);
        public abstract void FreeResources();
        public abstract nint Render();
        public abstract void ReloadModel(ModelDetails md, ImageDetails settings);
        public abstract void HandleMouseEvents(int mouseX, int mouseY, int pressedOrReleased, int mouseButton, float mouseWheel);
        public abstract void UpdateCameraType(CameraType type);
        public abstract void UpdateCameraFov(int fov);
        public abstract int GetCameraFov();
        public abstract float GetCameraPhi();
        public abstract float GetCameraTheta();
        public abstract LightVector GetCameraLookAt();
        public abstract LightVector GetCameraPosition();
        public abstract void UpdateMaterial(MaterialParameters param);
        public abstract void UpdateLayerVisibility(int index, bool vis);
        /// <summary>
        /// Applies one visibility flag to every index in the list, unlike the single-index
        /// overload.
        /// </summary>
        public abstract void UpdateLayerVisibility(List<int> index, bool vis);
        public abstract void UpdateFacadeLayer(int managedLayerId, bool vis);
        public abstract void SetWindowLights(List<Window> windows);
        public abstract void SetSkyType(SkyType sky, double skyrad, string envmapFilepath);
        public abstract void Resize(int newWidth, int newHeight);
        public abstract void CreateTonemapper(TonemapperOperator type);
        public abstract void ShowVGround(bool show);
        public abstract void SetShadingMode(ShadingMode mode);
        public abstract void EnableSun(bool enable);
        public abstract void SetSceneBVHType(int sceneBVHMode);
        public abstract void SetSunSky(LightVector dir, double skyrad, double overcast, double turbidity);
        public abstract void SetLegendColors(List<LightVector4> legends, bool isBand);
        public abstract void SetShadowIntensity(double intensity);
        public abstract void SetCameraTheta(double theta);
        public abstract void SetCameraPhi(double phi);
        public abstract void SetPathLength(int len);
        public abstract int GetPathLength();
        public abstract void Restart();
        public abstract void ResetCameraView(double fov);
        public abstract void SetCamera(Camera cam);
        public abstract void SetSkyResolution(double dphi, double dteta);
        /// <summary>
        /// Its out parameters match the arguments of SetSkyType and SetSunSky, apart from
        /// turbidity.
        /// </summary>
        public abstract void GetSkySunParams(out SkyType sky , out string envFilepath, out LightVector sundir,out double overcast, out double skyrad);
    }
}
