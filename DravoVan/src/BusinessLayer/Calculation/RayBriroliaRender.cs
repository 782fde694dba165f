/*
 * Draws sky diagrams into an int pixel buffer of width by height, with pixel positions mapped to
 * horizontal and vertical view angles by SkyIllum, and turns them into sky shares. CreateRay maps
 * a pixel to a ray from the view point; RenderBriroliaParallel fills the whole image while
 * RenderBriroliaSpot and CalcContourPoint fill only an angle box, each walking columns in
 * parallel. Without shading, a hit lets the rest of the hit triangle's span in that column be
 * filled at once instead of tracing each row. GetResult counts background and partly transparent
 * pixels, and RenderTriangleWithTransparency walks see-through layers for the whole-image and
 * direct-sky paths.
 */
using System;
using System.Drawing;
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;
using DrasaVan.DataAccessLayer.Framework.Materials;

namespace DravoVan.BusinessLayer.Calculation
{
    /// <summary>
    /// SkyIllum must be set before any render or GetResult, since every pixel mapping and the final
    /// scaling read it.
    /// </summary>
    public class RayBriroliaRender : BriroliaRender
    {
        private LightVector one = LightVector.One;

        public RayBriroliaRender(AccelarateIntersect scene, int width, int height, bool initData = true)
        {
            this.Scene = scene;
            this.Width = width;
            this.Height = height;
            // Pixel (x, y) lives at index x + y * Width throughout this class.
            this.Data = new int[width * height];
            // Taken from powerSpecular as it stands at construction; with powerSpecular 8 this is
            // 16 / (8π), about 0.637.
            normafact = (powerSpecular + 8) / (8 * Math.PI);

            // Read from settings once per renderer and passed to each Trace call.
            RenderBackface = Settings.Instance.ConfigSection.Calculation.RenderBackface;
        }

        /// <summary>
        /// Adds 1 per background pixel and, with withTransparency, 1 - alpha/255 for any other
        /// pixel with alpha strictly between 0 and 255; opaque and alpha-0 pixels add nothing.
        /// Example on 100 by 100 with MaxFactor 1: 2500 background plus 1000 pixels of alpha 128
        /// give (2500 + 1000 × 0.498) / 10000, about 0.30.
        /// </summary>
        public override double GetResult(int[] data, int backgroundColor, bool withTransparency = false)
        {
            double blankPxls = 0.0;
            object lockObj = new object();
            // Each partition keeps its own subtotal, merged into blankPxls under lockObj once when
            // the partition finishes.
            System.Threading.Tasks.Parallel.For<double>(0, data.Length, () => { return 0.0; },
                (i, loop, subtotal) => // method invoked by the loop on each iteration
                {
                    int dataValue = data[i];
                    if (dataValue == backgroundColor)
                    {
                        subtotal++;
                    }
                    else if (withTransparency)
                    {
                        // value with transparency
                        byte alpha = (byte)(dataValue >> 24);
                        // Alpha is the top byte of the ARGB int.
                        if (alpha > 0 && alpha < 255)
                        {
                            subtotal += 1.0 - (alpha / 255.0);
                        }
                    }

                    return subtotal;
                },
                (double finalResult) => // Method to be executed when each partition has completed.
                {
                    lock (lockObj) { blankPxls += finalResult; }
                }
            );

            // Divides by Width * Height rather than data.Length, so data is expected to be a
            // buffer of this renderer's size.
            return blankPxls / (Width * Height) * SkyIllum.MaxFactor;
        }

        /// <summary>
        /// Walks through consecutive delta-material surfaces with EntityType below -1, blending
        /// their colours, and leaves sect at the first other hit, at a layer letting nothing
        /// through, or at none.
        /// </summary>
        public override LightVector4 RenderTriangleWithTransparency(ref ISect sect)
        {
            // Starts all zero; each layer passed is blended into it with AlphaBlend.
            LightVector4 color = new LightVector4(0.0);
            double alpha;

            // A first hit (TraceFirst) may be a see-through layer farther along than an opaque one:
            // the walk starts from the nearest hit.
            if (!ISect.IsNull(sect) && (sect.Material.IsDelta()) && sect.Thing.EntityType < -1)
                sect = Scene.Trace(sect.Ray, false, false, false, RenderBackface, "-1");

            while (!ISect.IsNull(sect) && (sect.Material.IsDelta()) && sect.Thing.EntityType < -1)
            {
                LightVector minray; double minBsdfPdf, irradiance;
                // Gives the transmission factor, the onward direction minray and the irradiance
                // used for the let-through share.
                LightVector brdfFactor = sect.Material.SampleDeltaBrdf(sect, BSDFTypes.SPECULARTRANSMISSION,
                                                                       out minray, out minBsdfPdf, out irradiance);

                // Only layers with a specular transmission bit contribute their Phong shade;
                // others blend zero colour.
                LightVector prevColor = ((sect.Material.BSDFType & BSDFTypes.SPECULARTRANSMISSION) != 0) ?
                                        GetPhongShading(sect) : LightVector.Zero;

                // The share let through is weighted over the colour channels as the engines weigh
                // light everywhere (0.265 R + 0.670 G + 0.065 B), not read from green alone.
                alpha = (1 - ToScalarRadiation(brdfFactor.X, brdfFactor.Y, brdfFactor.Z, false) * irradiance);
                // A layer that lets nothing through (a tree of transmittance 0, a mirror, which only
                // reflects) ends the walk there: the caller takes it as the hit, as CalcContourPoint
                // stops at a dense tree.
                if (alpha >= 1 || sect.Material.BSDFType == BSDFTypes.SPECULARREFLECTION) break;
                ImageHelper.AlphaBlend(prevColor, alpha, ref color);
                // The ray restarts at the hit position along minray, offset by LightRay.Epsilon,
                // before tracing on to the next layer.
                sect.Ray.SetRay(sect.Position, minray, LightRay.Epsilon);
                sect = Scene.Trace(sect.Ray, false, false, false, RenderBackface, "-1");
            }

            return color;
        }

        /// <summary>
        /// Given a hit at row y of column x, finds the largest row reached by the hit triangle's
        /// cut with the plane built from the ray, fills rows y+1 up to it with intColor, and
        /// returns that row so the caller's y++ resumes just past it; with no cut point y comes
        /// back unchanged.
        /// </summary>
        private int RenderTriangleFast(ISect isect, int x, int y, int heightMax)
        {
            LightVector ve = isect.Ray.Start;
            LightVector[] shadowPoints = new LightVector[2];
            Plane p = Plane.CreatePlane(isect.Ray);
            int cnt = p.Intersect(isect.Thing as LightTriangle, ref shadowPoints);
            if (cnt > 0)
            {
                int tempYRow = y;
                for (int i = 0; i < cnt; i++)
                {
                    LightVector ver = shadowPoints[i];
                    LightVector lt = new LightVector(ver.X - ve.X, ver.Y - ve.Y, ver.Z - ve.Z);
                    // Altitude of the cut point seen from the ray start; points lower than the
                    // start are clamped to 0.
                    double va = Math.Atan2(ver.Z - ve.Z, Math.Sqrt(lt.X * lt.X + lt.Y * lt.Y));
                    if (va < 0)
                    {
                        va = 0;
                    }

                    int tempY = (int)SkyIllum.CalcBriroliaY(va);
                    if (tempY > tempYRow)
                    {
                        tempYRow = tempY;
                    }
                }

                // heightMax bounds the fill, while the returned row may still exceed it, which
                // then ends the caller's loop.
                y++;
                for (; y <= tempYRow && y < heightMax; y++)
                {
                    Data[x + y * Width] = intColor;
                }

                y = tempYRow;
            }

            return y;
        }

        /// <summary>
        /// Each column runs in parallel and writes only its own pixels, so threads never share an
        /// index; pixels left untouched keep whatever the caller cleared them to.
        /// </summary>
        public override void RenderBriroliaParallel(LightVector viewpoint, double viewdirAngle, string currentWinId)
        {
            // With shading, Trace receives the window id and every hit is Phong shaded; without
            // it, TraceFirst is used and hits are filled by span.
            bool shade = Settings.Instance.ConfigSection.Calculation.ShadingForRaycasting;
            System.Threading.Tasks.Parallel.For(0, Width, Helper.ParallelismOptions,
                                                (x) =>      // for each iteration with [x]
                                                {
                                                    for (int y = 0; y < Height; y++)
                                                    {
                                                        int ind = x + y * Width;

                                                        LightRay ray = CreateRay(viewpoint, viewdirAngle, x, y);
                                                        ISect sect = shade ? Scene.Trace(ray, false, false, false, RenderBackface, currentWinId) :
                                                                             Scene.TraceFirst(ray);
                                                        LightVector4 color = RenderTriangleWithTransparency(ref sect);
                                                        // The grid walk moves a start outside the group's box onto the box, and the
                                                        // walk through see-through layers starts the ray at the last layer; the fast
                                                        // fill measures altitudes from the ray start, the view point.
                                                        ray.Start = viewpoint;

                                                        if (!ISect.IsNull(sect))
                                                        {
                                                            if (shade)
                                                            {
                                                                // use shade by lightray
                                                                ImageHelper.AlphaBlend(GetPhongShading(sect), 1, ref color);
                                                                // A shaded hit is written fully opaque over the
                                                                // colour gathered from any see-through layers
                                                                // passed.
                                                                Data[ind] = Helper.ColorDoubleToInt(255, color.X, color.Y, color.Z, 242);
                                                            }
                                                            else
                                                            {
                                                                // use upper trianglestrip
                                                                Data[ind] = intColor;
                                                                // On the last row no span is left to fill, so the
                                                                // column ends.
                                                                if (y + 1 == Height)
                                                                {
                                                                    break;
                                                                }

                                                                // The returned row is where tracing resumes after
                                                                // the loop's y++.
                                                                y = RenderTriangleFast(sect, x, y, Height);
                                                            }
                                                        }
                                                        // A layer letting nearly all through rounds to alpha 0, which GetResult
                                                        // and the sun dots read as blocked: that pixel stays sky.
                                                        else if (Math.Round(color.W * 255) > 0 && color.W < 1)
                                                        {
                                                            // The see-through colour keeps its own W as alpha,
                                                            // which GetResult reads back as a partial sky share.
                                                            Data[ind] = Helper.ColorDoubleToInt(color.W, color.X, color.Y, color.Z, 242);
                                                        }
                                                    }
                                                });
        }
        
        /// <summary>
        /// Renders only the pixel box given by havaBB, widened by up to two pixels on each side
        /// within the image; eX and heightMax are exclusive, and a miss writes Backcolor, so every
        /// pixel inside the box is written.
        /// </summary>
        public override void RenderBriroliaSpot(LightVector viewpoint, double viewdirAngle, double[] havaBB, string winId, System.Collections.Generic.HashSet<string> winIds)
        {
            bool shade = Settings.Instance.ConfigSection.Calculation.ShadingForRaycasting;
            int sX = (int)SkyIllum.CalcBriroliaX(havaBB[0]);
            int eX = (int)SkyIllum.CalcBriroliaX(havaBB[1]);
            // Example: a box mapping to columns 10 to 40 and rows 5 to 30 becomes loops over x 8
            // to 41 and y 3 to 31.
            int heightMin = (int)SkyIllum.CalcBriroliaY(havaBB[2]);
            int heightMax = (int)SkyIllum.CalcBriroliaY(havaBB[3]);
            
            for (int i = 0; i < 2; i++)
            {
                if (eX < Width - 1)
                {
                    eX++;
                }

                if (sX > 0)
                {
                    sX--;
                }

                if (heightMax < Height - 1)
                {
                    heightMax++;
                }

                if (heightMin > 0)
                {
                    heightMin--;
                }
            }

            System.Threading.Tasks.Parallel.For(sX, eX, // Each iteration
                                                (x) =>
                                                {
                                                    for (int y = heightMin; y < heightMax; y++)
                                                    {
                                                        LightRay ray = CreateRay(viewpoint, viewdirAngle, x, y);

                                                        // The shaded path traces without the window ids; the
                                                        // unshaded path hands winId and winIds to
                                                        // TraceFirst.
                                                        ISect sect = shade ? Scene.Trace(ray, false, false, false, RenderBackface, "-1") :
                                                                             Scene.TraceFirst(ray, ray.Start, winId, winIds);

                                                        if (!ISect.IsNull(sect))
                                                        {
                                                            if (shade)
                                                            {
                                                                var col = GetPhongShading(sect);
                                                                Data[x + y * Width] = Helper.ColorDoubleToInt(255, col.X, col.Y, col.Z, 242);
                                                            }
                                                            else
                                                            {
                                                                Data[x + y * Width] = intColor;
                                                                if (y + 1 == heightMax) // Already reach boundary
                                                                {
                                                                    break;
                                                                }

                                                                // As in the full render, the span filled below the
                                                                // hit is skipped by the returned row.
                                                                y = RenderTriangleFast(sect, x, y, heightMax);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            Data[x + y * Width] = Backcolor;
                                                        }
                                                    }
                                                });
        }

        /// <summary>
        /// Fills a 0/1 mask over the widened havaBB box, 1 where the sky is open and 0 where
        /// something blocks it, passing through trees that are nearly fully see-through; pixels
        /// outside the box are not written.
        /// </summary>
        public override void CalcContourPoint(LightVector viewpoint, double viewdirAngle, double[] havaBB, string winId, System.Collections.Generic.HashSet<string> winIds)
        {
            int sX = (int)SkyIllum.CalcBriroliaX(havaBB[0]);
            int eX = (int)SkyIllum.CalcBriroliaX(havaBB[1]);
            int heightMin = (int)SkyIllum.CalcBriroliaY(havaBB[2]);
            int heightMax = (int)SkyIllum.CalcBriroliaY(havaBB[3]);
            
            for (int i = 0; i < 2; i++)
            {
                if (eX < Width - 1)
                {
                    eX++;
                }

                if (sX > 0)
                {
                    sX--;
                }

                if (heightMax < Height - 1)
                {
                    heightMax++;
                }

                if (heightMin > 0)
                {
                    heightMin--;
                }
            }

            // Trees with transmittance of at least 1 - Entity.Tolerance are passed through; any
            // denser tree counts as a blocking hit.
            var treeTransmittanceThreshold = 1 - Entity.Tolerance;
            System.Threading.Tasks.Parallel.For(sX, eX, // Each iteration
                                                (x) =>
                                                {
                                                    for (int y = heightMin; y < heightMax; y++)
                                                    {
                                                        LightRay ray = CreateRay(viewpoint, viewdirAngle, x, y);
                                                        // The grid walk starts in a cell: a point outside the group's box is
                                                        // first moved onto it, as Trace and TraceFirst(ray) do.
                                                        Scene.SetRayStartWithinSceneBB(ray);

                                                        ISect sect = Scene.TraceFirst(ray, ray.Start, winId, winIds);

                                                        while (!ISect.IsNull(sect) && sect.Material is TransTree)
                                                        {
                                                            var tree = sect.Material as TransTree;
                                                            if (tree.Transmittance < treeTransmittanceThreshold)
                                                            {
                                                                break;
                                                            }

                                                            // The walk goes on from the tree's hit position
                                                            // along the original direction, offset by
                                                            // LightRay.Epsilon, with the same window exclusions.
                                                            LightRay newRay = new LightRay(sect.Position, ray.Dir, LightRay.Epsilon);
                                                            sect = Scene.TraceFirst(newRay, newRay.Start, winId, winIds);
                                                        }

                                                        if (!ISect.IsNull(sect))
                                                        {
                                                            Data[x + y * Width] = 0;
                                                            if (y + 1 == heightMax) // Already reach boundary
                                                            {
                                                                break;
                                                            }

                                                            // Same span fill as RenderTriangleFast, but it
                                                            // writes 0 and measures altitudes from viewpoint
                                                            // rather than from the ray start.
                                                            LightVector[] shadowPoints = new LightVector[2];
                                                            Plane p = Plane.CreatePlane(ray);
                                                            int cnt = p.Intersect(sect.Thing as LightTriangle, ref shadowPoints);
                                                            if (cnt > 0)
                                                            {
                                                                int tempYRow = y;
                                                                for (int i = 0; i < cnt; i++)
                                                                {
                                                                    LightVector ver = shadowPoints[i];
                                                                    LightVector lt = new LightVector(ver.X - viewpoint.X,
                                                                                                     ver.Y - viewpoint.Y,
                                                                                                     ver.Z - viewpoint.Z);
                                                                    double va = Math.Atan2(ver.Z - viewpoint.Z, Math.Sqrt(lt.X * lt.X + lt.Y * lt.Y));
                                                                    if (va < 0)
                                                                    {
                                                                        va = 0;
                                                                    }

                                                                    int tempY = (int)SkyIllum.CalcBriroliaY(va);
                                                                    if (tempY > tempYRow)
                                                                    {
                                                                        tempYRow = tempY;
                                                                    }
                                                                }

                                                                y++;
                                                                for (; y <= tempYRow && y < heightMax; y++)
                                                                {
                                                                    Data[x + y * Width] = 0;
                                                                }

                                                                y = tempYRow;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            Data[x + y * Width] = 1;
                                                        }
                                                    }
                                                });
        }

        /// <summary>
        /// SkyIllum gives the pixel's horizontal and vertical angles, the horizontal one is turned
        /// by viewdirAngle - π/2, and a point 5000 units away at those angles gives the unit
        /// direction. Example: viewdirAngle π/2 leaves ha unchanged, so ha 0 with va 0 points along
        /// +X, and va π/2 points straight up.
        /// </summary>
        public override LightRay CreateRay(LightVector vp, double viewdirAngle, int pixelX, int pixelY)
        {
            double dir = viewdirAngle - Math.PI / 2.0;

            double ha;
            double va;
            SkyIllum.CalcHaVa(pixelX, pixelY, out ha, out va);
            ha = ha + dir;
            var tmpVa = 5000.0 * Math.Sin(va);
            var tmpVa2 = 5000.0 * Math.Cos(va);
            var to = new LightVector() { Z = vp.Z + tmpVa, Y = vp.Y + tmpVa2 * Math.Sin(ha), X = vp.X + tmpVa2 * Math.Cos(ha) };
            var lv = to - vp;
            lv.Normalize();

            // The epsilon is zero, so the ray starts exactly at vp.
            return new LightRay(vp, lv, 0.0);
        }


    }
}
