/*
 * Turns facade faces of Revit elements into calculation meshes of grid points, and shows
 * calculated values back on faces through Revit's analysis visualization framework. CreateMesh and
 * CreateMeshes build meshes through CreateMeshInternal and CreateGridPoints. InsertLegend creates
 * or updates a named analysis display style and registers a result schema of that name on each
 * target view's spatial field manager. InsertMeshes then looks those schemas up through GetSFMs
 * and CreateSFMs and adds one spatial field primitive per face, recording each primitive index in
 * a static map that DeleteMeshes later reads to remove them. Because a view without the layer's
 * schema is skipped, InsertLegend has to run for a layer before InsertMeshes can show anything.
 */
namespace ZallaRia.DataAccessLayer
{
    using System;
    using System.Collections.Generic;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Analysis;
    using static BridaNex.Helper;
    using DrasaVan.BusinessLayer.Settings;
    using DrasaVan.DataAccessLayer;
    using DrasaVan.DataAccessLayer.Framework;
    using DrasaVan.DataAccessLayer.Framework.Materials;
    using System.Drawing;
    using System.Linq;
    using BridaNex;
    using Color = System.Drawing.Color;
    using Mesh = DrasaVan.DataAccessLayer.Framework.Mesh;
    using Material = Autodesk.Revit.DB.Material;
    using Face = Autodesk.Revit.DB.Face;
    using View = Autodesk.Revit.DB.View;
    using Settings = DrasaVan.BusinessLayer.Settings.Settings;

    /// <summary>
    /// Pairs a view's spatial field manager with the index of a result schema registered on it. A
    /// schemaId of -1 means no schema was found, which only CreateSFMs' active-view branch
    /// produces; InsertMeshes skips such pairs.
    /// </summary>
    internal class SFMResult
    {
		public SpatialFieldManager sfm;
		public int schemaId;
        public SFMResult(SpatialFieldManager _sfm, int _schemaId)
		{
			this.sfm = _sfm;
			this.schemaId = _schemaId;
		}
	}
	
	/// <summary>
	/// Revit Data Access Layer class defines all data access methods related to facade.
	/// </summary>
	internal class RevitFacadeDal : RevitBaseDal, IFacadeDal
	{

        public List<CalculationType> SupportedFacadeCalcTypes { get { return supportedFacadeCalcTypes; } }

        /// <summary>
        /// Calculation types this layer handles on facades, returned as the same list instance
        /// through SupportedFacadeCalcTypes.
        /// </summary>
        private List<CalculationType> supportedFacadeCalcTypes = new List<CalculationType>
        {
            CalculationType.SunOnFacade_DaylightHours,
            CalculationType.WindowDaylightFactor,
            CalculationType.SunOnFacade_FromSunrise,
            CalculationType.SunOnFacade_Total,
            CalculationType.SunOnFacade_Winter,
            CalculationType.SunOnFacadeWithShadow,
            CalculationType.SFP
        };

        /// <summary>
        /// Static and shared by every instance: ids of the meshes InsertMeshes has placed, compared
        /// with IDEqualityComparer so equal ids count once.
        /// </summary>
        private static HashSet<ID> meshIds;

        /// <summary>
        /// Static and shared by every instance: for each key from GetHashCode (element, link,
        /// layer, document path), the manager/primitive-index pairs InsertMeshes added.
        /// DeleteMeshes removes those primitives and empties the list but keeps the key.
        /// </summary>
        private static Dictionary<long, List<Tuple<SFMResult, int>>> _sfp_indices;

        public RevitFacadeDal()
        {
            // The shared collections are created by the first instance only; later instances keep
            // what earlier ones recorded.
            if (_sfp_indices == null) _sfp_indices = new Dictionary<long, List<Tuple<SFMResult, int>>>();
            if (meshIds == null) meshIds = new HashSet<ID>(new IDEqualityComparer());
        }

        /// <summary>
        /// Builds a mesh for every id that yields one, sharing a single highlight material across
        /// all of them. The first mesh of a SerializableId gets SubEntityId 0 and each later one
        /// the next number, so ids 5, 5, 7 give 0, 1, 0; ids that give no mesh use up no number. If
        /// an exception occurs it is handled and the meshes built so far are returned.
        /// </summary>
        public List<Mesh> CreateMeshes(ID[] ids, Double quadLength, Color highlightColor, List<FaceType> excludedOrientations, IConnectionDal conn)
		{
			var meshList = new List<Mesh>();

			try
			{
				// Converts the requested cell size to Revit's internal length units;
				// CreateGridPoints and the face UV bounds work in those units.
				double meshLengthInInteralUnit = quadLength * toFoot;

                // Revit Logic
                Material facadeMaterial = null;
				// Color.Empty means no highlight: no material is made and faces are not painted.
				// Otherwise the name comes from the colour's name, so a named colour such as Red
				// gives SELLARIO_Facade_Red_Material.
				if (highlightColor != Color.Empty)
				{
					var facadeMaterialParams = new MaterialParameters
					{
						Name = string.Format("SELLARIO_Facade_{0}_Material", highlightColor.Name),
						Reflectance = new LightVector(highlightColor.R, highlightColor.G, highlightColor.B)
					};
					facadeMaterial = RevitHelper.CreateMaterial(document, facadeMaterialParams);
				}

                // Revit id can be same for family instances, so we will have to pass the same id twice
                // to get all the meshes if there are family instances in an IFC.
                Dictionary<long, int> quadCountDic = new Dictionary<long, int>();
				foreach (var id in ids)
				{
					var mesh = CreateMeshInternal(id, meshLengthInInteralUnit, highlightColor,
												  excludedOrientations, conn, facadeMaterial);
					if (mesh is null) continue;
                    int quadCount = 0;                    
                    long revitId = id.SerializableId;
                    if (quadCountDic.ContainsKey(revitId))
                    {
                        quadCount = quadCountDic[revitId] + 1;
                    }
                    quadCountDic[revitId] = quadCount;
					mesh.SubEntityId = quadCount;
					mesh.QuadLength = quadLength;
					meshList.Add(mesh);
				}
			}
			catch (Exception ex)
			{
				HandleException(ex);
			}

			return meshList;
		}

		/// <summary>
		/// Single-id form of CreateMeshes, with the same material handling. It returns null when
		/// the element has no face, the face faces an excluded orientation, no grid point fits, or
		/// an exception is handled.
		/// </summary>
		public Mesh CreateMesh(ID id, Double quadLength, Color highlightColor, List<FaceType> excludedOrientations, IConnectionDal conn)
		{
			Mesh mesh = null;

			try
			{
				double meshLengthInInteralUnit = quadLength * toFoot;

				//Revit Logic
				Material facadeMaterial = null;
				if (highlightColor != Color.Empty)
				{
					var facadeMaterialParams = new MaterialParameters
					{
						Name = string.Format("SELLARIO_Facade_{0}_Material", highlightColor.Name),
						Reflectance = new LightVector(highlightColor.R, highlightColor.G, highlightColor.B)
					};
					facadeMaterial = RevitHelper.CreateMaterial(document, facadeMaterialParams);
				}

				mesh = CreateMeshInternal(id, meshLengthInInteralUnit, highlightColor, excludedOrientations, conn, facadeMaterial);
			    if (mesh != null) mesh.QuadLength = quadLength;
			}
			catch (Exception ex)
			{
				HandleException(ex);
			}
			return mesh;
		}

		/// <summary>
		/// Removes from the views the result primitives that InsertMeshes placed for these ids
		/// under the display styles named by layer. Ids whose element can no longer be reloaded, or
		/// whose floor has no manager, are skipped.
		/// </summary>
		public void DeleteMeshes(ID[] ids, string layer)
		{
			layer = layer.ToUpper();

			// Names are compared whole in upper case on both sides, so the layer match ignores case
			// (ROLDF_EXISTING, which holds DF_EXISTING, is another calculation's style). When no style
			// matches, nothing is deleted.
			var analysisDisplayStyles = new FilteredElementCollector(document).OfClass(typeof(AnalysisDisplayStyle))
							.Cast<AnalysisDisplayStyle>().Where(ans => ans.Name.ToUpper() == layer).ToList();
			if (analysisDisplayStyles.Count == 0) return;

			// Only the first id decides the mode, so ids must hold at least one element. An empty
			// HandleId puts every id on the active view; otherwise HandleId is read as a floor
			// name, as GetSFMs reads mesh tags.
			bool useActiveview = String.IsNullOrWhiteSpace(ids[0].HandleId);
			var floorVsIsGroup = new Dictionary<string, bool>();
			if (!useActiveview)
			{
				foreach (var id in ids)
				{
					if (!floorVsIsGroup.ContainsKey(id.HandleId))
					{
						// An id counts as a group when its NativeObject is a long equal to the
						// invalid element id value. In CreateSFMs that lets results sit in every
						// plan view of the level.
						bool isGroup = id.NativeObject is long && (long)id.NativeObject == (long)ElementId.InvalidElementId.IntegerValue;
						floorVsIsGroup[id.HandleId] = isGroup;
					}
				}
			}
			// CreateSFMs sets useActiveview to true when there are no floor names, giving one
			// entry keyed by the empty string.
			var sfms = CreateSFMs(floorVsIsGroup, layer, ref useActiveview);

            for (var i = 0; i < ids.Length; ++i)
			{
                var id = ids[i];
                var elemId = RevitHelper.ReloadId(id);
                if (elemId == null) continue;

				List<SFMResult> sfmRes = null;
				if (useActiveview)
				{
					sfmRes = sfms.ElementAt(0).Value;
				}
				else
				{
					if (!sfms.TryGetValue(id.HandleId, out sfmRes)) continue;
				}

                for (int j = 0; j < analysisDisplayStyles.Count; ++j)
                {
                    var analMatSet = analysisDisplayStyles[j];
                    // The key combines the element id and its link with the display style name.
                    var hash = GetHashCode(elemId, id.NativeObject is long link ? link : -1, analMatSet.Name);
                    if (_sfp_indices.ContainsKey(hash))
                    {
                        var allIndices = _sfp_indices[hash];
                        foreach (var a in allIndices)
                        {
                            try
                            {
                                // An index that its manager no longer holds throws; the exception
                                // is swallowed so the remaining primitives are still removed.
                                a.Item1.sfm.RemoveSpatialFieldPrimitive(a.Item2);
                            }
                            catch (Exception) { }
                        }

                        // The list is emptied rather than removed, so a later InsertMeshes for the
                        // same key appends to it again.
                        allIndices.Clear();
                    }
                }
            }
		}

		/// <summary>
		/// The calculation mesh of a facade face: grid points at cell centres, quadLength apart
		/// (internal units), with their normals, in world metres. Faces of an excluded
		/// orientation give no mesh. With a facade material the face is painted with it.
		/// </summary>
		private Mesh CreateMeshInternal(ID id, double quadLength, Color highlightColor, List<FaceType> excludedOrientations, IConnectionDal conn, Material facadeMaterial)
		{
			// Paints the face only after every check has passed, so only faces that produce a mesh
			// get the highlight.
			var element = RevitHelper.GetElementFromId(document, id);
			var face = GetFaceFromElement(id, element);
			if (face == null)
				return null;

			// The boundary is wrapped with the identity transform, so it stays in the element's
			// own coordinates.
			var wrappedFace = Wrapper.WrapEntity.WrapFace(face, element.Id, Transform.Identity);
			// The orientations ticked to ignore, as AutoCAD reads them (Vector.Ignore).
			if (face.ComputeNormal(UV.Zero).ToWorldVector().Ignore(excludedOrientations))
				return null;

			// Edge points are left out and no transform is applied; the normals come back in a
			// list whose indices match the points.
			var gridPoints = CreateGridPoints(face, quadLength, out var gridNormals, null, false);
			// A face smaller than half a cell in U or V has no cell centre inside it and gives no
			// mesh.
			if (gridPoints.HasNoElement())
				return null;

			if (facadeMaterial != null)
				document.Paint(element.Id, face, facadeMaterial.Id);

			var mesh = new Mesh
			{
				Id = id,
				Boundary = wrappedFace,
				SurfaceArea = face.Area * toMeter * toMeter,
				Name = element.Name,
				VertexBased = true,
				// The highlight material the face is painted with: the register pane keeps the mesh by it, and
				// GetIDsFromMesh paints the face with it again.
				MaterialId = facadeMaterial == null ? null : Wrapper.WrapEntity.WrapId(facadeMaterial.Id),
			};
			// Each grid point and the normal at the same index become one vertex, both converted
			// to world coordinates.
			for (int i = 0; i < gridPoints.Count; i++)
			{
				var normal = gridNormals[i].ToWorldVector();
				mesh.Vertices.Add(new Vertex(gridPoints[i].ToWorldPoint(), new LightVector(normal.X, normal.Y, normal.Z)));
			}
			return mesh;
		}

		/// <summary>
		/// Shows the results of the meshes on their faces: each face becomes a primitive of the
		/// view's spatial field manager holding the vertex result at resultIndex, under the
		/// layer's result schema. The primitives are remembered per element and layer, so
		/// DeleteMeshes can take them off again.
		/// </summary>
		public List<ID> InsertMeshes(List<Mesh> meshes, string layer, IConnectionDal conn, int resultIndex, double offset = 0.001)
		{
			var ids = new List<ID>();
			// An empty or missing list returns at once, before any view or manager is touched.
			if (meshes.HasNoElement())
				return ids;
			try
			{
				bool useActiveview = false;
				// GetSFMs decides from the first mesh's Tag whether the active view or per-floor
				// views are used. Tags are read as object arrays whose first item is the floor
				// name.
				var sfms = GetSFMs(meshes, layer, ref useActiveview);
				foreach (var mesh in meshes)
				{
					// A room's mesh carries the room's id and its link (-1 for the host), an amenity face's mesh the
					// amenity's, so its results go on the room's floor face or the amenity's face, read in the link
					// and placed by the link's transform.
					long linkedModelId = mesh.Id.NativeObject is long link ? link : -1;
					var id = RevitHelper.ReloadId(mesh.Id);
					// A mesh counts as an amenity only when its link has a registered amenity list
					// that contains this element id; all others are looked up among the rooms.
					var isAmenity = linkedModelAmenitiesById.HasElement() && linkedModelAmenitiesById.TryGetValue(linkedModelId, out var amenities) && amenities.LinkedEntities.Contains(RevitVersionHandler.GetElementIdAsLongValue(id));
					var element = GetComputableEntityElement(id, linkedModelId, isAmenity ? linkedModelAmenitiesById : linkedModelRoomsById);
					var transform = GetLinkedModelTransform(element, linkedModelId, isAmenity ? EntityType.Amenity : EntityType.Room);
					// When no face comes from the element, a room's floor face is used instead.
					var face = GetFaceFromElement(mesh.Id, element) ?? RevitRoomHelper.GetRoomFace(element as Autodesk.Revit.DB.Architecture.Room);
					// Meshes without a face or without vertices are skipped and do not appear in
					// the returned ids.
					if (face == null || mesh.Vertices.HasNoElement())
						continue;

					List<SFMResult> sfmResults;
					if (useActiveview)
						sfmResults = sfms.ElementAt(0).Value;
					else if (!sfms.TryGetValue((string)((object[])mesh.Tag)[0], out sfmResults))
						continue;

					var uvPoints = new List<UV>();
					var values = new List<ValueAtPoint>();
					foreach (var vertex in mesh.Vertices)
					{
						// Vertices are stored in world coordinates, so each is converted back to
						// local coordinates and, for a linked element, through the inverse link
						// transform before it is projected onto the face to get its UV.
						uvPoints.Add(face.Project(transform == null ? vertex.Point.ToLocal() : transform.Inverse.OfPoint(vertex.Point.ToLocal())).UVPoint);
						// A vertex with no result at resultIndex shows 0; for example resultIndex
						// 2 with a Results array of length 2 gives 0.
						double value = vertex.Results != null && vertex.Results.Length > resultIndex ? vertex.Results[resultIndex] : 0;
						values.Add(new ValueAtPoint(new List<double> { value }));
					}

					var hash = GetHashCode(element.Id, linkedModelId, layer);
					if (!_sfp_indices.ContainsKey(hash))
						_sfp_indices[hash] = new List<Tuple<SFMResult, int>>();
					// One primitive is added to every manager found for the floor, so a face can
					// appear in several views.
					foreach (var sfmResult in sfmResults)
					{
						if (sfmResult.schemaId == -1)
							continue;
						// A host face is added by its reference; a linked face needs the face
						// itself plus the link transform to be placed.
						int index = transform == null ? sfmResult.sfm.AddSpatialFieldPrimitive(face.Reference) : sfmResult.sfm.AddSpatialFieldPrimitive(face, transform);
						// Each point carries a single value, matching the one measurement per
						// point that CreateSpatialFieldManager sets up.
						sfmResult.sfm.UpdateSpatialFieldPrimitive(index, new FieldDomainPointsByUV(uvPoints), new FieldValues(values), sfmResult.schemaId);
						_sfp_indices[hash].Add(new Tuple<SFMResult, int>(sfmResult, index));
					}
					meshIds.Add(mesh.Id);
					ids.Add(mesh.Id);
				}
			}
			catch (Exception ex)
			{
				HandleException(ex);
			}
			// If an exception is handled partway through, only the ids placed before it are
			// returned.
			return ids;
		}

        /// <summary>
        /// Total number of grid points; meshes with 12 and 30 vertices give 42.
        /// </summary>
        public int GetCount(List<Mesh> meshes)
		{
			return meshes.Sum(m => m.Vertices.Count);
		}

		/// <summary>
		/// Prepares mesh ids for transfer by changing the ID objects in place, so the caller's
		/// meshes see these changes too.
		/// </summary>
		public ID[] GetIDsFromMesh(List<Mesh> meshes)
		{
			var ids = new List<ID>();

			// For facade transfer, fetch revit element ids from the meshes.
			if (meshes.HasElement())
			{
				foreach (var mesh in meshes)
				{
					if (mesh.MaterialId != null)
					{
						// A mesh with a highlight material has its NativeObject replaced by that
						// material's id.
						mesh.Id.NativeObject = mesh.MaterialId;
					}

					// This deffering strategy is working because the only mesh that is coming from DataLayer
					// is the mesh that is created during callback. And, the meshes that are created from callback
					// don't have SerializableId set.
					if (mesh.Id.SerializableId > 0)
			        {
                        // Builds a Revit element id from the stored SerializableId so the element
                        // can be found in the current session.
                        mesh.Id.SessionId = RevitVersionHandler.CreateElementId(mesh.Id.SerializableId);
			        }

					ids.Add(mesh.Id);
				}
			}

			return ids.ToArray();
		}

		/// <summary>
		/// Two ids match when both are non-null and share SerializableId and HandleId; NativeObject
		/// and SessionId are not compared.
		/// </summary>
		public bool IsIDTheSame(ID id1, ID id2)
		{
			return id1 != null && id2 != null && id1.SerializableId == id2.SerializableId && id1.HandleId == id2.HandleId;
		}

		#region Helper Methods

		/// <summary>
		/// Create the list of points at grid locations inside he facade face.
		/// Does not include the points on the edge, unless  'includePointsOnEdge' is set to true.
		/// </summary>
		/// <param name="face">Facade face</param>
		/// <param name="gridspace">Grid space</param>
		/// <param name="transform">Transformation</param>
		/// <param name="includePointsOnEdge">Flag to indicate whether to include points on the edge.</param>
		/// <returns>List of points at grid locations on facade face.</returns>
		private List<XYZ> CreateGridPoints(Face face, double gridspace, out List<XYZ> gridPointNormals,
										Transform transform, bool includePointsOnEdge)
		{
			var gridPoints = new List<XYZ>();
			gridPointNormals = new List<XYZ>();
			BoundingBoxUV facebbox = face.GetBoundingBox();

			// Sampling starts half a cell in from the bounding box minimum and runs while the
			// coordinate stays within the maximum, so points sit at cell centres. For U from 0 to
			// 10 with gridspace 3 this gives 1.5, 4.5 and 7.5, because 10.5 is past the maximum.
			// gridspace must be greater than zero or the loops never end.
			var U_min = facebbox.Min.U + gridspace / 2;
			var U_max = facebbox.Max.U;
			var U_increment = gridspace;

			var V_min = facebbox.Min.V + gridspace / 2;
			var V_max = facebbox.Max.V;
			var V_increment = gridspace;

			for (var U = U_min; U <= U_max; U = U + U_increment)
			{
				for (var V = V_min; V <= V_max; V = V + V_increment)
				{
					var uv = new UV(U, V);
					IntersectionResult borderInter = null;
					// With includePointsOnEdge set, the overload without an intersection result is
					// used, so borderInter stays null and every inside point is kept. Otherwise a
					// non-null border intersection marks a point on an edge, and that point is
					// dropped.
					var insideTest = includePointsOnEdge ? face.IsInside(uv) : face.IsInside(uv, out borderInter);
					// The bounding box covers the whole UV range of a face with openings or an
					// irregular outline; IsInside drops the points that fall outside the actual
					// face.
					if (insideTest && borderInter == null)
					{
						XYZ point = transform != null ? transform.OfPoint(face.Evaluate(uv)) : face.Evaluate(uv);
						gridPoints.Add(point);
						// Calculate grid point normal
						XYZ normal = transform != null ? transform.OfVector(face.ComputeNormal(uv)) : face.ComputeNormal(uv);
						gridPointNormals.Add(normal);
					}
				}
			}
			return gridPoints;
		}

		/// <summary>
		/// Builds solid colour bands. The first entry is black at the first target; each later
		/// entry takes the colour of a legend row and ends just below the next row's target.
		/// Targets 0 red, 10 yellow, 20 green give black at 0, red at 10 minus Tolerance, and
		/// yellow at 20 minus Tolerance, so the last row's colour is used only as MaxColor. An
		/// empty legend throws at First().
		/// </summary>
		private AnalysisDisplayColorSettings SetAvfDisplayStyleNonGradient(LegendInfo legendInfo)
		{
			var col_dis_setting = new AnalysisDisplayColorSettings { ColorSettingsType = AnalysisDisplayStyleColorSettingsType.SolidColorRanges };

			try
			{
				int count = legendInfo.LegendResults.Count;
				var min = legendInfo.LegendResults.First().Target;
				var max = legendInfo.LegendResults.Last().Target;

				Color minColor = Color.Black;
				Color maxColor = legendInfo.LegendResults.Last().Color;

				col_dis_setting.MinColor = new Autodesk.Revit.DB.Color(minColor.R, minColor.G, minColor.B);
				col_dis_setting.MaxColor = new Autodesk.Revit.DB.Color(maxColor.R, maxColor.G, maxColor.B);

				// start
				IList<AnalysisDisplayColorEntry> colors = new List<AnalysisDisplayColorEntry>() { new AnalysisDisplayColorEntry(col_dis_setting.MinColor, min) };

				for (int i = 0; i < count - 1; i++)
				{
					var lRes = legendInfo.LegendResults[i];
					var rRes = legendInfo.LegendResults[i + 1];
					colors.Add(new AnalysisDisplayColorEntry(
						new Autodesk.Revit.DB.Color(lRes.Color.R, lRes.Color.G, lRes.Color.B),
						rRes.Target - Entity.Tolerance));
				}

				if (colors.Count > 0)
				{
					col_dis_setting.SetIntermediateColors(colors);
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}

			return col_dis_setting;
		}

		/// <summary>
		/// Builds a continuous gradient from black, through each legend row's colour at its own
		/// target, to the last row's colour as maximum. An empty legend throws at First().
		/// </summary>
		private AnalysisDisplayColorSettings SetAvfDisplayStyleGradient(LegendInfo legendInfo)
		{
			var col_dis_setting = new AnalysisDisplayColorSettings { ColorSettingsType = AnalysisDisplayStyleColorSettingsType.GradientColor };

			try
			{
				int count = legendInfo.LegendResults.Count;
				var min = legendInfo.LegendResults.First().Target;
				var max = legendInfo.LegendResults.Last().Target;

				Color minColor = Color.Black;
				Color maxColor = legendInfo.LegendResults.Last().Color;

				col_dis_setting.MinColor = new Autodesk.Revit.DB.Color(minColor.R, minColor.G, minColor.B);
				col_dis_setting.MaxColor = new Autodesk.Revit.DB.Color(maxColor.R, maxColor.G, maxColor.B);

                // middle
                IList <AnalysisDisplayColorEntry> colors = new List<AnalysisDisplayColorEntry>();

                foreach (var legend in legendInfo.LegendResults)
                {
					colors.Add(new AnalysisDisplayColorEntry(new Autodesk.Revit.DB.Color(legend.Color.R, legend.Color.G, legend.Color.B), legend.Target));
                }                

                col_dis_setting.SetIntermediateColors(colors);
			}
			catch (Exception ex)
			{
				throw ex;
			}

			return col_dis_setting;
		}

		/// <summary>
		/// Creates the display style named analysisDisplayName, or updates it in place if one
		/// already exists, then assigns it to the target views and registers a same-named result
		/// schema on each view's manager. Those schemas are what InsertMeshes later looks up by
		/// layer name. Errors are handled and then thrown again to the caller.
		/// </summary>
		public void InsertLegend(LegendInfo legendInfo, BridaNex.Helper.LegendMode legendMode, string analysisDisplayName, string unit, bool showLegendBar, int legendTransparency, List<string> floors)
		{
			ElementId existingAnalysisDisplay = AnalysisDisplayStyle.FindByName(document, analysisDisplayName);

			try
			{
				var dis_sur = new AnalysisDisplayColoredSurfaceSettings { ShowGridLines = false, ShowContourLines = true };
                RevitVersionHandler?.SetColouredSurfaceTransparency(dis_sur, legendTransparency);

                AnalysisDisplayColorSettings settings = legendMode == BridaNex.Helper.LegendMode.Gradient ? SetAvfDisplayStyleGradient(legendInfo) : SetAvfDisplayStyleNonGradient(legendInfo);
				// All legend text, headings included, uses one text type, found or made by
				// GetTextNoteFamily.
				var textTypeId = GetTextNoteFamily("SELLARIO_Legend_Text", 0.2, "Arial", 96);
				var legend = new AnalysisDisplayLegendSettings()
				{
					NumberOfSteps = 0,
					ShowLegend = showLegendBar,
					TextTypeId = textTypeId,
					HeadingTextTypeId = textTypeId,
					ShowDataDescription = false,
					Rounding = 0.01
				};

				AnalysisDisplayStyle analDispStyle = null;
				if (ElementId.InvalidElementId == existingAnalysisDisplay)
				{
					analDispStyle = AnalysisDisplayStyle.CreateAnalysisDisplayStyle(document, analysisDisplayName, dis_sur, settings, legend);
				}
				else
				{
					analDispStyle = document.GetElement(existingAnalysisDisplay) as AnalysisDisplayStyle;
					analDispStyle.SetColorSettings(settings);
					analDispStyle.SetLegendSettings(legend);
					analDispStyle.SetColoredSurfaceSettings(dis_sur);
				}

				// With floors given, every floor plan view of each floor gets the style; without
				// any, only the active view does.
				if (floors.HasElement())
				{
					foreach (var floor in floors)
					{
						var floorViews = RevitHelper.GetFloorPlanViews(document, floor);
						foreach (var floorView in floorViews)
						{
							floorView.AnalysisDisplayStyleId = analDispStyle.Id;
							RegisterLegendSchema(analysisDisplayName, unit, analDispStyle.Id, floorView);
						}
					}

					// For amenity on facade analysis, assign the legend to 3D view.
					if ((analysisDisplayName.ToLower() == "amenity_proposed" || analysisDisplayName.ToLower() == "amenity_existing")
						&& document.ActiveView is View3D)
					{
						var v3d = document.ActiveView;
						v3d.AnalysisDisplayStyleId = analDispStyle.Id;
						RegisterLegendSchema(analysisDisplayName, unit, analDispStyle.Id, v3d);
					}
				}
				else
				{
					document.ActiveView.AnalysisDisplayStyleId = analDispStyle.Id;
					RegisterLegendSchema(analysisDisplayName, unit, analDispStyle.Id, document.ActiveView);
				}
			}
			catch (Exception ex)
			{
				HandleException(ex);
				throw ex;
			}
		}

		/// <summary>
		/// Returns the view's existing manager or creates one with a single measurement per point;
		/// an existing manager is reused whatever its setup.
		/// </summary>
		private SpatialFieldManager CreateSpatialFieldManager(View view)
		{
			var sfm = SpatialFieldManager.GetSpatialFieldManager(view);
			if (sfm is null)
			{
				sfm = SpatialFieldManager.CreateSpatialFieldManager(view, 1);
			}

			return sfm;
		}

		/// <summary>
		/// Registers the schema named schemaName on the view's manager, or updates the found
		/// schema's style, units and visibility.
		/// </summary>
		private void RegisterLegendSchema(string schemaName, string unit, ElementId analysisDisplayStyleId, View view)
		{
			var sfm = CreateSpatialFieldManager(view);
			sfm.LegendShowConfigurationName = false;

			AnalysisResultSchema foundSchema = null;
			var uinStrings = new List<string> { unit };
			var percentages = new List<double> { 1.0 }; // This is number of decimal after the comma 0.1 = limit of 1 decimal and so on

			var schemaId = FindResultSchema(sfm, schemaName, ref foundSchema);
			if (schemaId == -1)
			{
				// A new schema is registered only when its name is unique on this manager;
				// otherwise nothing is registered.
				if (sfm.IsResultSchemaNameUnique(schemaName, -1))
				{
					foundSchema = new AnalysisResultSchema(schemaName, schemaName);
					foundSchema.SetUnits(uinStrings, percentages);
					foundSchema.IsVisible = true;
					foundSchema.AnalysisDisplayStyleId = analysisDisplayStyleId;
					sfm.RegisterResult(foundSchema);
				}
			}
			else
			{
				if (foundSchema != null)
				{
					foundSchema.AnalysisDisplayStyleId = analysisDisplayStyleId;
					foundSchema.SetUnits(uinStrings, percentages);
					foundSchema.IsVisible = true;
					sfm.SetResultSchema(schemaId, foundSchema);
				}
			}
		}

        /// <summary>
        /// Scans the registered schemas in order and returns the index of the first whose name
        /// matches ignoring case, setting foundSchema to it. With no match it returns -1 and sets
        /// foundSchema to null.
        /// </summary>
        private int FindResultSchema(SpatialFieldManager sfm, string name, ref AnalysisResultSchema foundSchema)
        {
			var schemaIds = sfm.GetRegisteredResults();
			if (schemaIds.HasElement())
            {
				foreach (var schemaId in schemaIds)
				{
					AnalysisResultSchema schema = sfm.GetResultSchema(schemaId);
					if (schema != null)
					{
                        if (schema.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                        {
							foundSchema = schema;
							return schemaId;
						}
					}
                }
			}
			foundSchema =  null;
			return -1;
		}

		long GetHashCode(ElementId id, long linkedModelId, string layer)
		{
			// A 17/31 hash of the element id, its link (-1 for the host), the layer name and the document's
			// path (a link, or another open document that is a copy of this one, has the same ids). The value
			// depends on string.GetHashCode, so keys only match within the same process run.
			return (((17 * 31 + RevitVersionHandler.GetElementIdAsLongValue(id)) * 31 + linkedModelId) * 31 + layer.GetHashCode()) * 31 + document.PathName.GetHashCode();
		}
        /// <summary>
        /// A null Tag on the first mesh sends every mesh to the active view. Otherwise each floor
        /// is grouped by its name, and whether it counts as a group is decided by the first mesh
        /// seen on that floor.
        /// </summary>
        private Dictionary<string, List<SFMResult>> GetSFMs(List<Mesh> meshes, string layer, ref bool useActiveview)
        {
            useActiveview = meshes[0].Tag is null;
            var floorVsIsGroup = new Dictionary<string, bool>();
            if (!useActiveview)
            {
                foreach (var mesh in meshes)
                {
                    string floorName = (string)((object[])mesh.Tag)[0];
                    if (!floorVsIsGroup.ContainsKey(floorName))
                    {
                        bool isGroup = mesh.Id.NativeObject is long && (long)mesh.Id.NativeObject == (long)ElementId.InvalidElementId.IntegerValue;
                        floorVsIsGroup[floorName] = isGroup;
                    }
                }
            }
            return CreateSFMs(floorVsIsGroup, layer, ref useActiveview);
        }
        /// <summary>
        /// Maps each floor name to the managers and schema indices of the views that should show
        /// it. Floors without plan views, and views without the layer's schema, add nothing, so
        /// their meshes are skipped later. With no floor names, the active view's manager is
        /// returned under the empty key with whatever index FindResultSchema gives, possibly -1,
        /// and useActiveview is set.
        /// </summary>
        private Dictionary<string, List<SFMResult>> CreateSFMs(Dictionary<string, bool> floorNames, string layer, ref bool useActiveview)
        {
            var sfms = new Dictionary<string, List<SFMResult>>();
            if (floorNames.HasElement())
            {
                foreach (var item in floorNames)
                {
                    string floorName = item.Key;
                    bool isGroup = item.Value;
                    var floorViews = RevitHelper.GetAllFloorPlanViewFromLevelName(document, floorName);
                    if (floorViews.HasNoElement()) continue;
                    View active_view = null;
                    if (layer.ToLower() == "amenity_proposed" || layer.ToLower() == "amenity_existing")
                    {
                        if (document.ActiveView is View3D)
                        {
                            active_view = document.ActiveView;
                        }
                    }

                    var revitCalcSection = (Settings.Instance.ConfigSection.Calculation as RevitCalculationSection);

                    // With ResultInDuplicateView switched on, group floors use every plan view of
                    // the level; all others use the plan view named like the floor, or the first
                    // one if none has that name.
                    if (revitCalcSection.ResultInDuplicateView && isGroup)
                    {
                        foreach (var floorView in floorViews)
                        {
                            AddResultSchemaToFloorView(sfms, floorView, layer, floorName);
                        }
                        if (active_view != null)
                        {
                            AddResultSchemaToFloorView(sfms, active_view, layer, floorName);
                        }
                    }
                    else
                    {
                        if (floorViews.HasElement())
                        {
                            var floorView = floorViews.Where(v => v.Name.Equals(floorName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                            if (floorView is null)
                            {
                                floorView = floorViews.First();
                            }
                            AddResultSchemaToFloorView(sfms, floorView, layer, floorName);
                        }

                        if (active_view != null)
                        {
                            AddResultSchemaToFloorView(sfms, active_view, layer, floorName);
                        }
                    }
                }
            }
            else
            {
                var sfm = CreateSpatialFieldManager(document.ActiveView);
                AnalysisResultSchema foundSchema = null;
                var schemaId = FindResultSchema(sfm, layer, ref foundSchema);
                sfms.Add("", new List<SFMResult> { new SFMResult(sfm, schemaId) });
                useActiveview = true;
            }
            return sfms;
        }

        private void AddResultSchemaToFloorView(Dictionary<string, List<SFMResult>> sfms, View floor_view, string layer, string floor)
        {
            AnalysisResultSchema foundSchema = null;
            var sfm = CreateSpatialFieldManager(floor_view);
            var schemaId = FindResultSchema(sfm, layer, ref foundSchema);
            if (schemaId == -1) return;// weird, this could happen if we are in the middle of declaring these things and we don't have them yet
            // Appends to the floor's list when it already exists, so a floor can hold several
            // views.
            if (sfms.TryGetValue(floor, out var fooSfm))
            {
                fooSfm.Add(new SFMResult(sfm, schemaId));
            }
            else
            {
                sfms[floor] = new List<SFMResult> { new SFMResult(sfm, schemaId) };
            }
        }
        #endregion
    }

    /// <summary>
    /// Selection filter that rejects null elements, groups and elements whose category name is in
    /// the exclusion set. An element without a category is rejected only if the set contains null.
    /// </summary>
    public class GroupSelectionFilter : ISelectionFilterDal, Autodesk.Revit.UI.Selection.ISelectionFilter
    {
        HashSet<string> exclusionTypes;

        public GroupSelectionFilter(HashSet <string> _exclusionTypes)
        {
            this.exclusionTypes = _exclusionTypes;
        }
        public FilterType FilterMode => FilterType.Group;
        public int ObjectMode => (int)Autodesk.Revit.UI.Selection.ObjectType.Element;

        public bool AllowElement(Element element)
        {
            if (element is null) return false;
            if ((element is Autodesk.Revit.DB.Group) || exclusionTypes.Contains(element.Category?.Name))
            {
                return false;
            }
            return true;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // Any non-null reference is accepted; filtering happens in AllowElement.
            if (reference != null) return true;
            return false;
        }
    }

    /// <summary>
    /// Selection filter that accepts only elements that carry glazing. Categories listed as having
    /// nested glazing are checked through their nested family instances, curtain wall panels are
    /// checked directly, and every other category is rejected, as are elements without a category.
    /// </summary>
    public class WindowSelectionFilter : ISelectionFilterDal, Autodesk.Revit.UI.Selection.ISelectionFilter
    {
		Document document;
		public WindowSelectionFilter(Document _document)
        {
			this.document = _document;
        }

		public FilterType FilterMode => FilterType.Window;
		public int ObjectMode => (int)Autodesk.Revit.UI.Selection.ObjectType.Element;

		public bool AllowElement(Element element)
		{
            if ((element.Category is null) || element.Category.Id == null) return false;

            var catId = element.Category.Id;
            long catIdInt = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(catId);
            if (RevitHelper.CategoriesWithNestedGlazing.Contains(catIdInt))
			{
				return RevitHelper.IsGlazingPresentRecursive(element as FamilyInstance, document);
			}
			else if (catIdInt == (int)BuiltInCategory.OST_CurtainWallPanels)
			{
                return RevitHelper.IsGlazingPresent(element, document);
            }
			return false;
		}

		public bool AllowReference(Reference reference, XYZ position)
		{
			if (reference != null) return true;
			return false;
		}
	}
}
