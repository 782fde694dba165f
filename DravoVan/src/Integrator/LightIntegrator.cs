using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;

namespace DravoVan.Integrator
{
    /// <summary>
    /// Light tracing integrator: particles are emitted from the lights and each path vertex is
    /// connected back to a camera or sensor vertex.
    /// </summary>
    class LightIntegrator : BidirectionalIntegrator
    {
        /// <summary>
        /// Renders all pixels of the scene in parallel. Please set exception breakpoint during debug (shift+alt+E)
        /// </summary>
        /// <param name="rand">Random object for sampling the hemisphere</param>
        public override void RenderParallel(Random rand)
        {
            // The camera vertex has no shape and zero throughput; it only supplies position and
            // forward direction for the connection step.
            var camVertex = new PathVertex(Scene.Camera.Position, Scene.Camera.Forward, null, 0.0, 0.0, LightVector.Zero);
            camVertex.IsCamera = true;

            // Each iteration traces one light particle, so the number of particles, not the number
            // of pixels, sets the loop count.
            System.Threading.Tasks.Parallel.For(0, LightParticles, (n) =>
            {
                // System.Random is not thread safe, so each iteration seeds its own generator from
                // the shared one.
                Random localRand;
                lock (rand) { localRand = new Random(rand.Next()); }
                // One extra slot beyond MaxPathLength leaves room for the emission vertex in
                // addition to the bounce vertices.
                PathVertex[] LightPath = new PathVertex[MaxPathLength + 1];

                int verticesCount = CreateLightPath(Scene.Lights, LightPath, localRand);
                TraceParticles(camVertex, LightPath, verticesCount, localRand);
            }
            );
        }

        /// <summary>
        /// Renders all pixels of the scene sequentially. 
        /// </summary>
        /// <param name="randu">Random object for sampling the hemisphere</param>
        public override void RenderSequential(Random randu)
        {
            PathVertex camVertex = new PathVertex(Scene.Camera.Position, Scene.Camera.Forward, null, 0.0, 0.0, LightVector.Zero);
            camVertex.IsCamera = true;
            // The single shared Random is used here because this loop never runs concurrently.
            for (int n = 0; n < LightParticles; n++)
            {
                // A fresh array is allocated for every particle; CreateLightPath returns how many
                // entries are valid.
                PathVertex[] LightPath = new PathVertex[MaxPathLength + 1];

                int verticesCount = CreateLightPath(Scene.Lights, LightPath, randu);
                TraceParticles(camVertex, LightPath, verticesCount, randu);
            }
        }

        /// <summary>
        /// Use this private function for rendering a pixel in a spherical 360° nonsequential world.        
        /// </summary>
        /// <param name="sensorVertex">Coordinates in worldspace x, y, z, nx, ny, nz</param>
        /// <param name="pathVertices">The vertices of the light path</param>
        /// <param name="verticesCount">The number of valid vertices in the light path</param>
        /// <param name="randu">Randomizer for sampling the light</param>
        private LightVector TraceParticlesSpherical(PathVertex sensorVertex, PathVertex[] pathVertices, int verticesCount, Random randu)
        {
            LightVector radiance = LightVector.Zero;
            // Vertex 0 is the light itself; later vertices are surface bounces connected to the
            // sensor through a visibility test.
            for (int i = 0; i < verticesCount; i++)
            {
                LightVector result = LightVector.Zero;
                PathVertex pathVertex = pathVertices[i];
                LightVector vertexPos = pathVertex.Position;

                if (i == 0)
                {
                    // Vertex 0 is resampled on the light here, and vertexPos is replaced by the
                    // new sample so the camera projection uses the sampled point.
                    result = ComputeDirectSpherical(sensorVertex, pathVertex, randu, out vertexPos);
                }
                else
                {
                    LightVector connectDir = vertexPos - sensorVertex.Position;
                    double gtDenomSquare = connectDir.Dot(connectDir);
                    connectDir.Normalize();
                    LightRay connectRay = new LightRay(sensorVertex.Position, connectDir, LightRay.Epsilon);

                    ISect isect = ISect.Null;

                    // A blocked connection adds nothing for this vertex, but later vertices on the
                    // same path are still tried.
                    if (!Scene.IsVisibile(connectRay, pathVertex.Shape, null, RenderBackface, out isect))
                    {
                        continue;
                    }
                    // The outgoing direction at a bounce points back toward the previous vertex on
                    // the path.
                    LightVector wo = pathVertices[i - 1].Position - vertexPos;
                    wo.Normalize();
                    LightVector localBrdf = pathVertex.Shape.Material.Brdf(wo, -connectDir, pathVertex.Shape.NormalAt(pathVertex.Position));
                    double geometricTerm = GeometryKernel(connectDir, sensorVertex.Normal, pathVertex.Normal, gtDenomSquare, false);
                    result = pathVertex.Throughput * localBrdf * geometricTerm;
                }

                if (sensorVertex.IsCamera)
                {
                    LightVector pixelXY = LightVector.Zero;
                    double We = Scene.Camera.We(vertexPos, out pixelXY);
                    if (We > 0.0)
                    {
                        // ImageFilm is shared by all parallel particle tasks, so pixel writes are
                        // serialized.
                        lock (lockObj)
                        {
                            ImageFilm.AddToPixel((int)pixelXY.X, (int)pixelXY.Y, pixelXY, result * We);
                        }
                    }
                }
                else
                    radiance += result;
            }
            // Dividing by the particle count makes the sum of calls an average over all particles;
            // with 1000 particles each call adds one thousandth of its total.
            return radiance / LightParticles;
        }

        /// <summary>
        /// Use this private function for rendering a pixel in a spherical 360° nonsequential world.
        /// </summary>
        /// <param name="sensorVertex">Coordinates in worldspace x, y, z, nx, ny, nz</param>
        /// <param name="pathVertices">The vertices of the light path</param>
        /// <param name="verticesCount">The number of valid vertices in the light path</param>
        /// <param name="randu">Randomizer for sampling the light</param>
        private LightVector TraceParticles(PathVertex sensorVertex, PathVertex[] pathVertices, int verticesCount, Random randu)
        {
            LightVector radiance = LightVector.Zero;
            // The path's light is taken from vertex 0, so verticesCount must be at least 1 before
            // this line is reached.
            Light currentLight = pathVertices[0].Light;
            // For window lights the direct term alone keeps outdoorHit set; any bounce connection
            // resets it before the geometry kernel is evaluated.
            bool outdoorHit = false;
            for (int i = 0; i < verticesCount; i++)
            {
                LightVector result = LightVector.Zero;
                PathVertex pathVertex = pathVertices[i];
                double weight = 1;
                LightVector pixelXY = LightVector.Zero;
                if (sensorVertex.IsCamera)
                {
                    // A camera weight of zero or less means the vertex projects outside the image,
                    // so it is skipped before the visibility test is run.
                    weight = Scene.Camera.We(pathVertex.Position, out pixelXY);
                    if (weight <= 0.0)
                        continue;
                }
                LightVector connectDir = pathVertex.Position - sensorVertex.Position;
                double gtDenomSquare = connectDir.Dot(connectDir);
                connectDir.Normalize();

                LightVector localBrdf = LightVector.Zero;

                if (i == 0)
                {
                    localBrdf = GetSourceRadiance(sensorVertex, pathVertex, randu);
                    outdoorHit = currentLight.IsWindow;
                }
                if (i > 0)
                {
                    LightRay connectRay = new LightRay(sensorVertex.Position, connectDir, LightRay.Epsilon);

                    ISect isect = ISect.Null;

                    if (!Scene.IsVisibile(connectRay, pathVertex.Shape, null, RenderBackface, out isect))
                    {
                        continue;
                    }
                    outdoorHit = false;
                    LightVector wo = pathVertices[i - 1].Position - pathVertex.Position;
                    wo.Normalize();
                    // The incoming direction is -connectDir because connectDir points from the
                    // sensor to the vertex.
                    localBrdf = pathVertex.Shape.Material.Brdf(wo, -connectDir, pathVertex.Shape.NormalAt(pathVertex.Position));
                }
                double geometricTerm = GeometryKernel(connectDir, sensorVertex.Normal, pathVertex.Normal, gtDenomSquare, outdoorHit);
                // The camera weight and geometric term are multiplied as scalars first, which
                // keeps it to a single vector product with the BRDF.
                result = pathVertex.Throughput * localBrdf * (weight * geometricTerm);
                if (sensorVertex.IsCamera)
                {
                    lock (lockObj)
                    {
                        ImageFilm.AddToPixel((int)pixelXY.X, (int)pixelXY.Y, pixelXY, result);
                    }
                }
                else
                    radiance += result;
            }
            // The normalization matches TraceParticlesSpherical, so either function's output can
            // be summed over LightParticles calls.
            return radiance / LightParticles;
        }

        /// <summary>
        /// Add direct contribution from infinitesimal light source to light path vertex.
        /// </summary>
        /// <param name="vertex">Vertex for which the influence of infinitesimal light source should be computed</param>
        /// <param name="lightVertex">The infinitesimal light source</param>
        /// <param name="rand">Random sequence for diffuse value and sampling the spot light direction</param>
        /// <param name="newLightVertexPosition">The sampled position on the light source</param>
        /// <returns>The throughput</returns>
        private LightVector ComputeDirectSpherical(PathVertex vertex, PathVertex lightVertex, Random rand, out LightVector newLightVertexPosition)
        {
            Light light = lightVertex.Light;
            double directPdfW = 0d;
            newLightVertexPosition = light.Sample(vertex.Position, rand.NextDouble(), rand.NextDouble(), out directPdfW);
            // A zero density means the light cannot be sampled from this position, and dividing by
            // it would give infinity.
            if (directPdfW <= 0.0)
                return LightVector.Zero;
            LightVector lightDir = newLightVertexPosition - vertex.Position;
            lightDir.Normalize();
            LightRay shadowRay = new LightRay(vertex.Position, lightDir, LightRay.Epsilon);

            // Light arriving from behind the vertex's surface contributes nothing.
            double cosAtVertex = vertex.Normal.Dot(shadowRay.Dir);
            if (cosAtVertex <= 0.0)
                return LightVector.Zero;

            ISect isect = ISect.Null;
            if (this.Scene.IsVisibile(shadowRay, lightVertex.Shape, null, RenderBackface, out isect))
            {
                return light.Le(newLightVertexPosition, lightDir) * (cosAtVertex / directPdfW);
            }
            else if (!vertex.IsCamera)
            {
                // When the shadow ray is blocked by another object, that object's radiance from
                // the secondary integrator replaces the direct term; hits on a surface with the
                // same tag are ignored.
                if (isect.Thing.Tag != vertex.Shape.Tag)
                    return this.SecondaryIntegrator.ComputeRadiance(isect, rand, 0, 0, 0) * (cosAtVertex / directPdfW);
            }
            return LightVector.Zero;
        }

        /// <summary>
        /// http://www.luxrender.net/wiki/SampleIntegratorExample
        /// </summary>
        /// <param name="sect">The intersection point</param>
        /// <param name="randu">Random generator for the light paths</param>
        /// <param name="depth">The path depth</param>
        /// <param name="pxlX">X coordinate</param>
        /// <param name="pxlY">Y coordinate</param>
        /// <returns>The radiance at the intersection point</returns>
        public override LightVector ComputeRadiance(ISect sect, Random randu, int depth, int pxlX, int pxlY)
        {
            // The sensor vertex is built from the intersection, and its normal is taken from the
            // shape at that point.
            PathVertex sensorVertex = new PathVertex(sect.Position, sect.Thing.NormalAt(sect.Position), sect.Thing, 0.0, 0.0, LightVector.Zero);
            LightVector result = LightVector.Zero;
            //build a path of photon vertices and register contribution
            for (int l = 0; l < Scene.Lights.Length; l++)
            {
                for (int n = 0; n < LightParticles; n++)
                {
                    PathVertex[] LightPath = new PathVertex[MaxPathLength + 1];
                    // Each light is traced separately here, unlike the render paths, which pick
                    // from all lights.
                    var verticesCount = CreateLightPath(Scene.Lights[l], LightPath, randu, 1.0);
                    result += TraceParticlesSpherical(sensorVertex, LightPath, verticesCount, randu);
                }
            }

            //Multiply by BRDF to pick up only particles that hit the intersection point
            LightVector normal = sect.Normal;
            // The BRDF is evaluated with normal for all three directions, which gives one scale
            // factor for the particles that reach this point.
            LightVector wometriCosine = sect.Material.Brdf(normal, normal, normal);
            return result * wometriCosine;
        }

        /// <summary>
        /// Use this private function for computing a horizontal illuminance in a spherical 360° 
        /// nonsequential world.
        /// </summary>
        /// <param name="sensors">Sensor grid for illuminance nodes</param>
        /// <param name="randu">Randomizer for the density factor</param>
        /// <param name="gr">Enum Helper.GROUP</param>
        public override void ComputeIlluminance(List<GridPoint> sensors, Random randu, Helper.GROUPS gr)
        {
            // Results slot 0 holds the existing group and slot 1 all other groups.
            int resIndx = gr == Helper.GROUPS.EXISTING ? 0 : 1;
            int nSensors = sensors.Count;
            // Seeds are drawn before the parallel loop so that each sensor's random sequence does
            // not depend on thread scheduling.
            int[] seeds = new int[nSensors];
            for (int i = 0; i < nSensors; i++)
            {
                seeds[i] = randu.Next();
            }
            // One upward-facing diffuse triangle stands in as the sensor surface; only its tangent
            // changes per sensor.
            LightTriangle tri = new LightTriangle();
            tri.Normal = new LightVector(0.0, 0.0, 1.0);
            tri.Mesh = new LightMesh();
            tri.Mesh.Materials.Add(0, new Diffuse(LightVector.One));
            LightVector dir = new LightVector(0.0, 0.0, -1.0);
            // LightParticles is overwritten here, so later render calls use the pixel sample count
            // as well.
            LightParticles = PixelSamples;
            Parallel.For(0, nSensors,
                (int i) =>
                {
                    GridPoint current = sensors[i];
                    // The triangle is shared by all parallel iterations, so this tangent write can
                    // be seen by other sensors while they run.
                    tri.Tangent = current.Point.Transfer(0, -1, 0) - current.Point;
                    Random local = new Random(seeds[i]);
                    LightVector sum;
                    sum = new LightVector();
                    for (int j = 0; j < LightParticles; j++)
                    {
                        // A downward ray toward the sensor point places the intersection at the
                        // sensor with an upward normal.
                        ISect isect = new ISect(tri, new LightRay(current.Point, dir), 0);
                        PathVertex sensorVertex = new PathVertex(isect.Position, isect.Thing.NormalAt(tri.P0), isect.Thing, 0.0, 0.0, LightVector.Zero);
                        PathVertex[] pathVertices = new PathVertex[MaxPathLength + 1];
                        int nLightVertices = CreateLightPath(Scene.Lights, pathVertices, local);
                        sum += TraceParticles(sensorVertex, pathVertices, nLightVertices, local);
                    }
                    // The three RGB channels are weighted into one scalar; for example, sum
                    // (1,1,1) gives 0.265+0.67+0.065 = 1.0.
                    current.Results[resIndx] = 0.265 * sum.X + 0.67 * sum.Y + 0.065 * sum.Z;
                }
            );
        }
    }
}
