/*
 * Estimates radiance by bidirectional path tracing. Each sample builds a light subpath from a
 * uniformly picked light and an eye subpath that starts at the camera or at a given surface point.
 * It then joins every pair of prefixes (s light vertices, t eye vertices) up to MaxPathLength.
 * EvalUnweightedContribution gives each join's throughput, geometry term and visibility, and
 * EvaluateMIS weights it with the power heuristic using the forward and backward densities stored
 * per vertex by CreateLightPath and CreateEyePath. Camera-rooted paths splat into ImageFilm under
 * lockObj, while surface-rooted paths return a sum used by ComputeRadiance and ComputeIlluminance.
 */
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using static BridaNex.Helper;

namespace DravoVan.Integrator
{
    /// <summary>
    /// Bidirectional path tracing integrator (Veach & Guibas 1995) with MIS.
    /// </summary>
    public class BidirectionalIntegrator : SurfaceIntegrator
    {
        /// <summary>
        /// Fresh arrays leave eyePath[0] null, so CreateEyePath starts at the camera; both subpaths
        /// draw their numbers from the same rand.
        /// </summary>
        public override void Render(int pxlX, int pxlY, Random rand)
        {
            PathVertex[] pathE = new PathVertex[MaxPathLength + 1];
            PathVertex[] pathL = new PathVertex[MaxPathLength + 1];
            int nVertexL = CreateLightPath(Scene.Lights, pathL, rand);
            int nVertexE = CreateEyePath(pathE, rand, pxlX, pxlY);
            EvalContribution(pxlX, pxlY, nVertexL, nVertexE, pathL, pathE, Scene.Lights, ImageFilm, rand);
        }

        /// <summary>
        /// Guards ImageFilm.AddToPixel in EvalContribution so that threads sharing this integrator
        /// do not interleave film writes.
        /// </summary>
        protected object lockObj = new object();

        /// <summary>
        /// Enumerates every split of a path of len = maxLen + 1 vertices into E light-path vertices
        /// and L eye-path vertices. With MaxPathLength 2 the pairs tried are (0,2),(1,1),(2,0) and
        /// then (0,3),(1,2),(2,1),(3,0); a pair is skipped if L is 0 or if it needs more vertices
        /// than were built. The return value is filled only for surface-rooted eye paths, because
        /// camera-rooted ones write to the film.
        /// </summary>
        LightVector EvalContribution(int pxlX, int pxlY, int lightVertexCount, int eyeVertexCount, PathVertex[] lightPath, PathVertex[] eyePath, Light[] lights, ImageFilm image, Random rand)
        {
            LightVector rslt = LightVector.Zero;

            int maxLength = MaxPathLength;

            for (int maxLen = 1; maxLen <= maxLength; maxLen++)
            {
                int len = maxLen + 1;

                for (int E = 0; E <= len; E++)
                {
                    int L = len - E;
                    // E is checked against the light vertex count and L against the eye vertex
                    // count, matching how they are passed below as s and t.
                    if (E > lightVertexCount || L > eyeVertexCount)
                        continue;

                    if (E == 0 && L < 2)
                        continue; //light only

                    if (L == 0 && E < 2)
                        continue; //eye only

                    // Every strategy needs at least one eye vertex; this check also keeps the
                    // eyePath[L - 1] index below valid.
                    if (E + L < 2 || L == 0)
                        continue;

                    // With no light vertices the eye path must itself end on a light, which
                    // CreateEyePath records when it stops on an emitter.
                    if (E == 0 && !eyePath[L - 1].IsLight)
                        continue; //no backward connection.

                    // When the whole eye path already ended on a light, light vertices are not
                    // joined to it; only the E 0 case uses such a path.
                    if (E > 0 && L == eyeVertexCount && eyePath[L - 1].IsLight)
                        continue;

                    // Surface-rooted calls pass -1,-1, and this position is never read for them.
                    LightVector worldPxlPos = new LightVector(pxlX, pxlY, 0);

                    if (eyePath[0].IsCamera)
                    {
                        if (L == 1) // connect to the camera.
                        {
                            // With a single eye vertex the light vertex is joined straight to the
                            // camera, so it lands wherever it projects on the raster and not
                            // necessarily at pxlX,pxlY; projections that fall off the raster are
                            // discarded.
                            worldPxlPos = Scene.Camera.WorldToRaster(lightPath[E - 1].Position);
                        }
                        if (!Scene.Camera.CheckRaster(worldPxlPos))
                            continue;
                    }

                    double GConnect = 1;

                    PathVertex newLightVertex;
                    // GConnect receives the geometry term of the join edge, which EvaluateMIS
                    // needs to put the join densities into area measure.
                    LightVector unweightedContrib = EvalUnweightedContribution(rand, lights, lightPath, E, eyePath, L, out newLightVertex, out GConnect);
                    if (unweightedContrib == LightVector.Zero)
                        continue;

                    // The light-pick density passed is uniform over all lights, which matches
                    // LightSampler.GetUniformDistribution in CreateLightPath.
                    double UnweightedPdfRatio = EvaluateMIS(lightPath, E, eyePath, L, newLightVertex, 1.0 / lights.Length, GConnect);

                    if (eyePath[0].IsCamera)
                    {
                        lock (lockObj)
                        {
                            // The raster position is truncated to ints for the pixel index, and
                            // the full position is passed as well.
                            image.AddToPixel((int)worldPxlPos.X, (int)worldPxlPos.Y, worldPxlPos, unweightedContrib * UnweightedPdfRatio);
                        }
                    }
                    else //SecondaryIntegrator
                    {
                        rslt += unweightedContrib * UnweightedPdfRatio;
                    }
                }
            }

            return rslt;
        }

        /// <summary>
        /// Compute WMIS
        /// </summary>
        double EvaluateMIS(PathVertex[] lightPath, int s, PathVertex[] eyePath, int t, PathVertex newLightVertex, double szeroLightPickPdf, double GConnect)
        {
            // lightPdf and eyePdf are the densities of sampling across the join edge from each
            // end; lightPdfDir and eyePdfDir are the reverse densities at those ends toward their
            // own predecessors. All of them are divided by a cosine to give projected solid angle.
            double lightPdf, lightPdfDir;
            double eyePdf, eyePdfDir;

            int k_cstar, k;
            MISNode[] mis;

            double totalSum, ratio;

            // With s 0 the last eye vertex lies on a light. eyePdf is then the chance of light
            // sampling choosing that point (position pdf times pick pdf), and eyePdfDir is the
            // chance of emitting toward the previous eye vertex.
            if (s == 0)
            {
                LightVector source = eyePath[t - 1].Position;
                LightVector sourceNormal = eyePath[t - 1].Normal;
                Light light = eyePath[t - 1].Light;

                eyePdf = light.Pdf() * szeroLightPickPdf;

                LightVector dir = eyePath[t - 2].Position - source;
                dir.Normalize();
                eyePdfDir = light.PdfDirection(eyePath[t - 1].Position, dir) / sourceNormal.Dot(dir);

                lightPdf = 0;
                lightPdfDir = 0;
            }
            else
            {
                PathVertex lz = lightPath[s - 1];
                PathVertex ez = eyePath[t - 1];

                LightVector lzPos = lz.Position;
                LightVector lzNormal = lz.Normal;

                LightVector ezPos = ez.Position;
                LightVector ezNormal = ez.Normal;

                LightVector connectEL = ezPos - lzPos;
                connectEL.Normalize();

                LightVector lDir;
                // A lone light vertex scatters by emission, so its join density comes from the
                // light's direction pdf and its reverse density is the stored PdfBackward.
                if (s == 1)
                {
                    lightPdf = lz.Light.PdfDirection(lz.Position, connectEL) / Math.Abs(lzNormal.Dot(connectEL));
                    lightPdfDir = lz.PdfBackward;
                }
                else
                {
                    // pE points back to the previous light vertex. The material pdf is evaluated
                    // in both orders to get the forward density (toward ez) and the reverse
                    // density.
                    LightVector pE = lightPath[s - 2].Position - lzPos;
                    pE.Normalize();
                    lightPdf = lz.Shape.Material.Pdf(pE, connectEL, lzNormal) / Math.Abs(connectEL.Dot(lzNormal));
                    lightPdfDir = lz.Shape.Material.Pdf(connectEL, pE, lzNormal) / pE.Dot(lzNormal);
                }

                lDir = -connectEL;
                // At the eye end a camera vertex uses the camera's direction pdf. A surface root,
                // as created by ComputeRadiance or ComputeIlluminance, evaluates its material pdf
                // with lDir for both directions.
                if (t == 1)
                {
                    if (ez.IsCamera)
                    {
                        eyePdf = Scene.Camera.Pdf(lDir) / Math.Abs(lDir.Dot(ezNormal));
                    }
                    else
                    {
                        eyePdf = ez.Shape.Material.Pdf(lDir, lDir, ezNormal) / Math.Abs(lDir.Dot(ezNormal));
                    }
                            
                    eyePdfDir = ez.PdfBackward;
                }
                else
                {
                    LightVector pE = eyePath[t - 2].Position - ezPos;
                    pE.Normalize();
                    eyePdf = ez.Shape.Material.Pdf(pE, lDir, ezNormal) / Math.Abs(lDir.Dot(ezNormal));
                    eyePdfDir = ez.Shape.Material.Pdf(lDir, pE, ezNormal) / Math.Abs(pE.Dot(ezNormal));
                }
            }//if (s==0){...}

            // Nodes are indexed along the full path from the light end (0) to the eye end
            // (k_cstar). For s 2 and t 3 that gives five nodes: 0–1 come from lightPath and 2–4
            // from eyePath in reverse order.
            k_cstar = s + t - 1;
            int kN = k_cstar + 1;
            mis = new MISNode[kN];

            // evaluate MIS weights
            for (int i = 0; i < kN; i++)
            {
                mis[i] = new MISNode();
            }

            // For interior light vertices, pTowardEye is the area density of generating the next
            // vertex (forward pdf times that vertex's G) and pTowardLight is the reverse density;
            // the light origin keeps its raw PdfBackward.
            for (int z = 0; z < s - 1; z++)
            {
                mis[z].pTowardLight = z == 0 ? lightPath[0].PdfBackward : lightPath[z].PdfBackward * lightPath[z].G;
                mis[z].pTowardEye = lightPath[z].PdfForward * lightPath[z + 1].G;
                mis[z].isSpecular = lightPath[z].IsSpecular;
            }

            if (s > 0)
            {
                // The light-side join vertex uses the densities computed above, with GConnect
                // converting the join edge to area measure unless this node is also the eye end.
                mis[s - 1].pTowardLight = s == 1 ? lightPdfDir : lightPdfDir * lightPath[s - 1].G;
                mis[s - 1].pTowardEye = s - 1 == k_cstar ? lightPdf : lightPdf * GConnect;
                mis[s - 1].isSpecular = lightPath[s - 1].IsSpecular;
            }

            // Eye vertices are mirrored into the array, so eyePath[0] lands at k_cstar.
            for (int z = 0; z < t - 1; z++)
            {
                mis[k_cstar - z].pTowardEye = z == 0 ? eyePath[0].PdfBackward : eyePath[z].PdfBackward * eyePath[z].G;
                mis[k_cstar - z].pTowardLight = eyePath[z].PdfForward * eyePath[z + 1].G;
                mis[k_cstar - z].isSpecular = eyePath[z].IsSpecular;
            }

            if (t > 0)
            {
                mis[k_cstar - (t - 1)].pTowardEye = t == 1 ? eyePdfDir : eyePdfDir * eyePath[t - 1].G;
                mis[k_cstar - (t - 1)].pTowardLight = t - 1 == k_cstar ? eyePdf : eyePdf * GConnect;
                mis[k_cstar - (t - 1)].isSpecular = eyePath[t - 1].IsSpecular;
            }

            // totalSum starts at 1 for the current strategy and adds the squared density ratio of
            // each other strategy that could build the same path; the weight is its reciprocal.
            ratio = 1;
            totalSum = 1.0;
            // Moves the split toward the eye one vertex at a time, each step multiplying by vertex
            // k's density from the light side over its density from the eye side. The loop stops
            // before the eye end, so t 1 adds nothing here.
            for (k = s; k <= k_cstar; k++)
            {
                if (k == 0)
                {
                    ratio *= mis[0].pTowardLight / mis[1].pTowardLight;
                    if (!mis[1].isSpecular)
                        totalSum += ratio * ratio;
                    continue;
                }
                else if (k == k_cstar)
                {
                    break;
                }
                else
                {
                    ratio *= mis[k - 1].pTowardEye / mis[k + 1].pTowardLight;
                }

                // A strategy that joins at a specular vertex cannot occur, so its term is skipped,
                // but the ratio keeps accumulating for later steps.
                if (mis[k].isSpecular || mis[k + 1].isSpecular)
                    continue;
                totalSum += ratio * ratio;
            }

            ratio = 1;
            // Moves the split toward the light, multiplying at each step by vertex k - 1's
            // eye-side density over its light-side density.
            for (k = s; k > 0; k--)
            {
                if (k == k_cstar + 1)
                {
                    ratio *= mis[k_cstar].pTowardEye / mis[k_cstar - 1].pTowardEye;
                    if (!mis[k_cstar - 1].isSpecular)
                        totalSum += ratio * ratio;
                    continue;
                }
                else if (k == 1)
                {
                    // A delta light cannot be hit by an eye path, so no strategy with fewer light
                    // vertices exists from here on.
                    if (lightPath[0].Light.IsDelta)
                        break;
                    ratio *= mis[1].pTowardLight / mis[0].pTowardLight;
                }
                else
                {
                    ratio *= mis[k].pTowardLight / mis[k - 2].pTowardEye;

                    if (mis[k - 1].isSpecular || mis[k - 2].isSpecular)
                        continue;
                }

                totalSum += ratio * ratio;
            }
            // Example: the current term 1 plus alternatives with ratios 0.5 and 2 gives 1 + 0.25 +
            // 4 = 5.25, so the weight is about 0.19.
            return 1.0 / totalSum;
        }

        /// <summary>
        /// Returns the unweighted contribution of joining the first s light vertices to the first t
        /// eye vertices. This is the light subpath throughput times the join (emission or BRDF at
        /// each end, geometry term, visibility) times the eye subpath throughput. It returns zero
        /// as soon as any factor is zero, and newLightVertex is always an empty vertex.
        /// </summary>
        LightVector EvalUnweightedContribution(Random rand,
            Light[] lights,
            PathVertex[] lightPath,
            int s,
            PathVertex[] eyePath,
            int t,
            out PathVertex newLightVertex,
            out double G)
        {
            LightVector lightThroughput = s == 0 ? LightVector.One : lightPath[s - 1].Throughput;
            LightVector eyeThroughput = t == 0 ? LightVector.One : eyePath[t - 1].Throughput;

            G = 0;
            newLightVertex = new PathVertex(ISect.Null, LightVector.Zero);
            LightVector unweightedContrib;
            if (s == 0)
            {
                // With s 0 the eye path hit an emitter, so only the emitter's radiance toward the
                // previous eye vertex is needed.
                unweightedContrib = GetSourceRadiance(eyePath[t - 2], eyePath[t - 1], rand);
            }
            else
            {
                PathVertex lz = lightPath[s - 1];
                PathVertex ez = eyePath[t - 1];

                // m runs from the light vertex to the eye vertex; connectEL is its reverse.
                LightVector m = ez.Position - lz.Position;
                LightVector distDir = m;
                double dist2 = m.Dot(m);

                distDir.Normalize();

                LightVector connectEL = -distDir; //direction from eye to light!

                LightVector lzLe, ezLe;
                if (s == 1)
                {
                    // The light vertex itself emits, and for a window light GetSourceRadiance also
                    // checks visibility by tracing from ez.
                    lzLe = GetSourceRadiance(ez, lz, rand);
                }
                else
                {
                    LightVector lDir = distDir;
                    LightVector pE = lightPath[s - 2].Position - lz.Position;
                    pE.Normalize();
                    // BRDF at the light vertex, between the direction toward ez and the direction
                    // back along the light path.
                    lzLe = lz.Shape.Material.Brdf(lDir, pE, lz.Shape.NormalAt(lz.Position));
                }

                if (lzLe == LightVector.Zero)
                {
                    return LightVector.Zero;
                }

                if (t == 1)
                {
                    if (ez.IsCamera)
                    {
                        // This is the camera's importance toward the light vertex; a surface root
                        // has a unit response instead.
                        ezLe = new LightVector (Scene.Camera.We(lz.Position, out _));
                    }
                    else
                        ezLe = LightVector.One;
                }
                else
                {
                    LightVector eDir = connectEL;
                    LightVector pE = eyePath[t - 2].Position - ez.Position;
                    pE.Normalize();
                    ezLe = ez.Shape.Material.Brdf(eDir, pE, ez.Shape.NormalAt(ez.Position));
                }
                if (ezLe == LightVector.Zero)
                {
                    return LightVector.Zero;
                }

                // lz.Light is read only when s is 1, the one case where lz is the light's own
                // vertex.
                G = GeometryKernel(connectEL, ez.Normal, lz.Normal, dist2, s == 1 ? lz.Light.IsWindow : false);
                if (G == 0)
                {
                    return LightVector.Zero;
                }

                // The shadow ray from ez toward lz is skipped only for a window light at s 1,
                // whose visibility GetSourceRadiance has already traced.
                if (s > 1 || (s == 1 && !lz.Light.IsWindow))
                {
                    LightRay eyeLzRay = new LightRay(ez.Position, connectEL, LightRay.Epsilon);

                    ISect probably = ISect.Null;
                    if (!Scene.IsVisibile(eyeLzRay, lz.Shape, null, RenderBackface, out probably))
                    {
                        return LightVector.Zero;
                    }
                }

                unweightedContrib = lzLe * G * ezLe;
            }

            return lightThroughput * unweightedContrib * eyeThroughput;
        }

        /// <summary>
        /// Connect an eye path to a vertex on the light source: t >= 2, s == 1
        /// </summary>
        LightVector ConnectToLight(Random rand, Light[] lights, PathVertex[] eyePath, int t, out PathVertex newLightvertex, out double G)
        {
            // Samples a new light point for the last eye vertex. The new vertex's throughput is
            // one over the product of the position density and the pick density.
            G = 0;
            newLightvertex = new PathVertex(ISect.Null, LightVector.Zero);

            PathVertex ez = eyePath[t - 1];
            // select a light
            double lightPickPdf = 0;
            Light l = LightSampler.GetUniformDistribution(lights, rand.NextDouble(), out lightPickPdf);
            double pdfLightPick = 1;
            double pdfPosLight = 0;
            LightVector worldPos = l.Sample(ez.Position, rand.NextDouble(), rand.NextDouble(), out pdfPosLight); //position on light source!
            if (pdfPosLight == 0)
                return LightVector.Zero;

            pdfPosLight *= lightPickPdf;

            newLightvertex = new PathVertex(worldPos, l.NormalAt(worldPos), l.Shape, pdfPosLight, pdfLightPick, new LightVector(1 / pdfPosLight));
            newLightvertex.Light = l;


            LightVector m = worldPos - ez.Position;
            double dist2 = m.Dot(m);
            m.Normalize();
            LightVector connectEL = m; //direction from eye to light!


            LightVector ezLe;
            if (t == 1)
            {
                if (ez.IsCamera)
                    ezLe = new LightVector(Scene.Camera.We(worldPos, out _));
                else
                    ezLe = LightVector.One;
            }
            else
            {
                LightVector ze = connectEL;
                LightVector pE = eyePath[t - 2].Position - ez.Position;
                pE.Normalize();
                ezLe = ez.Shape.Material.Brdf(ze, pE, ez.Shape.NormalAt(ez.Position));
            }

            if (ezLe == LightVector.Zero)
                return LightVector.Zero;


            // evaluate G[] and compute final contribution 
            G = l.IsDelta ? ez.Normal.Dot(connectEL) : GeometryKernel(connectEL, ez.Normal, l.Shape.NormalAt(worldPos), dist2, l.IsWindow );
            // For delta lights G is only the cosine at the eye vertex, without the distance
            // falloff or the light-side cosine that GeometryKernel applies.
            if (G == 0)
            {

                return LightVector.Zero;
            }


            // check if light is occluded.
            LightRay myRay = new LightRay(ez.Position, connectEL, LightRay.Epsilon);

            // If the shadow ray reaches the light, its emission at the hit point is used. If the
            // ray is blocked by an object with no Tag, SecondaryIntegrator estimates radiance at
            // that blocker; otherwise Li stays zero.
            var Li = LightVector.Zero;
            var probably = ISect.Null;
            if (Scene.IsVisibile(myRay, l.Shape, null, RenderBackface, out probably))
            {
                Li = l.Le(probably.Position, connectEL);
            }
            else
            {   
                if (probably .Thing .Tag ==null)
                    Li = SecondaryIntegrator.ComputeRadiance(probably, rand, 0);
            }

            return newLightvertex.Throughput * Li * G * ezLe * ez.Throughput; 
        }

        /// <summary>
        /// Picks one light uniformly and builds its subpath, returning the number of vertices
        /// written.
        /// </summary>
        protected int CreateLightPath(Light[] lights, PathVertex[] lightPath, Random rand)
        {
            double lightPickPdf = 0;
            Light l = LightSampler.GetUniformDistribution(lights, rand.NextDouble(), out lightPickPdf);
            return CreateLightPath(l, lightPath, rand, lightPickPdf);
        }

        protected int CreateLightPath(Light l, PathVertex[] lightPath, Random rand, double pdfLightPick)
        {
            double pdfPosLight;
            // The origin is passed as the reference point, so the light point is chosen without
            // regard to any receiver.
            LightVector positionLight = l.Sample(LightVector.Zero, rand.NextDouble(), rand.NextDouble(), out pdfPosLight);  //position on light source!
            double pdfPos = pdfPosLight * pdfLightPick;

            double pdfDirLight;
            LightVector lightDir = l.SampleDirection(positionLight, rand.NextDouble(), rand.NextDouble(), out pdfDirLight); //direction on light source!
            // Directions are kept as projected-solid-angle densities by dividing by the cosine at
            // the light. A zero density means there is no usable path, and zero vertices are
            // reported.
            double pdfDir = pdfDirLight / Math.Abs(l.NormalAt(positionLight).Dot(lightDir));

            if (pdfDir == 0)
                return 0;

            // Vertex 0 stores the position and emission densities, and its throughput is 1/pdfPos.
            // For example, 4 lights picked uniformly with an area pdf of 0.5 give pdfPos 0.125 and
            // a throughput of 8.
            lightPath[0] = new PathVertex(positionLight, l.NormalAt(positionLight), l.Shape, pdfPos, pdfDir, new LightVector(1 / pdfPos));
            lightPath[0].Light = l;

            LightVector throughput = lightPath[0].Throughput / pdfDir;

            LightRay ray = new LightRay(positionLight, lightDir, LightRay.Epsilon); //ray from light source
            int nVertex = 1;
            // Writes at most indices 1..MaxPathLength, which fits the MaxPathLength + 1 array; on
            // exit nVertex is the count of filled vertices.
            while (nVertex <= MaxPathLength)
            {
                ISect sect = Scene.Trace(ray);
                if (ISect.IsNull(sect))
                    break;


                // implicit russian roulette
                if (nVertex > PathLength)
                {
                    // Beyond PathLength vertices the path survives with the mean reflectivity as
                    // its probability, and throughput is divided by it to stay unbiased. For
                    // example, reflectivity (0.6,0.3,0.3) gives 0.4, so survivors are scaled by
                    // 2.5.
                    double russianRouletteProb = sect.Material.Reflectivity.Dot(LightVector.One) /3; 
                    if (rand.NextDouble() > russianRouletteProb)
                        break;

                    throughput /= russianRouletteProb;
                }

                // sample BxDF at sect
                LightVector prevDir, sampleDir;
                double pdf = 0, cosine = 0;
                BSDFTypes sampledType;

                prevDir = -ray.Dir;

                LightVector beta = sect.Material.SampleBrdf(sect, rand, out sampleDir, out pdfDir, out cosine, out sampledType);
                // Converts to projected solid angle, matching the densities EvaluateMIS uses.
                pdfDir /= Math.Abs(cosine);

                bool isDelta = (sampledType & Helper.BSDFTypes.BSDF_SPECULAR) > 0;

                // For a specular sample the reverse density equals the forward one; otherwise it
                // is the material pdf evaluated with the two directions swapped.
                if (isDelta)
                {
                    pdf = pdfDir;
                }
                else
                {
                    pdf = sect.Material.Pdf(sampleDir, prevDir, sect.Normal) / Math.Abs(prevDir.Dot(sect.Normal));
                }

                if (pdf == 0)
                    break;

                // The vertex records the throughput arriving before its own BRDF, plus the
                // geometric term to the previous vertex, which EvaluateMIS multiplies into its
                // area densities.
                lightPath[nVertex] = new PathVertex(sect, pdf, pdfDir, throughput);
                lightPath[nVertex].EvaluateGeometricTerm(lightPath[nVertex - 1]);
                lightPath[nVertex].IsSpecular = isDelta;

                // Emission is applied only once the first hit is known, because GetSourceRadiance
                // needs the receiving point (window lights trace from it). Vertex 1's stored
                // throughput is then updated to include it.
                if (nVertex == 1)
                {
                    LightVector lightColor = GetSourceRadiance(lightPath[1], lightPath[0], rand);
                    throughput *= lightColor;                   
                    lightPath[nVertex].Throughput = throughput;
                }

                // The count is advanced before the zero checks, so the vertex just stored still
                // counts.
                nVertex = nVertex + 1;
                if (beta == LightVector.Zero || pdfDir == 0)
                    break;

                throughput *= beta / pdfDir;

                ray = new LightRay(sect.Position, sampleDir, LightRay.Epsilon);
            }

            return nVertex;
        }

        /// <summary>
        /// Builds the eye subpath from the camera when eyePath[0] is null, or otherwise from the
        /// surface vertex already placed there, and returns the number of vertices written.
        /// </summary>
        int CreateEyePath(PathVertex[] eyePath, Random rand, int px, int py)
        {
            DrasaVan.DataAccessLayer.Framework.Cameras.Camera cam = Scene.Camera;
            double pdfPos = 1, pdfDir = 1;
            LightVector throughput = LightVector.Zero;
            LightRay myRay = null;

            if (eyePath[0] == null)
            {
                // The ray is jittered inside the pixel, and the camera vertex has unit throughput
                // and unit position density.
                myRay = cam.GenerateRay(px + rand.NextDouble(), py + rand.NextDouble(), rand.NextDouble(), rand.NextDouble());
                pdfDir = cam.Pdf(myRay.Dir) / Math.Abs(cam.Forward.Dot(myRay.Dir));
                eyePath[0] = new PathVertex(cam.Position, cam.Forward, null, pdfPos, pdfDir, new LightVector(pdfPos));
                eyePath[0].IsCamera = true;
                throughput = eyePath[0].Throughput;
            }
            else
            {
                // from sample eyePath with a light vertex.
                PathVertex sect = eyePath[0];
                LightVector newRayDir = LightVector.Zero;
                LightVector oldDir = LightVector.Zero;
                double cosine = 0;

                // A preset root is scattered by its own material. The ISect is built from a
                // zero-direction ray at distance 0 from the vertex, so the material sees that
                // point.
                sect.Shape.Material.SampleBrdf(new ISect(sect.Shape, new LightRay(sect.Position, oldDir, 0), 0), rand, out newRayDir, out pdfDir, out cosine, out BSDFTypes sampledType);
                pdfDir = pdfDir / Math.Abs(cosine);
                myRay = new LightRay(sect.Position, newRayDir, LightRay.Epsilon);

                // These densities are written into the caller's vertex object.
                sect.PdfBackward = pdfPos;
                sect.PdfForward = pdfDir;

                sect.IsCamera = false;
                throughput = eyePath[0].Throughput / pdfDir;
            }

            int nVertex = 1;
            while (nVertex <= MaxPathLength)
            {
                ISect sect = Scene.Trace(myRay);
                
                if (ISect.IsNull(sect))
                {
                    break;
                }

                if (nVertex > PathLength)
                {
                    // This is the same Russian roulette as in CreateLightPath: survival with the
                    // mean reflectivity and compensation by division.
                    double prob = sect.Material.Reflectivity.Dot(LightVector.One) / 3;
                    if (rand.NextDouble() > prob)
                    {
                        break;
                    }
                    throughput /= prob;
                }
                
                double cosine = 0;
                LightVector ezBeta;
                LightVector dir = -myRay.Dir;
                ezBeta = sect.Material.SampleBrdf(sect, rand, out LightVector newDir, out pdfDir, out cosine, out BSDFTypes sampledType);
                
                pdfDir /= Math.Abs(cosine);
                
                bool isDelta = ((sampledType & BSDFTypes.BSDF_SPECULAR) > 0);

                if (isDelta)
                {
                    pdfPos = pdfDir;
                }
                else
                {
                    pdfPos = sect.Material.Pdf(newDir, dir, sect.Normal) / Math.Abs(dir.Dot(sect.Normal));
                }
                
                if (pdfPos == 0)
                {
                    break;
                }

                eyePath[nVertex] = new PathVertex(sect, pdfPos, pdfDir, throughput);
                eyePath[nVertex].EvaluateGeometricTerm(eyePath[nVertex - 1]);
                eyePath[nVertex].IsSpecular = isDelta;

                nVertex = nVertex + 1;

                // The path stops at a zero BRDF or zero density, or when it hits an object whose
                // EntityType is not negative. That value is used as an index into Scene.Lights,
                // and the light is stored so EvalContribution can use the s 0 strategy.
                if (ezBeta == LightVector.Zero || pdfDir == 0 || sect.Thing.EntityType > -1)
                {
                    if (sect.Thing.EntityType < 0)
                        break;
                    else
                    {
                        eyePath[nVertex - 1].Light = Scene.Lights[sect.Thing.EntityType];
                        break;
                    }
                }

                throughput *= ezBeta / pdfDir;
                myRay = new LightRay(sect.Position, newDir, LightRay.Epsilon);
            }

            return nVertex;
        }


        /// <summary>
        /// Gives the emitted radiance reaching vertex from lightVertex. Ordinary lights return Le
        /// directly; window lights trace from vertex toward the window and require the vertex to
        /// face it.
        /// </summary>
        protected LightVector GetSourceRadiance(PathVertex vertex, PathVertex lightVertex, Random rand)
        {
            Light l = lightVertex.Light;

            LightVector dir = lightVertex.Position - vertex.Position;
            double dist = dir.Length();
            dir.Normalize();

            if (!l.IsWindow)
                return l.Le(lightVertex.Position, dir);

            LightRay windowToExtVtx = new LightRay(vertex.Position, dir, LightRay.Epsilon);

            if (vertex.Normal.Dot(windowToExtVtx.Dir) <= 0)
            {
                return LightVector.Zero;
            }

            // A hit at or beyond the window distance (within 1e-4) counts as seeing through the
            // window, and SecondaryIntegrator estimates radiance there. A nearer hit means the
            // light is blocked.
            ISect windowToLight = Scene.Trace(windowToExtVtx);

            if (ISect.IsNull(windowToLight)) //light sees sky or ground
                return l.Le(lightVertex.Position, dir);

            else if (windowToLight.Dist >= dist - 1e-4)
                return SecondaryIntegrator.ComputeRadiance(windowToLight, rand, 0);

            //windowToExtVtx hits occluder.. i.e light is blocked.
            return LightVector.Zero;
        }

        /// <summary>
        /// These kind of rendering function is not optimized for performance(simple eval algorithm).
        /// </summary>
        public override LightVector ComputeRadiance(ISect sect, Random randu, int depth, int PxlX = 0, int pxlY = 0)
        {
            // Roots the eye path at the hit point with unit throughput. Because there is no camera
            // vertex, EvalContribution sums the weighted contributions instead of writing to the
            // film, and the sum is scaled by the material BRDF evaluated with the normal for all
            // three directions.
            PathVertex hitPoint = new PathVertex(sect.Position, sect.Thing.NormalAt(sect.Position), sect.Thing, 0, 0,  LightVector.One); //estimate point

            PathVertex[] lightPath = new PathVertex[MaxPathLength + 1];
            PathVertex[] eyePath = new PathVertex[MaxPathLength + 1];
            eyePath[0] = hitPoint;

            // AreaLights are used here in place of Scene.Lights, including for the MIS pick
            // density.
            int nVertexL = CreateLightPath(AreaLights, lightPath, randu);
            int nVertexE = CreateEyePath(eyePath, randu, -1, -1);

            return EvalContribution(-1, -1, nVertexL, nVertexE, lightPath, eyePath, AreaLights, ImageFilm, randu) * sect.Material.Brdf(sect.Normal,sect.Normal,sect.Normal);
        }

        public override void ComputeIlluminance(List<GridPoint> sensors, Random randu, GROUPS gr)
        {
            // The existing group writes to result slot 0. Every other group writes to slot 1.
            int resIndx = gr == GROUPS.EXISTING ? 0 : 1;

            // Seeds are drawn serially from randu before the parallel loop, so each sensor gets
            // its own Random. A shared Random must not be used across threads, and per-sensor
            // seeds keep each sensor's sequence independent of thread scheduling.
            int NofSensors = sensors.Count;
            int[] seeds = new int[NofSensors];
            for (int i = 0; i < NofSensors; i++)
                seeds[i] = randu.Next();

            _= System.Threading.Tasks.Parallel.For(0, NofSensors, i =>
            {
                GridPoint gridPoint = sensors[i];

                LightVector tangent, binormal;
                LightVector.CreateAxis(gridPoint.Normal, out tangent, out binormal);

                // A triangle with the sensor's normal, tangent and a diffuse material of
                // reflectance one gives the eye path a surface to scatter from at the sensor.
                LightTriangle sectTriangle = new LightTriangle();
                sectTriangle.Tangent = tangent;
                sectTriangle.Normal = gridPoint.Normal;
                sectTriangle.Mesh = new LightMesh();
                sectTriangle.Mesh.Materials.Add(0, new DrasaVan.DataAccessLayer.Framework.Materials.Diffuse(LightVector.One));

                // Path arrays belong to one sensor and are reused across its samples; eyePath[0]
                // is overwritten each sample, so CreateEyePath always starts from the sensor.
                PathVertex[] lightPath = new PathVertex[this.MaxPathLength + 1];
                PathVertex[] eyePath = new PathVertex[this.MaxPathLength + 1];

                Random rand = new Random(seeds[i]);

                LightVector sensorRadiance = new LightVector();
                for (int sample = 0; sample < this.PixelSamples; sample++)
                {
                    // The ray starts at the sensor point with distance 0, so the intersection lies
                    // on the sensor.
                    ISect sect = new ISect(sectTriangle, new LightRay(gridPoint.Point, -gridPoint.Normal, 0), 0);
                    //estimate point
                    eyePath[0] = new PathVertex(sect.Position, sect.Thing.NormalAt(sect.Position), sect.Thing, 0, 0,  LightVector.One);
                     
                    int nVertexL = CreateLightPath(AreaLights, lightPath, rand);
                    int nVertexE = CreateEyePath(eyePath, rand, -1, -1);

                    // A null film is never touched, because the root is not a camera vertex.
                    sensorRadiance += EvalContribution(-1, -1, nVertexL, nVertexE, lightPath, eyePath, AreaLights, null, rand);
                }
                sensorRadiance /= this.PixelSamples;

                // The averaged channels are reduced to one value with fixed weights and stored in
                // the group's slot.
                gridPoint.Results[resIndx] = 0.265 * sensorRadiance.X + 0.670 * sensorRadiance.Y + 0.065 * sensorRadiance.Z;
            });   //Parallel.for i
        }
    }
}
