using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using BridaNex;
using DravoVan.Integrator;
using DravoVan.Integrator.RadianceInterface;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;
using DrasaVan.DataAccessLayer.Framework.Cameras;
using DrasaVan.Notification;
using ZENVELOR.UIBase;
using static BridaNex.Helper;

namespace ZENVELOR.Client
{
    /// <summary>
    /// Drives a CPU render for the render dialog (RenderFrm): loads the converted model of a
    /// group, sets up the integrator (DravoVan) for the image details, runs the iterations and
    /// reports each shown frame (ReportProgress: image mode, seconds, image) and the finished
    /// image (JobDone: image, seconds). RenderShadow renders shadow studies on top of it.
    /// </summary>
    public class Render
    {
        /// <summary>Cancels the running render (and the Radiance processes, which share it).</summary>
        public static CancellationToken CancellationToken { get; set; }

        /// <summary>The sky of the last render, kept with the dialog's inputs.</summary>
        public static SkyType LastRenderedSky { get; set; } = SkyType.MATTSKY;

        /// <summary>True when the job folder was already on a mapped drive, so it is not unmapped.</summary>
        public static bool isAlreadyMapped;

        public SurfaceIntegrator integrator;
        public Events Events { get; } = new Events();
        public Form renderForm;

        protected ZENVELORBase uiBase;
        protected bool logIterations;
        protected Stopwatch renderingTime = new Stopwatch();
        protected ImageHelper imageHelper;
        protected Bitmap headerImage;
        protected ImageHelper.HeaderLocation headerLocation = ImageHelper.HeaderLocation.Top;
        private readonly Random random = new Random();

        internal Render(ZENVELORBase uiBase, bool logIterations = false)
        {
            this.uiBase = uiBase;
            this.logIterations = logIterations;
        }

        /// <summary>
        /// The renderer for an image mode: shadow studies get RenderShadow.
        /// </summary>
        public static Render GetInstance(ImageMode imageMode, ZENVELORBase uiBase)
        {
            if (imageMode.HasFlag(ImageMode.FullShadow) || imageMode.HasFlag(ImageMode.NewShadowOnly))
                return new RenderShadow(uiBase);
            return new Render(uiBase);
        }

        /// <summary>
        /// The converted model of the group, with the sky, location and time to render.
        /// </summary>
        public virtual ModelDetails LoadModelInfo(RaytracingMethod raytracingMethod, GROUPS renderingGroup, SkyType skyType)
        {
            var drive = MapDrive(uiBase.EntityBll.DocumentJobFolder, out isAlreadyMapped);
            var md = new ModelDetails(drive, renderingGroup, AggregateMethod.AllModelGroups)
            {
                Skytype = skyType,
                LocationInfo = ProjectDetails.Instance.WeatherInfo.LocationInfo,
                LocalTime = ProjectDetails.Instance.LocalDateTime,
            };
            LastRenderedSky = skyType;
            return md;
        }

        /// <summary>
        /// Loads the scene of the group (the product's loader; an octree for Radiance) and puts
        /// the camera of the image details in it.
        /// </summary>
        public virtual AccelarateIntersect LoadModel(ImageDetails imageDetails, ModelDetails modelInfo, GROUPS renderingGroup, out bool octRecreated)
        {
            octRecreated = false;
            var scene = uiBase.LoadRenderModel(imageDetails.Method, modelInfo);
            // The typed camera is moved with the model by the translation point it was converted
            // with; a camera picked from the model views (GetAllCameras) is moved already.
            var shift = imageDetails.TranslationPoint?.ToLightVector() ?? LightVector.Zero;
            var camera = imageDetails.SelectedCamera;
            var lookAt = camera?.LookAt ?? imageDetails.LookAt - shift;
            scene.Camera = Camera.Create(imageDetails.Cameratype, scene.BoundingBox, camera?.Position ?? imageDetails.Viewpoint - shift, lookAt,
                imageDetails.Width, imageDetails.Height, imageDetails.FOV, Math.Max(0, imageDetails.LensApertureRadius));
            return scene;
        }

        public virtual void InitializeRender(AccelarateIntersect scene, ImageDetails imageDetails, ModelDetails modelInfo, Point3D translationP, bool octRecreated)
        {
            integrator = IntegratorFactory.Create(imageDetails.Method, 1, imageDetails.Imagemode, imageDetails.ShadingMode);
            integrator.ModelInfo = modelInfo;
            integrator.Scene = scene;
            integrator.ImageMode = imageDetails.Imagemode;
            integrator.PixelSamples = imageDetails.Iterations;
            integrator.IterationCounter = 0;
            integrator.ImageFilm = new ImageFilm(imageDetails.Width, imageDetails.Height, 0);
            SkyIlluminance.SkyDistribution = SkyIlluminanceFactory.CreateBySkyType(imageDetails.Skytype,
                modelInfo.LocationInfo.Longitude, modelInfo.LocationInfo.Latitude, modelInfo.LocationInfo.Timezone,
                imageDetails.LocalDatetime, imageDetails.UseSkyTextureImage ? imageDetails.SkyTextureImagePath : string.Empty);
        }

        /// <summary>
        /// The rpict options of a Radiance render of the image details.
        /// </summary>
        public virtual RadianceCommand GetRpictOptions(ImageDetails imageDetails, ModelDetails modelInfo, AccelarateIntersect scene, string imagePath)
        {
            return new RpictCommand(scene.Camera, imageDetails.Width, imageDetails.Height, imagePath, modelInfo.AggregateFilePathRelative,
                "", imageDetails.AmbientDivision, imageDetails.AmbientBounces, imageDetails.AmbientSS, imageDetails.AmbientAccuracy,
                imageDetails.AmbientResolution, 0.002, 0.67, 0.05, 0.25, 0.65, 0.25, 0.05, 0.5, 0.3, 1, 0.15);
        }

        /// <summary>
        /// Starts a new potential glare result for the image.
        /// </summary>
        public virtual void InitializePotentialGlareResult(ImageDetails imageDetails)
        {
            integrator.ImageFilm = new ImageFilm(imageDetails.Width, imageDetails.Height, 0);
            integrator.IterationCounter = 0;
        }

        /// <summary>
        /// Leaves room for the header: the image shrinks by the header's height (top or bottom)
        /// or width (left or right).
        /// </summary>
        public virtual void InitialiseHeaderImage(ImageDetails imageDetails, ref int width, ref int height)
        {
            imageHelper = new ImageHelper(width, height);
            if (!imageDetails.AddHeader)
                return;
            imageHelper.LoadHeader(true);
            headerImage = imageHelper.DrawHeader(imageDetails.Name, uiBase.WindowBll.ModelName, false);
            if (headerImage == null)
                return;
            if (headerLocation == ImageHelper.HeaderLocation.Top || headerLocation == ImageHelper.HeaderLocation.Bottom)
                height = Math.Max(1, height - headerImage.Height);
            else
                width = Math.Max(1, width - headerImage.Width);
        }

        /// <summary>
        /// Runs the iterations; a cancelled render saves the passes it has made and stops.
        /// </summary>
        public virtual Bitmap RenderImage(ImageDetails imageDetails, int updateImgCount, string suffix = "")
        {
            renderingTime.Restart();
            integrator.ImageMode = imageDetails.Imagemode;
            for (int i = 1; i <= imageDetails.Iterations; i++)
            {
                if (CancellationToken.IsCancellationRequested)
                {
                    if (i > 1)
                    {
                        imageDetails.Iterations = i - 1;
                        SaveImage(integrator.ImageFilm, imageDetails);
                    }
                    CancellationToken.ThrowIfCancellationRequested();
                }
                if (logIterations)
                    Console.Write(i + ",");
                integrator.RenderParallel(random);
                UpdateFrame(imageDetails, i, updateImgCount);
            }
            var image = SaveImage(integrator.ImageFilm, imageDetails);
            Events.OnJobDone(this, new JobArgs { Data = new object[] { image, renderingTime.Elapsed.TotalSeconds } });
            return image;
        }

        /// <summary>
        /// Reports every updateImgCount-th frame with its image (-1: no frames).
        /// </summary>
        protected void UpdateFrame(ImageDetails imageDetails, int iteration, int updateImgCount)
        {
            if (updateImgCount <= 0 || iteration % updateImgCount != 0)
                return;
            var image = integrator.ImageFilm.GetImage(iteration, imageDetails.Tonemapping, imageDetails.Exposure);
            Events.OnReportProgress(this, new ReportArgs
            {
                CurrentJob = iteration,
                TotalJobs = imageDetails.Iterations,
                Message = $"Iteration {iteration} of {imageDetails.Iterations}",
                Data = new object[] { imageDetails.Imagemode, renderingTime.Elapsed.TotalSeconds, image },
            });
        }

        public virtual Bitmap GetFinalImage(Bitmap finalImage, ImageDetails imageDetails, double minFactor, double maxFactor)
        {
            if (!imageDetails.AddHeader || headerImage == null)
                return finalImage;
            bool vertical = headerLocation == ImageHelper.HeaderLocation.Top || headerLocation == ImageHelper.HeaderLocation.Bottom;
            // Combine disposes the images it is given: the header is kept for the next image.
            return ImageHelper.Combine(new List<Bitmap> { headerImage.Clone() as Bitmap, finalImage }, false, vertical);
        }

        /// <summary>
        /// Averages the film over the iterations and saves it as png at the image path.
        /// </summary>
        public virtual Bitmap SaveImage(ImageFilm imageToSave, ImageDetails imageDetails, bool applyingExposure = false)
        {
            if (imageDetails == null)
                return null;
            var finalImage = imageToSave.GetImage(imageDetails.Iterations, imageDetails.Tonemapping, imageDetails.Exposure);
            finalImage = GetFinalImage(finalImage, imageDetails, 0, 0);
            System.IO.Directory.CreateDirectory(imageDetails.Folder);
            finalImage.Save(imageDetails.ImagePath, System.Drawing.Imaging.ImageFormat.Png);
            return finalImage;
        }

        /// <summary>
        /// The first and last whole hours of the date with the sun above the horizon, at the
        /// project location.
        /// </summary>
        protected Tuple<int, int> GetDawnAndDuskForDate(DateTime date)
        {
            var location = ProjectDetails.Instance.WeatherInfo.LocationInfo;
            int dawn = 12, dusk = 12;
            bool found = false;
            for (int hour = 0; hour < 24; hour++)
            {
                var sky = SkyIlluminanceFactory.CreateBySkyType(SkyType.UNIFORM, location.Longitude, location.Latitude, location.Timezone,
                    new DateTime(date.Year, date.Month, date.Day, hour, 0, 0), string.Empty);
                if (sky.SolarDetails.SolarPosition.Z <= 0)
                    continue;
                if (!found)
                    dawn = hour;
                dusk = hour;
                found = true;
            }
            return Tuple.Create(dawn, dusk);
        }
    }
}
