/*
 * Static helpers over the Revit API that turn wrapped IDs into ElementIds, create DirectShape
 * faces and model lines, collect glazing faces (faces whose material has Transparency above zero)
 * from windows and their nested families, look up levels and views, map text alignments and create
 * materials. Glazing work runs from GetElementGlazingFaces through the recursive GetFaces and
 * GetGlazingFromNestedElements. When asked, FilterFacesWithHoles then drops faces that have holes,
 * using GetFaceLoops, and drops faces whose 2D bounds contain another face, using
 * FindFacesThatContainOtherFaces. Level, view and 3D-view lookups share static caches that outlive
 * a single call and a single document until ResetCachedValues clears them. Levels are keyed by
 * document path, but the floor-plan map and the default 3D view hold whatever the first document
 * filled them with.
 */
using Autodesk.Revit.DB.ExtensibleStorage;
using BridaNex;
using ZallaRia.DataAccessLayer.Wrapper;
using DrasaVan;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Material = Autodesk.Revit.DB.Material;
using Plane = Autodesk.Revit.DB.Plane;
using Line = Autodesk.Revit.DB.Line;
using Curve = Autodesk.Revit.DB.Curve;

namespace ZallaRia.DataAccessLayer
{
  public static class RevitHelper
  {
    /// <summary>
    /// Forwards to the handler held by RevitBaseDal, which turns ElementIds into long values so
    /// they can be compared with the category lists below.
    /// </summary>
    static global::RevitVersionHandler.RevitHandlerMain RevitVersionHandler => RevitBaseDal.RevitVersionHandler;
    /// <summary>
    /// Level lists keyed by Document.PathName and filled lazily by GetAllLevelsInModel. The field
    /// is public, and ResetCachedValues sets it back to null.
    /// </summary>
    public static Dictionary<string, List<Level>> cachedAllLevels;
    private static List<Level> allLevels = null;
    private static View3D default3dView = null;
    /// <summary>
    /// Floor-plan views keyed by view name, compared without case. Only the first view seen with a
    /// given name is kept. The three view-lookup methods build it from the first document they are
    /// given and reuse it afterwards for any document.
    /// </summary>
    private static Dictionary<string, View> levelNameViewMap = null;

    /// <summary>
    /// Holds 1.5 metres converted to feet, the Revit internal length unit.
    /// </summary>
    public static double WindowDetectTolerance = Helper.MeterToFoot(1.5);

    /// <summary>
    /// Category ids are stored as long so they can be compared with values from
    /// GetElementIdAsLongValue.
    /// </summary>
    public static List<long> SupportedWindowCategories = new List<long>()
    {
      (long)BuiltInCategory.OST_Windows,
      (long)BuiltInCategory.OST_Doors,
      (long)BuiltInCategory.OST_CurtainWallPanels,
      (long)BuiltInCategory.OST_GenericModel,
    };

    /// <summary>
    /// Only family instances in these categories are searched for nested glazing. Curtain wall
    /// panels appear in the supported list above but not here, so their sub-components are never
    /// searched.
    /// </summary>
    public static List<long> CategoriesWithNestedGlazing = new List<long>()
    {
      (long)BuiltInCategory.OST_Windows,
      (long)BuiltInCategory.OST_Doors,
      (long)BuiltInCategory.OST_GenericModel,
    };
    #region Id Related

    /// <summary>
    /// A null ID gives null. Otherwise the cached SessionId is used. If there is none and
    /// SerializableId is positive, a new ElementId is made and written back into id.SessionId so
    /// later calls reuse it. For example, with SessionId null and SerializableId 42 the method
    /// creates and caches ElementId 42. With SerializableId 0 nothing is created and null is
    /// returned.
    /// </summary>
    public static ElementId ReloadId(DrasaVan.DataAccessLayer.Framework.ID id)
    {
      if (DrasaVan.DataAccessLayer.Framework.ID.IsNull(id))
        return null;

      var elementId = id.SessionId as ElementId;

      if (elementId == null &&
          id.SerializableId > 0)
      {
        id.SessionId = elementId = RevitBaseDal.RevitVersionHandler.CreateElementId(id.SerializableId);
      }

      // An InvalidElementId held in SessionId is reported as null as well, so callers only need
      // one check.
      if (elementId == ElementId.InvalidElementId)
        return null;

      return elementId;

    }

    /// <summary>
    /// Reads only the SessionId already stored on the ID and does not call ReloadId. An ID that
    /// carries only a SerializableId therefore gives null here.
    /// </summary>
    public static Element GetElementFromId(Document document, DrasaVan.DataAccessLayer.Framework.ID id)
    {
      var revitId = id == null ? null : id.SessionId as ElementId;
      if (revitId != null)
      {
        return document.GetElement(revitId);
      }
      return null;
    }
    #endregion

    #region Insert Objects

    /// <summary>
    /// Builds one tessellated face from several vertex loops, each inner list being one loop, and
    /// stores it as a Generic Model DirectShape. The document must be modifiable, that is, inside
    /// an open transaction. Unlike InsertFace, the build outcome is not checked. Returns null when
    /// no loops are given.
    /// </summary>
    public static DrasaVan.DataAccessLayer.Framework.ID InsertFaceWithHoles(Document document, IList<IList<XYZ>> allLoopVertices, string layerName, ElementId materialId = null)
    {
      if (allLoopVertices.HasNoElement())
      {
        return null;
      }

      // A null material becomes InvalidElementId, which leaves the face without a material.
      if (materialId == null)
        materialId = ElementId.InvalidElementId;

      var tessellatedShapeBuilder = new TessellatedShapeBuilder();
      tessellatedShapeBuilder.OpenConnectedFaceSet(true);
      tessellatedShapeBuilder.AddFace(new TessellatedFace(allLoopVertices, materialId));
      tessellatedShapeBuilder.CloseConnectedFaceSet();
      tessellatedShapeBuilder.Build();
      var buildResult = tessellatedShapeBuilder.GetBuildResult();


      DirectShape direct = DirectShape.CreateElement(document, new ElementId((BuiltInCategory.OST_GenericModel)));
      direct.SetShape(buildResult.GetGeometricalObjects());
      direct.Name = layerName;

      // The Mark value joins the layer name with the new element's id, for example "Glass_12345",
      // so two shapes created on the same layer still get different marks.
      string uniqueKeyWithId = $"{layerName}_{direct.Id}";

      RevitParamHelper.SetBuiltInParameterForElement(direct, BuiltInParameter.ALL_MODEL_MARK, uniqueKeyWithId);

      return ZallaRia.DataAccessLayer.Wrapper.WrapEntity.WrapId(direct.Id);
    }
    /// <summary>
    /// Same flow as InsertFaceWithHoles for a single loop, except that when the builder yields only
    /// a Sheet or Mesh outcome, the face is rebuilt from the rectangular front of its vertices as
    /// given by GetBoundingBoxFront.
    /// </summary>
    public static DrasaVan.DataAccessLayer.Framework.ID InsertFace(Document document, List<XYZ> faceVertices, string layerName, ElementId materialId = null, XYZ faceNormal = null)
    {
      if (faceVertices.HasNoElement())
        return null;

      if (materialId == null)
        materialId = ElementId.InvalidElementId;

      var tessellatedShapeBuilder = new TessellatedShapeBuilder();
      tessellatedShapeBuilder.OpenConnectedFaceSet(true);
      tessellatedShapeBuilder.AddFace(new TessellatedFace(faceVertices, materialId));
      tessellatedShapeBuilder.CloseConnectedFaceSet();
      tessellatedShapeBuilder.Build();
      var buildResult = tessellatedShapeBuilder.GetBuildResult();

      if (buildResult.Outcome == TessellatedShapeBuilderOutcome.Sheet ||
          buildResult.Outcome == TessellatedShapeBuilderOutcome.Mesh)
      {
        // The second builder uses the four-corner rectangle that GetBoundingBoxFront computes in
        // the frame set by faceNormal and the first edge. The outline is simplified to its bounds
        // on that plane.
        var tsb2 = new TessellatedShapeBuilder();
        tsb2.OpenConnectedFaceSet(true);
        var facesVertices = GetBoundingBoxFront(faceVertices, faceNormal);
        tsb2.AddFace(new TessellatedFace(facesVertices, materialId));
        tsb2.CloseConnectedFaceSet();
        tsb2.Build();
        buildResult = tsb2.GetBuildResult();
      }

      DirectShape direct = DirectShape.CreateElement(document, new ElementId((BuiltInCategory.OST_GenericModel)));
      var geometries = buildResult.GetGeometricalObjects();
      direct.SetShape(geometries);
      direct.Name = layerName;

      var uniqueKeyWithId = $"{layerName}_{direct.Id}";

      RevitParamHelper.SetBuiltInParameterForElement(direct, BuiltInParameter.ALL_MODEL_MARK, uniqueKeyWithId);

      return ZallaRia.DataAccessLayer.Wrapper.WrapEntity.WrapId(direct.Id);
    }

    /// <summary>
    /// Creates a model line from p1 to p2 on a sketch plane through p1. The plane's normal is the
    /// xAxis that CreateAxis derives from the line direction. NewModelCurve needs the line to lie
    /// in that plane. Line.CreateBound throws if p1 and p2 are too close together.
    /// </summary>
    public static ModelCurve InsertLine(XYZ p1, XYZ p2, Document document)
    {
      DrasaVan.DataAccessLayer.Framework.LightVector xAxis, yAxis;

      DrasaVan.DataAccessLayer.Framework.LightVector.CreateAxis((p2 - p1).ToLightVector(), out xAxis, out yAxis);

      Plane plane = Plane.CreateByNormalAndOrigin(xAxis.ToXYZ(), p1);

      SketchPlane sketchPlane = SketchPlane.Create(document, plane);

      Line line = Line.CreateBound(p1, p2);

      ModelCurve modelCurve = document.Create.NewModelCurve(line, sketchPlane);
      // Applying an empty OverrideGraphicSettings clears any per-element graphic override for the
      // new curve in the active view.
      document.ActiveView.SetElementOverrides(modelCurve.Id, new OverrideGraphicSettings());

      return modelCurve;
    }

    #endregion

    #region Arrange and create faces

    /// <summary>
    /// Finds the index of faces in <paramref name="faces"/> that contain all of the vertices of another face
    ///  in <paramref name="faces"/>
    /// </summary>
    /// <param name="faces"></param>
    /// <returns></returns>
    public static List<int> FindFacesThatContainOtherFaces(List<DrasaVan.DataAccessLayer.Framework.Face> faces)
    {
      // Needs at least one face, and the first face needs at least two vertices, because the
      // shared frame is built from them.
      List<int> indices = new List<int>();
      foreach (DrasaVan.DataAccessLayer.Framework.Face face in faces)
      {
        if (face.Normal == null)
          face.CalcNormal();
      }

      // The frame is anchored at the first face: its origin is the first vertex, x runs along the
      // first edge, and y is normal × x. Every face is projected into this one frame so their
      // extents can be compared in a single plane.
      LightVector position = faces[0].Vertecies[0].ToLightVector();
      LightVector xDir = (faces[0].Vertecies[1] - faces[0].Vertecies[0]).ToLightVector();
      xDir.Normalize();
      LightVector normalDir = faces[0].Normal.ToLightVector();
      LightVector yDir = normalDir.Cross(xDir);
      yDir.Normalize();
      var twoDFaces = new List<DrasaVan.DataAccessLayer.Framework.Face>();

      for (int j = 0; j < faces.Count; ++j)
      {
        var face = faces[j];
        List<DrasaVan.DataAccessLayer.Framework.Point3D> point3Ds = new List<DrasaVan.DataAccessLayer.Framework.Point3D>();
        foreach (var point in face.Vertecies)
        {
          var res = point.ToLightVector().ToLocal(xDir, yDir, normalDir, position);
          point3Ds.Add(new DrasaVan.DataAccessLayer.Framework.Point3D(res.X, res.Y, res.Z));
        }

        var z = point3Ds[0].Z;
        // Only the 2D bounding rectangle of each projected face is kept, so containment is tested
        // between rectangles and not between the real outlines. The local Z values are dropped.
        var face2d = new DrasaVan.DataAccessLayer.Framework.Face(DrasaVan.DataAccessLayer.Framework.BoundingBox.Create2D(point3Ds).Corners);
        face2d.CalcNormal();
        face2d.JoinEnds();
        face2d.MakeClockWise();
        twoDFaces.Add(face2d);
      }

      // Index j is reported when some other face's rectangle has all of its corners within
      // rectangle j. For example, with A spanning 0..2 by 0..2 and B spanning 0.5..1 by 0.5..1,
      // A's index is added and B's is not.
      for (int j = 0; j < twoDFaces.Count; ++j)
      {
        bool contained = false;
        for (int i = 0; i < twoDFaces.Count; ++i)
        {
          if (i != j)
          {
            bool comparison = true;
            foreach (var item in twoDFaces[i].Vertecies)
            {
              comparison &= twoDFaces[j].IsWithin(item);
              if (!comparison)
                break;
            }

            if (comparison)
            {
              contained = true;
              break;
            }
          }
        }

        if (contained)
          indices.Add(j);
      }

      return indices;
    }

    /// <summary>
    /// Sorts the face's edge loops into outer and inner ones. Each loop is extruded one foot along
    /// the face normal at UV(0,0). The cap whose normal matches that direction stands for the
    /// loop's filled area. A loop whose first point lies inside no other loop's cap counts as
    /// outer, and the rest count as inner. For a rectangle with one hole, the hole's first point
    /// lies in the outer cap, while the outer loop's corner is not inside the hole's cap, so the
    /// result is 1 outer and 1 inner.
    /// </summary>
    public static void GetFaceLoops(Autodesk.Revit.DB.Face F, out List<CurveLoop> outerLoops, out List<CurveLoop> innerLoops, out List<double> outerAreas, out List<double> innerAreas)
    {
      List<Tuple<PlanarFace, CurveLoop, int>> caps = new List<Tuple<PlanarFace, CurveLoop, int>>();
      XYZ ax = F.ComputeNormal(new UV(0, 0));
      outerAreas = new List<double>();
      innerAreas = new List<double>();
      List<double> areas = new List<double>();
      int cnt = 0;

      foreach (CurveLoop loop in F.GetEdgesAsCurveLoops())
      {
        var l = new List<CurveLoop>();
        l.Add(loop);
        var solid = GeometryCreationUtilities.CreateExtrusionGeometry(l, ax, 1);
        foreach (Autodesk.Revit.DB.Face f in solid.Faces)
        {
          if (f is PlanarFace face && face.FaceNormal.IsAlmostEqualTo(ax))
          {
            cnt++;
            Tuple<PlanarFace, CurveLoop, int> cap = new Tuple<PlanarFace, CurveLoop, int>(face, loop, cnt);
            caps.Add(cap);
            // Each cap's area is recorded, so the outer and inner area lists hold the filled area
            // of the loop they pair with.
            areas.Add(face.Area);
          }
        }
      }
      outerLoops = new List<CurveLoop>();
      innerLoops = new List<CurveLoop>();
      cnt = 0;

      foreach (Tuple<PlanarFace, CurveLoop, int> entry in caps)
      {
        // The Item3 counter stops a loop from matching its own cap. The areas list is filled in
        // the same order as caps, so the running index keeps each area paired with its loop.
        if (caps.ToList().FindAll(z => FirstPointIsInsideFace(entry.Item2, z.Item1) && (z.Item3 != entry.Item3)).Count == 0)
        {
          outerLoops.Add(entry.Item2);
          outerAreas.Add(areas[cnt++]);

        }
        else
        {
          innerLoops.Add(entry.Item2);
          innerAreas.Add(areas[cnt++]);
        }
      }


    }

    /// <summary>
    /// Tests whether the start point of the loop's first curve lies within the planar face. An
    /// empty loop gives false.
    /// </summary>
    private static bool FirstPointIsInsideFace(CurveLoop CL, PlanarFace PFace)
    {
      var derivatives = PFace.ComputeDerivatives(new UV(0, 0));

      if (CL.Count() == 0)
        return false;


      // The point is mapped into the face's local frame at UV(0,0), and its X and Y are used as
      // the UV to test. Z, the distance along the normal, is dropped, so the one-foot extrusion
      // offset of the cap does not matter.
      var uv = derivatives.Inverse.OfPoint(CL.ToList()[0].GetEndPoint(0));

      IntersectionResult p = null;

      return PFace.IsInside(new UV(uv.X, uv.Y), out p);

    }
    #endregion

    #region ContentAlignment Helper
    /// <summary>
    /// Maps the column of a ContentAlignment to Revit's horizontal alignment. Any value outside the
    /// nine named members falls back to Center.
    /// </summary>
    public static HorizontalTextAlignment ParseHorizontalContentAlignment(ContentAlignment alignment)
    {
      switch (alignment)
      {
        case ContentAlignment.TopCenter:
        case ContentAlignment.MiddleCenter:
        case ContentAlignment.BottomCenter:
          return HorizontalTextAlignment.Center;
                                                       
        case ContentAlignment.TopLeft:               
        case ContentAlignment.MiddleLeft:            
        case ContentAlignment.BottomLeft:            
          return HorizontalTextAlignment.Left;       
                                                       
        case ContentAlignment.TopRight:              
        case ContentAlignment.MiddleRight:           
        case ContentAlignment.BottomRight:           
          return HorizontalTextAlignment.Right;      

        default:
          return HorizontalTextAlignment.Center;
      }
    }
    /// <summary>
    /// Maps the row of a ContentAlignment to Revit's vertical alignment, with Middle as the
    /// fallback.
    /// </summary>
    public static VerticalTextAlignment GetVerticalContentAlignment(ContentAlignment alignment)
    {
      switch (alignment)
      {
        case ContentAlignment.TopLeft:
        case ContentAlignment.TopCenter:
        case ContentAlignment.TopRight:
          return VerticalTextAlignment.Top;

        case ContentAlignment.MiddleLeft:
        case ContentAlignment.MiddleCenter:
        case ContentAlignment.MiddleRight:
          return VerticalTextAlignment.Middle;

        case ContentAlignment.BottomLeft:
        case ContentAlignment.BottomCenter:
        case ContentAlignment.BottomRight:
          return VerticalTextAlignment.Bottom;

        default:
          return VerticalTextAlignment.Middle;
      }
    }

    /// <summary>
    /// Joins the member names in vertical-then-horizontal order and parses the result without case.
    /// For example, Middle with Center gives "MiddleCenter", which parses to
    /// ContentAlignment.MiddleCenter. If parsing fails, TopCenter is returned.
    /// </summary>
    public static ContentAlignment GetContentAlignment(HorizontalTextAlignment revitHzAlignment, VerticalTextAlignment revitVerAlignment)
    {
      try
      {
        var temp = $"{revitVerAlignment.ToString().Split('.').Last()}{revitHzAlignment.ToString().Split('.').Last()}";
        if (Enum.TryParse(temp, true, out ContentAlignment s))
          return s;
      }
      catch (Exception ex)
      {
      }
      return ContentAlignment.TopCenter;
    }


    #endregion

    #region Get Elements

    /// <summary>
    /// Casts a ray from the point, shifted by offset along dir, and returns the nearest hit on
    /// elements of the given category as seen in the default 3D view. For example, point (0,0,10)
    /// with dir (0,0,1) and offset 0.5 starts the ray at (0,0,10.5). Any exception, or the lack of
    /// a 3D view, gives null.
    /// </summary>
    public static ReferenceWithContext GetFirstElementFromPoint(Document document, XYZ point, XYZ dir, BuiltInCategory category, FindReferenceTarget target,
      double offset = 0.0)
    {
      try
      {
        // The cached view is used only for a host document. A linked document gets a fresh lookup,
        // so the cache keeps the host's view.
        View3D view = GetDefault3dView(document, !document.IsLinked);

        if (view == null)
          return null;

        ElementId categoryIdObject = new ElementId(category);

        // ReferenceIntersector only reports elements that are visible in the view. A hidden
        // category is therefore shown first, and this changes the view in the document.
        if (view.GetCategoryHidden(categoryIdObject))
        {
          view.SetCategoryHidden(categoryIdObject, false);
        }

        var intersector = new ReferenceIntersector(new ElementCategoryFilter(category), target, view);
        XYZ dirOffset = (point + (dir * offset));

        var context = intersector.FindNearest(dirOffset, dir);

        return context;
      }
      catch (Exception ex)
      {
      }

      return null;
    }
    #endregion

    #region Level and Floor Plan setup

    /// <summary>
    /// Clears the level, floor-plan and 3D-view caches. Call it when switching documents or after
    /// levels or views change, because the caches never refresh on their own.
    /// </summary>
    public static void ResetCachedValues()
    {
      allLevels = null;
      cachedAllLevels = null;
      levelNameViewMap = null;
      default3dView = null;
    }

    /// <summary>
    /// Clears the element caches held on RevitBaseDal. These are separate from the level and view
    /// caches above.
    /// </summary>
    public static void ResetEntityCachedValues()
    {
      RevitBaseDal.cachedAllWindows = null;
      RevitBaseDal.cachedNestedChildWindowIds = null;
      RevitBaseDal.linkedModelRoomsById = null;
      RevitBaseDal.linkedModelWindowsById = null;
      RevitBaseDal.linkedModelAmenitiesById = null;
    }

    /// <summary>
    /// Prefers the non-template 3D view named {3D}, otherwise the first one found. The result is
    /// cached across documents until ResetCachedValues runs; with useCache false (a linked
    /// document's view) it is looked up and the cache is left as it was.
    /// </summary>
    public static View3D GetDefault3dView(Document document, bool useCache = true)
    {
      if (!useCache || default3dView == null)
      {
        View3D view = null;
        var viewFamilyType = new FilteredElementCollector(document)
          .OfClass(typeof(View3D))
          .Cast<View3D>()
          .Where(v3 => !v3.IsTemplate);

        if (viewFamilyType != null)
        {
          view =
            viewFamilyType.Where(v => v.Name == "{3D}")
              .FirstOrDefault();

          if (view == null)
            view = viewFamilyType.FirstOrDefault();
        }

        // Returns before assigning, so a lookup in a linked document never replaces the cached
        // host view.
        if (!useCache)
          return view;
        default3dView = view;
      }


      return default3dView;
    }

    /// <summary>
    /// The host's levels are stored under key -1. Each loaded link instance is stored under its own
    /// element id as a long. Link instances whose document is not loaded are left out. Two
    /// instances of the same linked file get two keys, but since levels are cached by path they
    /// share one list.
    /// </summary>
    public static Dictionary<long, List<Level>> GetAllLevelsInModelAndLinkedModels(Document document, bool getLevelsFromLink)
    {
      Dictionary<long, List<Level>> allModelLevels = new Dictionary<long, List<Level>>();

      allModelLevels[-1] = GetAllLevelsInModel(document);

      if (getLevelsFromLink)
      {
        using (var filteredElements = new FilteredElementCollector(document).OfCategory(BuiltInCategory.OST_RvtLinks).WhereElementIsNotElementType())
        {
          var revitLinks = filteredElements.ToElements();
          foreach (RevitLinkInstance revitLink in revitLinks)
          {
            long linkElemId = RevitVersionHandler.GetElementIdAsLongValue(revitLink.Id);
            var linkedDoc = revitLink.GetLinkDocument();
            if (linkedDoc != null)
            {
              allModelLevels[linkElemId] = GetAllLevelsInModel(linkedDoc);
            }
          }
        }
      }


      return allModelLevels;
    }

    /// <summary>
    /// Returns levels sorted by ascending ProjectElevation. The same cached list is returned on
    /// every call for a given PathName, so changes a caller makes to it show up for every later
    /// caller.
    /// </summary>
    public static List<Level> GetAllLevelsInModel(Document document)
    {
      if (cachedAllLevels == null)
      {
        cachedAllLevels = new Dictionary<string, List<Level>>();
      }

      string modelName = document.PathName;

      if (!cachedAllLevels.ContainsKey(modelName))
      {
        cachedAllLevels[modelName] = new FilteredElementCollector(document).OfClass(typeof(Level)).Cast<Level>().OrderBy(l => l.ProjectElevation).ToList();
      }

      return cachedAllLevels[modelName];
    }


    /// <summary>
    /// Finds the level whose name matches the floor name without case and returns its floor plans.
    /// If the active view is a floor plan on a different level within the tolerance, it is added as
    /// well. If no level matches, an empty list is returned.
    /// </summary>
    public static List<View> GetFloorPlanViews(Document document, string floor)
    {
      List<View> views = new List<View>();


      List<Level> allLevels = GetAllLevelsInModel(document);

      // The tolerance is two metres in feet, about 6.56 ft.
      double tol = 2 * Helper.MeterToFoot(1);

      Level level = allLevels.Where(l => l.Name.ToLower().Equals(floor.ToLower())).FirstOrDefault();

      if (level == null)
        return views;

      List<View> filteredfp1 = GetFloorPlanViews(document, level.Id);


      foreach (var fp1 in filteredfp1)
      {
        Level fLevel = fp1.GenLevel;
        if (fLevel != null && fLevel.ProjectElevation - tol <= level.ProjectElevation && level.ProjectElevation <= fLevel.ProjectElevation + tol)
        {
          views.Add(fp1);
        }
      }

      var currentView = document.ActiveView;

      // Example: the level is at 10 ft and the active plan's level is at 14 ft. Then 14 − 6.56 =
      // 7.44 ≤ 10 ≤ 20.56, so the active view is added.
      if (currentView.ViewType == ViewType.FloorPlan)
      {
        if (currentView.GenLevel.Id != level.Id && currentView.GenLevel.ProjectElevation - tol <= level.ProjectElevation && level.ProjectElevation <= currentView.GenLevel.ProjectElevation + tol)
        {
          views.Add(currentView);
        }
      }

      return views;
    }

    /// <summary>
    /// Returns the cached floor plans whose generating level has this id. IsValidObject skips views
    /// deleted since the map was built. The map-building block is repeated in the next two methods,
    /// so a change to its filter must be made in all three.
    /// </summary>
    public static List<View> GetFloorPlanViews(Document document, ElementId levelId)
    {
      if (levelNameViewMap == null)
      {
        levelNameViewMap = new Dictionary<string, View>(StringComparer.OrdinalIgnoreCase);
        FilteredElementCollector collector = new FilteredElementCollector(document)
          .OfClass(typeof(View));
        if (collector != null)
        {
          foreach (View view in collector)
          {
            if (view != null && view.GenLevel != null && view.ViewType == ViewType.FloorPlan && !levelNameViewMap.ContainsKey(view.Name))
            {
              levelNameViewMap.Add(view.Name, view);
            }
          }
        }
      }

      // find floor plan using revit element tool
      var matches =
        levelNameViewMap.Values.Where(
          v => v.IsValidObject && levelId == v.GenLevel.Id)
          .ToList();

      return matches;
    }

    /// <summary>
    /// Among the plans on the given level, the one whose name equals levelName (without case) is
    /// preferred, and otherwise the first match is taken. Null is returned when the level has no
    /// cached plan.
    /// </summary>
    public static View GetFloorPlanViewFromLevelId(Document document, ElementId levelId, string levelName)
    {
      if (levelNameViewMap == null)
      {
        levelNameViewMap = new Dictionary<string, View>(StringComparer.OrdinalIgnoreCase);
        FilteredElementCollector collector = new FilteredElementCollector(document)
          .OfClass(typeof(View));
        if (collector != null)
        {
          foreach (View view in collector)
          {
            if (view != null && view.GenLevel != null && view.ViewType == ViewType.FloorPlan && !levelNameViewMap.ContainsKey(view.Name))
            {
              levelNameViewMap.Add(view.Name, view);
            }
          }
        }
      }

      View result = null;

      // find floor plan using revit element tool
      var matches =
        levelNameViewMap.Values.Where(
          v => v.IsValidObject && v.GenLevel.Id == levelId)
          .ToList();

      if (matches.Count > 0)
      {
        result =
          matches.Where(v => v.Name.Equals(levelName, StringComparison.OrdinalIgnoreCase))
            .FirstOrDefault();

        if (result == null)
          result = matches.First();
      }

      return result;
    }

    /// <summary>
    /// Picks one plan for the named level: the plan named like the level if there is one, otherwise
    /// the first plan found.
    /// </summary>
    public static View GetFloorPlanViewFromLevelName(Document document, string levelName)
    {
      var floorPlanViews = GetAllFloorPlanViewFromLevelName(document, levelName);

      View result = null;

      if (floorPlanViews.HasElement())
      {
        result = floorPlanViews.Where(v => v.Name.Equals(levelName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

        if (result == null)
          result = floorPlanViews.First();
      }

      return result;
    }

    /// <summary>
    /// Matches on the name of each view's generating level, not the view's own name. When nothing
    /// matches it returns null rather than an empty list, so callers must check for null.
    /// </summary>
    public static List<View> GetAllFloorPlanViewFromLevelName(Document document, string levelName)
    {
      if (levelNameViewMap == null)
      {
        levelNameViewMap = new Dictionary<string, View>(StringComparer.OrdinalIgnoreCase);
        FilteredElementCollector collector = new FilteredElementCollector(document)
          .OfClass(typeof(View));
        if (collector != null)
        {
          foreach (View view in collector)
          {
            if (view != null && view.GenLevel != null && view.ViewType == ViewType.FloorPlan && !levelNameViewMap.ContainsKey(view.Name))
            {
              levelNameViewMap.Add(view.Name, view);
            }
          }
        }
      }
      var matches =
        levelNameViewMap.Values.Where(
          v => v.IsValidObject && v.GenLevel.Name.Equals(levelName, StringComparison.OrdinalIgnoreCase));

      if (matches != null && matches.Any())
      {
        return matches.ToList();
      }
      return null;
    }

    /// <summary>
    /// Takes the highest level at or below the point's Z and accepts it only if the point is less
    /// than 16 ft above it. With levels at 0, 10 and 20 ft, Z = 12 gives the level at 10. Z = 40
    /// gives "NotPlaced", since 40 is not below 20 + 16. A point below every level also gives
    /// "NotPlaced".
    /// </summary>
    public static string GetLevelForPoint(Document document, XYZ point)
    {
      var levels = GetAllLevelsInModel(document);

      if (point != null && levels.HasElement())
      {
        var result = levels.Where(l => point.Z >= l.ProjectElevation).OrderByDescending(l => l.ProjectElevation).FirstOrDefault();

        if (result != null && point.Z < result.ProjectElevation + 16)
          return result.Name;
      }


      return "NotPlaced";
    }

    #endregion 

    #region Creation Helpers
    /// <summary>
    /// Flattens all loops into one list, so the boundaries between loops are lost.
    /// </summary>
    public static List<XYZ> GetFaceVertices(this Autodesk.Revit.DB.Face face, Transform transform)
    {
      return GetAllFaceVertices(face, transform).SelectMany(v => v).ToList();
    }
    /// <summary>
    /// Returns one point list per edge loop, with every point passed through the transform. A line
    /// adds only its start point, because the next curve supplies the end.
    /// </summary>
    public static List<List<XYZ>> GetAllFaceVertices(this Autodesk.Revit.DB.Face face, Transform transform)
    {
      var loops = new List<List<XYZ>>();
      foreach (var edgeArray in face.GetEdgesAsCurveLoops())
      {
        List<XYZ> points = new List<XYZ>();
        foreach (Curve curve in edgeArray)
        {
          if (curve is Line)
          {
            var transformedPnt = transform.OfPoint(curve.GetEndPoint(0));
            points.Add(transformedPnt);
          }
          else
          {
            // Other curves are sampled at 20 points. A bound curve uses its normalized parameter
            // from 0 to 1, and an unbound curve uses 0 to 2π. With i = 19, u = range, so a bound
            // curve's end point is included and repeats the next curve's start.
            var isBound = curve.IsBound;

            double numPnt = 20;
            double range = isBound ? 1 : 2 * Math.PI;
            for (int i = 0; i < numPnt; ++i)
            {
              var u = ((range * i) / (numPnt - 1));
              var evalPoint = curve.Evaluate(u, isBound);

              var transformedPnt = transform.OfPoint(evalPoint);
              points.Add(transformedPnt);
            }
          }
        }
        loops.Add(points);
      }
      return loops;
    }


    #endregion

    #region Glazing faces helpers

    /// <summary>
    /// Walks the geometry recursively and adds each solid face whose material has Transparency
    /// above zero, paired with the transform and the nested flag. Instance geometry is walked with
    /// the same transform that was passed in, not the instance's own transform.
    /// </summary>
    public static void GetFaces(Document document, GeometryElement geometryElement, XYZ filterByGlazingNormal, Transform transform,
      List<Tuple<Autodesk.Revit.DB.Face, Transform, bool>> facesByTransform, bool isNestedTransform)
    {
      foreach (GeometryObject obj in geometryElement)
      {
        if (obj is GeometryInstance geometryInstance)
        {
          GetFaces(document, geometryInstance.SymbolGeometry, filterByGlazingNormal, transform, facesByTransform, isNestedTransform);
        }
        else if (obj is Solid solid)
        {
          foreach (Autodesk.Revit.DB.Face face in solid.Faces)
          {
            var faceMaterial = document.GetElement(face.MaterialElementId) as Material;
            if (faceMaterial != null &&
                faceMaterial.Transparency > 0)
            {
              // When a normal filter is given, a face is kept only if its normal at UV.Zero, after
              // the transform, is within 0.001 of the filter. Faces pointing any other way,
              // including the exact opposite way, are skipped.
              if (filterByGlazingNormal != null)
              {
                XYZ faceNormal = face.ComputeNormal(UV.Zero);
                if (!transform.OfVector(faceNormal).IsAlmostEqualTo(filterByGlazingNormal, 0.001))
                  continue;
              }

              facesByTransform.Add(Tuple.Create(face, transform, isNestedTransform));
            }
          }
        }
      }
    }
    /// <summary>
    /// Adds the glazing faces of a nested family instance and of its sub-components at any depth,
    /// using each instance's total transform and the nested flag. Returns true if this instance or
    /// any sub-component added at least one face. An instance outside CategoriesWithNestedGlazing
    /// stops the search on that branch, including its own sub-components.
    /// </summary>
    private static bool GetGlazingFromNestedElements(Document document, FamilyInstance familyInstance, XYZ filterByGlazingNormal, List<Tuple<Autodesk.Revit.DB.Face, Transform, bool>> facesByTransform)
    {
      bool isGlazingPresent = false;

      if (familyInstance == null ||
          familyInstance.Category == null ||
          familyInstance.Category.Id == ElementId.InvalidElementId)
        return isGlazingPresent;

      var familyInstanceCategoryId = RevitVersionHandler.GetElementIdAsLongValue(familyInstance.Category.Id);

      if (!CategoriesWithNestedGlazing.Contains(familyInstanceCategoryId))
        return isGlazingPresent;

      // The material check comes first, so geometry is extracted only for instances that use a
      // transparent material. Glazing is then judged by whether the face count grew.
      if (IsGlazingPresent(familyInstance, document))
      {
        var numberOfFaces = facesByTransform.Count;

        var nestedTransform = familyInstance.GetTotalTransform();

        var geomtryElement = familyInstance.get_Geometry(document.Application.Create.NewGeometryOptions());

        GetFaces(document, geomtryElement, filterByGlazingNormal, nestedTransform, facesByTransform, true);

        isGlazingPresent = numberOfFaces < facesByTransform.Count;
      }

      var familyInstanceIds = familyInstance.GetSubComponentIds();
      if (familyInstanceIds != null && familyInstanceIds.Count > 0)
      {
        foreach (var subElementId in familyInstanceIds)
        {
          if (document.GetElement(subElementId) is FamilyInstance nestedFamilyInstance)
          {
            var hasGlazing = GetGlazingFromNestedElements(document, nestedFamilyInstance, filterByGlazingNormal, facesByTransform);

            isGlazingPresent |= hasGlazing;
          }
        }
      }

      return isGlazingPresent;
    }
    /// <summary>
    /// First collects the element's own glazing faces under its instance transform, or under the
    /// identity transform for elements that are not family instances, with the nested flag false.
    /// It then adds the glazing of nested families. When filterHoles is true, the result is passed
    /// through FilterFacesWithHoles.
    /// </summary>
    public static List<Tuple<Autodesk.Revit.DB.Face, Transform, bool>> GetElementGlazingFaces(Document document, Element winElement, XYZ filterByGlazingNormal, bool filterHoles = false)
    {
      List<Tuple<Autodesk.Revit.DB.Face, Transform, bool>> facesByTransform = new List<Tuple<Autodesk.Revit.DB.Face, Transform, bool>>();

      var winGeomety = winElement.get_Geometry(document.Application.Create.NewGeometryOptions());

      Transform trans = winElement is FamilyInstance ? ((FamilyInstance)winElement).GetTransform() : Transform.Identity;

      GetFaces(document, winGeomety, filterByGlazingNormal, trans, facesByTransform, false);

      // add glazing from nested families
      try
      {
        FamilyInstance window = winElement as FamilyInstance;
        var windowCategoryId = RevitVersionHandler.GetElementIdAsLongValue(window.Category.Id);

        if (CategoriesWithNestedGlazing.Contains(windowCategoryId))
        {
          var subComponentIds = window.GetSubComponentIds();
          if (subComponentIds != null && subComponentIds.Count > 0)
          {
            foreach (var subElementId in subComponentIds)
            {
              if (document.GetElement(subElementId) is FamilyInstance nestedFamilyInstance)
              {
                var testNested = GetGlazingFromNestedElements(document, nestedFamilyInstance, filterByGlazingNormal, facesByTransform);
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        Helper.Logger.Log(ex, "Error when checking for nested glazing");
      }

      if (!filterHoles)
        return facesByTransform;

      return FilterFacesWithHoles(facesByTransform);
    }

    /// <summary>
    /// Removes faces that have exactly one outer loop and at least one hole. Then, if more than one
    /// face is left, it removes every face whose projected bounding rectangle contains another
    /// face's rectangle. The order of the surviving faces is kept.
    /// </summary>
    private static List<Tuple<Autodesk.Revit.DB.Face, Transform, bool>> FilterFacesWithHoles(List<Tuple<Autodesk.Revit.DB.Face, Transform, bool>> facesByTransform)
    {
      List<Tuple<Autodesk.Revit.DB.Face, Transform, bool>> grownSolids = new List<Tuple<Autodesk.Revit.DB.Face, Transform, bool>>();
      foreach (var item in facesByTransform)
      {
        var glassFace = item.Item1;

        // A face with a single edge loop cannot have holes, so the loop analysis is skipped for
        // it.
        if (glassFace.EdgeLoops.Size > 1)
        {
          GetFaceLoops(glassFace, out List<CurveLoop> outerLoops, out List<CurveLoop> innerLoops, out List<double> outerAreas, out List<double> innerAreas);

          if (outerLoops.Count == 1 && innerLoops.Count > 0)
            continue;
        }

        grownSolids.Add(new Tuple<Autodesk.Revit.DB.Face, Transform, bool>(glassFace, item.Item2, item.Item3));
      }

      // we skip some faces because of intersecting faces => need to filter the right faces
      List<int> removedIndex = null;
      if (grownSolids.Count > 1)
      {
        List<DrasaVan.DataAccessLayer.Framework.Face> faces = new List<DrasaVan.DataAccessLayer.Framework.Face>();
        foreach (var item in grownSolids)
        {
          faces.Add(item.Item1.WrapFace(null, item.Item2));
        }
        removedIndex = FindFacesThatContainOtherFaces(faces);
      }

      List<Tuple<Autodesk.Revit.DB.Face, Transform, bool>> filteredGrownSolids = new List<Tuple<Autodesk.Revit.DB.Face, Transform, bool>>();

      for (int i = 0; i < grownSolids.Count; ++i)
      {
        if (removedIndex != null && removedIndex.Contains(i))
          continue;

        filteredGrownSolids.Add(grownSolids[i]);
      }
      return filteredGrownSolids;
    }
    #endregion

    #region GeometryHelpers
    /// <summary>
    /// Returns the midpoint of the element's model bounding box, asked for with a null view.
    /// Returns null when the element has no bounding box.
    /// </summary>
    public static XYZ GetElementCentreLight(this Element element)
    {
      BoundingBoxXYZ bb = element.get_BoundingBox(null);
      if (bb != null)
      {
        return 0.5 * (bb.Min + bb.Max);
      }


      return null;
    }

    /// <summary>
    /// Builds an axis-aligned box. The minimum starts at double.MaxValue and the maximum at
    /// double.MinValue, so the first point sets both corners.
    /// </summary>
    public static BoundingBoxXYZ GetBoundingBox(this List<XYZ> pnts)
    {
      LightVector pmin = new LightVector(double.MaxValue);
      LightVector pmax = new LightVector(double.MinValue);

      foreach (XYZ pnt in pnts)
      {
        pmin.X = Math.Min(pnt.X, pmin.X);
        pmin.Y = Math.Min(pnt.Y, pmin.Y);
        pmin.Z = Math.Min(pnt.Z, pmin.Z);
        pmax.X = Math.Max(pnt.X, pmax.X);
        pmax.Y = Math.Max(pnt.Y, pmax.Y);
        pmax.Z = Math.Max(pnt.Z, pmax.Z);
      }

      return new BoundingBoxXYZ()
      {
        Min = pmin.ToXYZ(),
        Max = pmax.ToXYZ()
      };
    }

    /// <summary>
    /// Builds a local frame at the first vertex from the given direction, the unit vector from
    /// vertex 0 to vertex 1, and their cross product. It boxes the vertices in that frame and
    /// returns the box face at minimum local Z as four corners, in the order (min,min), (max,min),
    /// (max,max), (min,max), mapped back to world space. At least two vertices are needed.
    /// </summary>
    public static List<XYZ> GetBoundingBoxFront(this List<XYZ> panelVertices, XYZ direction)
    {
      var vertPnts = panelVertices[0].ToPoint3D();
      var horizPnts = panelVertices[1].ToPoint3D();

      var x = new DrasaVan.DataAccessLayer.Framework.Vector(direction.X, direction.Y, direction.Z);

      var y = new DrasaVan.DataAccessLayer.Framework.Vector(vertPnts, horizPnts);
      y.Normalize();
      var z = x.Cross(y);
      var local = new DrasaVan.DataAccessLayer.Framework.CoordinateSystem(vertPnts, y, z, x);

      List<XYZ> localT = new List<XYZ>();

      foreach (var item in panelVertices)
      {
        var localP = item.ToPoint3D().ToLocal(local);
        localT.Add(localP.ToXYZ());
      }

      var boundingBox = RevitHelper.GetBoundingBox(localT);

      List<XYZ> frontFaceLocalT = new List<XYZ>();

      frontFaceLocalT.Add(new XYZ(boundingBox.Min.X, boundingBox.Min.Y, boundingBox.Min.Z));
      frontFaceLocalT.Add(new XYZ(boundingBox.Max.X, boundingBox.Min.Y, boundingBox.Min.Z));
      frontFaceLocalT.Add(new XYZ(boundingBox.Max.X, boundingBox.Max.Y, boundingBox.Min.Z));
      frontFaceLocalT.Add(new XYZ(boundingBox.Min.X, boundingBox.Max.Y, boundingBox.Min.Z));

      List<XYZ> newFace = new List<XYZ>();

      foreach (var item in frontFaceLocalT)
      {
        var world = item.ToPoint3D().ToWorld(local).ToXYZ();

        newFace.Add(world);
      }

      return newFace;
    }

    /// <summary>
    /// Returns points that outline an opening. For a rectangular boundary, the two BoundaryRect
    /// corners are expanded into four points that share X and Y pairwise and vary in Z, which makes
    /// a vertical rectangle. Otherwise the points come from the boundary curves as described below,
    /// with duplicates removed at the end.
    /// </summary>
    public static List<XYZ> OpeningBB(Document document, Opening o)
    {
      var options = new Options();
      var geom = o.get_Geometry(options);
      List<XYZ> edgeEndPoints3D = new List<XYZ>();
      if (o.IsRectBoundary)
      {
        XYZ minPnt = o.BoundaryRect[0];
        XYZ maxPnt = o.BoundaryRect[1];

        edgeEndPoints3D.Add(new XYZ(minPnt.X, minPnt.Y, minPnt.Z));
        edgeEndPoints3D.Add(new XYZ(minPnt.X, minPnt.Y, maxPnt.Z));
        edgeEndPoints3D.Add(new XYZ(maxPnt.X, maxPnt.Y, maxPnt.Z));
        edgeEndPoints3D.Add(new XYZ(maxPnt.X, maxPnt.Y, minPnt.Z));

        return edgeEndPoints3D;
      }
      var edgeSize = o.BoundaryCurves.Size;
      for (int i = 0; i < edgeSize; ++i)
      {
        var c = o.BoundaryCurves[i];

        var e = XYZ.Zero;
        var isBound = c.IsBound;

        // A bound curve that is not an arc, such as a line, adds only its start point, because the
        // next curve adds its end.
        if (isBound && !(c is Arc))
        {
          e = c.GetEndPoint(0);
          edgeEndPoints3D.Add(new XYZ(e.X, e.Y, e.Z));
          continue;
        }

        BoundingBoxXYZ bbox = new BoundingBoxXYZ();
        List<XYZ> points = new List<XYZ>();
        double numPnt = 20;
        double range = isBound ? 1 : 2 * Math.PI;
        for (int j = 0; j < numPnt; ++j)
        {
          var u = ((range * j) / (numPnt - 1));
          points.Add(c.Evaluate(u, isBound));
        }


        XYZ center = XYZ.Zero;
        XYZ normal = XYZ.Zero;

        if (c is Arc arc)
        {
          center = arc.Center;
          normal = arc.Normal;
        }
        else if (c is Autodesk.Revit.DB.Ellipse ellipse)
        {
          center = ellipse.Center;
          normal = ellipse.Normal;
        }

        // The samples of an arc or ellipse are boxed in a frame whose origin is the first sample,
        // with X pointing to the center and Z along the curve normal. For a full circle of radius
        // r, local X spans 0 to 2r and Y spans −r to r, which gives a 2r by 2r square around the
        // circle.
        var t = Transform.Identity;
        t.Origin = points[0];
        t.BasisX = (center - points[0]).Normalize();
        t.BasisZ = normal;
        t.BasisY = t.BasisX.CrossProduct(t.BasisZ);

        for (int j = 0; j < numPnt; ++j)
        {
          points[j] = t.Inverse.OfPoint(points[j]);
        }

        var minX = double.MaxValue;
        var minY = double.MaxValue;
        var minZ = double.MaxValue;
        var maxX = double.MinValue;
        var maxY = double.MinValue;
        var maxZ = double.MinValue;

        for (int j = 0; j < numPnt; ++j)
        {
          minX = Math.Min(minX, points[j].X);
          minY = Math.Min(minY, points[j].Y);
          minZ = Math.Min(minZ, points[j].Z);

          maxX = Math.Max(maxX, points[j].X);
          maxY = Math.Max(maxY, points[j].Y);
          maxZ = Math.Max(maxZ, points[j].Z);
        }

        // Only the four corners at maximum local Z are kept and mapped back to world space.
        var pMM = new XYZ(minX, minY, maxZ);
        var pMP = new XYZ(minX, maxY, maxZ);
        var pPP = new XYZ(maxX, maxY, maxZ);
        var pPM = new XYZ(maxX, minY, maxZ);

        pMM = t.OfPoint(pMM);
        pMP = t.OfPoint(pMP);
        pPP = t.OfPoint(pPP);
        pPM = t.OfPoint(pPM);

        edgeEndPoints3D.Add(new XYZ(pMM.X, pMM.Y, pMM.Z));
        edgeEndPoints3D.Add(new XYZ(pMP.X, pMP.Y, pMP.Z));
        edgeEndPoints3D.Add(new XYZ(pPP.X, pPP.Y, pPP.Z));
        edgeEndPoints3D.Add(new XYZ(pPM.X, pPM.Y, pPM.Z));

        if (edgeSize != 1)
          continue;

        break;
      }

      // Points shared by neighbouring curves are merged through XYZEqualityComparer. The
      // rectangular branch above returns before this step.
      HashSet<XYZ> openingEndPoints3D = new HashSet<XYZ>(new XYZEqualityComparer());

      edgeEndPoints3D.ForEach(p => openingEndPoints3D.Add(p));

      return openingEndPoints3D.ToList();
    }
    /// <summary>
    /// Reorders four corners so they run around the rectangle. Any other count returns the same
    /// list unchanged. The first point stays first. Of points[1] and points[2], the one nearer to
    /// it comes second. The other one is then compared with points[3]: the farther of the two
    /// becomes the opposite corner (third), and the nearer one is last. Example: with (0,0), (2,1),
    /// (2,0), (0,1), the result is (0,0), (2,0), (2,1), (0,1).
    /// </summary>
    public static List<XYZ> CreateRectangle(List<XYZ> points)
    {
      if (points.Count != 4)
        return points;

      var resultPnts = new List<XYZ>();

      var a = points[0];
      XYZ b;
      var c = points[1];
      var d = points[2];
      var e = points[3];

      resultPnts.Add(points[0]);

      var distToC = a.DistanceTo(c);
      var distToD = a.DistanceTo(d);

      if (distToC < distToD)
      {
        b = d;
        resultPnts.Add(c);
      }
      else
      {
        b = c;
        resultPnts.Add(d);
      }

      var distToE = a.DistanceTo(e);
      var distToB = a.DistanceTo(b);

      if (distToE > distToB)
      {
        resultPnts.Add(e);
        resultPnts.Add(b);
      }
      else
      {
        resultPnts.Add(b);
        resultPnts.Add(e);
      }

      return resultPnts;
    }

    /// <summary>
    /// Returns the input list itself, not a copy, when it is empty or the transform is null.
    /// Otherwise it returns a new list of transformed points.
    /// </summary>
    public static List<XYZ> GetTransformedPoints(this List<XYZ> points, Transform transform)
    {
      if (points.HasNoElement() || transform == null)
      {
        return points;
      }

      var transformedPotins = new List<XYZ>();
      for (int i = 0; i < points.Count; i++)
      {
        transformedPotins.Add(transform.OfPoint(points[i]));
      }

      return transformedPotins;
    }

    #endregion

    #region Glazing Helper

    /// <summary>
    /// Returns true as soon as this instance, or any sub-component at any depth, uses a transparent
    /// material. As in GetGlazingFromNestedElements, an instance outside
    /// CategoriesWithNestedGlazing ends the search on its branch.
    /// </summary>
    public static bool IsGlazingPresentRecursive(FamilyInstance familyInstance, Document document)
    {
      if (familyInstance == null ||
          familyInstance.Category == null ||
          familyInstance.Category.Id == ElementId.InvalidElementId)
        return false;

      var familyInstanceCategoryId = RevitVersionHandler.GetElementIdAsLongValue(familyInstance.Category.Id);

      if (!CategoriesWithNestedGlazing.Contains(familyInstanceCategoryId))
        return false;

      if (IsGlazingPresent(familyInstance, document))
        return true;

      var familyInstanceIds = familyInstance.GetSubComponentIds();
      foreach (var subElementId in familyInstanceIds)
      {
        var subFamilyInstance = document.GetElement(subElementId);

        if (subFamilyInstance is FamilyInstance && IsGlazingPresentRecursive(subFamilyInstance as FamilyInstance, document))
          return true;
      }


      return false;
    }
    /// <summary>
    /// Checks the element's non-paint material ids, which is what the false argument asks for, and
    /// returns true for the first material whose Transparency is above zero. Errors are logged and
    /// give false.
    /// </summary>
    public static bool IsGlazingPresent(Element element, Document document)
    {
      if (element == null)
        return false;

      try
      {
        var componentMaterialIds = element.GetMaterialIds(false);

        if (componentMaterialIds != null)
        {
          foreach (var matId in componentMaterialIds)
          {
            var faceMaterial = document.GetElement(matId) as Material;

            if (faceMaterial != null &&
                faceMaterial.Transparency > 0)
            {
              return true;
            }
          }
        }
      }
      catch (Exception ex)
      {
        Helper.Logger.Log(ex, "Error when checking for glazing");
      }

      return false;
    }

    #endregion

    #region Materials Helper

    /// <summary>
    /// Returns an existing material with exactly this name (the comparison is case-sensitive)
    /// without changing its properties. Otherwise it creates a new one, which needs an open
    /// transaction.
    /// </summary>
    public static Material CreateMaterial(Document document, MaterialParameters mat)
    {
      var mateirals = new FilteredElementCollector(document).OfClass(typeof(Material)).Cast<Material>();

      var material = mateirals.FirstOrDefault(m => m.Name == mat.Name);

      if (material == null)
      {
        var materialId = Material.Create(document, mat.Name);
        var revitMat = document.GetElement(materialId) as Material;
        // Each reflectance component is cast straight to a byte, so values are taken as 0–255 and
        // any fraction is truncated.
        revitMat.Color = new Autodesk.Revit.DB.Color((byte)mat.Reflectance.X, (byte)mat.Reflectance.Y, (byte)mat.Reflectance.Z);

        // Scales the 0–1 inputs to Revit's ranges. A specularity of 0.5 gives shininess 64, and a
        // transmission of 0.3 gives transparency 30.
        revitMat.Shininess = (int)(mat.Specularity * 128);

        revitMat.Transparency = (int)(mat.TransmissionSpecularity*100);        

        revitMat.UseRenderAppearanceForShading = true;
        return revitMat;
      }

      return material;
    }
    #endregion
  }
}
