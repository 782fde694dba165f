/*
 * Calculates sky components for every window of each room in parallel, on top of RaySCCalc, and
 * saves a diagram image for each trace. CalcRooms swaps in the configured entity type to ignore
 * for intersection tests. It then prepares the helper and the cached sky illuminances, and gives
 * each worker thread its own raycaster. CalcADF(win, raycaster) picks the window's sky
 * illuminance, decides which viewpoints to trace and which SkyComponents slots receive them. The
 * private overload traces the existing and proposed groups for one viewpoint, then builds, merges
 * and saves the image.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Threading.Tasks;
using BridaNex;
using static BridaNex.Helper;
using Settings = DrasaVan.BusinessLayer.Settings;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;

namespace DravoVan.BusinessLayer.Calculation
{
    class RayADFCalc : RaySCCalc
    {
        public RayADFCalc(int width, int height) : base(width, height) { }

        public override int CalcRooms(List<Room> rooms, List<GROUPS> renderGroups)
        {
            if (rooms.HasNoElement())
                return -1;
            // EntityTypeToBeIgnored is static, so the configured value holds for the whole run and
            // the old one is restored in the finally block even when setup or the loop throws.
            int oldValue = AccelarateIntersect.EntityTypeToBeIgnored;
            AccelarateIntersect.EntityTypeToBeIgnored = Settings.Settings.Instance.ConfigSection.Calculation.EntityTypeToIgnore;
            try
            {
                Initialize(renderGroups);
                // Sky illuminances are cached once here; CalcADF only looks them up by key, so
                // this must run before the loop.
                calcHelper.CacheSkyIllums(CalcType);

                // entityIndex numbers rooms as they finish; Interlocked.Increment below gives each
                // room a distinct number, though the printed order follows completion, not list
                // order.
                CalculationBll.entityIndex = 0;
                int count = rooms.Count;
                Console.WriteLine("{0} Rooms...", count);
                var result = Parallel.For(0, count, Helper.ParallelismOptions,
                       () => { return new RayBriroliaRender(null, Width, Height, true) { BackgroundData = Raytracer.BackgroundData }; },
                       (i, loopState, raycaster) =>
                       {
                           // On abort the remaining iterations return their raycaster untouched;
                           // the loop still runs to its end and CalcRooms returns -1.
                           if (Abort) return raycaster;
                           Room room = rooms[i];
                           try
                           {
                               // All windows of one room are traced in sequence on the same worker
                               // and raycaster.
                               foreach (var win in room.Windows)
                               {
                                   CalcADF(win, raycaster);
                               }
                               Console.WriteLine("{0}.{1}", System.Threading.Interlocked.Increment(ref CalculationBll.entityIndex), room.UniqueId);
                           }
                           catch (Exception ex)
                           {
                               Console.WriteLine("{0}: {1}\n", room.UniqueId, ex.Message);
                               Helper.Logger.Log(ex, room.UniqueId);
                               // EntityErrorList is shared by the workers, hence the lock; the
                               // failing room is logged and the other rooms carry on.
                               lock (EntityErrorList) { EntityErrorList.Add(room); }
                           }
                           return raycaster;
                       },
                           (raycast) =>
                           {
                           });
            }
            finally
            {
                AccelarateIntersect.EntityTypeToBeIgnored = oldValue;
            }
            return -1;
        }

        void CalcADF(Window win, BriroliaRender raycaster)
        {
            // The sky illuminance is chosen from the window's normal as it is before the
            // roof-light rotation below.
            raycaster.SkyIllum = calcHelper.skyIllums[SkyIlluminanceFactory.GetByCalcType(CalcType, SkyDistribution, win.Face.Normal)];
            string[] diagramNames = win.GetBriroliaImageNames(CalcType);
            double exPercent = -1, prPercent = -1;

            // A roof light is traced twice, once facing +Y and once facing -Y. The two halves are
            // summed into components 6 and 7 (only the groups calculated, as RaySCCalc adds them),
            // and the original normal is restored afterwards.
            if (win.IsRoofLight)
            {
                Vector w = win.Face.Normal;
                win.Face.Normal = new Vector(0, 1, 0);
                CalcADF(win, win.CalcPoint, raycaster, diagramNames[0], calcHelper.strCalcType, ref win.SkyComponents[6], ref win.SkyComponents[7]);
                win.Face.Normal = new Vector(0, -1, 0);
                CalcADF(win, win.CalcPoint, raycaster, diagramNames[1], calcHelper.strCalcType, ref exPercent, ref prPercent);
                win.SkyComponents[6] += (calcHelper.hasEx ? exPercent : 0);
                win.SkyComponents[7] += (calcHelper.hasPr ? prPercent : 0);
                win.Face.Normal = w;
            }
            else
            {
                // A window with lower and upper centres writes the lower trace to components 4 and
                // 5 with the first diagram name, and the upper one to 6 and 7 with the second;
                // either half may be absent.
                if (win.BelowCenter != null || win.UpperCenter != null)
                {
                    if (win.BelowCenter != null)
                        CalcADF(win, win.BelowCenter, raycaster, diagramNames[0], calcHelper.strCalcType, ref win.SkyComponents[4], ref win.SkyComponents[5]);
                    if (win.UpperCenter != null)
                        CalcADF(win, win.UpperCenter, raycaster, diagramNames[1], calcHelper.strCalcType, ref win.SkyComponents[6], ref win.SkyComponents[7]);
                }
                else
                {
                    // Otherwise a single trace at CalcPoint fills components 6 and 7 with the
                    // first diagram name.
                    CalcADF(win, win.CalcPoint, raycaster, diagramNames[0], calcHelper.strCalcType, ref win.SkyComponents[6], ref win.SkyComponents[7]);
                }
            }
        }

        private void CalcADF(Window win, Point3D viewpoint, BriroliaRender raycaster, string diagramName, string calcType, ref double exPercent, ref double prPercent)
        {
            System.Drawing.Bitmap exBitmap = null, prBitmap = null, bitmap = null;
            // CalcPoint is overwritten with the viewpoint, so after a window with two centres it
            // is left at the last centre traced.
            win.CalcPoint = viewpoint;
            // Results go straight into the ref slots; a group not calculated leaves its slot as it
            // was.
            if (calcHelper.hasEx)
            {
                exPercent = CalcWindow(win, GROUPS.EXISTING, raycaster);
                // Each image is taken right after its own trace, from the raycaster's data for
                // that trace; sloped faces get no image.
                if (calcHelper.WithImage && !win.Face.IsSlope())
                    exBitmap = calcHelper.imageHelper.CreateImage(raycaster.Data, raycaster.BackgroundData, raycaster.Backcolor, false, PixelFormat.Format32bppArgb, calcHelper.hasEx && calcHelper.hasPr);
            }
            if (calcHelper.hasPr)
            {
                prPercent = CalcWindow(win, GROUPS.PROPOSED, raycaster);
                if (calcHelper.WithImage && !win.Face.IsSlope())
                    prBitmap = calcHelper.imageHelper.CreateImage(raycaster.Data, raycaster.BackgroundData, raycaster.Backcolor, false, PixelFormat.Format32bppArgb, false);
            }

            // With both groups, the proposed image is merged with the existing one at the
            // configured transparency; with one group, that group's image is used alone.
            if (calcHelper.WithImage && !win.Face.IsSlope())
            {
                if (calcHelper.hasEx && calcHelper.hasPr)
                    bitmap = calcHelper.imageHelper.Merge(prBitmap, exBitmap, calcHelper.imageTransparency);
                else if (!calcHelper.hasEx)
                    bitmap = prBitmap;
                else if (!calcHelper.hasPr)
                    bitmap = exBitmap;

                // Droop lines and background are drawn before saving; the label is ADF HSC for a
                // horizontal overcast diagram and ADF VSC otherwise.
                bitmap = calcHelper.DrawDrooplinesAndMergeBackground(bitmap, raycaster.SkyIllum.DiagramType);
                // A roof light's normal is turned level while it is traced; its horizontal diagram tells it apart.
                calcHelper.SaveDiagramImage(bitmap, ModelName, win.UniqueId, diagramName, exPercent, prPercent, raycaster.SkyIllum.DiagramType == Diagram_Type.HORIZONTAL_OVERCAST ? "ADF HSC" : "ADF VSC", true);
            }
        }
    }
}
