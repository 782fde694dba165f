/*
 * Converts AutoCAD entities, taken from a named group or from a list of ids, into triangles. With
 * a writer set, each triangle becomes one text line; otherwise triangles go into an in-memory mesh
 * whose vertices are deduplicated. For each entity the color is gamma-decoded into a reflectance,
 * windows marked in xdata get a thin-glass material with a computed transmittance, and a layer id
 * and material are chosen and recorded in the materials map only when the entity produced output.
 * Block references are walked recursively with their transforms composed, and resolved xrefs are
 * read in their own transactions. Initialize must run first, because it creates the caches and
 * failure tables that both group and id runs use.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using BrameRo.DataAccessLayer;
using BrameRo.DataAccessLayer.AcadOverruleDraw;
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Exception = System.Exception;
using Face = DrasaVan.DataAccessLayer.Framework.Face;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using Group = Autodesk.AutoCAD.DatabaseServices.Group;
using Curve = Autodesk.AutoCAD.DatabaseServices.Curve;
using Material = DrasaVan.DataAccessLayer.Framework.Materials.Material;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using Region = Autodesk.AutoCAD.DatabaseServices.Region;
using Surface = Autodesk.AutoCAD.DatabaseServices.Surface;

namespace BrameRo.DataAccessLayer;

internal class AcadTriangulateDal : AcadEntityDal, ITriangulateDal, IDALBase
{
  /// <summary>
  /// When true, TriangulateShell transforms every vertex by matrix before output; it is switched on
  /// only while a block member is being triangulated.
  /// </summary>
  private bool performTransform = false;
  private bool isWindow;
  /// <summary>
  /// Set to (group ordinal + 1) * 100000 at the start of a run and incremented for each window
  /// material, so window layer ids fall in a range per group; for example, ordinal 2 gives 300000
  /// and the first window gets 300001.
  /// </summary>
  private int winId;
  /// <summary>
  /// Position of the current entity in the run; it is written into every output line so that lines
  /// can be traced back to their entity.
  /// </summary>
  private int entCount;
  /// <summary>
  /// Counts lines sent to writer. Each caller adds it to tris.Count and compares the sum before and
  /// after an entity, so only the difference matters.
  /// </summary>
  private int linesWritten;
  private StreamWriter writer = null;
  private AcadWorldDraw wDraw;
  private AcadViewportDraw vportDraw;
  /// <summary>
  /// Subtracted from every vertex before it is written or stored; Initialize turns a null shift
  /// into zero.
  /// </summary>
  private Point3D shift;
  /// <summary>
  /// The layer and material pair that is stamped on every triangle of the entity being processed;
  /// SetMaterial or TriangulateImage replaces it for each entity.
  /// </summary>
  private System.Tuple<LayerMaterial, MaterialDetails> lyr_material;
  /// <summary>
  /// Layer records by name. A null lookup result is cached too, so a missing layer is searched for
  /// only once per run.
  /// </summary>
  private Dictionary<string, LayerTableRecord> cachedColors;
  /// <summary>
  /// Maps a rounded vertex to its index in mesh.Vertices; the next field does the same for texture
  /// coordinates in mesh.TextureVertices.
  /// </summary>
  private Dictionary<LightVector, int> uniqueVertices;
  private Dictionary<LightVector, int> uniqueUVvertices;
  /// <summary>
  /// Material to layer id. Because it uses MaterialEqualityComparer, entities whose materials
  /// compare equal share one layer id.
  /// </summary>
  private Dictionary<Material, int> uniqueMats;
  /// <summary>
  /// Window tag to polyline handle (hex) for the current run; it rejects two different polylines
  /// that carry the same tag.
  /// </summary>
  private Dictionary<string, string> uniqueWindowIdsInGroup;
  /// <summary>
  /// The window tags from the last SURROUNDING run, checked so that a PROPOSED window cannot repeat
  /// one of them.
  /// </summary>
  private Dictionary<string, string> uniqueWindowIdsInSurroundingGroup;
  private LightMesh mesh;
  private List<LEntity> tris;
  private Point3d v0;
  private Point3d v1;
  private Point3d v2;
  /// <summary>
  /// Accumulated block transform applied when performTransform is set.
  /// </summary>
  private Matrix3d matrix;
  /// <summary>
  /// Text attached to each triangle: a tree group name, a hex handle, or a window id built from
  /// xdata.
  /// </summary>
  private string tag = string.Empty;
  private MaterialParameters materialParams;
  private int lastLayerID;
  private bool useMaterialMap;
  /// <summary>
  /// Kind code stamped on each in-memory triangle; it is chosen per group and may be overridden by
  /// IsWindow.
  /// </summary>
  private int entityType = -2;
  /// <summary>
  /// Layer name (lowercase when SetMaterial adds it) to its layer and material pair; it is filled
  /// as entities produce output.
  /// </summary>
  private Dictionary<string, System.Tuple<LayerMaterial, MaterialDetails>> materialsMap;
  /// <summary>
  /// Exception message to a comma-separated list of hex handles of the entities that failed with
  /// that message.
  /// </summary>
  private Dictionary<string, string> FailedIdsByErrorMessages;

  /// <summary>
  /// Key = Layer name
  /// Value = Entities of type ID on this particular Layer
  /// </summary>
  public Dictionary<string, System.Tuple<LayerMaterial, List<ID>>> Layer_Entities => throw new NotSupportedException();

  public string MessageForSelectById => "Use SelectByHandleId Command to check the object";

  public Dictionary<TriangulationErrorType, List<ID>> FailedIdsByErrorTypes { get; set; }

  private CancellationTokenSource conversionCancellationToken { get; set; }

  public AcadTriangulateDal() => this.swOp = new SweepOptions();

  /// <summary>
  /// CancelConversion calls Cancel on this token, so the token has to be created here before
  /// cancelling is possible.
  /// </summary>
  public void SetCancelConversionToken()
  {
    this.conversionCancellationToken = new CancellationTokenSource();
  }

  public void CancelConversion() => this.conversionCancellationToken.Cancel();

  /// <summary>
  /// Resets all per-run state. A null shift becomes zero and a null map becomes empty. The material
  /// map and lastMaterialLayerID carry on from earlier conversions, so new layer ids continue after
  /// the last one used.
  /// </summary>
  public void Initialize(
    Point3D shiftCoordinate,
    Dictionary<string, System.Tuple<LayerMaterial, MaterialDetails>> materialsMap,
    bool useMaterialMap,
    bool _detectInteriorSurfaces,
    bool detectWindowFrames,
    int lastMaterialLayerID)
  {
    this.tag = string.Empty;
    this.performTransform = false;
    this.entCount = 0;
    this.winId = 0;
    this.writer = null;
    this.wDraw = null;
    this.vportDraw = null;
    this.shift = shiftCoordinate ?? Point3D.Zero;
    this.cachedColors = new Dictionary<string, LayerTableRecord>();
    this.v0 = new Point3d();
    this.v1 = new Point3d();
    this.v2 = new Point3d();
    this.matrix = Matrix3d.Identity;
    this.materialParams = new MaterialParameters();
    this.lyr_material = new System.Tuple<LayerMaterial, MaterialDetails>(null, null);
    this.materialsMap = materialsMap ?? new Dictionary<string, System.Tuple<LayerMaterial, MaterialDetails>>();
    this.useMaterialMap = useMaterialMap;
    this.lastLayerID = lastMaterialLayerID;
    this.mesh = new LightMesh();
    this.uniqueVertices = new Dictionary<LightVector, int>();
    this.uniqueUVvertices = new Dictionary<LightVector, int>();
    this.uniqueMats = new Dictionary<Material, int>(new MaterialEqualityComparer());
    this.FailedIdsByErrorMessages = new Dictionary<string, string>();
    // All three error kinds get a list in advance, so AddFailedId can index without checking.
    this.FailedIdsByErrorTypes = new Dictionary<TriangulationErrorType, List<ID>>()
    {
      {
        TriangulationErrorType.error,
        new List<ID>()
      },
      {
        TriangulationErrorType.invalid,
        new List<ID>()
      },
      {
        TriangulationErrorType.hidden,
        new List<ID>()
      }
    };
  }

  /// <summary>
  /// Fills uniqueMats from the map so that materials already assigned keep their ids. A material
  /// that exists only as a string is parsed from its space-separated tokens and stored back. When
  /// two layers have equal materials, the first layer's id wins.
  /// </summary>
  private void LoadUniqueMaterials()
  {
    foreach (KeyValuePair<string, System.Tuple<LayerMaterial, MaterialDetails>> layerEntry in this.materialsMap)
    {
      MaterialDetails materialDetails = layerEntry.Value.Item2;
      if (materialDetails.Material == null)
      {
        int index = 0;
        materialDetails.Material = MaterialHelper.Parse(materialDetails.MaterialString.Split(' '), ref index);
      }
      if (!this.uniqueMats.ContainsKey(materialDetails.Material))
        this.uniqueMats.Add(materialDetails.Material, layerEntry.Value.Item1.LayerID);
    }
  }

  private void AddFailedId(TriangulationErrorType errorType, ObjectId id)
  {
    this.FailedIdsByErrorTypes[errorType].Add(Wrapper.WrapId(id));
  }

  /// <summary>
  /// Triangulates every entity in the named group inside one transaction. Enum.Parse throws when
  /// the name is not a GROUPS member. The result is the in-memory triangle list, which stays empty
  /// when a writer is given.
  /// </summary>
  public List<LEntity> Triangulate(
    string groupName,
    StreamWriter sw,
    bool triangulateWindows,
    List<string> conversionExclusionTypes,
    bool loadLayerEntities = false)
  {
    this.entCount = 0;
    this.winId = ((int) Enum.Parse(typeof (GROUPS), groupName) + 1) * 100000;
    // Only the Trees group stamps its name on triangles; the other groups start with an empty tag.
    this.tag = groupName == GROUPS.Trees.ToString() ? GROUPS.Trees.ToString() : string.Empty;
    this.performTransform = false;
    // In material-dedupe mode, SetMaterial looks materials up in uniqueMats, so that table is
    // first seeded from the map.
    if (!this.useMaterialMap)
      this.LoadUniqueMaterials();
    this.writer = sw;
    // With no writer, triangles are collected in memory and returned; with one the list stays
    // empty, and the per-entity count checks add the lines written.
    this.tris = new List<LEntity>();
    this.uniqueWindowIdsInGroup = new Dictionary<string, string>();
    // Only a SURROUNDING run resets this table; after the run it is replaced by a copy of that
    // run's window ids, which a later PROPOSED run checks against.
    if (groupName == GROUPS.SURROUNDING.ToString())
      this.uniqueWindowIdsInSurroundingGroup = new Dictionary<string, string>();
    try
    {
      Group group = this.SelectGroupByName(groupName);
      if (group == null)
        throw new Exception("The " + groupName + " group does not exist.");
      ObjectId[] allEntityIds = group.GetAllEntityIds();
      if (allEntityIds.HasNoElement<ObjectId>())
        throw new Exception("No objects to triangulate for " + groupName + " group.");
      this.wDraw = new AcadWorldDraw(this);
      this.vportDraw = new AcadViewportDraw(this);
      using (Transaction transaction = this.acCurDb.TransactionManager.StartTransaction())
      {
        for (int index = 0; index < allEntityIds.Length; ++index)
        {
          // Cancellation is checked between entities. Throwing here ends the run and leaves the
          // transaction uncommitted.
          if (this.conversionCancellationToken != null && this.conversionCancellationToken.IsCancellationRequested)
            throw new OperationCanceledException("Conversion cancellation requested by the user");
          // Base kind for each group: PROPOSED -3, EXISTING -8, any other -2. It is reset for
          // every entity because IsWindow can change it.
          if (groupName == GROUPS.PROPOSED.ToString())
            this.entityType = -3;
          else
            this.entityType = groupName == GROUPS.EXISTING.ToString() ? -8 : -2;
          // The per-entity method catches its own exceptions and records them as failures, so one
          // bad entity does not stop the group.
          this.Triangulate(transaction, allEntityIds[index], false, groupName);
          ++this.entCount;
        }
        transaction.Commit();
      }
    }
    catch (Exception ex)
    {
      throw ex;
    }
    // Each distinct message is logged with the handles that failed with it.
    if (this.FailedIdsByErrorMessages.HasElement<string, string>())
    {
      foreach (KeyValuePair<string, string> failedIdsByErrorMessage in this.FailedIdsByErrorMessages)
      {
        Logger.Log("The objects with the ids failed to triangulate due to below error: " + failedIdsByErrorMessage.Value);
        Logger.Log("Error: " + failedIdsByErrorMessage.Key + ".");
      }
    }
    if (groupName == GROUPS.SURROUNDING.ToString())
      this.uniqueWindowIdsInSurroundingGroup = new Dictionary<string, string>(this.uniqueWindowIdsInGroup);
    return this.tris;
  }

  /// <summary>
  /// Triangulates explicit ids. Each element is cast to ID to read its session id, and the result
  /// is always kept in memory because writer is cleared. An empty or null array returns null
  /// instead of a list.
  /// </summary>
  public List<LEntity> Triangulate<T>(
    T[] entIds,
    bool triangulatePoly = false,
    bool loadLayerEntities = false,
    GROUPS group = GROUPS.Unspecified)
  {
    if (entIds.HasNoElement<T>())
      return null;
    this.writer = null;
    this.entCount = 0;
    this.winId = ((int) group + 1) * 100000;
    this.performTransform = false;
    this.tris = new List<LEntity>();
    this.uniqueWindowIdsInGroup = new Dictionary<string, string>();
    this.wDraw = new AcadWorldDraw(this);
    this.vportDraw = new AcadViewportDraw(this);
    using (Transaction transaction = this.acCurDb.TransactionManager.StartTransaction())
    {
      for (int index = 0; index < entIds.Length; ++index)
      {
        ObjectId objectId = (ObjectId) ((object) entIds[index] as ID).SessionId;
        // Each triangle is tagged with its entity's handle in hex; for example, handle 675 gives
        // "2A3".
        this.tag = objectId.Handle.Value.ToString("X");
        this.entityType = -2;
        this.Triangulate(transaction, objectId, triangulatePoly, "");
        ++this.entCount;
      }
      transaction.Commit();
    }
    return this.tris;
  }

  /// <summary>
  /// Returns true when the id is null, invalid or erased, or is not an entity; these are skipped
  /// without being recorded. Returns false, and records the failure, for hidden entities,
  /// unresolved xrefs and any exception.
  /// </summary>
  private bool Triangulate(
    Transaction acTrans,
    ObjectId id,
    bool triangulatePoly = false,
    string groupName = "")
  {
    Entity ent = null;
    try
    {
      if (id.IsNull || !id.IsValid || id.IsErased)
        return true;
      ent = acTrans.GetObject(id, OpenMode.ForRead) as Entity;
      if (ent == null)
        return true;
      if (!ent.Visible)
      {
        this.AddFailedId(TriangulationErrorType.hidden, ent.ObjectId);
        return false;
      }
      // MBS solids and raster images get a suffix on the layer name so they receive their own
      // material entries. ByLayer color (index 256), or material-map mode, takes the color from
      // the layer record.
      string layerName = ent.Layer;
      System.Drawing.Color color = ent.Color.ColorValue;
      string mbsSolidName = this.GetMbsSolidName(ent);
      if (!string.IsNullOrWhiteSpace(mbsSolidName))
        layerName += mbsSolidName;
      else if (ent is RasterImage)
        layerName += string.Format("-RasterImage-{0}", this.lastLayerID + 1);
      else if (this.useMaterialMap || ent.ColorIndex == 256)
      {
        LayerTableRecord layer = this.GetLayer(layerName, acTrans);
        if (layer != null)
          color = layer.Color.ColorValue;
      }
      // Each 0–255 channel is scaled to 0–1 and raised to ImageFilm.GAMMA_DECODE, turning the
      // display color into a linear reflectance; for example, R = 255 always gives 1.
      this.materialParams.Reflectance.X = Math.Pow((double) color.R / (double) byte.MaxValue, ImageFilm.GAMMA_DECODE);
      this.materialParams.Reflectance.Y = Math.Pow((double) color.G / (double) byte.MaxValue, ImageFilm.GAMMA_DECODE);
      this.materialParams.Reflectance.Z = Math.Pow((double) color.B / (double) byte.MaxValue, ImageFilm.GAMMA_DECODE);
      // Must run before SetMaterial, since it sets isWindow, entityType and the transmittance that
      // the material choice depends on.
      this.IsWindow(ent);
      // Raster images skip SetMaterial and use saving mode 1, because TriangulateImage builds
      // their material itself.
      int savingMode = ent is RasterImage ? 1 : this.SetMaterial(layerName);
      // Snapshot of the output so far; the material map is updated only if this entity added
      // triangles or lines.
      int count = this.tris.Count + this.linesWritten;
      if (ent is BlockReference blockReference)
      {
        BlockTableRecord blockTableRecord = acTrans.GetObject(blockReference.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
        bool isXref = blockTableRecord.IsFromExternalReference;
        if (isXref && blockTableRecord.XrefStatus != XrefStatus.Resolved)
        {
          this.AddFailedId(TriangulationErrorType.invalid, ent.ObjectId);
          return false;
        }
        // An xref's contents live in another database, so they are read through that database's
        // own transaction, which is disposed afterwards.
        Database xrefDatabase = isXref ? blockTableRecord.GetXrefDatabase(true) : null;
        Transaction transaction = isXref ? xrefDatabase.TransactionManager.StartTransaction() : acTrans;
        this.TriangulateBlock(blockReference.BlockTransform, blockTableRecord, transaction, xrefDatabase, groupName);
        if (isXref)
          transaction.Dispose();
      }
      else if (this.isWindow || (triangulatePoly && ent is Polyline))
        this.TriangulatePolyline(ent, groupName);
      else if (ent is RasterImage)
        this.TriangulateImage((RasterImage) ent, layerName, acTrans);
      else
        this.Triangulate(ent);
      // Mode 0 leaves the map alone, mode 1 adds the layer, and mode 2 also registers the material
      // in uniqueMats.
      if (this.tris.Count + this.linesWritten > count)
        this.UpdateMaterialDict(savingMode, groupName);
    }
    catch (Exception ex)
    {
      // The entity's hex handle is appended under its exception message; for example, handle 500
      // adds "1F4, ".
      if (ent != null && !ent.IsDisposed)
      {
        this.AddFailedId(TriangulationErrorType.error, ent.ObjectId);
        if (!this.FailedIdsByErrorMessages.ContainsKey(ex.Message))
          this.FailedIdsByErrorMessages[ex.Message] = "";
        this.FailedIdsByErrorMessages[ex.Message] += string.Format("{0:X}, ", ent.ObjectId.Handle.Value);
      }
      return false;
    }
    finally
    {
      // Errors while disposing are ignored so they cannot replace the result or the exception
      // already recorded.
      try
      {
        if (ent != null && !ent.IsDisposed)
          ent.Dispose();
      }
      catch
      {
      }
    }
    return true;
  }

  /// <summary>
  /// Detects window polylines from the BRIROLIA xdata, whose element 1 reads "WINDOW". Sets
  /// entityType to 1, or to -5 when element 25 converts to true. Transmittance is element 9 divided
  /// by 0.91 times element 10; for example, 0.7 and 1.0 give about 0.769. With more than 24
  /// elements it is further scaled by an exposure multiplier from the normal and elements 22–24.
  /// </summary>
  private bool IsWindow(Entity ent)
  {
    this.isWindow = false;
    if (ent is Polyline)
    {
      Polyline polyline = ent as Polyline;
      if (polyline.XData != null)
      {
        using (ResultBuffer xdataForApplication = polyline.GetXDataForApplication("BRIROLIA"))
        {
          if (xdataForApplication != null)
          {
            TypedValue[] xdata = xdataForApplication.AsArray();
            if (xdata[1].Value.ToString() == "WINDOW")
            {
              this.isWindow = true;
              this.entityType = 1;
              try
              {
                // If element 25 fails to convert, the exception is swallowed and entityType stays
                // 1.
                if (xdata.Length > 25 && Convert.ToBoolean(xdata[25].Value))
                  this.entityType = -5;
              }
              catch
              {
              }
              double glazingTransmittance = double.Parse(xdata[9].Value.ToString());
              double scaledTransmittance = glazingTransmittance / 0.91;
              double glazeMultiplier = double.Parse(xdata[10].Value.ToString());
              double transmittance = scaledTransmittance * glazeMultiplier;
              if (xdata.GetLength(0) > 24)
                transmittance *= Window.CalcExposureMultiplier(new DrasaVan.DataAccessLayer.Framework.Vector(polyline.Normal.X, polyline.Normal.Y, polyline.Normal.Z), Convert.ToInt32(xdata[23].Value), Convert.ToDouble(xdata[24].Value), Convert.ToDouble(xdata[22].Value));
              this.materialParams.Transmittance = new LightVector(transmittance);
              return true;
            }
          }
        }
      }
    }
    else if (ent.XData != null)
    {
      // For non-polyline entities, Revit-WINDOW xdata only changes entityType to -4; isWindow
      // stays false, so these get an ordinary diffuse material.
      using (ResultBuffer xdataForApplication = ent.GetXDataForApplication("BRIROLIA"))
      {
        if (xdataForApplication != null && xdataForApplication.AsArray()[1].Value.ToString() == "Revit-WINDOW")
          this.entityType = -4;
      }
    }
    return false;
  }

  /// <summary>
  /// Returns a name suffix for Solid3d entities whose BRIROLIA xdata reads MBSSOLID. It is "-" plus
  /// element 3 when that element exists, otherwise the RGB color, as in "-255-0-0". It is empty for
  /// every other entity.
  /// </summary>
  private string GetMbsSolidName(Entity ent)
  {
    string mbsSolidName = string.Empty;
    switch (ent)
    {
      case Solid3d _:
        Solid3d solid3d = ent as Solid3d;
        if (solid3d.XData != null)
        {
          using (ResultBuffer xdataForApplication = solid3d.GetXDataForApplication("BRIROLIA"))
          {
            if (xdataForApplication != null)
            {
              TypedValue[] xdata = xdataForApplication.AsArray();
              if (xdata[1].Value.ToString() == "MBSSOLID")
              {
                if (xdata.Length > 3)
                  mbsSolidName = string.Format("-{0}", xdata[3].Value);
                else
                  mbsSolidName = string.Format("-{0}-{1}-{2}", ent.Color.Red, ent.Color.Green, ent.Color.Blue);
              }
            }
            break;
          }
        }
        break;
    }
    return mbsSolidName;
  }

  /// <summary>
  /// Non-planar polylines produce nothing. The polyline is converted to a region and triangulated.
  /// When the xdata has more than four elements, the tag becomes elements 2, 3 and 4 joined by
  /// underscores, for example "A_B_C". The tag is cleared at the end so it does not carry over to
  /// the next entity.
  /// </summary>
  private void TriangulatePolyline(Entity ent, string groupName = "")
  {
    Polyline polyline = ent as Polyline;
    if (!polyline.IsPlanar)
      return;
    using (ResultBuffer xdataForApplication = polyline.GetXDataForApplication("BRIROLIA"))
    {
      using (Region reg = this.CreateRegion(polyline))
      {
        if (reg != null)
        {
          if (xdataForApplication != null)
          {
            TypedValue[] xdata = xdataForApplication.AsArray();
            if (xdata.Length > 4)
            {
              this.tag = xdata[2].Value.ToString() + "_";
              this.tag = this.tag + xdata[3].Value.ToString() + "_";
              this.tag += xdata[4].Value.ToString();
            }
          }
          this.Triangulate(reg);
          if (this.isWindow)
          {
            string polylineHandle = polyline.Id.Handle.Value.ToString("X");
            // A tag seen earlier on a different polyline is rejected. The exception is caught by
            // the per-entity handler and recorded as a failure.
            if (this.uniqueWindowIdsInGroup.ContainsKey(this.tag) && this.uniqueWindowIdsInGroup[this.tag] != polylineHandle)
              throw new Exception("Duplicate windows with same Unique Id " + this.tag + " found.\nOnly one Window can exist with this Unique Id.\nPlease fix the issue and Convert again.");
            // Checked only for PROPOSED, and only when a SURROUNDING run has filled the table.
            if (groupName == GROUPS.PROPOSED.ToString() && this.uniqueWindowIdsInSurroundingGroup.HasElement<string, string>() && this.uniqueWindowIdsInSurroundingGroup.ContainsKey(this.tag))
              throw new Exception("The window was found in both Surrounding and Proposed group.\nThe window should be added to either Surrounding or Proposed group only and not to both.\nPlease fix the issue and Convert again.");
            this.uniqueWindowIdsInGroup.Add(this.tag, polylineHandle);
          }
        }
      }
    }
    this.tag = string.Empty;
  }

  /// <summary>
  /// Walks a block definition's entities, composing transforms. A nested reference's transform is
  /// premultiplied by mat, which maps the nested block's coordinates into world space. A nested
  /// unresolved xref throws, so the enclosing reference fails as a whole. Ordinary nested blocks
  /// keep the parent's xref database.
  /// </summary>
  private void TriangulateBlock(
    Matrix3d mat,
    BlockTableRecord btr,
    Transaction acTrans,
    Database xref_db,
    string groupname)
  {
    try
    {
      foreach (ObjectId objectId in btr)
      {
        Entity entity = acTrans.GetObject(objectId, OpenMode.ForRead) as Entity;
        try
        {
          if (entity is BlockReference)
          {
            BlockReference blockReference = (BlockReference) entity;
            BlockTableRecord blockTableRecord = acTrans.GetObject(blockReference.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
            bool isXref = blockTableRecord.IsFromExternalReference;
            if (isXref && blockTableRecord.XrefStatus != XrefStatus.Resolved)
              throw new Exception("Xref block is not resolved.");
            Database xrefDatabase = isXref ? blockTableRecord.GetXrefDatabase(true) : xref_db;
            Transaction transaction = isXref ? xrefDatabase.TransactionManager.StartTransaction() : acTrans;
            this.TriangulateBlock(blockReference.BlockTransform.PreMultiplyBy(mat), blockTableRecord, transaction, xrefDatabase, groupname);
            if (isXref)
              transaction.Dispose();
          }
          else
          {
            // The transform and the transform flag are set for each member, and the flag is
            // cleared after the member is done.
            this.matrix = mat;
            this.performTransform = true;
            System.Drawing.Color color = entity.Color.ColorValue;
            if (entity.ColorIndex == 256)
            {
              LayerTableRecord layer = this.GetLayer(entity.Layer, acTrans);
              if (layer != null)
                color = layer.Color.ColorValue;
            }
            this.materialParams.Reflectance.X = Math.Pow((double) color.R / byte.MaxValue, ImageFilm.GAMMA_DECODE);
            this.materialParams.Reflectance.Y = Math.Pow((double) color.G / byte.MaxValue, ImageFilm.GAMMA_DECODE);
            this.materialParams.Reflectance.Z = Math.Pow((double) color.B / byte.MaxValue, ImageFilm.GAMMA_DECODE);
            int savingMode = 0;
            // Members of ordinary blocks keep the outer reference's material (mode 0); only
            // members of xrefs choose their own material from their layer.
            if (xref_db != null)
              savingMode = this.SetMaterial(entity.Layer);
            this.performTransform = true;
            int count = this.tris.Count + this.linesWritten;
            this.Triangulate(entity);
            if (this.tris.Count + this.linesWritten > count)
              this.UpdateMaterialDict(savingMode, groupname);
            this.performTransform = false;
          }
        }
        catch (Exception ex)
        {
          throw ex;
        }
        finally
        {
          if (entity != null && !entity.IsDisposed)
            entity.Dispose();
        }
      }
    }
    catch (Exception ex)
    {
      throw ex;
    }
  }

  /// <summary>
  /// The base conversion may split the entity into surfaces. Each surface is drawn and then
  /// disposed. When there are none, the entity itself is drawn. ViewportDraw runs only when
  /// WorldDraw returns false.
  /// </summary>
  private void Triangulate(Entity ent)
  {
    List<Surface> surfaces = new List<Surface>();
    this.ConvertToSurface(ent, surfaces);
    if (surfaces.Count > 0)
    {
      foreach (Surface acSurf in surfaces)
      {
        if (!acSurf.WorldDraw(this.wDraw))
          acSurf.ViewportDraw(this.vportDraw);
        acSurf.Dispose();
      }
    }
    else
    {
      if (ent.WorldDraw(this.wDraw))
        return;
      ent.ViewportDraw(this.vportDraw);
    }
  }

  /// <summary>
  /// Covers an image with two triangles over its four corner vertices, ordered (0,2,1) and (0,3,2),
  /// with fixed UVs for the texture. Every image gets a new diffuse texture material and a new
  /// layer id. Images with no definition, or with no file name, produce nothing.
  /// </summary>
  private void TriangulateImage(
    RasterImage acRaster,
    string entLayerName,
    Transaction trans)
  {
    if (acRaster.ImageDefId.IsNull || !acRaster.ImageDefId.IsValid)
      return;
    RasterImageDef rasterImageDef = trans.GetObject(acRaster.ImageDefId, OpenMode.ForRead) as RasterImageDef;
    if (rasterImageDef == null || string.IsNullOrWhiteSpace(rasterImageDef.ActiveFileName))
      return;
    Point3dCollection vertices = acRaster.GetVertices();
    MaterialDetails materialDetails = new MaterialDetails()
    {
      Material = new DrasaVan.DataAccessLayer.Framework.Materials.DiffuseTexture(new LightVector(0.5), rasterImageDef.ActiveFileName),
      Type = Material_Types.Diffuse,
      Name = Material_Types.Diffuse.ToString()
    };
    materialDetails.MaterialString = materialDetails.Material.ToString();
    this.lyr_material = new System.Tuple<LayerMaterial, MaterialDetails>(new LayerMaterial(entLayerName, 0, false)
    {
      LayerID = ++this.lastLayerID
    }, materialDetails);
    this.tag = string.Empty;
    if (this.writer != null)
    {
      this.v0 = vertices[0];
      this.v1 = vertices[2];
      this.v2 = vertices[1];
      // Image lines carry a UV block of nine numbers, the three UV corners of the triangle, before
      // the layer id and material.
      this.writer.WriteLine(string.Format("{0:F6} {1:F6} {2:F6} {3:F6} {4:F6} {5:F6} {6:F6} {7:F6} {8:F6} {9} UV 0 0 0 1 1 0 0 1 0 {10} {11}", this.v0.X - this.shift.X, this.v0.Y - this.shift.Y, this.v0.Z - this.shift.Z, this.v1.X - this.shift.X, this.v1.Y - this.shift.Y, this.v1.Z - this.shift.Z, this.v2.X - this.shift.X, this.v2.Y - this.shift.Y, this.v2.Z - this.shift.Z, this.entCount, this.lyr_material.Item1.LayerID, this.lyr_material.Item2.MaterialString));
      this.v0 = vertices[0];
      this.v1 = vertices[3];
      this.v2 = vertices[2];
      this.writer.WriteLine(string.Format("{0:F6} {1:F6} {2:F6} {3:F6} {4:F6} {5:F6} {6:F6} {7:F6} {8:F6} {9} UV 0 0 0 1 0 0 1 1 0 {10} {11}", this.v0.X - this.shift.X, this.v0.Y - this.shift.Y, this.v0.Z - this.shift.Z, this.v1.X - this.shift.X, this.v1.Y - this.shift.Y, this.v1.Z - this.shift.Z, this.v2.X - this.shift.X, this.v2.Y - this.shift.Y, this.v2.Z - this.shift.Z, this.entCount, this.lyr_material.Item1.LayerID, this.lyr_material.Item2.MaterialString));
      this.linesWritten += 2;
    }
    else
    {
      this.AddTriangle(vertices[0], vertices[2], vertices[1], this.shift.X, this.shift.Y, this.shift.Z, new LightVector[3]
      {
        new LightVector(0.0, 0.0, 0.0),
        new LightVector(1.0, 1.0, 0.0),
        new LightVector(0.0, 1.0, 0.0)
      });
      this.AddTriangle(vertices[0], vertices[3], vertices[2], this.shift.X, this.shift.Y, this.shift.Z, new LightVector[3]
      {
        new LightVector(0.0, 0.0, 0.0),
        new LightVector(1.0, 0.0, 0.0),
        new LightVector(1.0, 1.0, 0.0)
      });
    }
  }

  /// <summary>
  /// The face list holds, for each face, a count followed by that many indices into points. A quad
  /// a,b,c,d gives the triangles (a,b,c) and (c,d,a), since at corner 3 the third index wraps to
  /// the first vertex; a triangle gives itself. Counts below three, including negative ones, throw
  /// and fail the entity.
  /// </summary>
  public virtual void TriangulateShell(
    Point3dCollection points,
    IntegerCollection faces,
    FaceData faceData)
  {
    if (this.shift == null)
      this.shift = Point3D.Zero;
    int faceStart = 0;
    while (faceStart < faces.Count)
    {
      int vertexCount = faces[faceStart];
      if (vertexCount < 3)
        throw new Exception("less than three vertex: {0}" + vertexCount.ToString());
      for (int corner = 0; corner < vertexCount; corner += 3)
      {
        if (corner == 0)
        {
          this.v0 = points[faces[faceStart + 1]];
          this.v1 = points[faces[faceStart + 2]];
          this.v2 = points[faces[faceStart + 3]];
        }
        else if (corner % 3 == 0)
        {
          this.v0 = points[faces[faceStart + corner - 1 + 1]];
          this.v1 = points[faces[faceStart + corner + 1]];
          this.v2 = points[faces[faceStart + (corner + 1) % vertexCount + 1]];
        }
        // Set only for block members, whose vertices are still in block coordinates.
        if (this.performTransform)
        {
          this.v0 = this.v0.TransformBy(this.matrix);
          this.v1 = this.v1.TransformBy(this.matrix);
          this.v2 = this.v2.TransformBy(this.matrix);
          // A mirroring block transform (a negative scale factor) turns the face inside out, so
          // two corners swap back to keep it facing out.
          if (Vector3d.XAxis.TransformBy(this.matrix).CrossProduct(Vector3d.YAxis.TransformBy(this.matrix)).DotProduct(Vector3d.ZAxis.TransformBy(this.matrix)) < 0.0)
            (this.v1, this.v2) = (this.v2, this.v1);
        }
        if (this.writer != null)
        {
          // Line format: the nine shifted coordinates with six decimals, the entity index, layer
          // id, material string and tag.
          this.writer.WriteLine(string.Format("{0:F6} {1:F6} {2:F6} {3:F6} {4:F6} {5:F6} {6:F6} {7:F6} {8:F6} {9} {10} {11} {12}", this.v0.X - this.shift.X, this.v0.Y - this.shift.Y, this.v0.Z - this.shift.Z, this.v1.X - this.shift.X, this.v1.Y - this.shift.Y, this.v1.Z - this.shift.Z, this.v2.X - this.shift.X, this.v2.Y - this.shift.Y, this.v2.Z - this.shift.Z, this.entCount, this.lyr_material.Item1.LayerID, this.lyr_material.Item2.MaterialString, this.tag));
          ++this.linesWritten;
        }
        else
          this.AddTriangle(this.v0, this.v1, this.v2, this.shift.X, this.shift.Y, this.shift.Z);
      }
      faceStart += vertexCount + 1;
    }
  }

  /// <summary>
  /// Triangulates a single polyline into a fresh in-memory mesh, resetting shift, caches and vertex
  /// tables. Returns null for an unusable id or a non-polyline. For non-window polylines whose
  /// normal points down (Z &lt; 0), it reverses every triangle's index order, so (a,b,c) becomes
  /// (c,b,a). Exceptions are swallowed, and the triangles collected so far are returned.
  /// </summary>
  public List<LEntity> TriangulatePolyline(
    ID entId,
    Face face,
    Point3D shiftCoord,
    bool _isWindow)
  {
    try
    {
      ObjectId objectId = (ObjectId) entId.SessionId;
      if (objectId.IsNull || !objectId.IsValid || objectId.IsErased)
        return null;
      this.writer = null;
      this.entCount = 0;
      this.tag = string.Empty;
      this.performTransform = false;
      this.tris = new List<LEntity>();
      this.shift = shiftCoord ?? Point3D.Zero;
      this.mesh = new LightMesh();
      this.uniqueVertices = new Dictionary<LightVector, int>();
      this.uniqueUVvertices = new Dictionary<LightVector, int>();
      this.uniqueMats = new Dictionary<Material, int>(new MaterialEqualityComparer());
      this.wDraw = new AcadWorldDraw(this);
      this.vportDraw = new AcadViewportDraw(this);
      using (Transaction transaction = this.acCurDb.TransactionManager.StartTransaction())
      {
        if (!(transaction.GetObject(objectId, OpenMode.ForRead) is Polyline polyline))
          return null;
        this.isWindow = _isWindow;
        this.TriangulatePolyline(polyline);
        if (!this.isWindow && polyline.Normal.Z < 0.0 && this.tris.Count > 0)
        {
          for (int index = 0; index < this.tris.Count; ++index)
          {
            int[] vertexIndices = ((LightTriangle) this.tris[index]).GetVertexIndices();
            LightTriangle flipped = new LightTriangle(vertexIndices[2], vertexIndices[1], vertexIndices[0], this.tris[index].Mesh, this.tris[index].MaterialIndex);
            this.tris[index] = flipped;
          }
        }
        transaction.Commit();
      }
    }
    catch (Exception ex)
    {
    }
    return this.tris;
  }

  /// <summary>
  /// Looks up the layer once per name per run and serves later calls from cachedColors.
  /// </summary>
  private LayerTableRecord GetLayer(string layerName, Transaction acTrans)
  {
    LayerTableRecord layer = null;
    if (this.cachedColors.TryGetValue(layerName, out layer))
      return layer;
    LayerTableRecord difLayer = this.SelectLayer(layerName, acTrans);
    this.cachedColors.Add(layerName, difLayer);
    return difLayer;
  }

  /// <summary>
  /// Stores mx with its scale removed: matrix = mx * inverse(diag(sx, sy, sz, 1)). For example, a
  /// uniform factor of 2 multiplies mx by a diagonal of 0.5.
  /// </summary>
  public void RemoveScaling(Matrix3d mx, Scale3d scaleFactor)
  {
    this.matrix = new Matrix3d(new double[16]
    {
      scaleFactor.X,
      0.0,
      0.0,
      0.0,
      0.0,
      scaleFactor.Y,
      0.0,
      0.0,
      0.0,
      0.0,
      scaleFactor.Z,
      0.0,
      0.0,
      0.0,
      0.0,
      1.0
    });
    this.matrix = mx.PostMultiplyBy(this.matrix.Inverse());
  }

  /// <summary>
  /// Windows get ThinGlass built from the transmittance X and 1.52, with " window" appended to the
  /// material string. Their layer is named with winId before the increment and numbered after it:
  /// 300000 gives "Window300000" with id 300001. Other entities get Diffuse from the reflectance
  /// and the next lastLayerID.
  /// </summary>
  private System.Tuple<LayerMaterial, MaterialDetails> GetMaterialFromEntity(string layername)
  {
    MaterialDetails materialDetails = new MaterialDetails();
    if (this.isWindow)
    {
      materialDetails.Material = new DrasaVan.DataAccessLayer.Framework.Materials.ThinGlass(this.materialParams.Transmittance.X, 1.52);
      materialDetails.Type = Material_Types.Window;
      materialDetails.IsWindow = true;
      materialDetails.MaterialString = materialDetails.Material.ToString();
      materialDetails.MaterialString = string.Format("{0} window", materialDetails.MaterialString);
      materialDetails.Name = materialDetails.Type.ToString();
      return new System.Tuple<LayerMaterial, MaterialDetails>(new LayerMaterial(materialDetails.Name + this.winId.ToString(), 0, false)
      {
        LayerID = ++this.winId
      }, materialDetails);
    }
    materialDetails.Material = new DrasaVan.DataAccessLayer.Framework.Materials.Diffuse(this.materialParams.Reflectance);
    materialDetails.Type = Material_Types.Diffuse;
    materialDetails.MaterialString = materialDetails.Material.ToString();
    materialDetails.Name = materialDetails.Type.ToString();
    return new System.Tuple<LayerMaterial, MaterialDetails>(new LayerMaterial(layername, 0, false)
    {
      LayerID = ++this.lastLayerID
    }, materialDetails);
  }

  /// <summary>
  /// Mode 1 or 2 stores lyr_material in the map under its layer name when that name is new. In
  /// dedupe mode, mode 0 swaps in the stored pair, so the group name lands on the shared entry.
  /// Group names are uppercased and collected with spaces, for example "PROPOSED EXISTING". A name
  /// already contained as a substring is not added again.
  /// </summary>
  private void UpdateMaterialDict(int savingMode, string groupName)
  {
    groupName = groupName.ToUpper();
    if (savingMode > 0)
    {
      if (!this.materialsMap.ContainsKey(this.lyr_material.Item1.Layername))
        this.materialsMap.Add(this.lyr_material.Item1.Layername, this.lyr_material);
      if (savingMode == 2 && !this.uniqueMats.ContainsKey(this.lyr_material.Item2.Material))
        this.uniqueMats.Add(this.lyr_material.Item2.Material, this.lyr_material.Item1.LayerID);
    }
    else if (!this.useMaterialMap || this.isWindow)
    {
      if (this.materialsMap.ContainsKey(this.lyr_material.Item1.Layername))
        this.lyr_material = this.materialsMap[this.lyr_material.Item1.Layername];
    }
    if (string.IsNullOrWhiteSpace(this.lyr_material.Item1.GroupNames))
    {
      this.lyr_material.Item1.GroupNames = groupName;
    }
    else
    {
      if (this.lyr_material.Item1.GroupNames.ToUpper().Contains(groupName))
        return;
      this.lyr_material.Item1.GroupNames += " " + groupName;
    }
  }

  /// <summary>
  /// Returns the saving mode that UpdateMaterialDict uses. In dedupe mode, or for windows, it
  /// builds a material and reuses the id of an equal one in uniqueMats; the layer name becomes that
  /// id as text, for example "12". A new material keeps its fresh id and gives mode 2. Otherwise it
  /// looks up the lowercased layer in the map and returns mode 1 when it is missing. A blank layer
  /// name returns 0 and keeps the previous lyr_material.
  /// </summary>
  private int SetMaterial(string layername)
  {
    if (string.IsNullOrWhiteSpace(layername))
      return 0;
    int savingMode = 0;
    layername = layername.ToLower();
    if (!this.useMaterialMap || this.isWindow)
    {
      this.lyr_material = this.GetMaterialFromEntity(layername);
      MaterialDetails materialDetails = this.lyr_material.Item2;
      int index;
      if (!this.uniqueMats.TryGetValue(materialDetails.Material, out index))
      {
        index = this.lyr_material.Item1.LayerID;
        savingMode = 2;
      }
      this.lyr_material.Item1.LayerID = index;
      this.lyr_material.Item1.Layername = index.ToString();
    }
    else if (!this.materialsMap.TryGetValue(layername, out this.lyr_material))
    {
      this.lyr_material = this.GetMaterialFromEntity(layername);
      savingMode = 1;
    }
    return savingMode;
  }

  /// <summary>
  /// Shifts and rounds each coordinate to six decimals, so points that differ only in tiny amounts
  /// share a mesh vertex. Triangles with an area below 0.0001 are not added to tris, though their
  /// vertices are already in the mesh. MaterialIndex is the layer id, which keys mesh.Materials,
  /// not a list position.
  /// </summary>
  private void AddTriangle(
    Point3d v0,
    Point3d v1,
    Point3d v2,
    double tx,
    double ty,
    double tz,
    LightVector[] uvVertices = null)
  {
    LightTriangle triangle = null;
    LightVector[] rawVertices = new LightVector[3]
    {
      new LightVector(Math.Round(v0.X - tx, 6, MidpointRounding.AwayFromZero), Math.Round(v0.Y - ty, 6, MidpointRounding.AwayFromZero), Math.Round(v0.Z - tz, 6, MidpointRounding.AwayFromZero)),
      new LightVector(Math.Round(v1.X - tx, 6, MidpointRounding.AwayFromZero), Math.Round(v1.Y - ty, 6, MidpointRounding.AwayFromZero), Math.Round(v1.Z - tz, 6, MidpointRounding.AwayFromZero)),
      new LightVector(Math.Round(v2.X - tx, 6, MidpointRounding.AwayFromZero), Math.Round(v2.Y - ty, 6, MidpointRounding.AwayFromZero), Math.Round(v2.Z - tz, 6, MidpointRounding.AwayFromZero))
    };
    int[] vertexIndices = this.AddTriangleVertices(rawVertices, this.mesh.Vertices, this.uniqueVertices);
    if (uvVertices != null)
    {
      int[] uvIndices = this.AddTriangleVertices(uvVertices, this.mesh.TextureVertices, this.uniqueUVvertices);
      triangle = new LightTriangleUV(vertexIndices[0], vertexIndices[1], vertexIndices[2], uvIndices[0], uvIndices[1], uvIndices[2], this.mesh, 0);
    }
    else
      triangle = new LightTriangle(vertexIndices[0], vertexIndices[1], vertexIndices[2], this.mesh, 0);
    if (triangle.Area() < 0.0001)
      return;
    if (this.lyr_material != null)
    {
      int layerId = this.lyr_material.Item1.LayerID;
      if (!this.mesh.Materials.ContainsKey(layerId))
      {
        int index = 0;
        MaterialDetails materialDetails = this.lyr_material.Item2;
        Material material = materialDetails.Material;
        // A material held only as a string is parsed on first use. A BSDFRadiance material takes
        // the normal of the first triangle that uses it, and its string is rebuilt to include that
        // normal.
        if (material == null)
        {
          materialDetails.Material = material = MaterialHelper.Parse(materialDetails.MaterialString.Split(' '), ref index);
          if (materialDetails.Type == Material_Types.BSDFRadiance)
          {
            ((BSDFRadiance) material).Normal = triangle.NormalAt(triangle.P0);
            materialDetails.MaterialString = material.ToString();
          }
        }
        this.mesh.Materials.Add(layerId, material);
      }
      triangle.MaterialIndex = layerId;
    }
    triangle.Tag = this.tag;
    triangle.EntityType = this.entityType;
    this.tris.Add(triangle);
  }

  /// <summary>
  /// Returns the mesh index of each of the three vertices, appending only those not seen before.
  /// For example, the first triangle yields 0,1,2, and a second one sharing two of its corners
  /// yields those indices plus 3.
  /// </summary>
  private int[] AddTriangleVertices(
    LightVector[] vertices,
    List<LightVector> meshVertices,
    Dictionary<LightVector, int> knownVertices)
  {
    int[] triangleVertices = new int[3];
    for (int index = 0; index < 3; ++index)
    {
      LightVector key = vertices[index];
      if (!knownVertices.ContainsKey(key))
      {
        meshVertices.Add(key);
        knownVertices.Add(key, triangleVertices[index] = meshVertices.Count - 1);
      }
      else
        triangleVertices[index] = knownVertices[key];
    }
    return triangleVertices;
  }
}
