/*
 * Draws a sun path diagram in model space around a point the user chooses (an amenity's centre, a
 * picked point or a window's calculation point), or deletes an earlier diagram. The command first
 * collects one or two facing directions, each with its own start point. It then loads the model
 * into a sun-path calculation and opens one transaction. In it, it clears the output layer, draws
 * a compass ring, and for each direction draws an optional ray-traced sky dome, the sun dots, hour
 * labels and a legend. Every entity goes on one layer, which is how the remove option finds them,
 * and errors are reported as editor messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Resources;
using System.Windows.Controls;
using System.Drawing;
using app = Autodesk.AutoCAD.ApplicationServices;


using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;
using Microsoft.Win32.SafeHandles;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Color = System.Drawing.Color;
using AcadColor = Autodesk.AutoCAD.Colors.Color;
using Point = Autodesk.AutoCAD.Geometry.Point3d;
using Point3D = DrasaVan.DataAccessLayer.Framework.Point3D;
using Process = System.Diagnostics.Process;
using Vector3d = Autodesk.AutoCAD.Geometry.Vector3d;
using ZENVELOR;
using ZENVELOR.UIBase;
using ZENVELORHelper;
using CalcPoint = DrasaVan.DataAccessLayer.Framework.Point3D;

namespace BraneNo.Autocad
{
    public partial class AutocadCommand
    {
        #region Sun Path

        /// <summary>
        /// Registered as the SunPath command; it uses the class's acCurEd, acCurDb and conn members
        /// alongside the UI base created below.
        /// </summary>
        [CommandMethod("SunPath")]
        public void SunPath()
        {// visualize sun path
            // All output shares this layer name; it is emptied before drawing and is the only key
            // the remove option deletes by.
            string layer = "SunPath";
            try
            {
                // Both are overwritten on each pass of the directions loop with the current facing
                // vector and its start point.
                Vector modelLightVectorTolight = null;
                Point3D modelLightForCalc = null;
                // Maps each facing vector to the point the dome is centred on; the amenity and
                // roof-light cases add two opposite entries, other windows one, and each entry
                // gets its own drawing pass.
                var directions = new Dictionary<Vector, Point3D>();
                var uiZenvelorBase = InitializeUIBase();

                // Each branch below tests only the first letter of the returned option string.
                string selectedOption = uiZenvelorBase.EntityBll.GetUserOptions("\nChoose Option", new[] { "Window", "Amenity", "Remove Results" });

                if (selectedOption.StartsWith("a"))
                {
                    string pickLightType = uiZenvelorBase.EntityBll.GetUserOptions("\nChoose Option", new[] { "Centre", "Pick Point" });
                    Point3D startPoint = null;
                    if (pickLightType.StartsWith("p"))
                    {
                        startPoint = uiZenvelorBase.EntityBll.GetPointFromCommand("\nPick a view point");
                    }
                    else
                    {
                        // get the AMENITY
                        var selectedAmenity = uiZenvelorBase.AmenityBll.GetSingleFromCommand("Select a Amenity", false);
                        // Cancelling the selection ends the command before any transaction is
                        // started.
                        if (selectedAmenity == null) return;

                        startPoint = selectedAmenity.Face.Centre;
                    }

                    // A null point, such as from a cancelled pick, stops the command here with a
                    // message.
                    if (startPoint == null)
                    {
                        uiZenvelorBase.EntityBll.DisplayMessage("No View point is selected.\n");
                        return;

                    }
                    else
                    {
                        uiZenvelorBase.EntityBll.DisplayMessage($"View point selected ({startPoint})");


                        // The amenity is given two entries along negative and positive Y, each
                        // start point passed to Extent with its own vector and a distance of
                        // 0.001, so the two passes draw opposite halves of the sky.
                        Vector vector = new Vector(0, -1, 0);
                        var shiftedPoint = new Point3D(startPoint);
                        shiftedPoint.Extent(vector, .001);
                        directions[vector] = shiftedPoint;

                        vector = new Vector(0, 1, 0);
                        shiftedPoint = new Point3D(startPoint);
                        shiftedPoint.Extent(vector, .001);
                        directions[vector] = shiftedPoint;
                    }
                }
                else if (selectedOption.StartsWith("w"))
                {

                    // get the window 
                    var selectedWindow = uiZenvelorBase.WindowBll.GetSingleFromCommand("Select a window", false);
                    if (selectedWindow == null) return;
                    // The calculation point has to be computed first because CalcPoint is read
                    // below.
                    selectedWindow.CalcCalculationPoint();
                    // Roof lights use the same pair of opposite Y vectors as amenities; Extent
                    // gets .001 minus SunOffset as the distance, so a SunOffset of 0.1 gives
                    // -0.099.
                    if (selectedWindow.IsRoofLight)
                    {
                        //lower dot
                        Vector vector = new Vector(0, -1, 0);
                        var shiftedPoint = new Point3D(selectedWindow.CalcPoint);
                        shiftedPoint.Extent(vector, -selectedWindow.SunOffset + .001);
                        directions[vector] = shiftedPoint;

                        //upper dot
                        vector = new Vector(0, 1, 0);
                        shiftedPoint = new Point3D(selectedWindow.CalcPoint);
                        shiftedPoint.Extent(vector, -selectedWindow.SunOffset + .001);
                        directions[vector] = shiftedPoint;
                    }
                    else
                    {
                        //shining ray
                        var normalVector = selectedWindow.Face.Normal;
                        var shiftedPoint = new Point3D(selectedWindow.CalcPoint);
                        shiftedPoint.Extent(normalVector, -selectedWindow.SunOffset + .001);
                        directions[normalVector] = shiftedPoint;
                    }
                }
                else if (selectedOption.StartsWith("r"))
                {
                    // Removal passes a null connection and returns before the transaction starts
                    // or any model is loaded.
                    var deleteObjects = uiZenvelorBase.EntityBll.GetEntitiesByLayer(layer);
                    uiZenvelorBase.EntityBll.DeleteEntity(deleteObjects, null);
                    return;
                }
                else
                {
                    uiZenvelorBase.EntityBll.DisplayMessage("No valid option selected.\n");
                    return;
                }

                var showSkyDome = uiZenvelorBase.EntityBll.GetUserOptions("\nShow Sky Dome", new[] { "Yes", "No" }).StartsWith("y");

                // Everything after this point, including the early return on a failed model load,
                // leaves through the finally block that disposes conn.
                conn.StartTransaction();

                double degreeStep = 3;
                // Escape or any non-OK status keeps the default of 3 degrees; UIHelper.Parse is
                // given the current value as its fallback.
                var result = acCurEd.GetString("\nDegree step:(ESC to default 3)");
                if (result.Status == PromptStatus.OK)
                {
                    degreeStep = UIHelper.Parse(result.StringResult, degreeStep);
                }
                // A zero or negative step is reset to 3, since the sky dome loops advance by this
                // step and would never reach their bound otherwise.
                if (degreeStep < double.Epsilon) degreeStep = 3;

                // Radius scales the dome, the dot positions, the compass rings and the legend
                // spacing.
                double radius = 1;
                result = acCurEd.GetString("\nRadius of Dome:(ESC to default 1)");
                if (result.Status == PromptStatus.OK)
                {
                    radius = UIHelper.Parse(result.StringResult, radius);
                }

                var calcType = Helper.CalculationType.SUNPATH;

                // The calculation is created with fixed settings and an 800 by 640 size, which the
                // ImageHelper below takes as its dimensions.
                var calculation = CalculationFactory.CreateCalculation(Helper.RenderingMethod.Classic,
                    calcType, Helper.Regulations.BREEAM2014, 800, 640,
                    Helper.RaytracingMethod.Classic, false,false);

                // LoadModel supplies the coordinate shift shiftcoordL, which every ray origin
                // below subtracts, and the model whose group is initialised; on failure the
                // command just returns.
                if (!LoadModel(calculation, uiZenvelorBase.WindowBll.DocumentJobFolder, out var shiftcoordL,
                    out var model , uiZenvelorBase))
                {
                    return;
                }
                calculation.JobFolder = uiZenvelorBase.WindowBll.DocumentJobFolder;

                var myCalc = CalculationFactory.GetHelperInstance(calcType, calculation);
                // CreateImage is switched off only while Init runs, then set back to the saved
                // value so the global setting is unchanged afterwards.
                var createDiagramState =  Settings.Instance.ConfigSection.Calculation.CreateImage;

                Settings.Instance.ConfigSection.Calculation.CreateImage = false;
                
                myCalc.imageHelper = new ImageHelper(calculation.Width, calculation.Height);
                
                // Init prepares the helper for the loaded model's group only.
                myCalc.Init(new List<Helper.GROUPS>() {model.GroupName});
                Settings.Instance.ConfigSection.Calculation.CreateImage = createDiagramState;

                // Earlier output on the layer is deleted inside the transaction before the layer
                // is created, so rerunning the command replaces the diagram.
                uiZenvelorBase.EntityBll.DeleteEntity(uiZenvelorBase.EntityBll.GetEntitiesByLayer(layer), conn);

                uiZenvelorBase.EntityBll.CreateLayer(layer, System.Drawing.Color.Blue, false, false, false, conn, false);
              
                // Rad270 is three quarters of a turn; DrawDot and AddSunDotHourText subtract each
                // dot's Ha from it to get the ray azimuth.
                double Rad270 = 2 * Math.PI * 0.75;
                string sunPathData;
                LocationDetails locationInfo;
                // With weather data on, the sun positions come from the project's weather file and
                // its location; otherwise from a SunDots.txt file in the config folder whose name
                // is prefixed with the location.
                if (ProjectDetails.Instance.ApshWeatherData)
                {
                    sunPathData = ProjectDetails.Instance.WeatherFilePath;
                    locationInfo = ProjectDetails.Instance.WeatherInfo.LocationInfo;
                }
                else
                {
                    sunPathData = Path.Combine(Helper.GetConfigFolder(), String.Format("{0}{1}", ProjectDetails.Instance.TALDETECLocationInfo.Location, "SunDots.txt"));
                    locationInfo = ProjectDetails.Instance.TALDETECLocationInfo;
                }

                // The SunLocation built here loads, filters and colors the dots for the chosen
                // location.
                var sunLoc = SunLocation.Create(locationInfo);

                var sunpathDots = new List<SunDot>();
                var sunpathColors = new Dictionary<string, Color>();
                // yellowDots records hours already labelled; it lives outside the directions loop,
                // so in custom-date mode each hour is labelled once across all passes, not once
                // per direction.
                var yellowDots = new HashSet<int>();

                //LoadSunPathDefaultDate
                if (ProjectDetails.Instance.DefaultSunpathDates)
                {
                    // Default mode loads three fixed days of one year from hour 3 to hour 21, with
                    // 5 passed as the interval; all three legend rows are yellow because dots are
                    // not colored by day in this mode.
                    int year = 2018, day = 21, hourstart = 3, hourend = 21;

                    sunpathDots.AddRange(sunLoc.LoadSunPathDots(new DateTime(year, 3, day, hourstart, 0, 0), new DateTime(year, 3, day, hourend, 0, 0), 5, false));
                    sunpathDots.AddRange(sunLoc.LoadSunPathDots(new DateTime(year, 6, day, hourstart, 0, 0), new DateTime(year, 6, day, hourend, 0, 0), 5, false));
                    sunpathDots.AddRange(sunLoc.LoadSunPathDots(new DateTime(year, 12, day, hourstart, 0, 0), new DateTime(year, 12, day, hourend, 0, 0), 5, false));

                    sunpathColors.Add("June 21st (Summer Solistice)", Color.Yellow);
                    sunpathColors.Add("March 21st(Spring Equinox)", Color.Yellow);
                    sunpathColors.Add("Dec 21st(Winter Solistice)", Color.Yellow);
                }//LoadSunPathDates
                else
                {
                    DateTime dtStart = ProjectDetails.Instance.SunpathDateStart;
                    DateTime dtEnd = ProjectDetails.Instance.SunpathDateEnd;
                    // Reversed start and end values are swapped so LoadSunPathDots always gets an
                    // ascending range.
                    if (dtStart > dtEnd)
                    {
                        var tempDt = dtStart;
                        dtStart = dtEnd;
                        dtEnd = tempDt;
                    }
                    // This mode uses the project's configured minute interval.
                    sunpathDots = sunLoc.LoadSunPathDots(dtStart, dtEnd, ProjectDetails.Instance.SunpathMinutesInterval);

                    // Legend setup takes the year of the configured start value, not of the
                    // possibly swapped dtStart.
                    sunLoc.InitSunpathMonthsAndLegendColors(ProjectDetails.Instance.SunpathDateStart.Year);

                    // These six rows only feed the legend text; the dot colors themselves come
                    // from sunLoc.GetSunpathColor.
                    sunpathColors.Add("Dec21-Jan20 & Nov20-Dec21", Color.Purple);
                    sunpathColors.Add("Jan21-Feb20 & Oct20-Nov21", Color.Blue);
                    sunpathColors.Add("Feb21-Mar20 & Sep20-Oct21", Color.Green);
                    sunpathColors.Add("Mar21-Apr20 & Aug20-Sep21", Color.Red);
                    sunpathColors.Add("Apr21-May20 & July20-Aug21", Color.Orange);
                    sunpathColors.Add("May21-Jun21 & Jun21-July21", Color.Yellow);
                }

                //add result previous stored DSR type sunpath dots
                sunLoc.LoadAPSHSunPositions(ProjectDetails.Instance.ApshWeatherData,sunPathData );

                // An empty dot list throws; the catch below prints the message and the commit is
                // never reached.
                if (sunpathDots.HasNoElement()) throw new System.Exception("No sun dots to load for this location and date.");

                var directionInfoColor = Color.DarkGray;
                // The lambdas below capture this transaction and the model-space record opened for
                // write, so they can only be used before the commit.
                Transaction acTrans = conn.CurrentTransaction as Transaction;
                var bi = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                var acBlkTblRec = acTrans.GetObject(bi[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                // AddLegendText writes flat text in the XY plane; when scalePoint is given, the
                // text is scaled by radius about that point, so its height and its distance from
                // that point both grow with the dome, while null keeps it at fixed size.
                Action<string, Color, Point, Point3D> AddLegendText = (text, textColor, location, scalePoint) =>
                {
                    var mtext = new MText
                    {
                        Location = location,
                        Normal = new Vector3d(0, 0, 1),
                        Rotation = 0,
                        TextHeight = 0.05,
                        Color = AcadColor.FromColor(textColor),
                        Contents = text,
                        Layer = layer
                    };
                    if (scalePoint != null)
                    {
                        mtext.TransformBy(Matrix3d.Scaling(radius, new Point(scalePoint.X, scalePoint.Y, scalePoint.Z)));
                    }

                    acBlkTblRec.AppendEntity(mtext);
                    acTrans.AddNewlyCreatedDBObject(mtext, true);
                };

                // DrawDot places a sphere of the given size on the dome: the ray starts at the
                // view point minus shiftcoordL with azimuth Rad270 - Ha and altitude Va, and the
                // dot is skipped when that direction points behind the surface normal.
                Action<SunDot, Color, double, LightVector, LightVector, Vector3d> DrawDot = (dot, dotColor, solidAngleRadius, surfaceNormal, viewPoint, acadVpVector) =>
                {
                    var rayToSetShadingColor = LightRay.CreateRay(viewPoint - shiftcoordL, Rad270 - dot.Ha, dot.Va);
                    if (rayToSetShadingColor.Dir.Dot(surfaceNormal) < 0) return;
                    rayToSetShadingColor.Dir *= radius;

                    // The scaled direction is added to the unshifted drawing position, so the dot
                    // sits radius units from the view point in drawing coordinates.
                    var point = acadVpVector.Add(new Vector3d(rayToSetShadingColor.Dir.X, rayToSetShadingColor.Dir.Y, rayToSetShadingColor.Dir.Z));

                    var ball = new Solid3d();
                    ball.CreateSphere(solidAngleRadius);
                    ball.TransformBy(Matrix3d.Displacement(point));

                    ball.Color = AcadColor.FromRgb(dotColor.R, dotColor.G, dotColor.B);
                    ball.Layer = layer;
                    acBlkTblRec.AppendEntity(ball);
                    acTrans.AddNewlyCreatedDBObject(ball, true);
                    ball.Dispose();
                };

                // Hour labels use the same ray test as the dots, so a label only appears where its
                // dot can; the text normal is the ray direction, so the text lies across the ray
                // facing the view point.
                Action<SunDot, Color, string, LightVector, LightVector, Vector3d> AddSunDotHourText = (dot, color, content, surfaceNormal, viewPoint, acadVpVector) =>
                {
                    var rayToSetShadingColor = LightRay.CreateRay(viewPoint - shiftcoordL, Rad270 - dot.Ha, dot.Va);
                    if (rayToSetShadingColor.Dir.Dot(surfaceNormal) < 0) return;
                    rayToSetShadingColor.Dir *= radius;

                    //move one cm in z-direction so that the text is not obstructed by window boundary lines
                    var point = acadVpVector.Add(new Vector3d(rayToSetShadingColor.Dir.X, rayToSetShadingColor.Dir.Y, rayToSetShadingColor.Dir.Z - .01));
                    var text = new MText
                    {
                        Location = new Point3d(point.X, point.Y, point.Z),
                        Normal = new Vector3d(rayToSetShadingColor.Dir.X, rayToSetShadingColor.Dir.Y, rayToSetShadingColor.Dir.Z),
                        Rotation = 0,
                        TextHeight = 0.02,
                        Color = AcadColor.FromColor(color),
                        Contents = content,
                        Layer = layer
                    };
                    acBlkTblRec.AppendEntity(text);
                    acTrans.AddNewlyCreatedDBObject(text, true);
                };

                // Rings and ticks use the shared direction-info color and the output layer.
                Action<Point, double> DrawCircle = (center, circleRadius) =>
                {
                    var circle = new Circle();
                    circle.SetDatabaseDefaults();
                    circle.Center = center;
                    circle.Radius = circleRadius;
                    circle.Layer = layer;
                    circle.Color = AcadColor.FromColor(directionInfoColor);
                    acBlkTblRec.AppendEntity(circle);
                    acTrans.AddNewlyCreatedDBObject(circle, true);
                };
                // Compass letters sit offset units from the centre along Y for N and S and along X
                // for E and W, with no scale point so they keep their 0.05 height.
                Action<Point, double> DrawNorthSouthEastWestLabels = (center, offset) =>
                {
                    AddLegendText("N", directionInfoColor, new Point(center.X, center.Y + offset, center.Z), null);
                    AddLegendText("S", directionInfoColor, new Point(center.X, center.Y - offset, center.Z), null);
                    AddLegendText("E", directionInfoColor, new Point(center.X + offset, center.Y, center.Z), null);
                    AddLegendText("W", directionInfoColor, new Point(center.X - offset, center.Y, center.Z), null);
                };

                // DrawLine draws the segment from start to end units along vector from center;
                // here it draws the compass ticks.
                Action<Point, Vector, double, double> DrawLine = (center, vector, start, end) =>
                {
                    Point3D pts = new Point3D(center.X, center.Y, center.Z);
                    pts.Extent(vector, start);
                    Point3D pte = new Point3D(center.X, center.Y, center.Z);
                    pte.Extent(vector, end);

                    Line ln = new Line();
                    ln.StartPoint = new Point3d(pts.X, pts.Y, pts.Z);
                    ln.EndPoint = new Point3d(pte.X, pte.Y, pte.Z);
                    ln.Layer = layer;
                    ln.Color = AcadColor.FromColor(directionInfoColor);
                    acBlkTblRec.AppendEntity(ln);
                    acTrans.AddNewlyCreatedDBObject(ln, true);
                };

                // The compass is centred on the first entry the dictionary enumerates; with radius
                // 1 it draws rings of radius 1.1 and 1.2, ticks between them on the four axes and
                // letters at 1.3.
                var lightPoint1 = new Point3d(directions.First().Value.X, directions.First().Value.Y, directions.First().Value.Z);
                DrawCircle(lightPoint1, radius + .1);
                DrawCircle(lightPoint1, radius + .2);
                DrawNorthSouthEastWestLabels(lightPoint1, radius + .3);
                DrawLine(lightPoint1, new Vector(0, 1, 0), radius + .1, radius + .2);
                DrawLine(lightPoint1, new Vector(0, -1, 0), radius + .1, radius + .2);
                DrawLine(lightPoint1, new Vector(1, 0, 0), radius + .1, radius + .2);
                DrawLine(lightPoint1, new Vector(-1, 0, 0), radius + .1, radius + .2);


                // Despite its name, firstRun becomes true after the first pass and keeps the
                // legend from being drawn again on later passes.
                var firstRun = false;

                foreach (var item in directions)
                {
                    modelLightVectorTolight = item.Key;
                    modelLightForCalc = item.Value;

                    // Fake sky dome 

                    var stepSize = Helper.ToRadian(degreeStep);
                    // stepSize and rowSize are the same step, so dome cells are square in angle;
                    // fullRotation and quarterRotation are 2π and π/2, bounding azimuth to a full
                    // turn and altitude to horizon-to-zenith.
                    var rowSize = Helper.ToRadian(degreeStep);
                    var fullRotation = 6.283185307188586;
                    var quarterRotation = 1.5707963268038965;


                    var pt3DCollection = new Point3dCollection();

                    //computing sun direction vector
                    var surfaceNormal = new LightVector(modelLightVectorTolight.X, modelLightVectorTolight.Y, modelLightVectorTolight.Z);
                    // The facing vector is normalised so the sign of each dot product below shows
                    // which side of the surface a ray is on.
                    surfaceNormal.Normalize();

                    var lightPoint = modelLightForCalc.ToLightVector();
                    var acadVpVector = new Vector3d(modelLightForCalc.X, modelLightForCalc.Y, modelLightForCalc.Z);

                    // angle2D is the facing vector's plan angle; it decides which half of the sun
                    // dots is kept and the relative azimuth handed to the sky illuminance.
                    var angle2D = modelLightVectorTolight.Angle2D;

                    if (showSkyDome)
                    {
                        // Each dome cell spans one step in azimuth and one in altitude; with the
                        // default 3 degrees that is roughly 120 columns by 30 rows, less the cells
                        // facing away.
                        for (var i = stepSize; i < fullRotation; i = i + stepSize)
                        {
                            for (var j = rowSize; j < quarterRotation; j = j + rowSize)
                            {
                                // The traced ray goes through the cell centre, half a step back
                                // from i and j, while the face corners below are computed from the
                                // cell's lower bounds.
                                var cellAzimuth = i - stepSize / 2;
                                var cellAltitude = j - rowSize / 2;

                                var rayTosetShadingColor = LightRay.CreateRay(lightPoint - shiftcoordL, cellAzimuth, cellAltitude);
                                // Cells whose centre ray points behind the surface are skipped, so
                                // the dome only covers the side the surface faces.
                                if (rayTosetShadingColor.Dir.Dot(surfaceNormal) < 0) continue;

                                pt3DCollection = CalcSolidAngleSubtendedAreaVertex(radius, j - rowSize, i - stepSize, rowSize, stepSize, acadVpVector);//TopLeft, TopRight, BottomLeft, BottomRight

                                var face3D = new Autodesk.AutoCAD.DatabaseServices.Face(pt3DCollection[0], pt3DCollection[1], pt3DCollection[2],
                                   pt3DCollection[3], true, true, true, true);
                                acBlkTblRec.AppendEntity(face3D);
                                acTrans.AddNewlyCreatedDBObject(face3D, true);

                                // The ray is traced against the loaded scene; a miss means open
                                // sky and paints the cell sky blue, a hit paints it with the Phong
                                // shade of the blocking surface.
                                ISect iSect = calculation.Raytracer.Scene.Trace(rayTosetShadingColor, false, false, false, true);


                                if (ISect.IsNull(iSect))
                                {
                                    face3D.Color = AcadColor.FromColor(System.Drawing.Color.SkyBlue);
                                }
                                else
                                {
                                    LightVector colors = calculation.Raytracer.GetPhongShading(iSect);
                                    face3D.Color = AcadColor.FromColor(System.Drawing.Color.FromArgb(Helper.ColorDoubleToInt(255, colors.X, colors.Y, colors.Z)));
                                }
                                face3D.Layer = layer;
                            }
                        }



                    }
                    // The dot size comes from the sun's angular size: ratio is the disc area over
                    // distance squared, so yellowDotsize2 equals radius times sunRadius over
                    // earthDistance, about 0.00465 for radius 1, and hour dots are 1.5 times that,
                    // about 0.00698.
                    var sunRadius = 6.957e8;
                    var earthDistance = 1.496e+11;
                    var ratio = Math.PI * sunRadius * sunRadius / (earthDistance * earthDistance);
                    var yellowDotsize2 = Math.Sqrt(radius * radius * ratio / Math.PI);
                    var yellowDotsize1 = yellowDotsize2 * 1.5;

                    // The two bounds lie a quarter turn either side of the shifted facing angle
                    // and go through Helper.Normalize; GetSunpathDots uses them to pick this
                    // pass's dots.
                    var shiftedHa = Helper.ShiftZeroAndNormalize(angle2D, 3 * Math.PI / 2, 2 * Math.PI);
                    var firstHarlophAngle = shiftedHa - (Math.PI * 0.5);
                    var secondHarlophAngle = shiftedHa + (Math.PI * 0.5);

                    firstHarlophAngle = Helper.Normalize(firstHarlophAngle, 2 * Math.PI);
                    secondHarlophAngle = Helper.Normalize(secondHarlophAngle, 2 * Math.PI);

                    var filteredSunpathDots = new List<SunDot>();
                    filteredSunpathDots.AddRange(sunLoc.GetSunpathDots(sunpathDots, firstHarlophAngle, secondHarlophAngle));

                    // Sky illuminance is cached and then picked for this facing direction before
                    // the Brirolia coordinates of each dot are set on it.
                    myCalc.CacheSkyIllums(calcType);

                    // The cached entry is chosen by calculation type, sky distribution and the
                    // facing vector, so each pass uses the illuminance for its own direction.
                    calculation.Raytracer.SkyIllum = myCalc.skyIllums[SkyIlluminanceFactory.GetByCalcType(calcType, calculation.SkyDistribution, modelLightVectorTolight)];

                    foreach (var dot in filteredSunpathDots)
                    {
                        //no sun below 0, so no dots, either!
                        if (dot.Va < 0) continue;
                        // printhour starts as Ha shifted by three quarters of a turn; it is an
                        // angle, not the clock hour, which the labels read from dot.Hour.
                        var printhour = Helper.ShiftZeroAndNormalize(dot.Ha, (3 * Math.PI) / 2, 2 * Math.PI);

                        // The dot's azimuth is taken relative to the facing direction, so the
                        // Brirolia X value is measured from the window's own axis.
                        printhour = angle2D - printhour;

                        calculation.Raytracer.SkyIllum.CalcBriroliaX(printhour);
                        calculation.Raytracer.SkyIllum.CalcBriroliaY(dot.Va);

                        // Dots on the hour are drawn larger, in yellow in default mode or in the
                        // month color otherwise, and get an hour label; half-hour dots are black
                        // and all others yellow-green, both at the smaller size.
                        if (dot.Min == 0) // the whole hour point
                        {
                            Color dotColor = Color.Yellow;
                            // In default mode every whole-hour dot is labelled, so each hour is
                            // written once for each day loaded.
                            if (ProjectDetails.Instance.DefaultSunpathDates)
                            {
                                //write hour
                                AddSunDotHourText(dot, Color.Yellow,
                                    string.Format("{0}:00", dot.Hour),
                                    surfaceNormal, lightPoint, acadVpVector);
                            }
                            else
                            {
                                //get the unique color by dots sunpath month
                                dotColor = sunLoc.GetSunpathColor(dot.SolarTime);

                                //only write hour once for each different color range
                                if (!yellowDots.Contains(dot.Hour))
                                {
                                    //write hour
                                    AddSunDotHourText(dot, Color.Yellow,
                                        string.Format("{0}:00", dot.Hour),
                                        surfaceNormal, lightPoint, acadVpVector);
                                    yellowDots.Add(dot.Hour);
                                }
                            }

                            //draw dot
                            DrawDot(dot, dotColor, yellowDotsize1, surfaceNormal, lightPoint, acadVpVector);
                        }
                        else if (dot.Min == 30) //the half hour point
                        {
                            //draw dot
                            DrawDot(dot, Color.Black, yellowDotsize2, surfaceNormal, lightPoint, acadVpVector);
                        }
                        else
                        {
                            //draw dot
                            DrawDot(dot, Color.YellowGreen, yellowDotsize2, surfaceNormal, lightPoint, acadVpVector);
                        }
                    }


                    if (!firstRun)
                    {
                        int count = 0;
                        foreach (var legendColor in sunpathColors)
                        {
                            // Legend rows start at the view point and step 0.07 upward; scaling by
                            // radius about that same point makes the step 0.07 times radius, so
                            // radius 2 puts rows at 0, 0.14 and 0.28 with text 0.1 high.
                            Point3d directionInfoLocation = new Point3d(lightPoint.X, lightPoint.Y + (0.07 * count), lightPoint.Z);
                            // The \P appended to each entry is an MText paragraph break.
                            AddLegendText(legendColor.Key + "\\P", legendColor.Value, directionInfoLocation, modelLightForCalc);
                            count++;
                        }

                        firstRun = true;
                    }
                }
                //Draw sun position end...
                conn.CommitTransaction();
            }
            catch (System.Exception exception)
            {
                // Any failure, including the empty-dot exception, is only written to the editor,
                // and the commit above is skipped.
                acCurEd.WriteMessage(exception.Message);
            }
            finally
            {
                // conn is disposed whether the command completed, returned early or failed, with
                // false passed as its argument.
                conn?.Dispose(false);
            }
        }

        #endregion
    }
}
