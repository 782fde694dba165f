/*
 * Builds, loads and prepares ray-intersection scenes for one model group. CreateModelGrid merges
 * the surrounding entities into the group's list, builds a grid from GridAcceleraterCreater and
 * runs any extra accelerator creators, while LoadScene rebuilds a Grid from a protobuf .grd file
 * and can replace its materials. Both AssignSceneToCalculationObj and LoadScene put the result
 * into CalculationBll.ExistingScene or ProposedScene by group, then call Initialize and add
 * lighting and a ground plane. The light, sky and ground helpers each replace scene fields such as
 * Lights, Sun, SkyColor and Ground rather than adding to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static BridaNex.Helper;
using System.IO;

using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.CBDM;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework.Materials;

using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;

using DrasaVan.Converter;
using DrasaVan.DataAccessLayer.Framework.GeometryShapes;

namespace DrasaVan.BusinessLayer.Calculation
{
    public class AccelerateBll
    {
        /// <summary>
        /// Modifies the passed dictionary: the surrounding entities are appended to the group's
        /// list, so repeated calls with the same dictionary append them again.
        /// </summary>
        public static AccelarateIntersect CreateModelGrid(string documentAssetsFolder, Dictionary<string, List<LEntity>> groupTriangles, GROUPS gr, List<IAcceleraterCreater> accCreators, int nestedGridDepth = 0, double cellDim = 0)
        {

            Logger.Log(string.Format("Creating {0} Grid file...", gr));

            GridAcceleraterCreater gridCreator = new GridAcceleraterCreater();
            string groupStr = gr.ToString().ToLower();

            // "surrounding" objects are treated as a part of existing model during calculations.
            int nextTriSetId = -1;
            // Merging happens only when both lists are non-empty; nextTriSetId records where
            // surrounding entries start, e.g. 120 existing entries put the first surrounding one
            // at 120, and stays -1 otherwise.
            if (groupTriangles.ContainsKey("surrounding") && groupTriangles["surrounding"].Count > 0
                && groupTriangles.ContainsKey(groupStr) && groupTriangles[groupStr].Count > 0)
            {
                var surroundingList = groupTriangles["surrounding"];
                var existingList = groupTriangles[groupStr];

                nextTriSetId = existingList.Count;
                existingList.AddRange(surroundingList);

                // adding materials from surrounding to exising materials tree.
                var smaterials = surroundingList[0].Mesh.Materials;
                // Only material keys missing from the first existing mesh are copied, so existing
                // definitions win on duplicates, after which the first surrounding mesh shares
                // that same dictionary.
                if (smaterials.HasElement())
                {
                    var emats = existingList[0].Mesh.Materials;
                    foreach (var mat in smaterials)
                    {
                        if (!emats.ContainsKey(mat.Key))
                            emats.Add(mat.Key, mat.Value);
                    }

                    surroundingList[0].Mesh.Materials = emats;
                }
            }

            // A missing or empty group list ends in FileLoadException instead of an empty grid.
            if (groupTriangles.ContainsKey(groupStr) && groupTriangles[groupStr].Count > 0)
            {
                var entsToAccel = groupTriangles[groupStr];

                // Bounding box is the union of every entity's box, surrounding ones included.
                var boundingBox = entsToAccel[0].GetBBox();
                for (int i = 1; i < entsToAccel.Count; i++)
                {
                    boundingBox = LBBox.Surround(boundingBox, entsToAccel[i].GetBBox());
                }

                gridCreator.SetNextTriSetStartIndex(nextTriSetId);
                var climateGrid = gridCreator.CreateGrid(entsToAccel, cellDim, false, boundingBox, documentAssetsFolder, groupStr, nestedGridDepth);

                if (accCreators.HasElement())
                {
                    // Model details take the parent folder of the assets folder plus project-wide
                    // ground, sky and material settings.
                    ModelDetails md = new ModelDetails(Path.GetDirectoryName(documentAssetsFolder),
                        gr, AggregateMethod.BVH)
                    {
                        GroundReflectivity = ProjectDetails.Instance.GroundReflectivity,
                        Skytype = ProjectDetails.Instance.DaylightFactorSkyType,
                        TregenzaSkySubDivision = ProjectDetails.Instance.ClimateDaylighting.TregenzaSkySubDivision,
                        MaterialsSection = MaterialLibrary.Instance.MaterialSection,
                        WindowMaterialsSection = MaterialLibrary.Instance.WindowSection
                    };

                    foreach (var acc in accCreators)
                    {
                        // BVH is logged as "bvh"; other aggregate types use their enum name.
                        var aname = acc.AggregateType == AggregateMethod.BVH ? "bvh" : string.Format("{0}", acc.AggregateType);
                        Logger.Log(string.Format("Creating {0} {1}...", gr, aname));

                        // A null result from any creator aborts with FileLoadException; creators
                        // that already ran are not undone.
                        if (acc.Create(entsToAccel, boundingBox, md, nextTriSetId) == null)
                        {
                            throw new FileLoadException(string.Format("Error Occurred when converting {0} {1}", gr, aname));
                        }
                    }
                }

                return climateGrid;
            }
            else
                throw new FileLoadException("No triangles exists for " + groupStr);
        }

        /// <summary>
        /// Throws on a null scene; groups other than EXISTING and PROPOSED are not assigned but are
        /// still initialized, lit and given a ground.
        /// </summary>
        public static void AssignSceneToCalculationObj(AccelarateIntersect scene, GROUPS gr, double groundReflec)
        {
            Logger.Log("Loading model from grid file...");

            if (scene == null)
            {
                throw new Exception("Model is null.");
            }

            // assigning to calculation objects
            if (gr == GROUPS.EXISTING)
            {
                CalculationBll.ExistingScene = scene;
            }
            else if (gr == GROUPS.PROPOSED)
            {
                CalculationBll.ProposedScene = scene;
            }

            var dc = new AccelerateBll();
            scene.Initialize();
            dc.EnableDefaultLight(scene);
            dc.CreateGround(scene, groundReflec);

            Logger.Log("done.");
        }

        /// <summary>
        /// Returns null without reading anything when the group is NONE, and throws when the grid
        /// file yields no data.
        /// </summary>
        public AccelarateIntersect LoadScene(ModelDetails md, bool assignToCalculationObject)
        {
            // recreating the model.
            AccelarateIntersect scene = null;
            if (md.GroupName != GROUPS.NONE)
            {
                // The grid file is <AggregateFolder>/<AggregateName>.grd.
                var fullname = Path.Combine(md.AggregateFolder, string.Format("{0}.grd", md.AggregateName));

                // reading data.
                DummyGrid dgrid = SerializationHelper.ProtoBufHelper.DeSerialize<DummyGrid>(fullname);
                if (dgrid != null)
                {
                    scene = new Grid(dgrid.BoundingBox, dgrid.Cellsize)
                    {
                        Shapes = dgrid.Shapes,
                        NonEmptyCells = dgrid.Nonemptycells,
                        EntityType = dgrid.EntityType,
                        Mesh = dgrid.Mesh,
                    };

                    // A non-negative id marks where merged surrounding entries start; that entry
                    // gets shape 0's materials again, matching the sharing done in
                    // CreateModelGrid.
                    if (dgrid.NexTriSetId > -1)
                    {
                        scene.Shapes[dgrid.NexTriSetId].Mesh.Materials = scene.Shapes[0].Mesh.Materials;
                    }
                }

                if (scene != null)
                {
                    if (assignToCalculationObject)
                    {
                        // assigning to calculation objects.
                        if (md.GroupName == GROUPS.EXISTING)
                        {
                            CalculationBll.ExistingScene = scene;
                        }
                        else if (md.GroupName == GROUPS.PROPOSED)
                        {
                            CalculationBll.ProposedScene = scene;
                        }
                    }

                    // updating materials
                    if (md.MaterialsSection != null && md.UseMaterialMap)
                    {
                        // Only layer IDs already present in the scene's material dictionary are
                        // replaced, and entries with a blank material string are left as they are.
                        var matDict = md.MaterialsSection.ToDictionary();

                        var index = 0;
                        foreach (var dat in matDict)
                        {
                            if (scene.Mesh.Materials.ContainsKey(dat.Value.Item1.LayerID))
                            {
                                // Parse advances index by ref, so it is reset before parsing each
                                // material string from its first token.
                                index = 0;
                                if (dat.Value != null && !string.IsNullOrWhiteSpace(dat.Value.Item2.MaterialString))
                                    scene.Mesh.Materials[dat.Value.Item1.LayerID] = MaterialHelper.Parse(dat.Value.Item2.MaterialString.Split(' '), ref index);
                            }
                        }
                    }

                    scene.Initialize();
                    // Loaded scenes get the chosen sky type with zero longitude, latitude and
                    // timezone, March 21 of the current year, zenith -1 and no sky map file.
                    CreateSky(scene, md.Skytype, 0, 0, 0, new DateTime(DateTime.Now.Year, 3, 21), -1, "");
                    CreateGround(scene, md.GroundReflectivity);
                }
                else
                {
                    throw new Exception(string.Format("Cannot load the {0} grid from {1}.", md.AggregateName, fullname));
                }
            }

            return scene;
        }


        /// <summary>
        /// Replaces any existing lights with three fixed directional lights; their diffuse and
        /// specular colours are scaled by the two multipliers.
        /// </summary>
        public void EnableDefaultLight(AccelarateIntersect scene, double diffIntensity = 1, double specularIntensity = 1)
        {
            // Light positions.
            scene.Lights = new Light[3];

            scene.Lights[0] = new DirectionalLight(new LightVector(-0.5265408, -0.6275069, 0.5735765),
                                                   new LightVector(0.9, 0.9, 0.9) * diffIntensity,
                                                   new LightVector(0.6, 0.6, 0.6) * specularIntensity);

            scene.Lights[1] = new DirectionalLight(new LightVector(0.7198464, 0.6040227, 0.3420201),
                                                   new LightVector(0.9, 0.9, 0.9) * diffIntensity,
                                                   new LightVector(0.4, 0.4, 0.4) * specularIntensity);

            scene.Lights[2] = new DirectionalLight(new LightVector(0.4545195, 0.4545195, -0.7660444),
                                                   new LightVector(0.3, 0.3, 0.3) * diffIntensity,
                                                   new LightVector(0.3, 0.3, 0.3) * specularIntensity);
        }

        /// <summary>
        /// Turns entities with non-negative EntityType that pass the optional tag filter into area
        /// lights. Tags starting with "emitter" in any case become emitters with emission 1000 and
        /// a fresh black diffuse material; all others are windows with zero emission. Each chosen
        /// entity's EntityType is overwritten with its index in the returned list, and filtered-out
        /// entities keep their old value.
        /// </summary>
        public List<Light> CreateLights(AccelarateIntersect scene, HashSet<string> filterByLightId = null)
        {
            var lights = new List<Light>();

            // Add these per scene as each Ltriangle can have different materials assigned. The base element must always have all lighttriangle materials
            int materialCount = scene.Shapes[0].Mesh.Materials.Keys.Max();

            for (int i = 0; i < scene.Shapes.Length; i++)
            {
                LEntity lentity = scene.Shapes[i];

                if (lentity.EntityType >= 0)
                {

                    var alight = new AreaLight(lentity);
                    if (filterByLightId == null || filterByLightId.Contains(lentity.Tag))
                    {
                        alight.IsWindow = !lentity.Tag.ToLower().StartsWith("emitter");

                        if (alight.Shape.Material != null)
                        {
                            if (!alight.IsWindow)
                            {
                                alight.Shape.Mesh.Materials.Add(++materialCount, new Diffuse(LightVector.Zero));
                                alight.Shape.MaterialIndex = materialCount;
                            }

                            alight.Shape.Material.Emission = alight.IsWindow ? LightVector.Zero : new LightVector(1000);
                            lentity.Material.Emission = alight.Shape.Material.Emission;
                        }

                        lights.Add(alight);
                        lentity.EntityType = lights.Count - 1;
                    }
                }
            }

            scene.Lights = lights.ToArray();
            return lights;
        }

        /// <summary>
        /// Clears all lights and sets the global SkyIlluminance.SkyDistribution, which other code
        /// reading it shares. Sky colour is one unless the sky is DaylightFactorOvercast, which
        /// alone also gets a scaled sky colour and a sun.
        /// </summary>
        public void CreateSky(AccelarateIntersect scene, SkyType skytype, double longtitude, double latitude, double timezone, DateTime localDateTime, double zenithRad, string skymapFilepath)
        {
            // boost the light for sun and sky
            scene.Lights = new Light[0];

            MaterialHelper.InitFuncs();
            SkyIlluminance.SkyDistribution = SkyIlluminanceFactory.CreateBySkyType(skytype, longtitude, latitude, timezone, localDateTime, skymapFilepath, zenithRad);
            scene.SkyColor = LightVector.One;
            var skydist = SkyIlluminance.SkyDistribution;
            SunLocation solarDetails = skydist.SolarDetails;
            scene.Sun = null;

            if (skytype == SkyType.DaylightFactorOvercast)
            {
                scene.SkyColor = new LightVector(2.318001, 6.432545, 12.069788) * 0.8;
                scene.Sun = CreateSun(solarDetails.SolarPosition, solarDetails.SunRadiance);
            }
        }

        /// <summary>
        /// Places an emitting sphere along the solar direction at the scaled distance, with
        /// emission equal to radiance and EntityType 1, wrapped in a directional light.
        /// </summary>
        public DirectionalLight CreateSun(LightVector position, double radiance)
        {
            Sphere sunShape = new Sphere(position * 1.496e11, 6.957e8);
            LightMesh mesh = new LightMesh();
            mesh.Materials.Add(0, new Diffuse(LightVector.Zero));
            sunShape.Mesh = mesh;
            sunShape.Material.Emission = new LightVector(radiance);
            sunShape.EntityType = 1;

            return new DirectionalLight(sunShape, position, radiance);
        }

        /// <summary>
        /// Ground is a square of half-width 1,000,000 centred on the bounding box centre in X and
        /// Y, lying 0.01 below the model's lowest Z; the centre's Z is zeroed so only that height
        /// sets the plane's level.
        /// </summary>
        public void CreateGround(AccelarateIntersect scene, double reflectivity, bool infiniteRadius = true)
        {
            LightVector groundMaterial = new LightVector(reflectivity);

            var v = (scene.BoundingBox.Extends[1] - scene.BoundingBox.Extends[0]);
            var height = (scene.BoundingBox.Extends[0].Z - 0.01);

            var range = 1000000;
            var scenteCenter = (scene.BoundingBox.Extends[0] + scene.BoundingBox.Extends[1]) / 2;
            scenteCenter.Z = 0;
            //If we assume that the ground plane is flat (i.e. in the x,y plane), we can create a ground plane using just two triangles .
            LightMesh mesh = new LightMesh();
            mesh.Vertices.Add(new LightVector(range, range, height) + scenteCenter);
            mesh.Vertices.Add(new LightVector(-range, range, height) + scenteCenter);
            mesh.Vertices.Add(new LightVector(-range, -range, height) + scenteCenter);
            mesh.Vertices.Add(new LightVector(range, -range, height) + scenteCenter);
            mesh.Materials.Add(0, new Diffuse(groundMaterial));

            // Triangles (3,0,1) and (3,1,2) share the diagonal from vertex 3 to vertex 1 and
            // together cover the square.
            LightTriangle triangle1 = new LightTriangle(3, 0, 1, mesh, 0);
            LightTriangle triangle2 = new LightTriangle(3, 1, 2, mesh, 0);


            scene.Ground = new LightTriangle[2];
            scene.Ground[0] = triangle1;
            scene.Ground[1] = triangle2;
        }

        /// <summary>
        /// Rebuilds the grid from the new entities plus only those existing shapes that are
        /// LightTriangle, enlarging the old bounding box, and replaces the caller's scene through
        /// ref; errors are logged, then rethrown.
        /// </summary>
        public void AddEntitys(List<LEntity> ents, ref AccelarateIntersect scene)
        {
            try
            {

                List<LEntity> entitys = new List<LEntity>();
                LBBox bbox = scene.BoundingBox;
                for (int j = 0; j < ents.Count; j++)
                {
                    bbox = LBBox.Surround(bbox, ents[j].GetBBox());
                    entitys.Add(ents[j]);
                }

                //add the existing triangles
                for (int i = 0; i < scene.Shapes.Length; i++)
                {
                    var tri = scene.Shapes[i] as LightTriangle;
                    if (tri != null)
                    {
                        entitys.Add(tri);
                    }
                }

                GridAcceleraterCreater creater = new GridAcceleraterCreater();
                scene = creater.CreateGrid(entitys, 0, false, bbox);
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                throw ex;
            }
        }
    }
}
