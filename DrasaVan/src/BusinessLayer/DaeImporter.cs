/*
 * Reads a COLLADA (.dae) XML file and turns the scene under the "existing", "proposed" and
 * "surrounding" nodes into lists of LEntity triangles with per-layer materials, then appends
 * window triangles from a separate window file. ImportTriangles drives a fixed order: load the
 * document and unit, seed materials from a MaterialSection, fill lookup dictionaries with
 * GetMaterials and GetMeshGeometry, then walk each group's node tree with GetGroupInformation. The
 * walk, through GetGeometryInformation and ApplyColorAndTransformationToTriangles, transforms each
 * referenced geometry by its stacked node matrices and merges its vertices into one mesh per
 * group, held in static fields. Ordinary layers take ids from LastLayerId, which keeps counting
 * across groups. Translucent layers take ids from LastWinId, which is reset to a per-group base
 * and is continued by AddWindowTriangles.
 */
using MathNet.Numerics.LinearAlgebra;
using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using System.Threading.Tasks;
using TriangleNet.Geometry;
using static BridaNex.Helper;

namespace DrasaVan.BusinessLayer
{
    /// <summary>
    /// Base importer. The two protected virtual lookups, GetMatrixElement and GetGroupElement, are
    /// the points where a subclass can change how group nodes and their matrices are found.
    /// </summary>
    public class DaeImporter
    {
        /// <summary>
        /// Holds the loaded document. GetMaterials, GetMeshGeometry and the group walk all query
        /// it, so they need ImportTriangles to have loaded it first.
        /// </summary>
        protected XDocument daeDoc;
        protected double UnitFactor = 1;
        /// <summary>
        /// COLLADA schema namespace. Every element lookup prefixes its name with it, so elements in
        /// any other namespace are not matched.
        /// </summary>
        protected XNamespace nameSpace = "http://www.collada.org/2005/11/COLLADASchema";
        /// <summary>
        /// The last layer id handed out to a non-translucent material. It is seeded from
        /// MaterialSection.LastID and pre-incremented, so the first new layer gets LastID + 1.
        /// </summary>
        private int LastLayerId = -1;
        /// <summary>
        /// Number of decimals that vertex and texture coordinates are rounded to before they are
        /// deduplicated into the group mesh.
        /// </summary>
        private int VertexPointPrecision = 6;
        /// <summary>
        /// Offset subtracted from geometry vertices, texture coordinates and window vertices
        /// whenever it is not Point3D.Zero.
        /// </summary>
        private Point3D TranslationPoint;

        /// <summary>
        /// Holds "frontMaterialIndex_backMaterialIndex" strings collected while paired faces are
        /// emitted. It is recreated empty at the start of each ImportTriangles.
        /// </summary>
        public HashSet<string> FrontAndBackFaceMaterialPairs;
        /// <summary>
        /// Normalised names read from sketchupModelMaterials.txt, compared case-insensitively.
        /// GetMaterialName only shortens a numbered name to a base name that appears in this set.
        /// </summary>
        public HashSet<string> MaterialNamesInSketchupModel;

        /// <summary>
        /// Maps a material name to its (layer, details) pair. The MaterialSection seeds it.
        /// GetMaterials then adds colour and texture entries,
        /// ApplyColorAndTransformationToTriangles fills in built materials and layer ids, and
        /// AddWindowTriangles adds one entry per distinct window transmittance, keyed by its layer
        /// id.
        /// </summary>
        private Dictionary<string, Tuple<LayerMaterial, MaterialDetails>> materialColorDict;
        /// <summary>
        /// Maps a COLLADA material id to its resolved name. This turns an instance_material target
        /// into a key of materialColorDict.
        /// </summary>
        private Dictionary<string, string> materialNamesById;
        /// <summary>
        /// Maps a geometry id to its parsed mesh, with triangles held either as a plain list or as
        /// front/back pairs. GetMeshGeometry fills it once per import, and it is read again for
        /// every instance of a geometry.
        /// </summary>
        private Dictionary<string, MeshDetails> geometriesDict;
        private string daeFileFolderPath;

        /// <summary>
        /// Counter for translucent layer ids. Unlike LastLayerId, GetGroupInformation resets it to
        /// a per-group base before each group.
        /// </summary>
        private int LastWinId;

        /// <summary>
        /// Output buffers for the group being read: the shared mesh, its emitted triangles, and the
        /// maps from vertex or texture coordinate to index used for deduplication. Being static,
        /// they are shared by every DaeImporter instance, and GetGroupInformation replaces all four
        /// before each group.
        /// </summary>
        private static LightMesh group_Mesh;
        private static List<LEntity> groupLightTriangles;
        private static Dictionary<LightVector, int> groupUniqueVertices;
        private static Dictionary<LightVector, int> groupUniqueTextureVertices;

        public DaeImporter() { }

        /// <summary>
        /// Vertices are shifted by minus this point; passing Point3D.Zero turns the shift off.
        /// </summary>
        public DaeImporter(Point3D translationPoint)
        {
            TranslationPoint = translationPoint;
        }

        /// <summary>
        /// Exposes the live material dictionary, including the layer ids and GroupNames set by the
        /// last import. It is null until ImportTriangles has run.
        /// </summary>
        public Dictionary<string, Tuple<LayerMaterial, MaterialDetails>> MaterialMapByGroup
        {
            get
            {
                return materialColorDict;
            }
        }

        /// <summary>
        /// Factory. "rhino" in any letter case gives DaeRhino; any other string gives a base
        /// importer with no translation. A null provider throws on ToLower.
        /// </summary>
        public static DaeImporter GetInstance(string provider)
        {
            if (provider.ToLower() == "rhino")
            {
                return new DaeImporters.DaeRhino();
            }
            else
            {
                return new DaeImporter(Point3D.Zero);
            }
        }

        /// <summary>
        /// Returns a map from group name to triangles, with a key only for each of the three groups
        /// that ended up with at least one triangle. Any exception is rethrown to the caller.
        /// </summary>
        public Dictionary<string, List<LEntity>> ImportTriangles(string daeFilePath, MaterialSection materialSection, string childGroup = "")
        {
            var triangles = new Dictionary<string, List<LEntity>>();

            // Reset on every import so that pairs from an earlier file do not carry over.
            FrontAndBackFaceMaterialPairs = new HashSet<string>();

            #region Prepare doc

            try
            {
                #region Load the dae file into memory

                daeDoc = XDocument.Load(daeFilePath);
                if (daeDoc == null)
                {
                    throw new Exception("The dae file couldn't be parsed correctly!");
                }

                // Folder of the .dae file. Texture image paths and the material name list are both
                // resolved against it.
                daeFileFolderPath = Path.Combine(Path.GetDirectoryName(daeFilePath));

                // The meter attribute of the first asset/unit element becomes UnitFactor.
                var unit = from unit_element in daeDoc.Descendants(nameSpace + "asset").Descendants(nameSpace + "unit")
                           select new { factor = unit_element.Attribute("meter").Value };

                if (unit != null)
                {
                    UnitFactor = Convert.ToDouble(unit.ElementAt(0).factor);
                }

                // Counting continues from the section's last id, so layers created during import
                // get ids above the ones it already holds.
                LastLayerId = materialSection.LastID;

                materialColorDict = materialSection.ToDictionary();

                // Blanks GroupNames on every seeded layer so the walk can rebuild it from the
                // groups that use the layer in this file. A null GroupNames stays null, and the
                // later IsNullOrWhiteSpace test treats it the same as empty.
                foreach (var kvp in materialColorDict)
                {
                    var layerMaterial = kvp.Value.Item1;

                    if (layerMaterial.GroupNames != null)
                    {
                        layerMaterial.GroupNames = "";
                    }
                }

                materialNamesById = new Dictionary<string, string>();

                // Case-insensitive, so a listed name still matches a material name that differs
                // from it only in letter case.
                MaterialNamesInSketchupModel = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                // Any failure while reading the list is swallowed, and import continues with
                // whatever names were added before it.
                try
                {
                    string sketchupMaterialsFile = Path.Combine(daeFileFolderPath, "sketchupModelMaterials.txt");

                    if (System.IO.File.Exists(sketchupMaterialsFile))
                    {
                        var modelMaterials = File.ReadAllLines(sketchupMaterialsFile);

                        if (modelMaterials.HasElement())
                        {
                            for (int i = 0; i < modelMaterials.Length; i++)
                            {
                                string modelMaterial = modelMaterials[i];

                                // Each line is rewritten before it is stored: a leading digit gets
                                // an underscore prefix, spaces become "_", "<" becomes "__" and
                                // ">" becomes "_". For example, "3 Brick<red>" becomes
                                // "_3_Brick__red_".
                                if (Char.IsDigit(modelMaterial[0]))
                                {
                                    modelMaterial = "_" + modelMaterial;
                                }

                                modelMaterial = modelMaterial.Replace(' ', '_');
                                modelMaterial = modelMaterial.Replace("<", "__");
                                modelMaterial = modelMaterial.Replace('>', '_');

                                MaterialNamesInSketchupModel.Add(modelMaterial);
                            }
                        }
                    }
                }
                catch (Exception) { }

                #endregion

                #region Methods to prepare materials and geometry

                // GetMaterials uses MaterialNamesInSketchupModel and materialColorDict from above.
                // The group walk below needs both materialNamesById and geometriesDict filled by
                // these two calls.
                GetMaterials();
                GetMeshGeometry();

                #endregion
                            
                // Finally get elements belonging to main groups (existing, proposed and surrounding)
                List<LEntity> existingTriangles = GetGroupInformation("existing");
                // Each call resets the static buffers, so each returned list has its own mesh,
                // while LastLayerId keeps rising across the three calls.
                List<LEntity> proposedTriangles = GetGroupInformation("proposed");
                List<LEntity> surroundingTriangles = GetGroupInformation("surrounding");

                // Windows are added before the Count checks below, so a group that contains only
                // windows still appears in the result.
                AddWindowTriangles(existingTriangles, proposedTriangles, surroundingTriangles);

                if (existingTriangles.Count > 0)
                {
                    // In existing and proposed triangles, every entity type except sky patch and
                    // window becomes EC_EXTERN, so the EC_WINDOW triangles added above keep their
                    // type. Surrounding triangles keep whatever type they already have.
                    existingTriangles.ForEach(lt => { if (lt.EntityType != (int)LEntity.EntityClass.EC_SKYPATCH && lt.EntityType != (int)LEntity.EntityClass.EC_WINDOW) lt.EntityType = (int)LEntity.EntityClass.EC_EXTERN; });
                    triangles.Add("existing", existingTriangles);
                }

                if (proposedTriangles.Count > 0)
                {
                    proposedTriangles.ForEach(lt => { if (lt.EntityType != (int)LEntity.EntityClass.EC_SKYPATCH && lt.EntityType != (int)LEntity.EntityClass.EC_WINDOW) lt.EntityType = (int)LEntity.EntityClass.EC_EXTERN; });
                    triangles.Add("proposed", proposedTriangles);
                }

                if (surroundingTriangles.Count > 0)
                {
                    triangles.Add("surrounding", surroundingTriangles);
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }

            #endregion

            return triangles;
        }

        /// <summary>
        /// Maps a name with a numeric suffix back to its base name when only the base name is
        /// listed. A name that is already listed, has a blank last part, has the form material_N,
        /// or has a non-integer last part is returned unchanged. For example, with "Brick" listed,
        /// "Brick_2" becomes "Brick", while "Brick_x" and "material_3" stay as they are.
        /// </summary>
        private string GetMaterialName(string materialName)
        {
            if (!MaterialNamesInSketchupModel.Contains(materialName))
            {
                string[] nameParts = materialName.Split(new char[] { '_' });

                string lastPart = nameParts.Last();

                if (!string.IsNullOrWhiteSpace(lastPart))
                {
                    int number;

                    // A name of exactly two parts whose first part is "material" is left alone, so
                    // "material_3" is never shortened to "material".
                    if ((nameParts.Length != 2) || (nameParts.First() != "material"))
                    {
                        if (!int.TryParse(lastPart, out number))
                        {
                            return materialName;
                        }
                        string baseName = materialName.Replace("_" + lastPart, "");

                        if (MaterialNamesInSketchupModel.Contains(baseName))
                        {
                            materialName = baseName;
                        }
                    }
                }
            }

            return materialName;
        }

        /// <summary>
        /// Builds MaterialDetails for each library_materials entry. For each resolved name not
        /// already in materialColorDict, it stores either the diffuse colour text or a texture file
        /// path. A material that has neither is recorded only in materialNamesById.
        /// </summary>
        private void GetMaterials()
        {
            // Maps an image id to its init_from file path, used to resolve texture references. It
            // stays null when the file has no images.
            Dictionary<string, string> image_materials = null;

            // First get the materials
            var build_image_materials = from images in daeDoc.Descendants(nameSpace + "library_images").Descendants(nameSpace + "image")
                                        select new { id = images.Attribute("id").Value, filepath = images.Element(nameSpace + "init_from").Value };

            if (build_image_materials != null)
            {
                if (build_image_materials.Count() != 0)
                {
                    image_materials = new Dictionary<string, string>();
                    foreach (var image in build_image_materials)
                    {
                        image_materials.Add(image.id, image.filepath);
                    }
                }
            }

            var build_materials = from material in daeDoc.Descendants(nameSpace + "library_materials").Descendants(nameSpace + "material")
                                  select new MaterialDetails()
                                  {
                                      // Group holds the material's id and MaterialString holds the
                                      // instance_effect url; both are used before MaterialString
                                      // is overwritten below.
                                      Name = material.Attribute("name") != null ? material.Attribute("name").Value : "NoName",
                                      Group = material.Attribute("id").Value,
                                      MaterialString = material.Element(nameSpace + "instance_effect").Attribute("url").Value,
                                  };

            if (build_materials != null)
            {
                if (build_materials.Count() != 0)
                {
                    List<MaterialDetails> list_materials = build_materials.ToList();

                    for (int j = 0; j < list_materials.Count; j++)
                    {
                        MaterialDetails md = list_materials[j];
                        // The effect id is the text after the last '#' of the url, so
                        // "#mat1-effect" gives "mat1-effect".
                        string color_id = md.MaterialString.Split('#').Last();

                        // Finds the first diffuse element in the matching effect. Its Value is the
                        // concatenated text beneath it, such as a colour string "r g b a".
                        var build_color_effects = from effect in daeDoc.Descendants(nameSpace + "library_effects").Descendants(nameSpace + "effect")
                                                  where effect.Attribute("id").Value == color_id
                                                  select effect.Descendants(nameSpace + "diffuse").FirstOrDefault();

                        string rgbValue = string.Empty;
                        string materialName = GetMaterialName(md.Name);

                        // Recorded for every material, even when its name is already in the
                        // dictionary, so each instance_material target still resolves to the
                        // shared name.
                        materialNamesById[md.Group] = materialName;

                        // A name that is already present, whether seeded from the MaterialSection
                        // or added by an earlier material resolving to the same name, keeps its
                        // existing entry.
                        if (!materialColorDict.ContainsKey(materialName))
                        {
                            var layerMaterial = new LayerMaterial(materialName, -1, false);

                            //By default the color diffuse will be set set
                            if (build_color_effects != null && build_color_effects.Count() > 0 && build_color_effects.ElementAt(0) != null)
                            {
                                rgbValue = build_color_effects.ElementAt(0).Value;
                                // A diffuse element that holds only a texture element has empty
                                // text, so it falls through to the texture branch.
                                if (!string.IsNullOrWhiteSpace(rgbValue))
                                {
                                    md.Type = Helper.Material_Types.Diffuse;
                                    md.Name = "Diffuse";
                                    // MaterialString now holds the colour text, which
                                    // ApplyColorAndTransformationToTriangles later splits into r,
                                    // g, b and an optional alpha.
                                    md.MaterialString = rgbValue;

                                    materialColorDict.Add(materialName, Tuple.Create(layerMaterial, md));

                                    continue;
                                }
                            }

                            var color_texture_elements = from texture in daeDoc.Descendants(nameSpace + "library_effects").Descendants(nameSpace + "effect")
                                                         where texture.Attribute("id").Value == color_id
                                                         select texture.Descendants(nameSpace + "texture").FirstOrDefault();

                            if (color_texture_elements != null && color_texture_elements.Count() > 0 && color_texture_elements.ElementAt(0) != null)
                            {
                                string color_texture_value = color_texture_elements.ElementAt(0).Attribute("texture").Value;

                                // The first init_from inside the same effect names an image id.
                                // image_materials maps that id to a file path, which has "%20"
                                // decoded to spaces and is joined to the .dae folder.
                                var init_from_texture_elements = from texture in daeDoc.Descendants(nameSpace + "library_effects").Descendants(nameSpace + "effect")
                                                                 where texture.Attribute("id").Value == color_id
                                                                 select texture.Descendants(nameSpace + "init_from").FirstOrDefault();

                                if (init_from_texture_elements != null && init_from_texture_elements.Count() != 0)
                                {
                                    string init_from_texture_value = init_from_texture_elements.ElementAt(0).Value;

                                    md.Type = Helper.Material_Types.Diffuse;
                                    md.Name = "DiffuseTexture";
                                    md.MaterialString = Path.Combine(daeFileFolderPath, image_materials[init_from_texture_value].Replace("%20", " "));

                                    // A material with a texture element but no init_from is not
                                    // added here.
                                    materialColorDict.Add(materialName, Tuple.Create(layerMaterial, md));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses each library_geometries geometry into a LightMesh plus triangles tagged
        /// "geometryId###materialSymbol". One valid triangles block gives a plain list, two blocks
        /// give a single front/back pair, and three or more are paired by runs of equal vertex
        /// normals. An exception inside one geometry is logged, and that geometry is left out of
        /// geometriesDict.
        /// </summary>
        private void GetMeshGeometry()
        {
            geometriesDict = new Dictionary<string, MeshDetails>();

            var geometry_elements = daeDoc.Descendants(nameSpace + "library_geometries").Descendants(nameSpace + "geometry");

            if (geometry_elements != null)
            {
                foreach (var geometry_element in geometry_elements)
                {
                    string geometryID = geometry_element.Attribute("id").Value.ToString();

                    try
                    {
                        // Positions come from the input referenced by the vertices element.
                        // Texture coordinates come from a TEXCOORD input inside a triangles
                        // element and are null when there is none.
                        List<LightVector> vertices = GetMeshElements(geometry_element, geometryID, "vertices", "POSITION");

                        List<LightVector> texture_vertices = GetMeshElements(geometry_element, geometryID, "triangles", "TEXCOORD");

                        List<LEntity> frontAndBackFaceTriangles = new List<LEntity>();

                        LightMesh mesh = new LightMesh(vertices, null, texture_vertices);

                        HashSet<string> materials = new HashSet<string>();

                        // Only triangles blocks whose first input is VERTEX are read.
                        var groups = from triangleArray in geometry_element.Descendants(nameSpace + "triangles")
                                     where triangleArray.Element(nameSpace + "input").Attribute("semantic").Value == "VERTEX"
                                     select new
                                     {
                                         material = triangleArray.Attribute("material").Value,
                                         count = triangleArray.Attribute("count").Value,
                                         inputs = triangleArray.Elements(nameSpace + "input"),
                                         vertices_index_string = triangleArray.Element(nameSpace + "p")
                                     };

                        if (groups != null && groups.Count() != 0)
                        {
                            #region Get the triangl vertices for each color group

                            // A sequential key is given only to valid blocks, so skipped blocks
                            // leave no gap: if blocks 0 and 2 are valid, they get keys 0 and 1.
                            int frontAndBackFaceFlag = 0;
                            Dictionary<int, List<LightTriangle>> lightTrianglesByMaterial = new Dictionary<int, List<LightTriangle>>();

                            foreach (var group in groups)
                            {
                                List<LightTriangle> triangles = new List<LightTriangle>();

                                int count = 0;

                                if (int.TryParse(group.count, out count))
                                {
                                    if (count != 0 && group.inputs != null && group.inputs.Count() != 0)
                                    {
                                        int numberOfinputs = group.inputs.Count();

                                        var vertexInfo = GetVertexInfo(group.inputs, "VERTEX");
                                        var textureInfo = GetVertexInfo(group.inputs, "TEXCOORD");

                                        string material = group.material;

                                        var verticesIndex_array = group.vertices_index_string.Value.Split(' ').ToList();

                                        // An index list that is empty or whose length is not a
                                        // multiple of three is logged, and that block is skipped.
                                        if (verticesIndex_array.HasNoElement() || verticesIndex_array.Count % 3 != 0)
                                        {
                                            Logger.Log("Invalid triangle file detected for id: " + geometryID);
                                        }
                                        else
                                        {
                                            if (!materials.Contains(material))
                                            {
                                                materials.Add(material);
                                            }

                                            // The block's count attribute sets how many triangles
                                            // are read. Triangle j takes its indices from the
                                            // interleaved p list through GetTriangleVerticesIndex.
                                            for (int j = 0; j < count; j++)
                                            {
                                                LightTriangle light_triangle = null;

                                                int[] verticesIndex = GetTriangleVerticesIndex(verticesIndex_array, j, vertexInfo.offset, numberOfinputs);

                                                if (textureInfo != null)
                                                {
                                                    int[] textureIndices = GetTriangleVerticesIndex(verticesIndex_array, j, textureInfo.offset, numberOfinputs);

                                                    light_triangle = new LightTriangleUV(verticesIndex[0], verticesIndex[1], verticesIndex[2],
                                                        textureIndices[0], textureIndices[1], textureIndices[2], mesh);
                                                }
                                                else
                                                {
                                                    light_triangle = new LightTriangle(verticesIndex[0], verticesIndex[1], verticesIndex[2], mesh);
                                                }

                                                // This tag is the key later looked up in
                                                // materialsByLayerId to give the triangle its layer.
                                                light_triangle.Tag = geometryID + "###" + material;

                                                triangles.Add(light_triangle);
                                            }

                                            lightTrianglesByMaterial[frontAndBackFaceFlag] = triangles;
                                            frontAndBackFaceFlag++;
                                        }
                                    }
                                }
                            }

                            #endregion

                            if (lightTrianglesByMaterial.HasElement())
                            {
                                List<Tuple<List<LEntity>, List<LEntity>>> temporaryFrontAndBackFaceTriangles = null;

                                // With one block, its triangles go in as MeshDetails' second
                                // argument and there are no pairs.
                                if (lightTrianglesByMaterial.Count == 1)
                                {
                                    frontAndBackFaceTriangles.AddRange(lightTrianglesByMaterial[0]);
                                }
                                else if (lightTrianglesByMaterial.Count == 2)
                                {
                                    // With two blocks, block 0 becomes Item1 and block 1 becomes
                                    // Item2 of a single pair.
                                    temporaryFrontAndBackFaceTriangles = new List<Tuple<List<LEntity>, List<LEntity>>>();

                                    List<LEntity> frontFaceTriangles = new List<LEntity>();
                                    List<LEntity> backFaceTriangles = new List<LEntity>();

                                    frontFaceTriangles.AddRange(lightTrianglesByMaterial[0]);
                                    backFaceTriangles.AddRange(lightTrianglesByMaterial[1]);

                                    temporaryFrontAndBackFaceTriangles.Add(Tuple.Create(frontFaceTriangles, backFaceTriangles));
                                }
                                else
                                {
                                    #region Group the front and back face triangles

                                    #region Get the indices for the group of triangles

                                    int startPosition = 0;

                                    temporaryFrontAndBackFaceTriangles = new List<Tuple<List<LEntity>, List<LEntity>>>();

                                    //At this point identify the indices of the triangles belonging to front and back faces
                                    Dictionary<HashSet<int>, HashSet<int>> map = new Dictionary<HashSet<int>, HashSet<int>>();

                                    // Reads per-vertex normals from a NORMAL input under the
                                    // vertices element.
                                    var normals_array = GetMeshElements(geometry_element, geometryID, "vertices", "NORMAL");

                                    // Finds runs of equal normals. Where the normal first changes,
                                    // positions from start to i form one range, and the next range
                                    // of the same length is its partner. For example, normals A A
                                    // B B C C D D give {0,1}/{2,3}; then i jumps to 4 and the
                                    // loop's increment compares positions 5 and 6, giving
                                    // {4,5}/{6,7}.
                                    for (int i = 0; i < normals_array.Count - 1; i++)
                                    {
                                        LightVector n0 = normals_array[i];
                                        LightVector n1 = normals_array[i + 1];

                                        if (n0 != n1)
                                        {
                                            int endPosition = i + 1;

                                            int count = endPosition - startPosition;

                                            HashSet<int> indices0 = new HashSet<int>(Enumerable.Range(startPosition, count));
                                            HashSet<int> indices1 = new HashSet<int>(Enumerable.Range(endPosition, count));

                                            // i is set to the new start and the loop's i++ then
                                            // runs, so the next comparison is position start+1
                                            // against start+2.
                                            i = startPosition = endPosition + count;

                                            // HashSet keys use reference equality, so each pair is
                                            // its own entry even if two ranges hold the same
                                            // numbers.
                                            map[indices0] = indices1;
                                        }
                                    }

                                    #endregion

                                    #region Assign triangles to the indices captured above

                                    // Also keyed by reference, so triangles with identical vertex
                                    // sets still get separate entries.
                                    Dictionary<HashSet<int>, LightTriangle> triangleIndicesMap = new Dictionary<HashSet<int>, LightTriangle>();

                                    foreach (var kvp in lightTrianglesByMaterial)
                                    {
                                        for (int i = 0; i < kvp.Value.Count; i++)
                                        {
                                            var tr = kvp.Value[i];

                                            var indices = tr.GetVertexIndices();

                                            triangleIndicesMap.Add(new HashSet<int>(indices), tr);
                                        }
                                    }

                                    #endregion

                                    #region Finally group the triangles

                                    // A triangle joins a side when any of its vertex indices lies
                                    // in that side's range. It can therefore land on both sides or
                                    // in several pairs, and a triangle that touches no range is in
                                    // none.
                                    foreach (var kvp in map)
                                    {
                                        List<LEntity> items1 = new List<LEntity>();
                                        List<LEntity> items2 = new List<LEntity>();

                                        foreach (var kvp1 in triangleIndicesMap)
                                        {
                                            if (kvp.Key.Any((int i) => kvp1.Key.Contains(i)))
                                            {
                                                items1.Add(kvp1.Value);
                                            }
                                            if (kvp.Value.Any((int i) => kvp1.Key.Contains(i)))
                                            {
                                                items2.Add(kvp1.Value);
                                            }
                                        }

                                        temporaryFrontAndBackFaceTriangles.Add(Tuple.Create(items1, items2));
                                    }

                                    #endregion

                                    #endregion
                                }

                                //Finally group the back and front triangles;

                                geometriesDict.Add(geometryID, new MeshDetails(mesh, frontAndBackFaceTriangles, materials.ToArray(), temporaryFrontAndBackFaceTriangles));
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // An unreadable number or a missing attribute drops only this geometry;
                        // later instances of it find no entry and are skipped.
                        Logger.Log("Triangle point could not be read for id: " + geometryID);
                    }
                }
            }
        }

        /// <summary>
        /// The p list interleaves inputsCount indices per vertex and three vertices per triangle.
        /// For example, with two inputs (VERTEX at offset 0, TEXCOORD at offset 1), triangle 1
        /// starts at 1*2*3 = 6, so its vertex indices are at 6, 8 and 10 and its texture indices at
        /// 7, 9 and 11.
        /// </summary>
        private int[] GetTriangleVerticesIndex(List<string> verticesIndex_array, int triangleIndex, int offset, int inputsCount)
        {
            int actualTriangleIndex = triangleIndex * inputsCount * 3;

            int vertices_index1 = Convert.ToInt32(verticesIndex_array[actualTriangleIndex + offset]);
            int vertices_index2 = Convert.ToInt32(verticesIndex_array[actualTriangleIndex + (inputsCount + offset)]);
            int vertices_index3 = Convert.ToInt32(verticesIndex_array[actualTriangleIndex + (2 * inputsCount + offset)]);

            return new int[] { vertices_index1, vertices_index2, vertices_index3 };
        }

        /// <summary>
        /// Returns the vectors of the source referenced by the first input with the given semantic
        /// under elementName. It returns null when no such input exists, or when the float array,
        /// accessor or value count is invalid. It returns an empty list when the referenced source
        /// is not found in the mesh.
        /// </summary>
        private List<LightVector> GetMeshElements(XElement geometryElement, string geometryID, string elementName, string semantic)
        {
            string sourceID;
            int count = 0, stride = 0;

            List<double> floatElementValues = null;
            List<LightVector> meshElements = null;

            var vertices_node = from input in geometryElement.Descendants(nameSpace + elementName).Descendants(nameSpace + "input")
                                where input.Attribute("semantic").Value == semantic
                                select input.Attribute("source").Value;

            if (vertices_node != null && vertices_node.Count() > 0)
            {
                floatElementValues = new List<double>();
                meshElements = new List<LightVector>();
                // The source id is the text after the last '#' of the input's source attribute.
                sourceID = vertices_node.ElementAt(0).Split('#').Last();

                var vertex_points = from source in geometryElement.Descendants(nameSpace + "mesh").Descendants(nameSpace + "source")
                                    where source.Attribute("id").Value == sourceID
                                    select new { float_array = source.Element(nameSpace + "float_array"), technique_common = source.Element(nameSpace + "technique_common") };

                if (vertex_points != null)
                {
                    if (vertex_points.Count() > 0)
                    {
                        var elements = vertex_points.ElementAt(0);

                        var float_array_element = elements.float_array;
                        var technique_common_element = elements.technique_common;

                        if (float_array_element == null || technique_common_element == null)
                        {
                            Logger.Log("The float array string is empty for id: " + geometryID);
                            return null;
                        }

                        var accessor_element = technique_common_element.Element(nameSpace + "accessor");

                        var vertex_values = float_array_element.Value.Split(' ').ToList();

                        count = Convert.ToInt32(accessor_element.Attribute("count").Value);
                        stride = Convert.ToInt32(accessor_element.Attribute("stride").Value);

                        // The accessor's count times stride must equal the number of values; for
                        // example, 4 points with stride 3 need 12 values.
                        if (count * stride != vertex_values.Count)
                        {
                            Logger.Log("The vertex points are invalid for id: " + geometryID);
                            return null;
                        }

                        foreach (var vertex in vertex_values)
                        {
                            floatElementValues.Add(Convert.ToDouble(vertex));
                        }
                    }

                    // With stride 3 each vector is x, y, z. Any other stride takes the first two
                    // values and sets z to 0, so stride 2 values "0.1 0.2 0.5 0.6" give (0.1, 0.2,
                    // 0) and (0.5, 0.6, 0).
                    for (int i = 0; i < floatElementValues.Count; i += stride)
                    {
                        double p = floatElementValues[i];
                        double p2 = floatElementValues[i + 1];
                        double p3 = (stride == 3) ? floatElementValues[i + 2] : 0;

                        LightVector lightVector = new LightVector(p, p2, p3);

                        meshElements.Add(lightVector);
                    }
                }
            }

            return meshElements;
        }

        /// <summary>
        /// Returns an anonymous {offset, source} for the first input with the given semantic, or
        /// null. Callers read .offset through dynamic binding.
        /// </summary>
        private dynamic GetVertexInfo(IEnumerable<XElement> elements, string semantic)
        {
            dynamic vertex_info = elements.Where(input => input.Attribute("semantic").Value == semantic)
                .Select(input => new
                {
                    offset = int.Parse(input.Attribute("offset").Value),
                    source = input.Attribute("source").Value
                })
                .FirstOrDefault();

            return vertex_info != null ? (object)vertex_info : null;
        }

        /// <summary>
        /// Applies the matrix list from last to first, so the deepest node's matrix acts first and
        /// the group node's acts last. The point is treated as the column (x, y, z, 1), and the
        /// first three rows of each product are kept. The result is then scaled by UnitFactor; for
        /// example, a matrix whose row 0 is 1 0 0 5 maps x = 2 to 7, and a UnitFactor of 0.01 then
        /// gives 0.07.
        /// </summary>
        private LightVector TransformLightVector(LightVector lightVector, List<double[,]> transformationMatrices)
        {
            for (int i = transformationMatrices.Count - 1; i >= 0; i--)
            {
                double[,] matrix = transformationMatrices[i];

                Matrix vectorPointMatrix = Matrix.Create(new double[,]
                                            {
                                                     { lightVector.X},{ lightVector.Y},{ lightVector.Z},{ 1 }
                                            });

                Matrix resultingPoint = Matrix.Create(matrix).Multiply(vectorPointMatrix);

                lightVector.X = resultingPoint[0, 0];
                lightVector.Y = resultingPoint[1, 0];
                lightVector.Z = resultingPoint[2, 0];
            }

            lightVector.X = lightVector.X * UnitFactor;
            lightVector.Y = lightVector.Y * UnitFactor;
            lightVector.Z = lightVector.Z * UnitFactor;

            return lightVector;
        }

        /// <summary>
        /// Emits one instance of a parsed geometry into the current group. It resolves a layer and
        /// material for each material symbol, transforms and deduplicates the vertices into
        /// group_Mesh, then re-creates the triangles on group_Mesh. Geometries missing from
        /// geometriesDict, or with no triangles of either kind, are ignored.
        /// </summary>
        private void ApplyColorAndTransformationToTriangles(string geometryID, IEnumerable<XElement> instanceMaterials, List<double[,]> transformationMatrices, string mainGroup)
        {
            if (!geometriesDict.ContainsKey(geometryID)) return;

            var meshDetails = geometriesDict[geometryID];

            if (meshDetails == null || (meshDetails.Triangles.Count == 0 && meshDetails.FrontAndBackFaceTriangles.HasNoElement()))
                return;

            var materialsByLayerId = new Dictionary<string, int>();

            foreach (string materialName in meshDetails.Materials)
            {
                // Binds the geometry's material symbol to the instance_material target, which
                // names a library material.
                var materialTargets = from element in instanceMaterials
                                      where element.Attribute("symbol").Value == materialName
                                      select element.Attribute("target").Value;

                if (materialTargets == null)
                {
                    Logger.Log(string.Format("No color info found for geometry id {0} so the triangles will be ignored", geometryID));

                    continue;
                }

                // The id of the color, which is the last value in splitted by '#' array will be used
                string color_id = materialTargets.ElementAt(0).Split('#').Last();

                // Falls back to "geometryId###symbol" when the target id was not seen in
                // library_materials.
                string layerMaterialName = materialNamesById.ContainsKey(color_id) ? materialNamesById[color_id] : geometryID + "###" + materialName;

                layerMaterialName = GetMaterialName(layerMaterialName);

                MaterialDetails materialDetails;

                LayerMaterial layerMaterial = null;

                int layerId;

                if (materialColorDict.ContainsKey(layerMaterialName))
                {
                    var materialPair = materialColorDict[layerMaterialName];

                    layerMaterial = materialPair.Item1;

                    materialDetails = materialPair.Item2;

                    // MaterialID -1 marks an entry whose material has not yet been built.
                    // MaterialID is set to the layer id further down, so later instances of the
                    // same name take the else branch and reuse the layer.
                    if (layerMaterial.MaterialID == -1)
                    {
                        bool isTranslucent = false;

                        MaterialParameters parameters = new MaterialParameters();

                        //This if condition is to control for diffuse texture, otherwise the name is set to Diffuse
                        if (materialDetails.Name != "DiffuseTexture" && !string.IsNullOrWhiteSpace(materialDetails.MaterialString))
                        {
                            // MaterialString has the form "r g b [a]", and each colour channel is
                            // raised to ImageFilm.GAMMA_DECODE. An alpha that is missing or cannot
                            // be parsed counts as 1, which means opaque.
                            string[] values = materialDetails.MaterialString.Split(' ');

                            double r = Math.Pow(double.Parse(values[0]), ImageFilm.GAMMA_DECODE);
                            double g = Math.Pow(double.Parse(values[1]), ImageFilm.GAMMA_DECODE);
                            double b = Math.Pow(double.Parse(values[2]), ImageFilm.GAMMA_DECODE);
                            double trans = 1;

                            if (values.Length >= 4)
                            {
                                if (!double.TryParse(values[3], out trans))
                                {
                                    trans = 1;
                                }
                            }

                            parameters.Reflectance = new LightVector(r, g, b);

                            // An alpha below 1 makes a translucent material with transmittance 1 -
                            // alpha, so alpha 0.3 gives 0.7. An opaque colour uses its reflectance
                            // as its transmittance.
                            if (trans < 1)
                            {
                                isTranslucent = true;
                                parameters.Transmittance = new LightVector(1 - trans);
                                parameters.Name = Helper.Material_Types.TRANSLUCENT.ToString();
                            }
                            else
                            {
                                parameters.Transmittance = parameters.Reflectance;
                                parameters.Name = Helper.Material_Types.Diffuse.ToString();
                            }

                            // Pure white is scaled to 0.999 so reflectance stays below 1. Because
                            // 1 raised to any power is 1, a "1 1 1" input reaches this test
                            // unchanged.
                            if (parameters.Reflectance.X == 1 && parameters.Reflectance.Y == 1 && parameters.Reflectance.Z == 1)
                            {
                                parameters.Reflectance = parameters.Reflectance * 0.999;
                            }
                        }
                        else
                        {
                            // Texture materials keep their name and image path. Their reflectance
                            // depends on the specific layer names listed below, with 0.2 grey for
                            // any other name.
                            parameters.Name = materialDetails.Name;
                            parameters.TexturePath = materialDetails.MaterialString;

                            if (layerMaterialName == "MBS_Internal_Walls")
                            {
                                parameters.Reflectance = new LightVector(1, 0, 1);
                            }
                            else if (layerMaterialName == "MBS_Internal_Floors")
                            {
                                parameters.Reflectance = new LightVector(0, 0.216, 0);
                            }
                            else if (layerMaterialName == "MBS_Internal_Ceilings")
                            {
                                parameters.Reflectance = new LightVector(1, 1, 0);
                            }
                            else if (layerMaterialName == "MBS_External_Walls")
                            {
                                parameters.Reflectance = new LightVector(0.4, 0.4, 0.4);
                            }
                            else if (layerMaterialName == "MBS_Window_Frames")
                            {
                                parameters.Reflectance = new LightVector(1, 0, 0);
                            }
                            else
                            {
                                parameters.Reflectance = new LightVector(0.2, 0.2, 0.2);
                            }
                        }

                        materialDetails.Material = MaterialHelper.CreateMaterial(parameters);

                        // The built material is serialised into MaterialString. The else branch
                        // below parses it back with MaterialHelper.Parse, so the two formats must
                        // stay compatible.
                        materialDetails.MaterialString = materialDetails.Material.ToString();

                        // Type is tested before isTranslucent updates it below, so this choice
                        // follows the Type that GetMaterials set.
                        layerId = materialDetails.Type != Helper.Material_Types.TRANSLUCENT ? (++LastLayerId) : (++LastWinId);

                        layerMaterial.LayerID = layerId;

                        if (isTranslucent)
                        {
                            materialDetails.Type = Helper.Material_Types.TRANSLUCENT;
                            materialDetails.Name = Helper.Material_Types.TRANSLUCENT.ToString();
                        }

                        materialColorDict[layerMaterialName] = Tuple.Create(layerMaterial, materialDetails);
                    }
                    else
                    {
                        // For an entry already built in this import, the layer is reused and the
                        // Material object is rebuilt from the serialised string, starting at token
                        // 0.
                        layerId = layerMaterial.LayerID;
                        int count = 0;
                        materialDetails.Material = MaterialHelper.Parse(materialDetails.MaterialString.Split(' '), ref count);
                    }

                    // GroupNames lists every group that uses the layer, separated by spaces and
                    // checked case-insensitively as a substring. For example, "existing" and then
                    // "proposed" gives "existing proposed".
                    if (string.IsNullOrWhiteSpace(layerMaterial.GroupNames))
                    {
                        layerMaterial.GroupNames = mainGroup;
                    }
                    else if (!layerMaterial.GroupNames.ToUpper().Contains(mainGroup.ToUpper()))
                    {
                        layerMaterial.GroupNames = layerMaterial.GroupNames + " " + mainGroup;
                    }
                }
                else
                {
                    // A name that is not known gets a fresh layer named after its id, with a 0.2
                    // grey diffuse material. That layer is not stored in materialColorDict.
                    MaterialParameters parameters = new MaterialParameters()
                    {
                        Name = "Diffuse",
                        Reflectance = new LightVector(0.2, 0.2, 0.2)
                    };

                    layerId = (++LastLayerId);

                    //New layer will be created
                    layerMaterial = new LayerMaterial(layerId.ToString(), layerId, false);

                    layerMaterial.GroupNames = mainGroup;

                    materialDetails = new MaterialDetails();

                    materialDetails.Material = MaterialHelper.CreateMaterial(parameters);
                }

                // Uses the same key format as the tags set in GetMeshGeometry, so
                // GetLightTriangleWithMaterial can map each triangle to this layer.
                string key = geometryID + "###" + materialName;

                materialsByLayerId.Add(key, layerId);

                layerMaterial.MaterialID = layerId;

                // group_Mesh keeps one material per layer id, and the first one registered is the
                // one kept.
                if(!group_Mesh.Materials.ContainsKey(layerId))
                {
                    group_Mesh.Materials.Add(layerId, materialDetails.Material);
                }
            }

            var meshElementIndexMap = new Dictionary<int, int>();
            var textureElementIndexMap = new Dictionary<int, int>();

            #region Add the vertices

            // Maps each local vertex index to its index in group_Mesh, so equal rounded positions
            // coming from different instances reuse one index.
            for (int i = 0; i < meshDetails.Mesh.Vertices.Count; i++)
            {
                LightVector lightVector = TransformLightVector(meshDetails.Mesh.Vertices[i], transformationMatrices);

                if (!TranslationPoint.Equal(Point3D.Zero))
                {
                    lightVector.X -= TranslationPoint.X;
                    lightVector.Y -= TranslationPoint.Y;
                    lightVector.Z -= TranslationPoint.Z;
                }
                // Rounding is away from zero at VertexPointPrecision decimals, so 2.0000005
                // becomes 2.000001 and 1.0000004 becomes 1.
                lightVector.X = Math.Round(lightVector.X, VertexPointPrecision, MidpointRounding.AwayFromZero);
                lightVector.Y = Math.Round(lightVector.Y, VertexPointPrecision, MidpointRounding.AwayFromZero);
                lightVector.Z = Math.Round(lightVector.Z, VertexPointPrecision, MidpointRounding.AwayFromZero);

                int index;

                if (!groupUniqueVertices.ContainsKey(lightVector))
                {
                    group_Mesh.Vertices.Add(lightVector);
                    index = group_Mesh.Vertices.Count - 1;

                    groupUniqueVertices.Add(lightVector, index);
                }
                else
                {
                    index = groupUniqueVertices[lightVector];
                }

                meshElementIndexMap[i] = index;
            }

            // If texture vertices are avaiable add them too
            if (meshDetails.Mesh.TextureVertices != null)
            {
                // Texture coordinates are not passed through the matrices or UnitFactor. They get
                // the same translation and rounding, then are deduplicated in their own map.
                for (int i = 0; i < meshDetails.Mesh.TextureVertices.Count; i++)
                {
                    LightVector lightVector = meshDetails.Mesh.TextureVertices[i];

                    if (!TranslationPoint.Equal(Point3D.Zero))
                    {
                        lightVector.X -= TranslationPoint.X;
                        lightVector.Y -= TranslationPoint.Y;
                        lightVector.Z -= TranslationPoint.Z;
                    }
                    lightVector.X = Math.Round(lightVector.X, VertexPointPrecision, MidpointRounding.AwayFromZero);
                    lightVector.Y = Math.Round(lightVector.Y, VertexPointPrecision, MidpointRounding.AwayFromZero);
                    lightVector.Z = Math.Round(lightVector.Z, VertexPointPrecision, MidpointRounding.AwayFromZero);

                    int index;
                    
                    if (!groupUniqueTextureVertices.ContainsKey(lightVector))
                    {
                        group_Mesh.TextureVertices.Add(lightVector);
                        index = group_Mesh.TextureVertices.Count - 1;

                        groupUniqueTextureVertices.Add(lightVector, index);
                    }
                    else
                    {
                        index = groupUniqueTextureVertices[lightVector];
                    }

                    textureElementIndexMap[i] = index;
                }
            }

            #endregion

            #region Add the triangles

            // The plain triangles are emitted after all the front/back pairs.
            var triangles = meshDetails.Triangles;
            List<LEntity> frontAndBackFaceTriangles = null;

            // The Item2 (back) triangles are converted first, and their layer becomes the paired
            // material id. Each Item1 triangle then carries that id in Tag and registers a
            // "frontLayer_backLayer" pair. The list of back triangles is created for each pair and
            // added after it, so each triangle comes once in groupLightTriangles.
            if (meshDetails.FrontAndBackFaceTriangles.HasElement())
            {
                foreach (var item in meshDetails.FrontAndBackFaceTriangles)
                {
                    frontAndBackFaceTriangles = new List<LEntity>();
                    int lightVectorId = -1;

                    var backLayerTriangles = item.Item1;

                    foreach (LightTriangle lightTriangle in item.Item2)
                    {
                        var lt = GetLightTriangleWithMaterial(lightTriangle, materialsByLayerId, meshElementIndexMap, textureElementIndexMap);

                        if (lt != null)
                        {
                            lt.Tag = "TriangleForBackFaceMaterial";

                            frontAndBackFaceTriangles.Add(lt);

                            // When Item2 produced no triangles, lightVectorId stays -1, so the
                            // Item1 triangles below keep their default tag and register no pair.
                            if (lightVectorId == -1)
                            {
                                lightVectorId = lt.MaterialIndex;
                            }
                        }
                    }

                    foreach (LightTriangle lightTriangle in backLayerTriangles)
                    {
                        var lt = GetLightTriangleWithMaterial(lightTriangle, materialsByLayerId, meshElementIndexMap, textureElementIndexMap);

                        if (lt != null)
                        {
                            if (lightVectorId != -1)
                            {
                                lt.Tag = lightVectorId.ToString();
                                var key = string.Format("{0}_{1}", lt.MaterialIndex, lightVectorId);
                                if (!this.FrontAndBackFaceMaterialPairs.Contains(key))
                                {
                                    this.FrontAndBackFaceMaterialPairs.Add(key);
                                }
                            }

                            groupLightTriangles.Add(lt);
                        }
                    }

                    groupLightTriangles.AddRange(frontAndBackFaceTriangles);
                }
            }

            foreach (var triangle in triangles)
            {
                var lt = GetLightTriangleWithMaterial((LightTriangle)triangle, materialsByLayerId, meshElementIndexMap, textureElementIndexMap);

                if (lt != null)
                {
                    groupLightTriangles.Add(lt);
                }
            }

            #endregion
        }

        /// <summary>
        /// Re-creates a geometry-local triangle on group_Mesh through the index maps, sets Tangent
        /// to P1 - P0 and computes its normal. It returns null when any normal component is NaN,
        /// and callers skip null. The layer comes from materialsByLayerId through the source
        /// triangle's Tag; an unmatched tag leaves MaterialIndex at the new triangle's default. A
        /// local index missing from a map throws KeyNotFoundException.
        /// </summary>
        private LightTriangle GetLightTriangleWithMaterial(LightTriangle lt, Dictionary<string, int> materialsByLayerId, Dictionary<int, int> mdVertexIndexInUniqueVertices, Dictionary<int, int> mdVertexIndexInUniqueVerticesTexture)
        {
            LightTriangle groupTriangle = null;

            int[] vIndices = lt.GetVertexIndices();

            int vertex1Index = mdVertexIndexInUniqueVertices[vIndices[0]];
            int vertex2Index = mdVertexIndexInUniqueVertices[vIndices[1]];
            int vertex3Index = mdVertexIndexInUniqueVertices[vIndices[2]];

            if (lt is LightTriangleUV)
            {
                int[] tIndices = ((LightTriangleUV)lt).GetTextureIndices();

                int texture1Index = mdVertexIndexInUniqueVerticesTexture[tIndices[0]];
                int texture2Index = mdVertexIndexInUniqueVerticesTexture[tIndices[1]];
                int texture3Index = mdVertexIndexInUniqueVerticesTexture[tIndices[2]];

                groupTriangle = new LightTriangleUV(vertex1Index, vertex2Index, vertex3Index, texture1Index, texture2Index, texture3Index, group_Mesh);
            }
            else
            {
                groupTriangle = new LightTriangle(vertex1Index, vertex2Index, vertex3Index, group_Mesh);
            }

            groupTriangle.Tangent = groupTriangle.P1 - groupTriangle.P0;
            groupTriangle.CalcNormal();

            if (double.IsNaN(groupTriangle.Normal.X) || double.IsNaN(groupTriangle.Normal.Y) || double.IsNaN(groupTriangle.Normal.Z))
            {
                return null;
            }

            string key = lt.Tag;

            if (key != null && materialsByLayerId.ContainsKey(key))
            {
                groupTriangle.MaterialIndex = materialsByLayerId[key];
            }

            return groupTriangle;
        }

        /// <summary>
        /// Gives a fixed colour per group name, compared case-insensitively: proposed is (1,0,0),
        /// existing is (0,1,0), surrounding is grey 0.5, and any other name is zero.
        /// </summary>
        private LightVector GetDefaultReflectance(string group)
        {
            group = group.ToLower();
            if (group == "proposed")
            {
                return new LightVector(1, 0, 0);
            }
            else if (group == "existing")
            {
                return new LightVector(0, 1, 0);
            }
            else if (group == "surrounding")
            {
                return new LightVector(0.5, 0.5, 0.5);
            }

            return LightVector.Zero;
        }

        /// <summary>
        /// Finds the scene nodes whose lower-cased name equals groupName, which callers pass in
        /// lower case, and returns the first matrix child among them. It returns null when no node
        /// matches.
        /// </summary>
        protected virtual XElement GetMatrixElement(string groupName, IEnumerable<XElement> scene_nodes, string groupId = "")
        {
            var group_matrix_desc = scene_nodes.Where(node => node.Attribute("name").Value.ToLower() == groupName);

            if (group_matrix_desc == null || group_matrix_desc.Count() == 0)
            {
                return null;
            }

            return group_matrix_desc.Elements(nameSpace + "matrix").FirstOrDefault();
        }

        /// <summary>
        /// Returns a list holding the node's own 4×4 matrix, read row by row from 16
        /// space-separated numbers, or an empty list when the node has none. When groupNode is
        /// given it is used directly instead of a search by name. For example, "1 0 0 5 0 1 0 0 0 0
        /// 1 0 0 0 0 1" gives a matrix whose row 0 is 1 0 0 5, a shift of 5 in x.
        /// </summary>
        private List<double[,]> GetGeometryMatrix(string groupName, IEnumerable<XElement> scene_nodes, XElement groupNode = null)
        {
            XElement matrix_elements = groupNode != null ? groupNode.Elements(nameSpace + "matrix").FirstOrDefault() : GetMatrixElement(groupName, scene_nodes);

            List<double[,]> matrices = new List<double[,]>();

            if (matrix_elements != null)
            {
                var matrix_array = matrix_elements.Value.ToString().Split(' ').ToList();

                //The length of the matrix should always be 16
                if (matrix_array.Count != 16)
                {
                    throw new Exception("Invalid transformation matrix for group " + groupName);
                }


                int position = 0;

                double[,] matrix = new double[4, 4];
                for (int k = 0; k < 4; k++)
                {
                    for (int n = 0; n < 4; n++)
                    {
                        matrix[k, n] = Double.Parse(matrix_array[position]);
                        position++;
                    }
                }

                matrices.Add(matrix);
            }

            return matrices;
        }

        /// <summary>
        /// Walks one node depth-first. It appends the node's matrix to the inherited stack, emits
        /// its instance_geometry children, expands instance_node references through elements_id,
        /// then recurses into child nodes. Each child gets its own copy of the stack, so siblings
        /// never see each other's matrices.
        /// </summary>
        private void GetGeometryInformation(string parentNodeID, XElement groupNode, List<double[,]> transformationMatrices, string mainGroup, IEnumerable<XElement> matrix_desc, Dictionary<string, XElement> elements_id)
        {
            string groupId = groupNode.Attribute("id").Value.ToString();
            string groupName = groupNode.Attribute("name").Value.ToString().ToLower();

            // Changes the list it is given, which is why callers hand each child a fresh copy.
            transformationMatrices.AddRange(GetGeometryMatrix(groupName, matrix_desc, groupNode));

            if (transformationMatrices == null) throw new Exception("no matrix found for " + groupName);

            var geometry_instances = groupNode.Elements(nameSpace + "instance_geometry");

            if (geometry_instances != null && geometry_instances.Any())
            {
                foreach (var geometry_instance in geometry_instances)
                {
                    string geometryID = geometry_instance.Attribute("url").Value.Split('#').Last();

                    var instanceMaterials = geometry_instance.Descendants(nameSpace + "instance_material").ToList();

                    if (instanceMaterials != null && instanceMaterials.Any())
                    {
                        ApplyColorAndTransformationToTriangles(geometryID, instanceMaterials, transformationMatrices, mainGroup);
                    }
                }
            }

            // An instance_node references a library_nodes entry by id. That entry's geometries are
            // emitted with the current stack, and its own matrix element is not read here, while
            // its child nodes recurse and add their own matrices.
            var node_instances = groupNode.Elements(nameSpace + "instance_node").ToList();

            if (node_instances != null && node_instances.Any())
            {
                foreach (var node_instance in node_instances)
                {
                    string groupIDOfInstanceNode = node_instance.Attribute("url").Value.Split('#').Last();

                    XElement geometryElement = null;

                    // Ids that are not found are skipped.
                    if (elements_id.ContainsKey(groupIDOfInstanceNode))
                    {
                        geometryElement = elements_id[groupIDOfInstanceNode];
                    }

                    if (geometryElement != null)
                    {
                        var geometry_instances_onod = geometryElement.Elements(nameSpace + "instance_geometry");

                        if (geometry_instances_onod != null && geometry_instances_onod.Any())
                        {
                            foreach (var geometry_instance_onod in geometry_instances_onod)
                            {
                                string geometryID = geometry_instance_onod.Attribute("url").Value.ToString().Split('#').Last();

                                var instanceMaterials = geometry_instance_onod.Descendants(nameSpace + "instance_material").ToList();

                                if (instanceMaterials != null && instanceMaterials.Any())
                                {
                                    ApplyColorAndTransformationToTriangles(geometryID, instanceMaterials, transformationMatrices, mainGroup);
                                }
                            }
                        }

                        var node_instances_onod = geometryElement.Elements(nameSpace + "node");

                        if (node_instances_onod != null && node_instances_onod.Any())
                        {
                            foreach (var node_instance_onod in node_instances_onod)
                            {
                                List<double[,]> tmpTransformations = new List<double[,]>(transformationMatrices);

                                GetGeometryInformation(groupId, node_instance_onod, tmpTransformations, mainGroup, matrix_desc, elements_id);
                            }
                        }
                    }
                }
            }

            var nodes = groupNode.Elements(nameSpace + "node");

            if (nodes != null && nodes.Any())
            {
                foreach (var node in nodes)
                {
                    // An exception in one child subtree is swallowed so its siblings are still
                    // read. Errors thrown in the group node itself propagate up to
                    // ImportTriangles.
                    try
                    {
                        List<double[,]> tmpTransformations = new List<double[,]>(transformationMatrices);

                        GetGeometryInformation(groupId, node, tmpTransformations, mainGroup, matrix_desc, elements_id);
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Finds the first visual-scene node, nested under another node, whose lower-cased name
        /// equals groupName, and returns it with its id. Top-level scene nodes are not searched. It
        /// returns null and an empty id when nothing matches.
        /// </summary>
        protected virtual XElement GetGroupElement(string groupName, out string groupId)
        {
            groupId = "";
            var group_elements = daeDoc.Descendants(nameSpace + "library_visual_scenes").Descendants(nameSpace + "visual_scene").Descendants(nameSpace + "node").Descendants(nameSpace + "node")
                .Where(node => node.Attribute("name").Value.ToLower() == groupName);

            if (group_elements != null && group_elements.Count() > 0)
            {
                var groupElement = group_elements.ElementAt(0);
                groupId = groupElement.Attribute("id").Value.ToString();
                return groupElement;
            }

            return null;
        }

        /// <summary>
        /// Reads one main group into a freshly reset shared mesh and returns its triangles.
        /// ImportTriangles calls it once each for existing, proposed and surrounding.
        /// </summary>
        private List<LEntity> GetGroupInformation(string groupName)
        {
            //Reset the lists
            group_Mesh = new LightMesh();
            groupLightTriangles = new List<LEntity>();
            groupUniqueVertices = new Dictionary<LightVector, int>();
            groupUniqueTextureVertices = new Dictionary<LightVector, int>();

            //Set the winid base to a specific numebr
            LastWinId = (((int)Enum.Parse(typeof(Helper.GROUPS), groupName.ToUpper()) + 1)) * 100000;

            string groupId = "";

            XElement groupNode = GetGroupElement(groupName, out groupId);

            // A group that is not found returns the empty list that was just reset.
            if (groupNode == null)
            {
                return groupLightTriangles;
            }

            List<double[,]> transformationMatrices = new List<double[,]>();

            var node_libraries = daeDoc.Descendants(nameSpace + "library_nodes").Elements(nameSpace + "node");
            // Candidate nodes for GetMatrixElement; this is the same node set that GetGroupElement
            // searches.
            var matrix_desc = daeDoc.Descendants(nameSpace + "library_visual_scenes").Descendants(nameSpace + "visual_scene").Descendants(nameSpace + "node").Descendants(nameSpace + "node");
            // Indexes library_nodes entries that have a non-blank id, for instance_node lookups; a
            // repeated id throws on Add.
            var valid_libraries = node_libraries.Where(element => !string.IsNullOrWhiteSpace(element.Attribute("id").Value));
            var elements_id = new Dictionary<string, XElement>();

            foreach (var element in valid_libraries)
            {
                elements_id.Add(element.Attribute("id").Value, element);
            }

            // Starts with an empty stack, so the group node's own matrix is the first one pushed.
            GetGeometryInformation(string.Empty, groupNode, transformationMatrices, groupName, matrix_desc, elements_id);

            return groupLightTriangles;
        }

        /// <summary>
        /// This function is expected to add window triangles to prexisting triangle lists created from the dae file
        /// </summary>
        private void AddWindowTriangles(List<LEntity> exTriangles, List<LEntity> prTriangles, List<LEntity> suTriangles)
        {
            // Without windowTriangles.xml in the job folder, nothing is added. Windows are grouped
            // by lower-cased BuildingName, and only names equal to proposed, surrounding or
            // existing are used.
            var windowBll = new WindowBll();
            string windowFileName = Path.Combine(windowBll.DocumentJobFolder, "windowTriangles.xml");

            if (!File.Exists(windowFileName))
                return;

            var windows = windowBll.GetBy("windowTriangles");
            var groups = windows.GroupBy(w => w.BuildingName);

            var dictWindowsByGroup = new Dictionary<string, List<Window>>();

            foreach (var group in groups)
            {
                var _winds = group.ToList();
                dictWindowsByGroup[group.Key.ToLower()] = _winds;
            }

            // Maps a computed transmittance to its (layer id, material), so windows with exactly
            // equal values share one layer.
            var windowPropertyToMaterial = new Dictionary<double, Tuple<int, Material>>();

            TriangleNet.Meshing.IMesh mesh = null;

            foreach (var kvp in dictWindowsByGroup)
            {
                List<LEntity> triangles = null;

                if (kvp.Key == GROUPS.PROPOSED.ToString().ToLower())
                {
                    triangles = prTriangles;
                }
                else if (kvp.Key == GROUPS.SURROUNDING.ToString().ToLower())
                {
                    triangles = suTriangles;
                }
                else if (kvp.Key == GROUPS.EXISTING.ToString().ToLower())
                {
                    triangles = exTriangles;
                }
                else
                {
                    continue;
                }

                foreach (var window in kvp.Value)
                {
                    int layerId;

                    MaterialDetails details = new MaterialDetails();

                    double trans = window.GlazingTransmitance;

                    // For example, GlazingTransmitance 0.7 with multiplier 1 and maintenance
                    // factor 0.9 gives 0.7 / 0.91 × 0.9 ≈ 0.692.
                    trans = trans / 0.91;

                    trans = trans * window.GlazeMulitplier;

                    trans = trans * window.MaintenanceFactor;

                    if (windowPropertyToMaterial.ContainsKey(trans))
                    {
                        var tuple = windowPropertyToMaterial[trans];

                        layerId = tuple.Item1;
                        details.Material = tuple.Item2;
                    }
                    else
                    {
                        MaterialParameters parameters = new MaterialParameters()
                        {
                            Transmittance = new LightVector(trans),
                            Name = Helper.Material_Types.TRANSLUCENT.ToString()
                        };

                        details.Material = MaterialHelper.CreateMaterial(parameters);

                        details.MaterialString = details.Material.ToString();
                        details.Group = "";
                        details.Name = Helper.Material_Types.TRANSLUCENT.ToString();
                        details.Type = Helper.Material_Types.TRANSLUCENT;

                        // LastWinId continues from where the last GetGroupInformation call
                        // (surrounding) left it, whichever group this window belongs to.
                        layerId = ++LastWinId;

                        LayerMaterial layerMaterial = new LayerMaterial(layerId.ToString(), layerId, false);

                        layerMaterial.LayerID = layerId;

                        windowPropertyToMaterial[trans] = Tuple.Create(layerId, details.Material);

                        // Adds a new entry keyed by the layer id as text; Add throws if that key
                        // already exists.
                        materialColorDict.Add(layerId.ToString(), Tuple.Create(layerMaterial, details));
                    }

                    LightMesh mesh3d;

                    // A group with no triangles yet has no shared mesh, so its first window
                    // starts a fresh one; the group's later windows are appended to that mesh.
                    if (triangles == null || triangles.Count == 0)
                    {
                        mesh3d = new LightMesh();
                    }
                    else
                    {
                        mesh3d = triangles[0].Mesh;
                    }

                    if (!mesh3d.Materials.ContainsKey(layerId))
                    {
                        mesh3d.Materials.Add(layerId, details.Material);
                    }

                    string key = window.Name + "__" + window.Description;

                    // Offset of this window's first vertex; the triangle indices below are
                    // relative to it.
                    int meshVertexCount = mesh3d.Vertices.Count;

                    // Window vertices are appended without rounding or deduplication, shifted by
                    // TranslationPoint when it is not zero.
                    foreach (var vertex in window.Face.Vertecies)
                    {
                        LightVector lightVector = vertex.ToLightVector();

                        if (!TranslationPoint.Equal(Point3D.Zero))
                        {
                            lightVector.X -= TranslationPoint.X;
                            lightVector.Y -= TranslationPoint.Y;
                            lightVector.Z -= TranslationPoint.Z;
                        }

                        mesh3d.Vertices.Add(lightVector);
                    }

                    // A four-vertex face is split along the diagonal between its second and fourth
                    // vertices, so with offset 100 the triangles are (100, 101, 103) and (101,
                    // 102, 103).
                    if (window.Face.Vertecies.Count == 4)
                    {
                        LightTriangle lightTriangle1 = new LightTriangle(meshVertexCount, meshVertexCount + 1, meshVertexCount + 3, mesh3d, layerId);
                        LightTriangle lightTriangle2 = new LightTriangle(meshVertexCount + 1, meshVertexCount + 2, meshVertexCount + 3, mesh3d, layerId);

                        lightTriangle1.Tag = key;
                        lightTriangle2.Tag = key;

                        lightTriangle1.EntityType = (int)LEntity.EntityClass.EC_WINDOW;
                        lightTriangle2.EntityType = (int)LEntity.EntityClass.EC_WINDOW;

                        triangles.Add(lightTriangle1);
                        triangles.Add(lightTriangle2);
                    }
                    else
                    {
                        // Other faces are converted to their local coordinate system on the object
                        // returned by Helper.CloneObject. Only the local X and Y values feed the
                        // TriangleNet polygon.
                        var cs = window.Face.CoordinateSystem;

                        var windowClone = Helper.CloneObject<Window>(window);
                        windowClone.Face.ToLocal(cs);

                        IPolygon polygon = new Polygon(windowClone.Face.Vertecies.Count);

                        foreach (var vertex in windowClone.Face.Vertecies)
                        {
                            LightVector lightVector = vertex.ToLightVector();

                            polygon.Add(new TriangleNet.Geometry.Vertex(double.Parse($"{lightVector.X}"), double.Parse($"{lightVector.Y}")));
                        }

                        try
                        {
                            // Triangulation runs on a task that is given 120 seconds. A timeout or
                            // any triangulation error is logged and rethrown as
                            // ArithmeticException, which ImportTriangles passes on to its caller.
                            Task work = Task.Run(() =>
                            {
                                mesh = polygon.Triangulate();
                            });

                            TimeSpan timeout = TimeSpan.FromSeconds(120);

                            if (!work.Wait(timeout))
                                throw new Exception($"The timeout interval elapsed for triangulation of {window.UniqueId}.");
                        }
                        catch (Exception ex)
                        {
                            BridaNex.Helper.Logger.Log(ex);

                            throw new ArithmeticException("Exception from TriangleNet.dll");
                        }

                        // GetVertexID values are added to the offset, so they are taken as
                        // positions in the order the face's vertices were appended above.
                        foreach (var triangle in mesh.Triangles)
                        {
                            var lightTriangle1 = new LightTriangle(meshVertexCount + triangle.GetVertexID(0), meshVertexCount + triangle.GetVertexID(1), meshVertexCount + triangle.GetVertexID(2), mesh3d, layerId);

                            lightTriangle1.Tag = key;
                            lightTriangle1.EntityType = (int)LEntity.EntityClass.EC_WINDOW;

                            triangles.Add(lightTriangle1);
                        }
                    }
                }
            }
        }
    }
}
