/*
 * Turns a list of triangles into Radiance scene files and runs Radiance's oconv to build octree
 * files on disk: a main octree, a "Dcd" octree that uses a black material file, and a "Cds" octree
 * that uses a file of sun sources. CreateRadianceOctree deletes older outputs, writes the sky
 * files and the geometry file, maps the model folder, then runs oconv either directly or through a
 * macOS shell script. It checks that the main octree file exists and is not empty. The material
 * files that oconv reads are written separately by SaveModelMaterials and SaveWindowMaterials. The
 * "m" name prefix ties material names to the triangle and mixfunc modifiers.
 */
using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;
using DrasaVan.DataAccessLayer.Framework.Materials;
using DrasaVan.Converter;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;

namespace DravoVan.Integrator.RadianceInterface
{
	/// <summary>
	/// The octree itself lives in the .oct files produced by the Radiance tools, not in memory.
	/// Abort can be set from outside while a build runs and is polled between the longer steps.
	/// </summary>
	public class RadOctreeAcceleraterCreater : IAcceleraterCreater
	{
		/// <summary>
		/// Set at the start of each CreateRadianceOctree call. ConvertTrianglesToRad reads it
		/// afterwards to pick the text encoding, so it only holds a valid value after that point.
		/// </summary>
		private bool isMacOS = false;
		/// <summary>
		/// Read only by WriteRadTriangle. When set, triangles with a numeric Tag use a
		/// "Front_..._Back_..." mixfunc modifier, which SaveMaterials defines from the
		/// "TriangleForBackFaceMaterial" entry.
		/// </summary>
		public bool UseMixFuncForBackFaceMaterial = false;
		/// <summary>
		/// Polled between steps; when true, the conversion methods throw
		/// OperationCanceledException, and CreateRadianceOctree rethrows it instead of returning
		/// false.
		/// </summary>
		public bool Abort { get; set; }
		/// <summary>
		/// Prefix shared by every Radiance modifier name this class writes. Layer ID 7 becomes
		/// "m7", and the same "m" prefix is used in triangle modifiers and in mixfunc names, so all
		/// of these must stay in step.
		/// </summary>
		private string RadNamePrefix
		{
			get
			{
				return "m";
			}
		}
		/// <summary>
		/// Copied onto the cloned ModelDetails in Create, so any code that reads the clone sees
		/// Octree as the aggregate method.
		/// </summary>
		public Helper.AggregateMethod AggregateType
		{
			get
			{
				return Helper.AggregateMethod.Octree;
			}
		}
		/// <summary>
		/// Works on a clone of modeldetails so that setting AggregateType does not change the
		/// caller's object. Returns null when the Radiance build fails. On success it returns an
		/// empty Octree marker, because the result is the set of files on disk.
		/// </summary>
		public AccelarateIntersect Create(List<LEntity> shapes,LBBox bbox,ModelDetails modeldetails,int nextTriSetStartIndx)
		{
            // After cloning, MaterialsSection is assigned explicitly from the original, so the
            // clone carries the caller's section object.
            ModelDetails modeldetails2 = modeldetails.CloneObject();
            modeldetails2.MaterialsSection = modeldetails.MaterialsSection;
            modeldetails2.AggregateType = this.AggregateType;


            // CreateRadianceOctree logs its own errors and returns false; only a cancellation
            // escapes from it as an exception.
            if (CreateRadianceOctree(shapes, bbox, modeldetails2) == false)
                return null;


            // The Octree is built with null members and zero, so it holds no geometry; callers
            // must read the octree files named by the model details.
            return new Octree(null, null, 0);
        }

        /// <summary>
        /// Deletes any previous material file first. When modelMaterials is null, the model is left
        /// with no material file at all. The main material path and the black-material path are
        /// both built from BriroliaDir, so both files are written.
        /// </summary>
        public void SaveModelMaterials(ModelDetails modeldetails, MaterialSection modelMaterials,bool useUserMaterialsMap)
		{
			// The delete uses the absolute MaterialRadFilepath, while the write below uses
			// BriroliaDir joined with the relative path. The two must name the same file for the
			// old one to be replaced.
			if (File.Exists(modeldetails.MaterialRadFilepath))
				File.Delete(modeldetails.MaterialRadFilepath);

			if (modelMaterials != null)
			{
				string materialPath = Path.Combine(modeldetails.BriroliaDir, modeldetails.MaterialRadFilepathRelative);
				string blackMaterialPath = Path.Combine(modeldetails.BriroliaDir, modeldetails.BlackMaterialRadFilepathRelative);
				SaveMaterials(modelMaterials.ToDictionary(), useUserMaterialsMap, materialPath, blackMaterialPath);
			}
		}
		/// <summary>
		/// Same flow as SaveModelMaterials, except that no black-material path is passed.
		/// SaveMaterials therefore skips the black file for windows, and the Dcd and Cds octrees
		/// keep the real window materials.
		/// </summary>
		public void SaveWindowMaterials(ModelDetails modeldetails, MaterialSection winMaterials, bool useUserMaterialsMap)
		{
			if (File.Exists(modeldetails.MaterialWindowRadFilepath))
				File.Delete(modeldetails.MaterialWindowRadFilepath);

            // materials for windows
			if (winMaterials != null)
				SaveMaterials(winMaterials.ToDictionary(), useUserMaterialsMap, Path.Combine(modeldetails.BriroliaDir, modeldetails.MaterialWindowRadFilepathRelative));
		}

		/// <summary>
		/// Writes one Radiance definition per distinct material and aliases any later layer whose
		/// definition text is identical. Example: layers 3 and 7 with the same plastic give a full
		/// "m3" definition followed by "void alias m7 m3". When a black path is given, a parallel
		/// file keeps IsDelta materials as they are and aliases every other material to a
		/// zero-reflectance "black". Returns without writing anything, and without deleting
		/// anything, when the dictionary has no entries.
		/// </summary>
		private void SaveMaterials(Dictionary<string, Tuple<LayerMaterial, MaterialDetails>> materialDetailsByLayerName, bool useUserMaterialsMap, string materialPath, string blackMaterialPath = "")
		{
			if (materialDetailsByLayerName.HasNoElement())
				return;

			List<string> lines = new List<string>();
            List<string> radTZBlackFileLines = new List<string>();
            Dictionary<string, string> materialsByName = new Dictionary<string, string>();

			// A Diffuse material with zero colour. It is defined first in the black file so that
			// later "alias ... black" lines refer to an existing modifier.
			Material blackMaterial = new Diffuse(new LightVector(0, 0, 0));
            radTZBlackFileLines.Add(blackMaterial.ToRadString("black"));

			foreach (var kvp in materialDetailsByLayerName)
			{
                // The back-face entry does not describe a real material; it carries the list of
                // front/back pairs and is handled after the loop.
                if (kvp.Key == "TriangleForBackFaceMaterial")
                    continue;

                Tuple<LayerMaterial, MaterialDetails> tuple = kvp.Value;
                LayerMaterial layerMat = tuple.Item1;
                MaterialDetails matdetails = tuple.Item2;
                // Material objects may arrive unparsed, and only the space-split MaterialString is
                // available. The parsed result is stored back on matdetails, so the caller's entry
                // is changed.
                if (matdetails.Material == null)
				{
					int matches = 0;
					matdetails.Material = MaterialHelper.Parse(matdetails.MaterialString.Split(' '), ref matches);
				}

				string materialName =  RadNamePrefix + layerMat.LayerID.ToString();
                // Only affects the comment text. With the user map enabled, IsUserdefined selects
                // "User Defined " or "Layer Color"; otherwise it is "Object or Layer Color".
                string materialBasis = useUserMaterialsMap ? (layerMat.IsUserdefined ? "User Defined " : "Layer Color") : "Object or Layer Color";
				string comment = $"# Material Basis: {materialBasis}, Layer: {kvp.Key}, Group: {layerMat.GroupNames}";
				lines.Add(comment);
                // Decides which version goes into the black file: IsDelta materials keep their
                // real definition or alias, and all others become an alias of "black".
                bool isDeltaType = matdetails.Material.IsDelta();
                if(!isDeltaType)
                    radTZBlackFileLines.Add(comment);

                // The definition rendered with an empty name serves as the deduplication key. Two
                // layers share a definition only when this text matches exactly, including number
                // formatting.
                string materialString = matdetails.Material.ToRadString(string.Empty);
                string existingMaterialName;
                // The first layer with a given definition text owns the full definition. Later
                // layers alias to that owner's name, so the owner's line must be written before
                // any alias of it, which the loop order ensures.
                if (!materialsByName.TryGetValue(materialString, out existingMaterialName))
                {
                    materialsByName.Add(materialString, materialName);
                    lines.Add(matdetails.Material.ToRadString(materialName));
                    if (isDeltaType)
                        radTZBlackFileLines.Add(matdetails.Material.ToRadString(materialName));
                }
                else
                {
                    // Radiance alias reuses the existing modifier under the new name, so every
                    // triangle that refers to "m" plus its own layer ID still resolves.
                    lines.Add($"void alias {materialName} {existingMaterialName}");
                    lines.Add("");

                    if (isDeltaType)
                    {
                        radTZBlackFileLines.Add($"void alias {materialName} {existingMaterialName}");
                        radTZBlackFileLines.Add("");
                    }
                }
                // Each non-delta layer gets its own alias to black, whether its definition was new
                // or shared. Shading in the Dcd and Cds octrees therefore treats those surfaces as
                // black.
                if (!isDeltaType)
                    radTZBlackFileLines.Add($"void alias {materialName} {"black"}\n\n");
            }

            // The entry's MaterialString is a comma-separated list of "front_back" layer-ID pairs.
            // The HashSet removes duplicate pairs before the mixfunc modifiers are written.
            if (materialDetailsByLayerName.ContainsKey("TriangleForBackFaceMaterial"))
			{
				try
				{
					HashSet<string> materialNameSet = new HashSet<string>(materialDetailsByLayerName["TriangleForBackFaceMaterial"].Item2.MaterialString.Split(','));
					List<string> flippedMatNames = new List<string>();
                    foreach (var matName in materialNameSet)
					{
						// Only the first two parts of each pair are used. "12_5" yields mixfunc
						// "Front_m12_Back_m5", which WriteRadTriangle builds in the same way from
						// matId "m12" and Tag "5". An entry with no underscore is skipped.
						string[] mats = matName.Split('_');
						if (mats.Length >= 2)
						{
							string mixMatName = "Front_" + RadNamePrefix + mats[0] + "_Back_" + RadNamePrefix + mats[1];
							string comment = "# Material Basis: Combined material for Front and Back Faces";
							lines.Add(comment);
							// A mixfunc with the Radiance expression if(Rdot,1,0): it picks the
							// first (front) modifier when Rdot is positive and the second (back)
							// one otherwise. Both modifiers are defined earlier in the same file.
							lines.Add("void mixfunc " + mixMatName);
							lines.Add("4 " + (RadNamePrefix + mats[0] + " " + RadNamePrefix + mats[1] + " if(Rdot,1,0) ."));
							lines.Add("0");
							lines.Add("0");
                            lines.Add("");

                            radTZBlackFileLines.Add(comment);
                            // In the black file the combined modifier becomes black as a whole,
                            // whatever its two parts are.
                            radTZBlackFileLines.Add($"void alias {mixMatName} {"black"}\n\n");
                            flippedMatNames.Add(matName);
                        }
                    }

                    // The accepted pairs are written to mixFuncPairs.txt, beside the main material
                    // file. If anything in this block throws, the lines already added stay and
                    // both files are still written below.
                    if (flippedMatNames.Count > 0)
                    {
                        var pairedFlippedMatFilepath = Path.Combine(Directory.GetParent(materialPath).ToString(), "mixFuncPairs.txt");
                        File.WriteAllLines(pairedFlippedMatFilepath, flippedMatNames);
                    }
                }
				catch
				{ }
			}

			// Write both files
			File.WriteAllLines(materialPath, lines);
			// Window materials pass no black path, so only model materials produce the black file.
			if (!string.IsNullOrWhiteSpace(blackMaterialPath))
			{
                File.WriteAllLines(blackMaterialPath, radTZBlackFileLines);
            }
		}

		#region Creation of Radiance Octree(RIF) files for accerelater
		/// <summary>
		/// Builds every octree output for md. The order matters: old files are deleted, then the
		/// sky and geometry files are written, then oconv runs on the mapped folder, and finally
		/// the main octree is checked. Returns false on an empty triangle list or on any error
		/// other than cancellation, after logging it. Cancellation is rethrown to the caller.
		/// </summary>
		public bool CreateRadianceOctree(List<LEntity> triangles, LBBox bbox, ModelDetails md)
		{
            try
            {
                Helper.Logger.Log("Creating Octree...");


                // input validation

                if (triangles.HasNoElement())
                {
                    Helper.Logger.Log("No triangle is provided.", LogCategory.Error);
                    return false;
                }


                //clean the older files
                FileHelper.DeleteFiles(new[] { md.AssetDir, md.SkyFolder, md.AggregateFolder }, new[] { md.GroupName.ToString() + "*.rad", md.AggregateName + "*." + "oct", "sky*.rad" });

                // Must be set before ConvertTrianglesToRad, which reads isMacOS to choose the
                // encoding of the geometry file.
                isMacOS = Helper.PlatFormID == PlatformID.MacOSX;

                WriteSkyRadFiles(md);


                // creating triangle to octree for accelarator..
                ConvertTrianglesToRad(md.AssetFilePath, md.GroundReflectivity, triangles, bbox);


                if (this.Abort)
                    throw new OperationCanceledException("Conversion cancellation requested by the user");


                // Create octree
                bool success;
                // success reports whether an existing mapping was reused. The finally block below
                // removes the mapping only when this call created it, even if oconv throws.
                string mappath = Helper.MapDrive(md.BriroliaDir, out success);

                try
                {
                    Directory.CreateDirectory(md.AggregateFolder);

                    // The macOS path writes one script and runs all the commands together. The
                    // other path runs each command as soon as it is built.
                    if (isMacOS)
                        ConvertRadToOctMacOS(md, mappath);
                    else
                        ConvertRadToOct(md, mappath);
                }
                finally
                {
                    if (!success) // unmap if not using existing mapped network path
                        Helper.UnMapDrive(mappath);
                }


                // Only the main octree is checked. A missing or empty file there is the usual sign
                // that the Radiance tools could not be run, and it becomes the logged error.
                FileInfo fi = new FileInfo(md.AggregateFilePath);
                if (!fi.Exists || fi.Length == 0)
                    throw new Exception("No octree file has been created. \nPlease make sure Radiance is installed and is added to system PATH.");

                Helper.Logger.Log(string.Format("{0} Triangles. done", triangles.Count));

            }
            catch (OperationCanceledException oce)
            {
                // Kept apart from the general catch so that cancellation reaches the caller
                // instead of becoming a false result.
                throw oce;
            }

            catch (Exception e)
			{
                Helper.Logger.Log(e, "", LogCategory.Error);
                return false;
			}

			return true;
		}

		/// <summary>
		/// Runs oconv three times from relative paths: the main octree from Sky.rad and the real
		/// materials, the "Dcd" octree from Sky.rad and the black materials, and the "Cds" octree
		/// from Suns.rad and the black materials. Materials are listed before geometry because
		/// oconv needs modifiers defined before the surfaces that use them.
		/// </summary>
		private void ConvertRadToOct(ModelDetails md, string mappath)
		{
			// Use oconv from Radiance to create octree
			// will need updating for furniture, may need throughput weighted version of oconv
            string skyfilepath = Path.Combine(md.SkyFolderRelative, "Sky.rad");

            // The window material file is optional. When it is absent, only an extra space goes
            // into the argument list.
            string windowMatsFilepath = File.Exists(md.MaterialWindowRadFilepath) ? md.MaterialWindowRadFilepathRelative : string.Empty;
            string arguments = $"{skyfilepath} {windowMatsFilepath} {md.MaterialRadFilepathRelative} {md.AssetFilePathRelative} > {md.AggregateFilePathRelative}";

            List<string> errorsInExec = new List<string>();
			errorsInExec = Helper.RunCommands("oconv " + arguments, mappath, true, true, null, true);

            // Only error lines that contain "overflow" stop the build; other reported errors are
            // ignored, and the file check in CreateRadianceOctree catches an empty result.
            if (errorsInExec.HasElement())
				errorsInExec.ForEach(err => { if (err.Contains("overflow")) { throw new Exception("Radiance oconv command failed to complete."); } });

			if (this.Abort)
				throw new OperationCanceledException("Conversion cancellation requested by the user");

			// Creates RIF graph for windows with 1) no materials(dcd) to calculate direct views, 2) sun position at different times of month(cds) to calculate direct sun on floor

			Helper.Logger.Log("Creating extra octrees for climate calculations");

			string skylightFilepath = Path.Combine(md.AggregateFolderRelPath, md.AggregateName + "Dcd." + md.AggregateExtension);
			arguments = $"{skyfilepath} {(File.Exists(md.MaterialWindowRadFilepath) ? md.MaterialWindowRadFilepathRelative : string.Empty)} {md.BlackMaterialRadFilepathRelative} {md.AssetFilePathRelative} > {skylightFilepath}";

            Helper.RunCommands("oconv " + arguments, mappath, true, true, null, true);

			if (this.Abort)
				throw new OperationCanceledException("Conversion cancellation requested by the user");

            // for sun file octree
            string octreeSunOconvPath = Path.Combine(md.AggregateFolderRelPath, md.AggregateName + "Cds." + md.AggregateExtension);
			// WriteAllText starts Suns.rad afresh with the "solar" light modifier. The command
			// below appends to the file with ">>", so this write must come first or the sun
			// sources would have no modifier and would pile up across runs.
			File.WriteAllText(Path.Combine(md.SkyFolder, "Suns.rad"), "void light solar 0 0 3 1e6 1e6 1e6\n");
			string relSunPath = Path.Combine(md.SkyFolderRelative, "Suns.rad");

			// Generates one "solar source" per record of the cnt/rcalc pipeline. Each line takes
			// its direction from Dx Dy Dz, as defined by reinsrc.cal, and uses a 0.533 degree
			// angular size. The doubled braces in the C# string produce the literal ${Dx} syntax.
			Helper.RunCommands($"cnt 5165 | rcalc -e MF:6 -f reinsrc.cal -e Rbin=recno -o \"solar source sun 0 0 4 ${{Dx}} ${{Dy}} ${{Dz}} 0.533\" >> \"{relSunPath}\"", mappath, false, true);

			if (this.Abort)
				throw new OperationCanceledException("Conversion cancellation requested by the user");

			// Same inputs as the Dcd octree, except that Suns.rad takes the place of Sky.rad. The
			// errors from this last oconv run are collected but not checked.
			arguments = $"{Path.Combine(md.SkyFolderRelative, "Suns.rad")} {(File.Exists(md.MaterialWindowRadFilepath) ? md.MaterialWindowRadFilepathRelative : string.Empty)} {md.BlackMaterialRadFilepathRelative} {md.AssetFilePathRelative} > {octreeSunOconvPath}";

            errorsInExec = Helper.RunCommands("oconv " + arguments, mappath, true, true, null, true);
		}

		/// <summary>
		/// macOS counterpart of ConvertRadToOct. Each command gets full quoted paths under mappath
		/// and the Radiance bin folder prefix, and the commands are collected into one script run
		/// at the end by RunScriptsAsCommandMac. The Abort checks in between therefore happen
		/// before any command has run.
		/// </summary>
		private void ConvertRadToOctMacOS(ModelDetails md, string mappath)
		{
			string relSkyPath = Path.Combine(md.SkyFolderRelative, "Sky.rad");

			List<string> errorsInExec = new List<string>();
			List<string> scriptText = new List<string>();

			// Use oconv from Radiance to create octree
			// will need updating for furniture, may need throughput weighted version of oconv
			string arguments = $"\"{Path.Combine(mappath, relSkyPath)}\" \"{(File.Exists(md.MaterialWindowRadFilepath) ? Path.Combine(mappath, md.MaterialWindowRadFilepathRelative) : string.Empty)}\" \"{Path.Combine(mappath, md.MaterialRadFilepathRelative)}\" \"{Path.Combine(mappath, md.AssetFilePathRelative)}\" > \"{Path.Combine(mappath, md.AggregateFilePathRelative)}\"";

			// Nothing runs here; the command is only queued in scriptText, in the same order as in
			// ConvertRadToOct.
			scriptText.Add(Helper.RadianceBinFolder + "/oconv " + arguments);

			if (errorsInExec.HasElement())
				errorsInExec.ForEach(err => { if (err.Contains("overflow")) { throw new Exception("Radiance oconv command failed to complete."); } });

			if (this.Abort)
				throw new OperationCanceledException("Conversion cancellation requested by the user");


			// Creates RIF graph for windows with 1) no materials(dcd) to calculate direct views, 2) sun position at different times of month(cds) to calculate direct sun on floor

			Helper.Logger.Log("Creating extra octrees for climate calculations");

			string octreeWindowDcdPath = Path.Combine(md.AggregateFolderRelPath, md.AggregateName + "Dcd." + md.AggregateExtension);
			arguments = $"\"{Path.Combine(mappath, relSkyPath)}\" \"{(File.Exists(md.MaterialWindowRadFilepath) ? Path.Combine(mappath, md.MaterialWindowRadFilepathRelative) : string.Empty)}\" \"{Path.Combine(mappath, md.BlackMaterialRadFilepathRelative)}\" \"{Path.Combine(mappath, md.AssetFilePathRelative)}\" > \"{Path.Combine(mappath, octreeWindowDcdPath)}\"";
			scriptText.Add(Helper.RadianceBinFolder + "/oconv " + arguments);

			string octreeSunOconvPath = Path.Combine(md.AggregateFolderRelPath, md.AggregateName + "Cds." + md.AggregateExtension);
			// Suns.rad is created now, before the script runs, so the appended sun sources land
			// after the solar modifier.
			File.WriteAllText(Path.Combine(md.SkyFolder, "Suns.rad"), "void light solar 0 0 3 1e6 1e6 1e6\n");
			string relSunPath = Path.Combine(md.SkyFolderRelative, "Suns.rad");

			// Same sun pipeline as on other platforms, with absolute tool paths and reinsrc.cal
			// taken from a fixed Radiance library folder. Single quotes stop the shell from
			// expanding ${Dx}.
			scriptText.Add(Helper.RadianceBinFolder + "/cnt 5165 | " + Helper.RadianceBinFolder + "/rcalc -e MF:6 -f /usr/local/radiance/lib/reinsrc.cal -e Rbin=recno -o 'solar source sun 0 0 4 ${Dx} ${Dy} ${Dz} 0.533' >> \"" + Path.Combine(mappath, relSunPath) + "\"");

			if (this.Abort)
				throw new OperationCanceledException("Conversion cancellation requested by the user");

			arguments = $"\"{Path.Combine(mappath, relSunPath)}\" \"{(File.Exists(md.MaterialWindowRadFilepath) ? Path.Combine(mappath, md.MaterialWindowRadFilepathRelative) : string.Empty)}\" \"{Path.Combine(mappath, md.BlackMaterialRadFilepathRelative)}\" \"{Path.Combine(mappath, md.AssetFilePathRelative)}\" > \"{Path.Combine(mappath, octreeSunOconvPath)}\"";
			scriptText.Add(Helper.RadianceBinFolder + "/oconv " + arguments);

			// The whole conversion runs here in one call. The check of the main octree file
			// afterwards is the only confirmation that it succeeded.
			Helper.RunScriptsAsCommandMac(mappath, "radianceConversion", scriptText);
		}
		#endregion//--------------------------------------Region Rendering Native Octree (.oct) files


		/// <summary>
		/// Writes each LightTriangle as a Radiance polygon named after its index in the full list.
		/// Any other entity is skipped, so polygon names may have gaps. The file ends with a ground
		/// ring sized from bbox.
		/// </summary>
		private void ConvertTrianglesToRad(string filename, double groundRefl, List<LEntity> triangles, LBBox bbox)
		{
            Dictionary<Material, string> materialIds = new Dictionary<Material, string>(new MaterialEqualityComparer());

            // On macOS the file is written as UTF-8 without a byte-order mark; elsewhere the
            // system default encoding is used.
            Encoding encoding = isMacOS ? new UTF8Encoding(false) : Encoding.Default;

            using (StreamWriter sw = new StreamWriter(filename, false, encoding, 1024 * 64))
			{
				sw.WriteLine("#");
				sw.WriteLine("#");
				sw.WriteLine("#Triangles");
				sw.WriteLine("#");

				for (int i=0;i< triangles.Count;i++)
				{
                    if (this.Abort)
                        throw new OperationCanceledException("Conversion cancellation requested by the user");

                    // Write triangle to file
                    LightTriangle lightTriangle = triangles[i] as LightTriangle;
					if (lightTriangle == null)
						continue;

					// The modifier is "m" plus the triangle's MaterialIndex, so it must match a
					// name defined in the material files written by SaveMaterials.
					WriteRadTriangle(lightTriangle, RadNamePrefix + lightTriangle.MaterialIndex.ToString(), sw, i);
				}

				// end out with an infinite slightly sloping ground-plane
				LightVector groundCol = new LightVector(groundRefl);
				// Example: a bbox from (0,0,0) to (20,10,3) gives a ring centred at (10,5) at z =
				// -0.01, with outer radius 20 (the largest extent, truncated to an integer) and
				// inner radius 0.
				LightVector center = (bbox.Min() + bbox.Max()) / 2;

				sw.WriteLine("#");
				sw.WriteLine("#");
				sw.WriteLine("#Ground plane");
				sw.WriteLine("void plastic ground_mat");
				sw.WriteLine("0");
				sw.WriteLine("0");
				// The same ground reflectance goes into red, green and blue, with zero specularity
				// and roughness, rounded to two decimals.
				sw.WriteLine(String.Format("5 {0:F2} {1:F2} {2:F2} 0 0", groundCol.X, groundCol.Y, groundCol.Z));
				// The ring sits 0.01 below the lowest point of the model so that it does not
				// coincide with faces at the base. Its normal points straight up.
				sw.WriteLine("ground_mat ring ground_plane");
				sw.WriteLine("0");
				sw.WriteLine("0");

				//cen[x]	cen[y]	cen[z]	rad
				sw.WriteLine(String.Format("8 {0:F2} {1:F2} {2:F2}", center.X, center.Y, (bbox.Min().Z - 0.01)));
				//norm[x]	norm[y]	norm[z]
				sw.WriteLine("  0 0 1");
				//radMax	radMin
				sw.WriteLine(String.Format("  {0} 0", (int)Math.Max(Math.Max(bbox.Max().X - bbox.Min().X, bbox.Max().Y - bbox.Min().Y), bbox.Max().Z - bbox.Min().Z)));
			}
		}

		/// <summary>
		/// Creates the sky folder and writes three skies: Sky.rad, a gensky sky at a fixed ratio,
		/// SkyDC.rad for rfluxmtx, and SkyCumulative.rad, a sky driven by the solarCumulativeSky
		/// function file.
		/// </summary>
		private void WriteSkyRadFiles(ModelDetails md)
		{
			Directory.CreateDirectory(md.SkyFolder); // Need to create it beore

			// NOTE: using default time and year. May or may not work with CIE overcast sky

			// 1) Cacheing sky
			//localtime for mac needs to be passed but these methods gets called several times for each instance of timeslice simulation 
			WriteSkyRad(md.SkyFolder, md.Skytype, true, md.LocalTime, md.LocationInfo.Latitude, md.LocationInfo.Longitude, md.LocationInfo.Timezone, "", "Sky");
			// The sky subdivision becomes the Reinhart "h=r" value in the rfluxmtx header of
			// SkyDC.rad.
			WriteSkyDC(md.SkyFolder, md.TregenzaSkySubDivision);

			// Reinhart sky for illuminance
			WriteSkyRadWithFunction(md.SkyFolder, "SkyCumulative", Path.Combine(md.SkyFolderRelative, "solarCumulativeSky"));
		}

		//"gensky" simply creates an analytic description of the sky without an actual solar disk, whereas at f61 +f7 we are producing the solar radiance distribution explicitly as a series of sun source polygons. We do NOT want to do this for every sky file when only one sun file is required for rendering.
		//[https://radiance-online.org/learning/tutorials/using-skies]
		public void WriteSkyRad(string folderpath, Helper.SkyType skytype, bool isRatio,DateTime localtime,double latitude, double longitude, double timezone, string weatherfile, string skyfilename) // brightness is used when top sky diffuse has size same size of ground
		{
			// Sun position and zenith radiance are computed only when isRatio is false. The ratio
			// branches use "-B 100" instead, which avoids needing a sun for that case.
			SunLocation sun = null;
            if (!isRatio)
			{
				sun = new SunLocation("", longitude, latitude, timezone);
				sun.CalcSolarPositionAndIrradiance(longitude, latitude, timezone, localtime, skytype);
			}
               

            string content = "";
			// gensky -c gives a CIE overcast sky and -u a uniform cloudy sky. "-ang 45 0" fixes
			// the sun altitude and azimuth, so date and location play no part in these two types.
			if (skytype == Helper.SkyType.Overcast) // cie sky gave better results that brightness
			{
				content = "!gensky -ang 45 0 -c " + (isRatio ? "-B 100" : "-b " + sun.ZenithRadiance);
			}
			else if (skytype == Helper.SkyType.MonochromeOvercastDesrt)
			{
				content = "!gensky -ang 45 0 -u " + (isRatio ? "-B 100" : "-b " + sun.ZenithRadiance);
			}
			else if( skytype == Helper.SkyType.previewSky) // clear sky is useful for lighting visualization using daysim but using this sky as backdrop may overlight window area for images having day time
			{
				// gensky takes GMT and a west-positive longitude. Example: a local time of 13:00
				// with timezone +1 becomes 12:00GMT, and a longitude of 10 is passed as -10. "+s"
				// asks for a sunny sky with a sun.
				localtime = localtime.AddHours(-timezone);
				content = $"!gensky {localtime.Month} {localtime.Day} {localtime.Hour}:{localtime.Minute}GMT {"+"}s -a {latitude} -o {-longitude}";
            }
            else if(skytype == Helper.SkyType.climateBased)
            {
                // get convert weather file to wea
                string destinationfilepath = WEAImporter.GetWeaFilepath(Path.GetFileNameWithoutExtension(weatherfile));
                // The EPW file is converted to WEA and parsed hourly for the full year. The record
                // whose month, day and hour match localtime supplies the two illuminances for
                // gendaylit.
                WEAImporter.ConvertEpwToWea(weatherfile, destinationfilepath);

                // get data
                ClimateHour climateHour = new ClimateHour()
                { ExcludeWeekends = false, FilterHours = false, MinutesStep = 60, PickHighestHours= false,SunriseToSunset = false};
                WeatherData wd = default(WeatherData);
                wd.Records = new List<WeatherDataRecord>();
                double longestDaylightHours = 0;
                WEAImporter.Parse(destinationfilepath, null, climateHour, Helper.ClimateFileDateFilter.FullYear, ref longestDaylightHours, ref wd);

                WeatherDataRecord wdr = wd.Records.Find(r => r.Time.Month == localtime.Month && r.Time.Day == localtime.Day && r.Time.Hour == localtime.Hour);
                // A record whose Time is DateTime.MinValue is treated as not found, and no sky
                // file is written.
                if (wdr.Time == DateTime.MinValue)
                    throw new Exception($"cannot find the record in weather file for Month: {localtime.Month} Day: {localtime.Day}, Hour: {localtime.Hour}");
                
                Console.WriteLine($"Direct Normal Illuminance: {wdr.DirectNormalIlluminance}, Diffuse Horizontal Illuminance: {wdr.DiffuseHorizontalIlluminance}");

                // Use gendaylit to create sky
                content = new GendaylitCommand(string.Empty, wd.LocationInfo.Latitude, -wd.LocationInfo.Longitude, -wd.LocationInfo.Timezone, localtime, wdr.DirectNormalIlluminance, wdr.DiffuseHorizontalIlluminance)
                {   IsInlineCommand = true}.ToString();
            }

			using (StreamWriter sw = File.CreateText(Path.Combine(folderpath, skyfilename + ".rad")))
			{
				// A leading "!" makes Radiance run the generator command and read its output. Any
				// sky type not handled above leaves content empty, and then only the glow
				// definitions are written.
				sw.WriteLine(content);
                sw.WriteLine();
                //write sky
                sw.WriteLine("skyfunc glow sky_glow");
				// The sky_glow and ground_glow sources are hemispheres of 180 degrees facing +Z
				// and -Z, so the gensky or gendaylit skyfunc covers all directions.
				sw.WriteLine("0");
				sw.WriteLine("0");
				sw.WriteLine("4 1 1 1 0");
				sw.WriteLine("sky_glow source sky");
				sw.WriteLine("0");
				sw.WriteLine("0");
				sw.WriteLine("4 0 0 1 180");
                sw.WriteLine();

                //write ground
                sw.WriteLine("skyfunc glow ground_glow");
				sw.WriteLine("0");
				sw.WriteLine("0");
				sw.WriteLine("4 1 1 1 0");
				sw.WriteLine("ground_glow source ground");
				sw.WriteLine("0");
				sw.WriteLine("0");
				sw.WriteLine("4 0 0 -1 180");
			}

		}
		/// <summary>
		/// Writes constant-glow sky and ground hemispheres tagged for rfluxmtx. The ground uses a
		/// uniform hemisphere ("h=u"), the sky uses Reinhart subdivision "h=r" plus the given
		/// level, and both take Y as the up direction.
		/// </summary>
		public void WriteSkyDC(string folderpath, int skysubdiv)
		{
			using (StreamWriter sw = File.CreateText(Path.Combine(folderpath, "SkyDC.rad")))
			{
				sw.WriteLine("#@rfluxmtx h=u u=Y");

				//write ground
				sw.WriteLine("void glow ground_glow");
				sw.WriteLine("0");
				sw.WriteLine("0");
				sw.WriteLine("4 1 1 1 0");
				sw.WriteLine("ground_glow source ground");
				sw.WriteLine("0");
				sw.WriteLine("0");
				sw.WriteLine("4 0 0 -1 180");

				// write sky
				sw.WriteLine($"#@rfluxmtx h=r{skysubdiv} u=Y");
				sw.WriteLine("void glow sky_glow");
				sw.WriteLine("0");
				sw.WriteLine("0");
				sw.WriteLine("4 1 1 1 0");
				sw.WriteLine("sky_glow source sky");
				sw.WriteLine("0");
				sw.WriteLine("0");
				sw.WriteLine("4 0 0 1 180");
			}
		}

		/// <summary>
		/// Used for simulationg timeslice/ hourly calculation for Middaylight Autonomy
		/// </summary>
		public void WriteSkyRadWithFunction(string folderpath, string skyfilename, string funcfile)
		{
			// funcfile is passed without an extension and ".cal" is appended. The brightfunc reads
			// its brightness from the "skybright" variable in that file, and the glow is shaped by
			// it over the upper hemisphere.
			using (StreamWriter sw = File.CreateText(Path.Combine(folderpath, skyfilename + ".rad")))
			{
                //Reinhart skyfunc
                //  https://github.com/LBNL-ETA/Radiance/blob/master/src/util/skyfunc.c
                // skybright is defined in :https://github.com/LBNL-ETA/Radiance/blob/master/src/cal/sky.cal
                //  https://github.com/LBNL-ETA/Radiance/blob/master/src/cal/reinsrc.cal
                //figure out sky brigtness and not sun brightness as sun is considered only through cached sun file
                sw.WriteLine("void brightfunc skyfunc");
				sw.WriteLine($"2 skybright {funcfile}.cal");
				sw.WriteLine("0");
				sw.WriteLine("0");

				sw.WriteLine("skyfunc glow sky_glow");
				sw.WriteLine("0");
				sw.WriteLine("0");
				sw.WriteLine("4 1 1 1 0");

				sw.WriteLine();
				sw.WriteLine("sky_glow source sky");
				sw.WriteLine("0");
				sw.WriteLine("0");
				sw.WriteLine("4 0 0 1 180");
			}
		}

		/// <summary>
		/// Writes one three-vertex polygon with the given modifier. When back-face mixing is on, a
		/// numeric Tag redirects the modifier to the matching mixfunc, for example "m12" with Tag
		/// "5" becomes "Front_m12_Back_m5". A Tag equal to "TriangleForBackFaceMaterial" writes
		/// nothing.
		/// </summary>
		public void WriteRadTriangle(LightTriangle tri, string matId, StreamWriter sw, int index)
		{
            if (UseMixFuncForBackFaceMaterial && !string.IsNullOrWhiteSpace(tri.Tag))
            {
                if (tri.Tag == "TriangleForBackFaceMaterial")
                    return;
                int backfaceSameAsParentMatId = -1;
                // A non-numeric Tag keeps the original modifier.
                if (!int.TryParse(tri.Tag, out backfaceSameAsParentMatId))
                    backfaceSameAsParentMatId = -1;

                if (backfaceSameAsParentMatId != -1)
                {
                    matId = $"Front_{matId}_Back_{RadNamePrefix}{backfaceSameAsParentMatId}";
                }
            }

            sw.WriteLine(matId + " polygon tri" + index);
			sw.WriteLine("0");
			sw.WriteLine("0");

			//if the triangle type is colliding triangle only then write or if the light is greater than 1 then only write the colliding Triangle as overlapping triangles are discarded.
			// -1 is reserved for colliding triangles
			if (tri.EntityType >= -1)
			{
				// Radiance derives a polygon's front side from its vertex order, so writing P0,
				// P2, P1 here flips the normal compared with the P0, P1, P2 order used for
				// EntityType below -1.
				sw.WriteLine("9 " + tri.P0.X + " " + tri.P0.Y + " " + tri.P0.Z);
				sw.WriteLine("  " + tri.P2.X + " " + tri.P2.Y + " " + tri.P2.Z);
				sw.WriteLine("  " + tri.P1.X + " " + tri.P1.Y + " " + tri.P1.Z);
				return;
			}
			sw.WriteLine("9 " + tri.P0.X + " " + tri.P0.Y + " " + tri.P0.Z);
			sw.WriteLine("  " + tri.P1.X + " " + tri.P1.Y + " " + tri.P1.Z);
			sw.WriteLine("  " + tri.P2.X + " " + tri.P2.Y + " " + tri.P2.Z);
		}

		#region Client Implementation
		/// <summary>
		/// Only single-set creation is offered; combining several triangle sets always throws.
		/// </summary>
		public AccelarateIntersect CreateCombined(List<LEntity> shapes, LBBox bbox, ModelDetails modeldetails, int set2StartIndx, int set3StartIndx)
		{
			throw new NotSupportedException();
		}
		#endregion
	}
}
