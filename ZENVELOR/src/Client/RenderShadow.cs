/*
 * Renders shadow-study images by moving a sun light source through time and accumulating
 * integrator passes for each sun position. RenderImage can first recolour proposed shapes with one
 * fixed diffuse material. It then renders either the stored start and end times or three fixed
 * dates of the current year from dawn to dusk. The private RenderShadowTest either renders one
 * combined image or steps the time by num_SunStep minutes, and it reports each result through
 * Events.OnReportProgress. The public RenderShadowTest builds the sun for one moment and runs the
 * iterations. SaveImage writes the averaged film as PNG, with an optional header.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using BridaNex;
using ZENVELOR.UIBase;
using DravoVan;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using DrasaVan.DataAccessLayer.Framework.GeometryShapes;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;
using DrasaVan.BusinessLayer;
using DrasaVan.Notification;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.BusinessLayer.DiagramType;
using System.Diagnostics;

namespace ZENVELOR.Client
{
    public class RenderShadow : Render
    {
        /// <summary>
        /// Key for the fixed-colour material. It lies outside the recoloured range 300001 to
        /// 399999, so an already recoloured shape is never matched again by index.
        /// </summary>
        private const int FixedColorMaterialIndex = 400001;

        internal RenderShadow(ZENVELORBase uiBase, bool logIterations = false) : base(uiBase, logIterations) { }
        /// <summary>
        /// Walks the shape tree recursively: a Grid is treated as an AccelarateIntersect and its
        /// Shapes are visited. Entity types -3 and -8 are always recoloured, and -2 never is. Any
        /// other shape is recoloured only if its material index lies strictly between the start id
        /// and start + 100000. With start 300000, index 300050 is recoloured, while 300000 and
        /// 400000 are left alone.
        /// </summary>
        public void ApplyProposedColor(LEntity[] shapes, int proposedWindowStartId)
        {
            foreach (var shape in shapes)
            {
                if (shape is Grid)
                {
                    ApplyProposedColor(((AccelarateIntersect)shape).Shapes, proposedWindowStartId);
                }
                else
                {
                    if (shape.EntityType != -3 && shape.EntityType != -8)
                    {
                        if (shape.EntityType == -2)
                            continue;

                        if (shape.MaterialIndex <= proposedWindowStartId || shape.MaterialIndex >= proposedWindowStartId + 100000)
                            continue;
                    }

                    shape.MaterialIndex = FixedColorMaterialIndex;
                }
            }
        }

        public override Bitmap RenderImage(ImageDetails imageDetails, int updateImgCount, string suffix)
        {
            // The stopwatch starts once for the whole call, so every progress report carries the
            // running total since this point, not the time of one frame.
            renderingTime = new Stopwatch();
            renderingTime.Restart();

            if (imageDetails.UseFixedColorForProposed == true)
            {
                int proposedWindowStartId = 300000;
                System.Drawing.Color gColor = System.Drawing.Color.FromArgb(imageDetails.ShadowProposedGroupColor);
                // Converts the ARGB integer to 0–1 channels. For example, R = 255 gives 1.0 and R
                // = 128 gives about 0.502. Alpha is dropped.
                Material mat = new Diffuse(new DrasaVan.DataAccessLayer.Framework.LightVector((double)gColor.R / 255, (double)gColor.G / 255, (double)gColor.B / 255));
                // The material is added to the first shape's mesh under FixedColorMaterialIndex,
                // and the matching shapes then point at that index.
                this.integrator.Scene.Shapes[0].Mesh.Materials.Add(FixedColorMaterialIndex, mat);
                ApplyProposedColor(integrator.Scene.Shapes, proposedWindowStartId);
            }

            if (imageDetails.RunAllDates == true)
            {
                // Uses 21 March, 21 June and 21 December of the current year, roughly the March
                // equinox and the two solstices.
                List<DateTime> runDates = new List<DateTime>();
                runDates.Add(new DateTime(DateTime.Now.Year, 3, 21));
                runDates.Add(new DateTime(DateTime.Now.Year, 6, 21));
                runDates.Add(new DateTime(DateTime.Now.Year, 12, 21));
                foreach (DateTime date in runDates)
                {
                    // Item1 and Item2 are used as whole hours, so every run starts and ends on the
                    // hour, with minutes set to 0.
                    var sunDates = GetDawnAndDuskForDate(date);

                    DateTime dawn = new DateTime(date.Year, date.Month, date.Day, sunDates.Item1, 0, 0);
                    DateTime dusk = new DateTime(date.Year, date.Month, date.Day, sunDates.Item2, 0, 0);
                    RenderShadowTest(imageDetails,
                           startTime: dawn,
                           endTime: dusk,
                           DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.WeatherInfo.LocationInfo,
                           num_SunStep: imageDetails.ShadowTestStep,
                           updateImgCount: updateImgCount, suffix: suffix);
                }
            }
            else
            {
                RenderShadowTest(imageDetails,
                      startTime: imageDetails.ShadowTestStartTime,
                      endTime: imageDetails.ShadowTestEndTime,
                      DrasaVan.BusinessLayer.Settings.ProjectDetails.Instance.WeatherInfo.LocationInfo,
                      num_SunStep: imageDetails.ShadowTestStep,
                      updateImgCount: updateImgCount, suffix: suffix);
            }

            // Always returns null. Images reach callers only through progress events and the saved
            // files.
            return null;
        }
        /// <summary>
        /// Start and end times may be equal, which gives a single frame. An end before the start
        /// throws before anything is rendered.
        /// </summary>
        private void RenderShadowTest(ImageDetails imageDtls, DateTime startTime, DateTime endTime, LocationDetails locationInfo, double num_SunStep, int updateImgCount, string suffix)
        {
            var latitude = locationInfo.Latitude;
            var longitude = locationInfo.Longitude;
            var timezone = locationInfo.Timezone;
            var date = startTime;
            if (endTime < startTime)
            {
                throw new Exception("End time cannot be less than start time for shadow test.");
            }

            integrator.ImageMode = imageDtls.Imagemode;

            var yLines = new int[integrator.ImageFilm.Height];

            try
            {
                // One Random instance is shared by every frame of this run.
                Random rnd = new Random();
                if (imageDtls.Imagemode.HasFlag(BridaNex.Helper.ImageMode.ShadowCombinedImage))
                {
                    imageDtls.Shadowdate = string.Format("Combined Shadow: {0:dd-MMM HH:mm} to {1:dd-MMM HH:mm}", startTime, endTime);
                    // With RunAllDates, the start date goes into the name so the three combined
                    // images get different file names.
                    imageDtls.Name = imageDtls.RunAllDates == true
                        ? string.Format("{0}-Combined {1:dd-MMM}{2}", imageDtls.RenderingGroup, startTime, suffix)
                        : string.Format("{0}-Combined{1}", imageDtls.RenderingGroup, suffix);
                    Events.OnNotify(null, "Rendering " + imageDtls.Shadowdate);
                    // Combined mode makes one render call, starting at startTime, and reports it
                    // as job 1 of 1.
                    var combinedImage = RenderShadowTest(imageDtls, ref date, num_SunStep, latitude, longitude, timezone, updateImgCount, rnd);
                    Events.OnReportProgress(this, new ReportArgs()
                                          {
                                              Message = imageDtls.Shadowdate,
                                              Data = new object[] { imageDtls.Imagemode, renderingTime.Elapsed.TotalSeconds, combinedImage },
                                              CurrentJob = 1,
                                              TotalJobs = 1
                                          });
                }
                else
                {
                    // This loop repeats the stepping of the render loop only to find TotalJobs.
                    // For 08:00 to 09:00 in 30-minute steps, it counts 08:00, 08:30 and 09:00, so
                    // 3. num_SunStep must be positive, or neither loop ends.
                    var count = 0;
                    while (date <= endTime)
                    {
                        date = date.AddMinutes(num_SunStep);
                        count++;
                    }

                    int idx = 0;
                    date = startTime;
                    while (date <= endTime)
                    {
                        imageDtls.Shadowdate = date.ToString(@"dd-MMM HH:mm");
                        imageDtls.Name = string.Format(@"{0}-{1:dd-MMM HH-mm}{2}", imageDtls.RenderingGroup, date, suffix);
                        // The call moves date on by num_SunStep through ref, even when it skips a
                        // frame with the sun down. A skipped frame is still reported, with a null
                        // image, and still counts as a job.
                        var image = RenderShadowTest(imageDtls, ref date, num_SunStep, latitude, longitude, timezone, updateImgCount, rnd);
                        Events.OnReportProgress(this, new ReportArgs()
                                          {
                                              Message = imageDtls.Shadowdate,
                                              Data = new object[] { imageDtls.Imagemode, renderingTime.Elapsed.TotalSeconds, image },
                                              CurrentJob = ++idx,
                                              TotalJobs = count
                                          });
                    }
                }
            }
            catch (OperationCanceledException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Replaces the static sky distribution with a uniform sky for this moment, which is where
        /// the solar position and radiance come from. When shadows are not combined and the sun's Z
        /// is at or below zero, the step is still applied and null is returned without rendering.
        /// </summary>
        public Bitmap RenderShadowTest(ImageDetails imageDtls, ref DateTime shadowDate, double minutesStep, double lat, double longt, double timezone, int updateImgCount, Random randu)
        {
            SkyIlluminance.SkyDistribution = SkyIlluminanceFactory.CreateBySkyType(BridaNex.Helper.SkyType.UNIFORM, longt, lat, timezone, shadowDate, string.Empty);
            var sunLocation = SkyIlluminance.SkyDistribution.SolarDetails;
            if (imageDtls.CombinedShadows == false && sunLocation.SolarPosition.Z <= double.Epsilon)
            {
                shadowDate = shadowDate.AddMinutes(minutesStep);
                return null;//Skip if sun is down
            }

            const double sunRadius = 695700000.0;

            // The sphere sits along the solar direction at a distance of 1.496e+11 times its unit
            // position. It gets a black diffuse base material and emits the sun radiance.
            Sphere sunSphere = new Sphere(sunLocation.SolarPosition * 1.496e+11, sunRadius) { Mesh = new LightMesh() };
            sunSphere.Mesh.Materials.Add(0, new Diffuse(DrasaVan.DataAccessLayer.Framework.LightVector.Zero));
            sunSphere.Material.Emission = new DrasaVan.DataAccessLayer.Framework.LightVector(sunLocation.SunRadiance);

            integrator.Scene.Sun = new DirectionalLight(sunSphere, sunLocation.SolarPosition, sunLocation.SunRadiance);
            integrator.Atmosph = new Atmosphere(integrator.Scene.Sun.Direction, 1561.0, 6.36e+06, 6.42e+06, 7994.0, 1200.0);
            // Resets the iteration counter and replaces the film, so samples from the previous
            // time step never leak into this frame.
            integrator.IterationCounter = 0;

            integrator.ImageFilm = new ImageFilm(imageDtls.Width, imageDtls.Height, 0);

            if(logIterations)
                Console.Write("iteration: ");
            for (int i = 1; i <= imageDtls.Iterations; i++)
            {
                // On cancel, any partial image is saved with Iterations set to the count reached,
                // so the average uses the right sample count; the same imageDtls object keeps that
                // reduced count afterwards.
                if (Render.CancellationToken.IsCancellationRequested)
                {
                    if (i > 1)
                    {
                        imageDtls.Iterations = i - 1;
                        SaveImage(integrator.ImageFilm, imageDtls);
                    }
                    Render.CancellationToken.ThrowIfCancellationRequested();
                }

                if (logIterations)
                    Console.Write(i + ",");

                // Each pass adds one sample set to the film. UpdateFrame gets the pass number
                // together with updateImgCount.
                integrator.RenderParallel(randu);
                UpdateFrame(imageDtls, i, updateImgCount);                
            }

            // The full Iterations count is used here, so the film is averaged over every pass that
            // ran.
            var img = SaveImage(integrator.ImageFilm, imageDtls);

            // The time advances only after rendering, so the caller's next loop check sees the
            // next sun position.
            shadowDate = shadowDate.AddMinutes(minutesStep);

            return img;
        }

        /// <summary>
        /// With AddHeader, draws a header from Shadowdate and the model name. The header is joined
        /// to a clone of the image, laid out by whether the header sits at the top or bottom. In
        /// every other case the input bitmap comes back unchanged.
        /// </summary>
        public override Bitmap GetFinalImage(Bitmap finalImage, ImageDetails imageDetails, double minFactor, double maxFactor)
        {
            if (imageDetails.AddHeader)
            {
                headerImage = imageHelper.DrawHeader(imageDetails.Shadowdate, uiBase.WindowBll.ModelName, false);

                if (headerImage != null)
                {
                    bool isHorizontal = (headerLocation == ImageHelper.HeaderLocation.Top || headerLocation == ImageHelper.HeaderLocation.Bottom);

                    return ImageHelper.Combine(new List<Bitmap>() { headerImage, finalImage.Clone() as Bitmap }, false, isHorizontal);
                }
            }

            return finalImage;
        }

        /// <summary>
        /// Returns null without saving when imageDetails is null. Otherwise the film is turned into
        /// a bitmap averaged over imageDetails.Iterations with tonemapping and exposure applied, a
        /// header is added if asked for, and the image is written as PNG to ImagePath.
        /// </summary>
        public override Bitmap SaveImage(ImageFilm imageToSave, ImageDetails imageDetails, bool applyingExposure = false)
        {
            if (imageDetails == null) return null;

            Bitmap finalImage = null;
            try
            {
                finalImage = imageToSave.GetImage(imageDetails.Iterations, imageDetails.Tonemapping, imageDetails.Exposure);

                finalImage = GetFinalImage(finalImage, imageDetails, 0, 0);

                finalImage.Save(imageDetails.ImagePath, System.Drawing.Imaging.ImageFormat.Png);
            }
            catch (Exception e)
            {
                throw e;
            }

            return finalImage;
        }
    }
}
