/*
 * Two editor commands ray trace the loaded interior model from a point and draw the sampled sky
 * dome as coloured patches on their own layer. SkyScannerCosWeighted samples the hemisphere above
 * a picked point on a grid that is even in azimuth and in the squared sine of the zenith angle,
 * limited to each selected window's angular bounds. It sums sky luminance over unobstructed rays
 * and reports an irradiance and a sky component per window. SunAPSH scans a dome around one
 * window's calculation point in equal angle steps, then traces each loaded sun position and counts
 * the unobstructed ones to report APSH and WPSH. Both use CalcSolidAngleSubtendedAreaVertex to
 * turn an angular cell into a quad, and each runs inside one connection transaction that is
 * committed only when a run finishes and disposed in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Drawing;

//Autocad Reference
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;

using DrasaVan.DataAccessLayer;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.DataAccessLayer.Framework;
using Face = Autodesk.AutoCAD.DatabaseServices.Face;
using BridaNex;
using ZENVELORHelper;
using ZENVELOR.UIBase;
using DrasaVan.BusinessLayer.DiagramType;
using static BridaNex.Helper;

namespace BraneNo.Autocad
{
    public partial class AutocadCommand
    {        
        #region Sky Scanner Radiance Cos Weighted, SkyScannerCosWeighted

        /// <summary>
        /// Samples are cosine weighted: t1 = sin² of the zenith angle is stepped evenly, so every
        /// sample carries the same weight in the integral of L·cosθ, and the sum only needs scaling
        /// by π over the full grid count.
        /// </summary>
        [CommandMethod("SkyScannerCosWeighted")]
        public void SkyScannerCosWeighted()
        {
            // Layer that receives every face drawn by this command; its old contents are deleted
            // on each run.
            string sGroup = "SC_SkyScannerCosWeighted";

            try
            {
                // Each early return below leaves the transaction uncommitted, but the finally
                // block still disposes the connection.
                this.conn.StartTransaction();
                ZENVELORBase sellarioBase = this.InitializeUIBase();

                Point3D ptViewer = sellarioBase.EntityBll.GetPointFromCommand("select point");
                if (ptViewer == null)
                    return;

                LightVector vecViewer = new LightVector(ptViewer.X, ptViewer.Y, ptViewer.Z);
                Vector3d vecOrigin = new Vector3d(ptViewer.X, ptViewer.Y, ptViewer.Z);

                double dPhi = 1;
                PromptResult pr = acCurEd.GetString("\nphi step :(ESC to default 1)");
                if (pr.Status == PromptStatus.OK)
                    dPhi = UIHelper.Parse(pr.StringResult, dPhi);
                // A zero, negative or unparsable-to-zero step would make the index ranges below
                // divide by zero, so it falls back to 1.
                if (dPhi < Double.Epsilon)
                    dPhi = 1;

                double dTheta = 0.140625;
                pr = acCurEd.GetString("\ntheta step :(ESC to default 0.140625)");
                if (pr.Status == PromptStatus.OK)
                    dTheta = UIHelper.Parse(pr.StringResult, dTheta);
                // The fallback here is 1, not the prompt's default, so an invalid theta step gives
                // 90 rows instead of 640.
                if (dTheta < Double.Epsilon)
                    dTheta = 1;

                LightVector vecCamera;
                ModelDetails model;
                int WindowSizeX = 800, WindowSizeY = 640;
                // The 800 by 640 size is passed to the factory; only its Raytracer and scene are
                // used afterwards.
                CalculationBll calc = CalculationFactory.CreateCalculation(RenderingMethod.Raytracing, CalculationType.ManualCalculationPoint, Regulations.BREEAM, WindowSizeX, WindowSizeY, RaytracingMethod.PseudoDiffuse);
                if (!this.LoadModel(calc, sellarioBase.WindowBll.DocumentJobFolder, out vecCamera, out model, sellarioBase, false, GROUPS.INTERIOR))
                    return;

                //clean up
                sellarioBase.EntityBll.DeleteEntity(sellarioBase.EntityBll.GetEntitiesByLayer(sGroup), this.conn);
                sellarioBase.EntityBll.CreateLayer(sGroup, System.Drawing.Color.Blue, false, false, false, conn);

                SkyIlluminance hemisphere = null;
                string skyType = sellarioBase.EntityBll.GetUserOptions("Sky?", "Uniform", "Overcast");
                if (skyType == string.Empty)
                    return;

                // A result beginning with "o" selects the overcast model; any other non-empty
                // answer gives the uniform sky.
                hemisphere = SkyIlluminanceFactory.CreateBySkyType(skyType.StartsWith("o") ? SkyType.Overcast : SkyType.UNIFORM,
                                            ProjectDetails.Instance.WeatherInfo.LocationInfo.Longitude,
                                            ProjectDetails.Instance.WeatherInfo.LocationInfo.Latitude,
                                            ProjectDetails.Instance.WeatherInfo.LocationInfo.Timezone, DateTime.Now);
                
                // With the zenith set to 1, hemisphere.Max becomes the reference that the sky
                // component is divided by.
                hemisphere.ZenithRadiance = 1;
                double dMax = hemisphere.Max;

                Point3dCollection points = new Point3dCollection();
                ISect sect = ISect.Null;

                Autodesk.AutoCAD.Colors.Color ac_color = Autodesk.AutoCAD.Colors.Color.FromColor(System.Drawing.Color.White);
                Transaction tr = this.conn.CurrentTransaction as Transaction;
                // Block table and model space are opened for write so the patch faces can be
                // appended inside the current transaction.
                BlockTable bt = (BlockTable)tr.GetObject(this.acCurDb.BlockTableId, OpenMode.ForWrite, true, true);
                BlockTableRecord btr = (BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, true, true);

                List<Window> windows = sellarioBase.WindowBll.GetFromCommand("Select windows");
                if (windows.HasNoElement())
                    return;

                // Called on the whole list before the loop, which then reads each window's
                // Face.BoundingBoxMin corners.
                sellarioBase.WindowBll.GetMinBoundingBox(windows);
                double dTotal_Sc = 0;
                foreach (Window window in windows)
                {
                    LightVector[] corners = new LightVector[] { new LightVector(0, 0, 0), new LightVector(0, 0, 0), new LightVector(0, 0, 0), new LightVector(0, 0, 0) };
                    List<Point3D> vertices = window.Face.BoundingBoxMin.Corners;
                    corners[0].X = vertices[0].X;
                    corners[0].Y = vertices[0].Y;
                    corners[0].Z = vertices[0].Z;

                    corners[1].X = vertices[1].X;
                    corners[1].Y = vertices[1].Y;
                    corners[1].Z = vertices[1].Z;

                    corners[2].X = vertices[2].X;
                    corners[2].Y = vertices[2].Y;
                    corners[2].Z = vertices[2].Z;

                    corners[3].X = vertices[3].X;
                    corners[3].Y = vertices[3].Y;
                    corners[3].Z = vertices[3].Z;

                    List<Point3D> points_Cos_Weighted = new List<Point3D>();

                    // Entries 0 and 1 are used below as horizontal angles in radians, 2 and 3 as
                    // zenith angles fed into the same sin² mapping as the samples.
                    double[] tmp = window.CalcHaVaBoundingBox1(vecViewer, corners[0], corners[1], corners[2], corners[3]);

                    double twopi = 2 * Math.PI;

                    // With the defaults the full grid is diff_Phi = ceil(360/1) = 360 azimuth
                    // columns and diff_Theta = ceil(90/0.140625) = 640 rows; the Floor terms are
                    // always 0.
                    int bStart_Phi = (int)Math.Floor(0 / dPhi);
                    int eStart_Phi = (int)Math.Ceiling(360 / dPhi);

                    int bStart_Theta = (int)Math.Floor(0 / dTheta);
                    int eStart_Theta = (int)Math.Ceiling(90 / dTheta);

                    int diff_Phi = eStart_Phi - bStart_Phi;
                    int diff_Theta = eStart_Theta - bStart_Theta;

                    // The full-grid sizes are kept in diff_*, and the start and end variables are
                    // reused as this window's index range. Example: tmp[0] = 0.5 rad with a 1°
                    // step gives 0.5 / 0.01745 ≈ 28.6, truncated to column 28.
                    bStart_Phi = (int)(tmp[0] / Helper.ToRadian(dPhi));
                    eStart_Phi = (int)(tmp[1] / Helper.ToRadian(dPhi));

                    double sin_Va1 = Math.Sin(tmp[2]);
                    sin_Va1 *= sin_Va1;

                    double sin_Va2 = Math.Sin(tmp[3]);
                    sin_Va2 *= sin_Va2;

                    // Row index is (rows − 1)·sin²(angle), the inverse of t1 below; a 45° angle
                    // with 640 rows gives 639·0.5 = 319.
                    bStart_Theta = (int)((diff_Theta - 1) * sin_Va1);
                    eStart_Theta = (int)((diff_Theta - 1) * sin_Va2);

                    // Runs once, widening the range by one cell on each side so truncation does
                    // not drop edge cells. Azimuth may go below 0, which is harmless since the
                    // angle is periodic; rows stay within 0 to diff_Theta.
                    for (int count = 0; count < 1; count++)
                    {
                        bStart_Phi--;
                        eStart_Phi++;

                        if (bStart_Theta > 0)
                            bStart_Theta--;

                        if (eStart_Theta < diff_Theta)
                            eStart_Theta++;
                    }

                    double Sum_Ls = 0;
                    for (int p = bStart_Phi; p < eStart_Phi; p++)
                    {
                        for (int t = bStart_Theta; t < eStart_Theta; t++)
                        {
                            // s is the azimuth fraction of a full turn and t1 the row fraction,
                            // where t1 = 1 is the horizon and t1 = 0 the zenith.
                            double s = (double) p / (double) diff_Phi;
                            double t1 = (double) t / (double) (diff_Theta - 1);
                            double th = twopi * s;

                            // z = cos of the zenith angle and the horizontal radius = sin, so sin²
                            // = t1. Example: t = 320 gives t1 ≈ 0.5008 and a zenith angle near
                            // 45°.
                            double cos_ph = Math.Max(0, Math.Sqrt(1 - t1));
                            double sin_ph = Math.Sqrt(t1);

                            // Rays start at the picked point minus the camera vector returned by
                            // LoadModel; SunAPSH applies the same subtraction.
                            LightRay ray = new LightRay(vecViewer - vecCamera, new LightVector(sin_ph * Math.Cos(th), sin_ph * Math.Sin(th), cos_ph), 0);

                            // The point one unit along the sample direction is collected and
                            // inserted after this window's cells are done.
                            points_Cos_Weighted.Add(Point3D.FromLightVector(ray.Start.Extent(ray.Dir, 1)));
                            sect = calc.Raytracer.Scene.Trace(ray, false, false, false, true, "-1");
                            // A null intersection means the ray reaches the sky, so only those
                            // rays add luminance; blocked rays add nothing.
                            if (ISect.IsNull(sect))
                            {
                                Sum_Ls += hemisphere.CalcLuminance(ray.Dir).Y;
                                ac_color = Autodesk.AutoCAD.Colors.Color.FromColor(System.Drawing.Color.White);
                            }
                            else
                            {
                                // Blocked cells are coloured with the Phong shading of the surface
                                // hit, giving a picture of the obstruction.
                                LightVector color = calc.Raytracer.GetPhongShading(sect);
                                ac_color = Autodesk.AutoCAD.Colors.Color.FromColor(System.Drawing.Color.FromArgb(BridaNex.Helper.ColorDoubleToInt(255, color.X, color.Y, color.Z, 242)));
                            }

                            #region 

                            // Cell edges in azimuth, in radians, for drawing; the ray above
                            // sampled the lower edge of this interval.
                            double s_phi = twopi * ((double)p / (double)diff_Phi);
                            double e_phi = twopi * ((double)(p + 1) / (double)diff_Phi);

                            // This inverts the t1 mapping to get the zenith angles of the cell's
                            // edges. The drawn patch then matches the band the ray sampled. The
                            // last row samples the horizon itself, so its far edge stays there.
                            double s_theta = Math.Asin(Math.Sqrt((double)(t) / (diff_Theta - 1)));
                            double e_theta = Math.Asin(Math.Sqrt(Math.Min(1, (double) (t + 1) / (diff_Theta - 1))));

                            // Elevation is π/2 minus the zenith angle, so the patch runs from
                            // elevation π/2 − e_theta up to π/2 − s_theta on a unit sphere around
                            // the picked point.
                            points = CalcSolidAngleSubtendedAreaVertex(1, (Math.PI / 2) - e_theta, s_phi, System.Math.Abs(s_theta - e_theta), System.Math.Abs(e_phi - s_phi), vecOrigin);

                            // The four points go around the cell in order, so the quad does not
                            // self-intersect.
                            Face face = new Face(points[0], points[1], points[2], points[3], true, true, true, true);
                            btr.AppendEntity(face);

                            face.Layer = sGroup;
                            tr.AddNewlyCreatedDBObject(face, true);

                            face.Color = ac_color;

                            #endregion
                        }
                    }

                    double Sum_a = Math.PI;
                    // π is the projected solid angle of the hemisphere. The sum is divided by the
                    // full grid count, not the visited cells, so cells outside the window count as
                    // zero. Default grid: 360·640 = 230400 cells.
                    double Sum = Sum_Ls * (Sum_a / (diff_Phi * diff_Theta));
                    // Percentage of the reference from the unit-zenith sky; the per-window values
                    // are added into the total printed after the loop.
                    double SC = 100 * (Sum / dMax);
                    dTotal_Sc += SC;
                    this.acCurEd.WriteMessage(string.Format("\nwindow {0}: Irradiance = {1} W/m2, Sky Component = {2}", window.UniqueId, Sum, SC));
                    sellarioBase.EntityBll.InsertPoints(points_Cos_Weighted);
                }

                this.acCurEd.WriteMessage(string.Format("\nSky Component = {0}", dTotal_Sc));
                this.conn.CommitTransaction();
            }
            catch (System.Exception ex)
            {
                // Any failure, including from the raytracer or database calls, is reported to the
                // command line and the transaction is not committed.
                this.acCurEd.WriteMessage(ex.Message);
            }
            finally
            {
                this.conn?.Dispose(false);
            }
        }

        /// <summary>
        /// Builds the quad for an angular cell on a sphere of radius r centred at vo. va is
        /// elevation above the horizontal plane and ha azimuth, both in radians. Corners run (va,
        /// ha), (va+dva, ha), (va+dva, ha+dha), (va, ha+dha). Example: r = 1, va = 0, ha = 0 puts
        /// p1 at vo + (1, 0, 0); va = π/2 puts a corner at vo + (0, 0, r).
        /// </summary>
        private Point3dCollection CalcSolidAngleSubtendedAreaVertex(double r, double va, double ha, double dva, double dha, Vector3d vo)
        {
            Point3dCollection col = new Point3dCollection();

            Point3d p1 = new Point3d(r * Math.Cos(va) * Math.Cos(ha), r * Math.Cos(va) * Math.Sin(ha), r * Math.Sin(va)).Add(vo);
            Point3d p2 = new Point3d(r * Math.Cos(va + dva) * Math.Cos(ha), r * Math.Cos(va + dva) * Math.Sin(ha), r * Math.Sin(va + dva)).Add(vo);
            Point3d p3 = new Point3d(r * Math.Cos(va + dva) * Math.Cos(ha + dha), r * Math.Cos(va + dva) * Math.Sin(ha + dha), r * Math.Sin(va + dva)).Add(vo);
            Point3d p4 = new Point3d(r * Math.Cos(va) * Math.Cos(ha + dha), r * Math.Cos(va) * Math.Sin(ha + dha), r * Math.Sin(va)).Add(vo);

            col.Add(p1);
            col.Add(p2);
            col.Add(p3);
            col.Add(p4);

            return col;
        }

        #endregion

        #region Sun Analysis APSH, SunAPSH

        /// <summary>
        /// Counts how many loaded sun positions are visible from a window's calculation point. The
        /// dome drawing only shows context; the reported figures come from the sun dots alone.
        /// </summary>
        [CommandMethod("SunAPSH")]
        public void SunAPSH()
        {
            string sGroup = "SunAPSH";

            try
            {
                this.conn.StartTransaction();

                ZENVELORBase sellarioBase = this.InitializeUIBase();

                Window window = sellarioBase.WindowBll.GetSingleFromCommand("Select a window");
                if (window == null)
                    return;

                LightVector vecNormal = new LightVector(0, 0, 1);
                // The initial upward normal is replaced at once by the window face normal; unit
                // length matters only for the sign tests below.
                vecNormal = new LightVector(window.Face.Normal.X, window.Face.Normal.Y, window.Face.Normal.Z);
                vecNormal.Normalize();

                // The calculation type is set before the point is computed and the offset applied,
                // and CalcPoint is read only after both steps.
                window.CalculationType = CalculationType.APSH;
                window.CalcCalculationPoint();
                window.ApplyOffsetToCalcPoint();

                Point3D pt = window.CalcPoint;

                LightVector vecCamera = pt.ToLightVector();
                Vector3d vecOrigin = new Vector3d(pt.X, pt.Y, pt.Z);

                double dStep = 3;
                PromptResult pr = this.acCurEd.GetString("\nDegree step:(ESC to default 3)");
                if (pr.Status == PromptStatus.OK)
                    dStep = UIHelper.Parse(pr.StringResult, dStep);
                // Guards the loop step: a zero step would never advance Ha or Va.
                if (dStep < Double.Epsilon)
                    dStep = 3;

                double dDome = 1;
                pr = this.acCurEd.GetString("\nRadius of Dome:(ESC to default 1)");
                if (pr.Status == PromptStatus.OK)
                    dDome = UIHelper.Parse(pr.StringResult, dDome);
                
                ModelDetails model;
                LightVector camera;
                CalculationBll calc = CalculationFactory.CreateCalculation(RenderingMethod.Raytracing, CalculationType.ManualCalculationPoint, Regulations.BREEAM, 0, 0, RaytracingMethod.PseudoDiffuse);

                if (!this.LoadModel(calc, sellarioBase.WindowBll.DocumentJobFolder, out camera, out model, sellarioBase, false, GROUPS.INTERIOR))
                    return;

                //clean up
                sellarioBase.EntityBll.DeleteEntity(sellarioBase.EntityBll.GetEntitiesByLayer(sGroup), this.conn);
                sellarioBase.EntityBll.CreateLayer(sGroup, System.Drawing.Color.Blue, false, false, false, conn);

                // Sun azimuths are passed as 1.5π − Ha: the direction is reversed and the angle
                // rotated by 270° to match CreateRay's horizontal angle.
                double haCorrection = 1.5 * Math.PI;

                string pathSunDots;
                LocationDetails location;
                // Sun positions come either from the project weather file or from a per-location
                // SunDots.txt in the config folder; the same flag later chooses how APSH is
                // scaled.
                if (ProjectDetails.Instance.ApshWeatherData)
                {
                    pathSunDots = ProjectDetails.Instance.WeatherFilePath;
                    location = ProjectDetails.Instance.WeatherInfo.LocationInfo;
                }
                else
                {
                    pathSunDots = Path.Combine(Helper.GetConfigFolder(), ProjectDetails.Instance.TALDETECLocationInfo.Location + "SunDots.txt");
                    location = ProjectDetails.Instance.TALDETECLocationInfo;
                }
                
                SunLocation sunloc= SunLocation.Create(location);

                sunloc.LoadAPSHSunPositions(ProjectDetails.Instance.ApshWeatherData, pathSunDots);
                List<SunDot> sundots = sunloc.SunlightDots;
                // An empty list throws so the catch block reports it, rather than returning
                // silently.
                if (sundots.HasNoElement())
                    throw new System.Exception("No sun dots to load for this location and date.");

                string rfaResult = string.Empty;
                double d_HorStepSize = Helper.ToRadian(dStep);
                double d_VertStepSize = Helper.ToRadian(dStep);
                double max_h = 6.283185307188586;
                double max_v = 1.5707963268038965;
                int numHoursShadeFree = 0;
                int numWholeYearShadeFree = 0;

                Point3dCollection points = new Point3dCollection();
                System.Drawing.Color color = System.Drawing.Color.Empty;

                Transaction tr = this.conn.CurrentTransaction as Transaction;
                BlockTable bt = tr.GetObject(this.acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord btr = tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                // Ha and Va mark the upper edge of each cell; the first cell spans 0 to one step
                // in both directions.
                for (double Ha = d_HorStepSize; Ha < max_h; Ha += d_HorStepSize)
                {
                    for (double Va = d_VertStepSize; Va < max_v; Va += d_VertStepSize)
                    {
                        // The ray goes through the cell centre; with 3° steps the first ray is at
                        // 1.5°, 1.5°.
                        double h = Ha - d_HorStepSize / 2;
                        double v = Va - d_VertStepSize / 2;

                        LightRay ray = LightRay.CreateRay(vecCamera - camera, h, v);

                        // Directions behind the window plane are skipped, so only the half of the
                        // dome in front of the glazing is drawn.
                        if (ray.Dir.Dot(vecNormal) < 0)
                            continue;

                        // The face is built from the lower edges Va − step and Ha − step, so it
                        // covers exactly the cell whose centre was traced.
                        points = CalcSolidAngleSubtendedAreaVertex(dDome, Va - d_VertStepSize, Ha - d_HorStepSize, d_VertStepSize, d_HorStepSize, vecOrigin);
                        Face face = new Face(points[0], points[1], points[2], points[3], true, true, true, true);
                        btr.AppendEntity(face);
                        tr.AddNewlyCreatedDBObject(face, true);

                        ISect sect = calc.Raytracer.Scene.Trace(ray, false, false, false, true, "-1");
                        if (ISect.IsNull(sect))
                        {
                            face.Color = Autodesk.AutoCAD.Colors.Color.FromColor(System.Drawing.Color.SkyBlue);
                        }
                        else
                        {
                            LightVector colorShade = calc.Raytracer.GetPhongShading(sect);
                            face.Color = Autodesk.AutoCAD.Colors.Color.FromColor(System.Drawing.Color.FromArgb(BridaNex.Helper.ColorDoubleToInt(255, colorShade.X, colorShade.Y, colorShade.Z, 242)));
                        }

                        face.Layer = sGroup;
                    }
                }

                //Sun
                double sunradius = 6.957E8;
                double sundist = 149.6E9;
                // Solid angle of the sun's disc, π·R²/d².
                double projsunrad = Math.PI * sunradius * sunradius / (sundist * sundist);
                // Radius of a disc of that same solid angle on the dome, which reduces to
                // dDome·R/d ≈ 0.00465·dDome.
                double cursunrad = Math.Sqrt(dDome * dDome * projsunrad / Math.PI);
                foreach (SunDot sun in sundots)
                {
                    LightRay ray = LightRay.CreateRay(vecCamera - camera, (haCorrection - sun.Ha), sun.Va);
                    // Dots behind the window are skipped but still count in sundots.Count, which
                    // divides the results below.
                    if (ray.Dir.Dot(vecNormal) < 0)
                        continue;

                    if (ISect.IsNull(calc.Raytracer.Scene.Trace(ray, false, false, false, true, "-1")))
                    {
                        // Only the exact string "SummerDot" counts as summer; any other season
                        // value is counted as a whole-year dot.
                        if (sun.Season == "SummerDot")
                        {
                            numHoursShadeFree++;
                            color = System.Drawing.Color.Goldenrod;
                        }
                        else
                        {
                            numWholeYearShadeFree++;
                            color = System.Drawing.Color.DarkBlue;
                        }
                    }
                    else
                    {
                        if (sun.Season == "SummerDot")
                            color = System.Drawing.Color.Yellow;
                        else
                            color = System.Drawing.Color.Cyan;
                    }

                    // The sphere is placed at vecOrigin plus the ray direction scaled by dDome, on
                    // the same dome as the cell faces.
                    ray.Dir *= dDome;
                    Vector3d p2 = vecOrigin.Add(new Vector3d(ray.Dir.X, ray.Dir.Y, ray.Dir.Z));

                    Solid3d s3d = new Solid3d();
                    s3d.CreateSphere(cursunrad);
                    s3d.TransformBy(Matrix3d.Displacement(p2));
                    s3d.Color = Autodesk.AutoCAD.Colors.Color.FromRgb(color.R, color.G, color.B);
                    s3d.Layer = sGroup;
                    btr.AppendEntity(s3d);
                    tr.AddNewlyCreatedDBObject(s3d, true);
                    s3d.Dispose();
                }

                // With weather data the result is the percentage of all sun dots that are
                // unobstructed, such as 120 of 400 giving 30; otherwise it is the raw count of
                // unobstructed dots.
                double APSH = ProjectDetails.Instance.ApshWeatherData ? (double)(numHoursShadeFree + numWholeYearShadeFree) / sundots.Count * 100 : (numHoursShadeFree + numWholeYearShadeFree);
                // WPSH uses only the non-summer dots, scaled the same way as APSH.
                double APSHMay = ProjectDetails.Instance.ApshWeatherData ? ((double)numWholeYearShadeFree) / sundots.Count * 100 : numWholeYearShadeFree;
                rfaResult = $"APSH = {APSH:0}, WPSH = {APSHMay:0}";

                // Text height 0.05 at the calculation point.
                MText text = new MText { Location = new Point3d(pt.X, pt.Y, pt.Z), Normal = new Vector3d(0, 0, 1), Rotation = 0, TextHeight = 0.05 };
                text.Color = Autodesk.AutoCAD.Colors.Color.FromColor(System.Drawing.Color.Yellow);
                text.Contents = rfaResult;
                text.Layer = sGroup;
                MText sText = text;
                // sText is the same object as text; scaling by dDome about the face centre moves
                // the text and makes its height 0.05·dDome, matching the dome size.
                sText.TransformBy(Matrix3d.Scaling(dDome, new Point3d(window.Face.Centre.X, window.Face.Centre.Y, window.Face.Centre.Z)));
                btr.AppendEntity(sText);
                tr.AddNewlyCreatedDBObject(sText, true);

                this.acCurEd.WriteMessage(rfaResult);
                // The transaction is committed only here, so all faces, spheres and text appear
                // together or not at all.
                this.conn.CommitTransaction();
            }
            catch (System.Exception ex)
            {
                this.acCurEd.WriteMessage(ex.Message);
            }
            finally
            {
                this.conn?.Dispose(false);
            }
        }

        #endregion
    }
}
