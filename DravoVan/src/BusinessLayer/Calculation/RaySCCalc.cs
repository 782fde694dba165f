/*
 * Computes sky component values by ray casting against an existing scene, a proposed scene, or
 * both, for mesh quads, mesh vertices, single points and windows. Quads and vertices each hold
 * three results: existing, proposed and their ratio, with -1 left in any slot whose scene is not
 * calculated. CalcPoint switches the raycaster's scene, moves the start point off the surface and
 * delegates to CalcDirectSkyComponent. CalcWindows runs windows in parallel with one raycaster per
 * worker, and CalcWindow writes each window's pair of values at resindex and can save a diagram
 * image.
 */
using BridaNex;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Threading.Tasks;
using static BridaNex.Helper;
using CalculationBll = DrasaVan.BusinessLayer.Calculation.CalculationBll;
using Settings = DrasaVan.BusinessLayer.Settings.Settings;

namespace DravoVan.BusinessLayer.Calculation
{
    internal class RaySCCalc : RayBriroliaCalc
    {
        //A value to keep track of the current index of the skycomponents results array
        // normal windows use the first two indexes, all other calculations use the last two
        private int resindex;

        public RaySCCalc(int width, int height) : base(width, height) { }


        protected override void CalcQuad(Quad q, BriroliaRender raycaster)
        {
            //Three results: existing, proposed and their ratio
            q.Results = new[] { -1.0, -1.0, -1.0 };

            if (calcHelper.hasEx)
            {
                q.Results[0] = CalcPoint(q.Face.Centre, q.Face.Normal.ToLightVector(),
                    Helper.GROUPS.EXISTING, raycaster: raycaster);
            }
            
            if (calcHelper.hasPr)
            {
                q.Results[1] = CalcPoint(q.Face.Centre, q.Face.Normal.ToLightVector(),
                    GROUPS.PROPOSED, raycaster: raycaster);
            }
            if (calcHelper.hasEx && calcHelper.hasPr)
            {
                // Results[1] (proposed) is passed first and Results[0] (existing) second.
                var ratio = Helper.Ratio(q.Results[1], q.Results[0], 2);
                // A ratio that comes back infinite or NaN is stored as 1 rather than kept.
                if (double.IsInfinity(ratio) || double.IsNaN(ratio)) ratio = 1;
                q.Results[2] = ratio;
            }
            
        }


        protected override void CalcMeshVertices(Vertex v, BriroliaRender raycaster)
        {
            v.Results = new[] { -1.0, -1.0, -1.0 };
            if (calcHelper.hasEx)
            {
                v.Results[0] = CalcPoint(v.Point, v.Normal, GROUPS.EXISTING, raycaster: raycaster);
            }
            if (calcHelper.hasPr)
            {
                v.Results[1] = CalcPoint(v.Point, v.Normal, GROUPS.PROPOSED, raycaster: raycaster);
            }
            if (calcHelper.hasEx && calcHelper.hasPr)
            {
                var ratio = Helper.Ratio(v.Results[1], v.Results[0], 2);
                if (double.IsInfinity(ratio) || double.IsNaN(ratio)) ratio = 1;
                v.Results[2] = ratio;
            }
        }

        public override double CalcPoint(Point3D position, LightVector direction, GROUPS gr, Random rand = null, BriroliaRender raycaster = null)
        {
            // The scene is set on the caller's raycaster on every call, so one raycaster must not
            // run an existing and a proposed point at the same time.
            raycaster.Scene = gr == Helper.GROUPS.EXISTING ? CalculationBll.ExistingScene : CalculationBll.ProposedScene;

            //Adjust SCP to make sure it starts off an actual face.
            var scp = position.ToLightVector();
            scp = AdjustViewPointForBackFaces(scp.Extent(direction, 0.001), direction, 0.1, raycaster.Scene);

            // calcHelper.skydiv is passed for both division arguments.
            return CalcDirectSkyComponent(scp, direction, raycaster, calcHelper.skydiv, calcHelper.skydiv);
        }

        public override int CalcWindows(List<Window> wins, List<GROUPS> renderGroups) 
        {
            // An empty window list returns at once; the normal path also ends with -1.
            if (wins.HasNoElement()) return -1;

            //Make sure this is reset after the calculation
            int originalIgnoredGeos = AccelarateIntersect.EntityTypeToBeIgnored;
            AccelarateIntersect.EntityTypeToBeIgnored = Settings.Instance.ConfigSection.Calculation.EntityTypeToIgnore;
            try
            {
                // Initialize runs before the sky illuminances are cached and before any window is
                // traced.
                Initialize(renderGroups);

                calcHelper.CacheSkyIllums(CalcType);

                // VSC writes to SkyComponents[0] and [1]; every other calculation type
                // writes to [2] and [3].
                resindex = (CalcType == CalculationType.VSC) ? 0 : 2;

                // Reset so the progress numbers printed below start at 1 for this run.
                CalculationBll.entityIndex = 0;

                var windowsCount = wins.Count;
                Console.WriteLine("{0} Windows...", windowsCount);

                // Each worker thread gets its own raycaster of Width by Height that shares
                // Raytracer.BackgroundData, so traces never share scene or pixel data; the final
                // delegate does nothing with it.
                Parallel.For(0, windowsCount, ParallelismOptions, () => new RayBriroliaRender(null, Width, Height, true)
                { BackgroundData = Raytracer.BackgroundData }, (i, loopState, raycaster) =>
                {
                    var win = wins[i];
                    try
                    {
                        // Stop only prevents new iterations from starting; the window already in
                        // hand is still calculated.
                        if (Abort)
                            loopState.Stop();

                        // The sky illuminance is chosen per window from the calculation type, sky
                        // distribution and the window's own face normal.
                        raycaster.SkyIllum = calcHelper.skyIllums[DrasaVan.BusinessLayer.DiagramType.SkyIlluminanceFactory.GetByCalcType(CalcType, SkyDistribution, win.Face.Normal)];

                        var names = win.GetBriroliaImageNames(CalcType);
                        // A rooflight is traced twice, once with the normal pointing each way, and
                        // the two results are summed; for example, 3.2 from the first pass plus
                        // 1.5 from the second stores 4.7.
                        if (win.IsRoofLight)
                        {
                            //record original normal so we can revert back to it
                            var n = win.Face.Normal;

                            var exsc = 0.0;
                            var prsc = 0.0;

                            //Downward Picture
                            win.Face.Normal = new Vector(0, 1, 0);
                            CalcWindow(win, names[0], CalculationType.ROOFLIGHT.ToString(), raycaster);
                            // The first pass values are saved because the second CalcWindow writes
                            // over the same two slots.
                            exsc = win.SkyComponents[resindex];
                            prsc = win.SkyComponents[resindex + 1];

                            //Upward Picture
                            win.Face.Normal = new Vector(0, -1, 0);
                            CalcWindow(win, names[1], CalculationType.ROOFLIGHT.ToString(), raycaster);
                            // Only a group that was calculated is summed, since the slot of an
                            // uncalculated group is never written by CalcWindow.
                            win.SkyComponents[resindex] += (calcHelper.hasEx ? exsc : 0);
                            win.SkyComponents[resindex + 1] += (calcHelper.hasPr ? prsc : 0);

                            //assign the original value back to win normal
                            win.Face.Normal = n;
                        }
                        else
                        {
                            CalcWindow(win, names[0], CalculationType.NORMALWINDOW.ToString(), raycaster);
                        }

                        // Interlocked keeps the shared counter correct across threads.
                        Console.WriteLine("{0}.{1}", Interlocked.Increment(ref CalculationBll.entityIndex), win.UniqueId);
                    }
                    catch (Exception ex)
                    {
                        // A failing window is logged and queued in EntityErrorList under a lock
                        // because the list is shared by all workers; the other windows carry on.
                        Console.WriteLine("{0}: {1}\n", win.UniqueId, ex.Message);
                        Logger.Log(ex, win.UniqueId);
                        lock (EntityErrorList) { EntityErrorList.Add(win); }
                    }
                    return raycaster;
                }, (raycast) => { });
            }
            finally
            {
                //Make sure this is reset after the calculation
                AccelarateIntersect.EntityTypeToBeIgnored = originalIgnoredGeos;
            }

            return -1;
        }

        /// <summary>
        /// Traces each calculated group with the base CalcWindow overload and, when images are
        /// wanted, builds the image from raycaster.Data right after that group's trace, before the
        /// next trace replaces it.
        /// </summary>
        private void CalcWindow(Window win, string diagramName, string diagramType, BriroliaRender raycaster) 
        {
            Bitmap existingImage = null;
            Bitmap proposedImage = null;
            Bitmap finalImage = null;

            if (calcHelper.hasEx)
            {
                win.SkyComponents[resindex] = CalcWindow(win, GROUPS.EXISTING, raycaster);
                // Sloped faces get sky component values but never an image.
                if (calcHelper.WithImage && !win.Face.IsSlope())
                    existingImage = calcHelper.imageHelper.CreateImage(raycaster.Data, raycaster.BackgroundData, raycaster.Backcolor, false, PixelFormat.Format32bppArgb, (calcHelper.hasEx && calcHelper.hasPr), true);
            }
            if (calcHelper.hasPr)
            {
                win.SkyComponents[resindex + 1] = CalcWindow(win, GROUPS.PROPOSED, raycaster);
                if (calcHelper.WithImage && !win.Face.IsSlope())
                    proposedImage = calcHelper.imageHelper.CreateImage(raycaster.Data, raycaster.BackgroundData, raycaster.Backcolor, false, PixelFormat.Format32bppArgb, false, true);
            }
            if (calcHelper.WithImage && !win.Face.IsSlope())
            {
                if (calcHelper.hasEx && calcHelper.hasPr)
                {
                    // With both groups present, the proposed image is merged over the existing one
                    // using the configured transparency.
                    finalImage = calcHelper.imageHelper.Merge(proposedImage, existingImage, calcHelper.imageTransparency);
                }
                else if (!calcHelper.hasEx)
                {
                    finalImage = proposedImage;
                }
                else if (!calcHelper.hasPr)
                {
                    finalImage = existingImage;
                }

                // The diagram type comes from the sky illuminance chosen for this window in
                // CalcWindows.
                finalImage = calcHelper.DrawDrooplinesAndMergeBackground(finalImage, raycaster.SkyIllum.DiagramType);

                // The saved image result is kept on the window's Tag, labelled with both of its
                // sky component values.
                win.Tag = calcHelper.SaveDiagramImage(finalImage, ModelName,
                    win.UniqueId, diagramName,
                    win.SkyComponents[resindex], win.SkyComponents[resindex + 1],
                    diagramType, true);
            }
        }
    }
}
