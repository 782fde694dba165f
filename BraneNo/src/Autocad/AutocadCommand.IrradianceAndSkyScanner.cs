/*
 * Provides two AutoCAD commands that ray-trace a loaded daylight model, plus helpers for drawing
 * traced light paths. CalcIrrad takes picked points and an optional surface normal. It loads the
 * model with an illuminance calculation and hands the points to CalcPointIrrad, which traces each
 * point and prints its value. SkyScanner samples the sky hemisphere from a chosen window's
 * calculation point. It draws one coloured patch per sampled sky cell, totals the irradiance and
 * sky component, and writes them into an MText note. GetReflRay follows one bounce path by
 * recursion into the shared rays list, and DrawLines writes those segments to model space as red
 * lines.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using BridaNex;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.View;
using ZENVELORHelper;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;
using static BridaNex.Helper;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;

namespace BraneNo.Autocad
{
    public partial class AutocadCommand
    {
        [CommandMethod("CalcIrrad")]
        public void CalcIrrad()
        {
            // Any exception, including a FormatException from a badly typed normal, is caught
            // below and only its message is written to the editor.
            try
            {
                ZENVELORBase uiBase = InitializeUIBase();

                // The prompt result is a list of picked points; an empty or missing list ends the
                // command before any model is loaded.
                List<Point3D> sensors = uiBase.EntityBll.GetPointsFromCommand("\nPick points", -1);

                if (!sensors.HasElement())
                    return;

                Vector normal = new Vector(0,0,1);
                // Esc returns null and keeps the default upward normal; the answer must look like
                // "1,0,0".
                string normalcommand = uiBase.EntityBll.GetUserOptions("\nSurface orientation(comma separated x,y,z Esc for 0,0,1): ", null);
                if (normalcommand != null)
                {
                    var dir = normalcommand.Split(',');
                    // Input with fewer than three comma-separated parts keeps the default normal;
                    // parts beyond the third are ignored.
                    if(dir.Length > 2)
                    {
                        normal = new Vector(double.Parse(dir[0]), double.Parse(dir[1]), double.Parse(dir[2]));
                    }
                }

                // Location and date are passed as defaults, so the sky settings come from the
                // project regulation and raytracing configuration rather than a specific time and
                // place.
                CalculationBll calcbll = CalculationFactory.CreateCalculation(RenderingMethod.Raytracer, CalculationType.ILLUMINANCE, ProjectDetails.Instance.ClimateDaylighting.Regulation, 0, 0, Settings.Instance.ConfigSection.Raytracing.RaytracingMethod, false, false, default(LocationDetails), default(DateTime));

                calcbll.JobFolder = uiBase.EntityBll.DocumentJobFolder;
                calcbll.ModelName = uiBase.EntityBll.ModelName;

                ModelDetails model;
                LightVector offset;
                // LoadModel supplies the offset between drawing and model coordinates, which
                // CalcPointIrrad needs to move the sensors into the model frame and back for
                // display.
                if (!LoadModel(calcbll, uiBase.EntityBll.DocumentJobFolder, out offset, out model, uiBase, false, GROUPS.AllPoints))
                {
                    return;
                }

                CalcPointIrrad(calcbll, model.GroupName, sensors, normal, offset, uiBase);
            }
            catch (System.Exception e)
            {
                acCurEd.WriteMessage(e.Message);
            }
        }

        /// <summary>
        /// Traces every sensor with the same normal and group, then prints one line per sensor as
        /// "X Y Z DF" with the value to four decimals. Errors surface in a message box rather than
        /// the command line.
        /// </summary>
        private void CalcPointIrrad(CalculationBll calcbll, GROUPS gr, List<Point3D> sensors, Vector normal, LightVector offset, ZENVELORBase uiBase)
        {
            try
            {
                // Sky distribution scaling is applied before any point is traced, so every point
                // in this run uses the same normalised sky.
                SkyIlluminance.SkyDistribution.MakeMax100();

                var assetsFolder = $"{ uiBase.EntityBll.DocumentJobFolder}\\Assets";

                // Sensors are shifted by the negated load offset before tracing; the printout
                // below adds the offset back, so the two shifts must stay paired.
                sensors.ForEach(p => p.Transfer(-offset.X, -offset.Y, -offset.Z));

                LightVector normalb = normal.ToLightVector();

                List<GridPoint> gridPoints = new List<GridPoint>();

                // One Random instance is shared across all sensors so their sample sequences do
                // not repeat each other.
                Random rand = new Random();

                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Restart();
                for (var i = 0; i < sensors.Count; i++)
                {
                    var sensor = sensors[i];
                    double adf = calcbll.CalcPoint(sensor, normalb, gr, rand);
                    // Each GridPoint stores a single result, which the display loop reads back as
                    // Results[0].
                    gridPoints.Add(new GridPoint(sensor.ToLightVector(), normalb, new[] { adf }));
                }

                stopwatch.Stop();

                uiBase.EntityBll.DisplayMessage("X Y Z DF");
                gridPoints.ForEach(delegate(GridPoint gp)
                {
                    uiBase.EntityBll.DisplayMessage($"\n{gp.Point.Transfer(offset.X, offset.Y, offset.Z).ToString(2, ' ')} {string.Format("{0:F4}", gp.Results[0])}");
                    // The screen is refreshed after every line so output appears progressively for
                    // long sensor lists.
                    uiBase.EntityBll.RefreshScreen();
                });
            }
            catch (System.Exception e)
            {
                SELLARIOMessageBox.ShowError("Calc Point Irrad Error", e.Message);
            }
        }

        /// <summary>
        /// Builds one light path by recursion: it records the segment from the incoming ray's start
        /// to the hit, samples the hit material's BRDF for the next direction and traces again. A
        /// miss adds a 10-unit segment along the outgoing direction and draws the whole path. Once
        /// depth exceeds mindepth, each further hit survives with probability equal to the mean of
        /// its reflectivity components. For example, reflectivity (0.6, 0.6, 0.6) gives 1.8 / 3 =
        /// 0.6, so the path stops about 40% of the time. A stopped path ends with a segment to that
        /// hit before drawing.
        /// </summary>
        private void GetReflRay(LightRay ray, ISect sect, Random rand, AccelarateIntersect scene,
            LightVector shiftcoord, int depth, int mindepth)
        {
            rays.Add(new LightRay(ray.Start, sect.Position, LightRay.Epsilon));

            LightVector Normal = sect.Normal;
            if (sect.Ray.Dir.Dot(Normal) > 0)
                Normal *= -1;

            double c;
            LightVector darr;
            double b;
            BSDFTypes t;
            sect.Material.SampleBrdf(sect, rand, out darr, out c, out b, out t);
            LightRay lightRay = new LightRay(sect.Position, darr, LightRay.Epsilon);
            ISect nextHit = scene.Trace(lightRay, false, true, true, true, "-1");
            if (ISect.IsNull(nextHit))
            {
                LightVector lightVector = lightRay.Start + lightRay.Dir * 10;
                rays.Add(new LightRay(lightRay.Start, lightVector, LightRay.Epsilon));
                DrawLines(rays, shiftcoord);
                return;
            }

            // The depth is incremented before the comparison. Starting at 0 with mindepth 2, the
            // first two hits always continue and the random stop can apply from the third.
            if (++depth > mindepth)
            {
                if (rand.NextDouble() > nextHit.Material.Reflectivity.Dot(LightVector.One) / 3)
                {
                    LightVector lightVector = lightRay.Start + lightRay.Dir * nextHit.Dist;
                    rays.Add(new LightRay(lightRay.Start, lightVector, LightRay.Epsilon));
                    DrawLines(rays, shiftcoord);
                    return;
                }
            }

            GetReflRay(lightRay, nextHit, rand, scene, shiftcoord, depth, mindepth);
        }

        /// <summary>
        /// Opens its own transaction and appends one red line per ray to model space. Each ray's
        /// Start and Dir are treated as the two end points after adding shiftcoord. LightRay must
        /// be a reference type for these assignments in foreach to compile, so the rays in the list
        /// are changed in place, and drawing the same list twice shifts it twice.
        /// </summary>
        private void DrawLines(List<LightRay> rays, LightVector shiftcoord)
        {
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                foreach (LightRay ray in rays)
                {
                    ray.Start += shiftcoord;
                    ray.Dir += shiftcoord;
                    Line line = new Line(new Point3d(ray.Start.X, ray.Start.Y, ray.Start.Z), new Point3d(ray.Dir.X, ray.Dir.Y, ray.Dir.Z));
                    line.Color = Autodesk.AutoCAD.Colors.Color.FromRgb(255, 0, 0);
                    BlockTable bt = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr = acTrans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                    if (btr != null)
                    {
                        using (line)
                        {
                            btr.AppendEntity(line);
                            acTrans.AddNewlyCreatedDBObject(line, true);
                        }
                    }
                }
                acTrans.Commit();
            }
        }

        [CommandMethod("SkyScanner")]
        public void SkyScanner()
        {
            string layer = "SC_SkyScanner";
            try
            {
                // Patches and the result text are added through this connection's transaction,
                // which is committed only at the end of a successful scan and disposed in the
                // finally block.
                conn.StartTransaction();

                ZENVELORBase uiBase = InitializeUIBase();

                Window window = uiBase.WindowBll.GetSingleFromCommand("Select a window", false);

                if (window == null)
                    return;

                LightVector normal = new LightVector(0, 0, 1);
                // The window face normal replaces the default and is normalised, because later dot
                // products with ray directions are used as cosines.
                normal = new LightVector(window.Face.Normal.X, window.Face.Normal.Y, window.Face.Normal.Z);
                normal.Normalize();
                window.CalculationType = CalculationType.Radiance;

                window.CalcCalculationPoint();
                // The scan origin is the window's calculation point after its offset is applied;
                // those two calls run in this order before CalcPoint is read.
                window.ApplyOffsetToCalcPoint();

                Point3D cp = window.CalcPoint;

                LightVector pt = new LightVector(cp.X, cp.Y, cp.Z);
                Autodesk.AutoCAD.Geometry.Vector3d v3d = new Autodesk.AutoCAD.Geometry.Vector3d(cp.X, cp.Y, cp.Z);
                int width = 800;
                int height = 640;
                int color = 0;
                bool usecolorgradient = false;

                string cgoption = uiBase.EntityBll.GetUserOptions("Color banding?", new string[] { "No", "Yes" });
                // Only answers starting with lowercase "y" turn banding on. The mode then maps to
                // color 0 irradiance, 1 radiance, 2 cosine or 3 solid angle; any other answer
                // leaves 0.
                if (!string.IsNullOrEmpty(cgoption) && (cgoption.StartsWith("y")))
                {
                    usecolorgradient = true;
                    string modecoption = uiBase.EntityBll.GetUserOptions("Color banding mode?", new string[] { "Irradiance", "Radiance", "Cosine", "Solid angle" });
                    if (!string.IsNullOrEmpty(modecoption))
                    {
                        if (modecoption.StartsWith("r"))
                            color = 1;
                        else if (modecoption.StartsWith("c"))
                            color = 2;
                        else if (modecoption.StartsWith("s"))
                            color = 3;
                    }
                }

                double rteps = 3;
                PromptResult pr = acCurEd.GetString("\nDegree step:(ESC to default 3)");
                if (pr.Status == PromptStatus.OK)
                    rteps = UIHelper.Parse(pr.StringResult, rteps);
                // A zero or negative step falls back to 3 degrees, which also keeps the scanning
                // loops from running forever.
                if (rteps < double.Epsilon)
                    rteps = 3;

                CalculationBll calc = CalculationFactory.CreateCalculation(RenderingMethod.Raytracer, CalculationType.Radiance, Regulations.BS8206, width, height, RaytracingMethod.Default, false, false, default(LocationDetails), default(DateTime));

                ModelDetails model;
                LightVector offset;
                if (!LoadModel(calc, uiBase.WindowBll.DocumentJobFolder, out offset, out model, uiBase, false, GROUPS.AllPoints))
                {
                    return;
                }

                // Old patches on the scanner layer are deleted before the layer is recreated, so
                // repeated runs do not stack drawings.
                uiBase.EntityBll.DeleteEntity(uiBase.EntityBll.GetEntitiesByLayer(layer, null), conn);
                uiBase.EntityBll.CreateLayer(layer, System.Drawing.Color.Blue, false, false, false, conn);

                SkyIlluminance skyModel = null;
                string skytype = uiBase.EntityBll.GetUserOptions("Sky?", new string[] { "Uniform", "Overcast", "Clear" });
                if (string.IsNullOrEmpty(skytype))
                    return;

                // Answers starting with "o" select overcast (1) and "c" clear (2); anything else
                // is uniform (0). An empty answer ends the command.
                int skyindex = skytype.StartsWith("o") ? 1 : skytype.StartsWith("c") ? 2 : 0;

                skyModel = SkyIlluminanceFactory.CreateBySkyType((SkyType)skyindex, ProjectDetails.Instance.WeatherInfo.LocationInfo.Longitude, ProjectDetails.Instance.WeatherInfo.LocationInfo.Latitude, ProjectDetails.Instance.WeatherInfo.LocationInfo.Timezone, DateTime.Now);

                ImageFilm imageFilm = new ImageFilm(0, 0, 0);

                double result2direct = 0;
                // resultdirect is the reference value for the sky component percentage. It starts
                // at the sky model's maximum, and with a clear sky and no sun it is reduced by the
                // sun's normal irradiance.
                double resultdirect = skyModel.Max;
                double skylum;
                if (skyindex == 2)
                {
                    // The comparison is exact against lowercase "yes"; any other reply takes the
                    // else branch.
                    if (uiBase.EntityBll.GetUserOptions("Add Sun?", new string[] { "Yes", "No" }) == "yes")
                    {
                        // skylum is the cosine between the sun direction and the window normal.
                        // The sun counts only when it is in front of the window and a shadow ray
                        // toward it hits nothing. For example, normal irradiance 800 with cosine
                        // 0.5 adds 400 W/m2.
                        skylum = skyModel.SolarDetails.SolarPosition.Dot(normal);
                        if (skylum > 0.0D)
                        {
                            LightRay lightRay = new LightRay(pt - offset, skyModel.SolarDetails.SolarPosition, 0);

                            ISect sect = calc.Raytracer.Scene.Trace(lightRay, true, false, false, true, "-1");
                            if (ISect.IsNull(sect))
                            {
                                result2direct = skyModel.SolarDetails.SunNormalIrradiance * skylum;
                            }
                        }
                    }
                    else
                    {
                        resultdirect -= skyModel.SolarDetails.SunNormalIrradiance;
                    }
                }

                double skyresult = 0;
                double illumination = 0;
                double max = 0;
                double skytotal = 0;

                // A single note at the scan point is appended on the first cell and rewritten on
                // later cells with the running totals; a zero rotation and fixed height keep it
                // flat and small.
                Autodesk.AutoCAD.DatabaseServices.MText result = new Autodesk.AutoCAD.DatabaseServices.MText
                {
                    Location = new Autodesk.AutoCAD.Geometry.Point3d(pt.X, pt.Y, pt.Z),
                    Normal = new Autodesk.AutoCAD.Geometry.Vector3d(0, 0, 1),
                    Rotation = 0 / (180 / System.Math.PI),
                    TextHeight = 0.05
                };
                result.Color = Autodesk.AutoCAD.Colors.Color.FromColor(System.Drawing.Color.Yellow);

                result.Layer = layer;

                ObjectId resultid = ObjectId.Null;

                Dictionary<ObjectId, double> values = new Dictionary<ObjectId, double>();

                Autodesk.AutoCAD.Geometry.Point3dCollection vertices = new Autodesk.AutoCAD.Geometry.Point3dCollection();

                bool fst = true;
                ISect si = ISect.Null;

                Autodesk.AutoCAD.Colors.Color coloro = Autodesk.AutoCAD.Colors.Color.FromColor(System.Drawing.Color.White);
                // With the default 3 degrees, eps is about 0.05236 rad. The loops then cover
                // roughly 120 azimuth by 30 altitude cells, and floating-point accumulation
                // decides whether the last cell in each direction is reached.
                double eps = ToRadian(rteps);
                double altitudeStep = ToRadian(rteps);
                double fullRotation = 6.283185307188586;
                double quarterRotation = 1.5707963268038965;
                Transaction tr = conn.CurrentTransaction as Transaction;
                for (double azimuth = eps; azimuth < fullRotation; azimuth += eps)
                {
                    for (double altitude = altitudeStep; altitude < quarterRotation; altitude += altitudeStep)
                    {
                        // Each ray goes through the centre of its cell, half a step back from the
                        // loop values, so the first cell is aimed at 1.5 degrees azimuth and
                        // altitude.
                        double theta = azimuth - eps / 2;
                        double phi = altitude - altitudeStep / 2;

                        // Tracing uses the calculation point shifted into model coordinates, while
                        // patches are drawn around the unshifted point v3d.
                        LightRay ray = LightRay.CreateRay(pt - offset, theta, phi);

                        var dotWindow = ray.Dir.Dot(normal);
                        // Directions behind the window face are skipped entirely: no trace, no
                        // patch and no contribution.
                        if (dotWindow < 0)
                            continue;

                        // Cell edges shrink with the cosine of altitude, so each patch is treated
                        // as a trapezoid. The lower edge is eps times cos(altitude - altitudeStep) and the
                        // upper edge is eps times cos(altitude). The height is the slanted side, and
                        // the area is half the sum of the edges times the height. This area is the
                        // value used for "Solid angle" banding.
                        double topWidth = eps * Math.Cos(altitude - altitudeStep);
                        double bottomWidth = eps * Math.Cos(altitude);
                        double stripHeight = Math.Sqrt(altitudeStep * altitudeStep - Math.Pow((topWidth - bottomWidth) / 2, 2));
                        double illuminceexp = 0.5 * (topWidth + bottomWidth) * stripHeight;

                        si = calc.Raytracer.Scene.Trace(ray, false, false, false, true, "-1");

                        // Only cells that see open sky add to skytotal and can raise max; blocked
                        // cells still get a patch but contribute nothing.
                        if (ISect.IsNull(si))
                        {
                            illumination = skyModel.CalcLuminance(ray.Dir).Y;

                            skyresult = SkyIlluminance.CalcIlluminance(illumination, ray.Dir, normal, altitude, eps, altitudeStep);

                            // A negative cell irradiance is reported as "e<0" and skipped before
                            // any patch is drawn for that cell.
                            if (skyresult < 0)
                            {
                                acCurEd.WriteMessage("\ne<0");
                                continue;
                            }

                            skytotal += skyresult;

                            if (color == 0 && skyresult > max)
                                max = skyresult;
                            else if (color == 1 && illumination > max)
                                max = illumination;
                            else if (color == 2 && dotWindow > max)
                                max = dotWindow;
                            else if (color == 3 && illuminceexp > max)
                                max = illuminceexp;
                        }

                        // The patch is built on a unit hemisphere around the calculation point
                        // from the cell's lower altitude and azimuth edges.
                        vertices = CalcSolidAngleSubtendedAreaVertex(1, altitude - altitudeStep, azimuth - eps, altitudeStep, eps, v3d);

                        Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(this.acCurDb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite, true, true);
                        Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite, true, true);

                        Autodesk.AutoCAD.DatabaseServices.Face face = new Autodesk.AutoCAD.DatabaseServices.Face(vertices[0], vertices[1], vertices[2], vertices[3], true, true, true, true);
                        ObjectId faceId = btr.AppendEntity(face);
                        face.Layer = layer;
                        tr.AddNewlyCreatedDBObject(face, true);

                        // In banding mode, open-sky patches are coloured only after the loop, once
                        // max is known; blocked patches are set dark blue now.
                        if (usecolorgradient)
                        {
                            if (ISect.IsNull(si))
                            {
                                if (color == 0)
                                {
                                    values.Add(faceId, skyresult);
                                }
                                else if (color == 1)
                                {
                                    values.Add(faceId, illumination);
                                }
                                else if (color == 2)
                                {
                                    values.Add(faceId, dotWindow);
                                }
                                else if (color == 3)
                                {
                                    values.Add(faceId, illuminceexp);
                                }
                            }
                            else
                            {
                                face.Color = Autodesk.AutoCAD.Colors.Color.FromColor(System.Drawing.Color.DarkBlue);
                            }
                        }
                        else if (ISect.IsNull(si))
                        {
                            face.Color = coloro;
                        }
                        else
                        {
                            // Without banding, blocked cells take the Phong-shaded colour of the
                            // surface hit, turning the patches into a coarse image of the
                            // obstructions, while open sky stays white.
                            LightVector outVector = calc.Raytracer.GetPhongShading(si);

                            face.Color = Autodesk.AutoCAD.Colors.Color.FromColor(System.Drawing.Color.FromArgb(Helper.ColorDoubleToInt(255, outVector.X, outVector.Y, outVector.Z, 242)));
                        }

                        // The note is appended on the first drawn cell without contents, so its
                        // text is written from the second drawn cell onward and ends showing the
                        // final totals.
                        if (fst)
                        {
                            resultid = btr.AppendEntity(result);
                            tr.AddNewlyCreatedDBObject(result, true);

                            fst = false;
                        }
                        else
                        {
                            result = tr.GetObject(resultid, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.MText;
                            result.Contents = string.Format("Irradiance = {0:F2} W/m2{2}Sky Component = {1:F2}%", skytotal + result2direct, 100 * ((skytotal + result2direct) / resultdirect), Environment.NewLine);
                        }
                    }
                }

                // Open-sky patches are mapped onto the configured colour gradient over the range 0
                // to the largest value seen for the chosen banding mode.
                if (usecolorgradient)
                {
                    foreach (var item in values)
                    {
                        Autodesk.AutoCAD.DatabaseServices.Face patchFace = tr.GetObject(item.Key, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Face;
                        patchFace.Color = Autodesk.AutoCAD.Colors.Color.FromColor(Settings.Instance.ConfigSection.Color.GetColorGradient(item.Value, 0, max));
                        patchFace.Layer = layer;
                    }
                }

                // The sky component is the total irradiance as a percentage of resultdirect; a
                // zero reference gives an infinite or NaN result in double arithmetic rather than
                // an exception.
                double skyComponent = 100 * ((skytotal + result2direct) / resultdirect);
                acCurEd.WriteMessage($"Irradiance = {skytotal + result2direct:F5} W/m2, Sky Component = {skyComponent:F5}");

                conn.CommitTransaction();
            }
            catch (System.Exception e)
            {
                acCurEd.WriteMessage(e.Message);
            }
            finally
            {
                // The connection is disposed on every exit, including the early returns after the
                // transaction has started.
                conn?.Dispose(false);
            }
        }
    }
}
