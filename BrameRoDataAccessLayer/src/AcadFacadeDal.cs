/*
 * Converts AutoCAD drawing entities into the program's facade Mesh objects for calculation, and
 * writes result meshes back into model space as per-face coloured SubDMesh entities that can later
 * be erased. The public create and insert methods work inside the Transaction taken from the
 * connection and lock the current document around each batch. When that transaction is absent they
 * return null. Extracting a mesh records the entity's own colour, optionally highlights the source
 * in the drawing, and stamps the mesh with its ID and quad length. GetIDsFromMesh later rebuilds
 * drawing object ids from those stored IDs.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BridaNex;
using Color = System.Drawing.Color;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using Region = Autodesk.AutoCAD.DatabaseServices.Region;
using Face = Autodesk.AutoCAD.DatabaseServices.Face;
using Vertex = DrasaVan.DataAccessLayer.Framework.Vertex;
using Mesh = DrasaVan.DataAccessLayer.Framework.Mesh;
using Exception = System.Exception;

namespace BrameRo.DataAccessLayer
{
    /// <summary>
    /// Facade data access for AutoCAD, built on AcadBaseDal, which supplies the document, editor,
    /// database and OnErrorOccured used throughout.
    /// </summary>
    internal class AcadFacadeDal : AcadBaseDal, IFacadeDal
    {
        
        /// <summary>
        /// The seven calculation types this facade layer reports through SupportedFacadeCalcTypes.
        /// </summary>
        List<CalculationType> supportedFacadeCalcTypes = new List<CalculationType>() { 
            CalculationType.Daylight,
            CalculationType.Sunlight,
            CalculationType.View,
            CalculationType.PrivateView,
            CalculationType.SkyView,
            CalculationType.PublicView,
            CalculationType.GreenSpaceView
        };

        public List<CalculationType> SupportedFacadeCalcTypes => supportedFacadeCalcTypes;

        public AcadFacadeDal()
        {
        }

        /// <summary>
        /// Builds one mesh per id and keeps only meshes that came back non-null with at least one
        /// quad, so the result can be shorter than ids.
        /// </summary>
        public List<Mesh> CreateMeshes(ID[] ids, double quadLength, Color highlightColor,
            List<FaceType> excludedOrientations, IConnectionDal conn)
        {
            // Without an AutoCAD Transaction on the connection nothing is opened, and null is
            // returned instead of an empty list.
            Transaction acTrans = conn.CurrentTransaction as Transaction;
            if (acTrans == null)
            {
                return null;
            }
            List<Mesh> resultingMeshes = new List<Mesh>();
            try
            {
                using (acCurDoc.LockDocument())
                {
                    foreach (ID id in ids)
                    {
                        // A failure on one id is swallowed so the remaining ids are still meshed.
                        try
                        {
                            Mesh m = CreateMeshInternal(id, quadLength, highlightColor, excludedOrientations, acTrans);
                            if (m != null && m.Quads.HasElement())
                            {
                                resultingMeshes.Add(m);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors outside the per-id loop, such as failing to lock the document, are
                // reported and the meshes built so far are still returned.
                OnErrorOccured(e);
            }
            return resultingMeshes;
        }

        /// <summary>
        /// Single-id form of CreateMeshes, with stricter failure handling.
        /// </summary>
        public Mesh CreateMesh(ID id, double quadLength, Color highlightColor,
            List<FaceType> excludedOrientations, IConnectionDal conn)
        {
            Transaction acTrans = conn.CurrentTransaction as Transaction;
            if (acTrans == null)
            {
                return null;
            }

            try
            {
                using (acCurDoc.LockDocument())
                {
                    return CreateMeshInternal(id, quadLength, highlightColor, excludedOrientations, acTrans);
                }
            }
            catch (Exception)
            {
                // Any exception, including one thrown by CreateMeshInternal, yields null rather
                // than a partial mesh.
                return null;
            }
        }

        /// <summary>
        /// Meshes one entity, or one face of a 3D solid when the id carries an int NativeObject,
        /// then fills in colour, ID and quad length on a non-empty result.
        /// </summary>
        Mesh CreateMeshInternal(ID id, double quadLength, Color highlightColor, List<FaceType> excludedOrientations, Transaction acTrans)
        {
            Vector3d vec = new Vector3d(0, 0, 0);
            // Opened for write because the highlight colour may be written onto the entity or
            // solid face below.
            Entity ent = acTrans.GetObject((ObjectId) id.SessionId, OpenMode.ForWrite, false) as Entity;
            if (!(ent is Solid3d || ent is Region || ent is Polyline || ent is PolyFaceMesh || ent is PolygonMesh ||
                  ent is Face))
            {
                acCurEd.WriteMessage("\nSelection is not valid\n");
                return null;
            }
            Mesh m = null;
            // Read before any highlighting, so the mesh keeps the entity's own colour rather than
            // highlightColor.
            Color color = GetObjectColor(ent);
            

            // For a solid, NativeObject is taken as the face subentity index, so only that face is
            // meshed.
            if (ent is Solid3d && id.NativeObject is int nativeObject)
            {
                var solid = ent as Solid3d;
                SubentityId subEntId = new SubentityId(SubentityType.Face, new IntPtr(nativeObject));
                FullSubentityPath subPathShow =
                    new FullSubentityPath(new ObjectId[] {solid.ObjectId}, subEntId);
                // GetSubentity returns the face as a separate object, which is disposed once its
                // mesh is built.
                DBObject ee = solid.GetSubentity(subPathShow);
                // Color.Empty means no highlight; otherwise only the chosen face of the solid is
                // recoloured, not the whole solid.
                if (highlightColor != Color.Empty)
                {
                    solid.SetSubentityColor(subEntId, Autodesk.AutoCAD.Colors.Color.FromColor(highlightColor));
                }
                
                m = GetMeshForObject(ee, quadLength, vec, true, excludedOrientations, acTrans);
                // The face index is copied into SerializableId so GetIDsFromMesh can restore
                // NativeObject from it later.
                id.SerializableId = nativeObject;
                m.SubFaceIdExist = true;
                ee.Dispose();
            }
            else
            {
                // Non-solid entities, and solids without an int NativeObject, are meshed as a
                // whole with a zero shift vector.
                m = GetMeshForObject(ent, quadLength, vec, true, excludedOrientations, acTrans);
                m.SubFaceIdExist = false;

                // The entity is recoloured only when meshing produced quads, so a selection that
                // gave no quads keeps its colour.
                if (m != null && m.Quads.HasElement() && highlightColor != Color.Empty)
                {
                    ent.Color = Autodesk.AutoCAD.Colors.Color.FromColor(highlightColor);
                }
            }

            if (m != null && m.Quads.HasElement())
            {
                m.Color = color;
                m.Id = id;
                m.QuadLength = quadLength;
            }
            // The entity was opened through the transaction, so disposing it here ends only this
            // handle to it.
            ent.Dispose();
            return m;
        }

        /// <summary>
        /// Maps the entity colour to a System.Drawing colour: ByLayer gives Color.Empty, ByBlock
        /// gives Color.Transparent, and any other colour gives its actual value.
        /// </summary>
        Color GetObjectColor(Entity entity)
        {
           
           if (entity.Color.IsByLayer)
           {
                
                return Color.Empty;
           }

           if (entity.Color.IsByBlock)
           {
                return Color.Transparent;
           }

           return entity.Color.ColorValue;
        }

        /// <summary>
        /// Writes each mesh into model space as a SubDMesh on the given layer and returns the new
        /// entity ids in mesh order.
        /// </summary>
        public List<ID> InsertMeshes(List<Mesh> meshes, string layer, IConnectionDal conn, int resultIndex, double offset)
        {
            List<ID> resultingObjectIds = new List<ID>();
            try
            {
                Transaction acTrans = conn.CurrentTransaction as Transaction;
                if (acTrans == null)
                {
                    return null;
                }
                using (DocumentLock dl = acCurDoc.LockDocument())
                {
                    BlockTable acBlkTbl;
                    acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;

                    BlockTableRecord acBlkTblRec;
                    acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                        OpenMode.ForWrite) as BlockTableRecord;
                    foreach (Mesh m in meshes)
                    {
                        Int32Collection intCollection = new Int32Collection();
                        // Face list in SubDMesh form: each quad adds its vertex count followed by
                        // its indices, e.g. a quad over vertices 0,1,2,3 adds 4,0,1,2,3.
                        foreach (Quad quad in m.Quads)
                        {
                            intCollection.Add(quad.VertexIndices.Length);
                            intCollection.AddRange(quad.VertexIndices);
                        }

                        Point3dCollection vertexCollection = new Point3dCollection();
                        for (int i = 0; i < m.Vertices.Count; i++)
                        {
                            Point3D p = m.Vertices[i].Point;
                            LightVector normal = m.Vertices[i].Normal;
                            // Each vertex is pushed along its own normal by offset, e.g. point
                            // (1,2,0) with normal (0,0,1) and offset 0.05 becomes (1,2,0.05).
                            vertexCollection.Add(new Point3d(p.X, p.Y, p.Z).Add(new Vector3d(
                                normal.X, normal.Y, normal.Z).MultiplyBy(offset)));
                        }
                        SubDMesh sd = new SubDMesh();
                        sd.SetDatabaseDefaults();
                        sd.Layer = layer;
                        // Smoothing level 0 keeps the mesh faces exactly as the quads.
                        sd.SetSubDMesh(vertexCollection, intCollection, 0);
                        // Face i of the new mesh is coloured with the colour of quad i, which
                        // relies on the faces keeping quad order.
                        for (int i = 0; i < m.Quads.Count; i++)
                        {
                            SubentityId sub = sd.GetSubentPath(i, SubentityType.Face)[0].SubentId;
                            sd.SetSubentColor(sub, Autodesk.AutoCAD.Colors.Color.FromColor(m.Quads[i].Face.Color));
                        }
                        
                        // The entity is appended to model space and registered with the
                        // transaction before its material and transparency are set.
                        resultingObjectIds.Add(Wrapper.WrapId(acBlkTblRec.AppendEntity(sd)));
                        acTrans.AddNewlyCreatedDBObject(sd, true);
                        sd.Material = "ByBlock";
                        // Alpha 255 is passed as the transparency value.
                        sd.Transparency = new Transparency(255);

                    }
                    
                }
            }
            catch (Exception e)
            {
                OnErrorOccured(e);
            }
            return resultingObjectIds;
        }

        /// <summary>
        /// Splits a SubDMesh into Meshes whose running vertex-reference count stays under maxcount,
        /// shifting every vertex by shiftVec and disposing sd when done.
        /// </summary>
        List<Mesh> SplitMesh(SubDMesh sd, Vector3d shiftVec, int maxcount)
        {
            List<Mesh> result = new List<Mesh>();
            try
            {
                // Positions seen in the current chunk map to their vertex index, so faces sharing
                // a corner reuse one vertex; the map is cleared per chunk because indices restart
                // in each new Mesh.
                Dictionary<Point3D, int> dict = new Dictionary<Point3D, int>(new Point3DEqualityComparer());
                Mesh m = new Mesh();
                int i = 0;
                for (int fi = 0; fi < sd.FaceArray.Count; fi++)
                {
                    int vCount = sd.FaceArray[fi];
                    i += vCount;
                    // When adding this face reaches maxcount, the chunk so far is closed and this
                    // face starts the next one, e.g. maxcount 10 with 4-vertex faces gives i = 4,
                    // 8, then 12, so two faces go out and i restarts at 4.
                    if (i >= maxcount)
                    {
                        result.Add(m);
                        dict.Clear();
                        m = new Mesh();
                        i = vCount;
                    }

                    int[] v = new int[vCount];
                    for (int j = 0; j < vCount; j++)
                    {
                        // FaceArray holds each face's count followed by its indices, so fi is
                        // advanced past the indices here and the outer loop's increment lands on
                        // the next count.
                        int vi = sd.FaceArray[++fi];
                        Point3D p = Wrapper.WrapPoint3D(sd.Vertices[vi].Add(shiftVec));
                        LightVector normal = new LightVector(sd.NormalArray[vi].X, sd.NormalArray[vi].Y, sd.NormalArray[vi].Z);
                        if (!dict.ContainsKey(p))
                        {
                            m.Vertices.Add(new Vertex(p, normal));
                            dict.Add(p, v[j] = m.Vertices.Count - 1);
                        }
                        else
                        {
                            v[j] = dict[p];
                        }
                    }

                    Quad q = new Quad(v);
                    for (int j = 0; j < vCount; j++)
                    {
                        q.Face.Vertecies.Add(m.Vertices[v[j]].Point);
                    }

                    q.Face.CalcNormal();
                    m.SurfaceArea += q.Face.CalculateArea(false);
                    q.Face.Centre = q.Face.CalculateCentriod();
                    // Every quad starts with four results of -1.
                    q.Results = new double[] {-1, -1, -1, -1};
                    m.Quads.Add(q);
                }
                if (m.Quads.HasElement())
                {
                    result.Add(m);
                }
                sd.Dispose();

            }
            catch (Exception e)
            {
                OnErrorOccured(e);
                throw e;
            }

            // The mesh being filled when the loop ends is added to the result as well when it
            // holds any faces.
            return result;
        }

        /// <summary>
        /// Writes meshes into model space as PolyFaceMesh entities and stores each new entity ID on
        /// its mesh as well as returning it.
        /// </summary>
        List<ID> InsertPolyfaceMesh(List<Mesh> meshes, string layer, IConnectionDal conn, double offset = 0.001)
        {
            List<ID> resultingObjectIds = new List<ID>();
            try
            {
                Transaction acTrans = conn.CurrentTransaction as Transaction;
                if (acTrans == null)
                {
                    return null;
                }
                using (DocumentLock dl = acCurDoc.LockDocument())
                {
                    BlockTable acBlkTbl;
                    acBlkTbl =
                        acTrans.GetObject(acCurDb.BlockTableId,
                            OpenMode.ForRead) as BlockTable;

                    BlockTableRecord acBlkTblRec;
                    acBlkTblRec = acTrans
                        .GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                            OpenMode.ForWrite) as BlockTableRecord;

                    foreach (Mesh m in meshes)
                    {
                        using (PolyFaceMesh pf = new PolyFaceMesh())
                        {
                            pf.Layer = layer;
                            pf.Transparency = new Transparency(255);
                            // The polyface is appended to model space and the transaction before
                            // any vertex or face record is added to it.
                            m.Id = Wrapper.WrapId(acBlkTblRec.AppendEntity(pf));
                            resultingObjectIds.Add(m.Id);
                            acTrans.AddNewlyCreatedDBObject(pf, true);
                            pf.Material = "ByBlock";
                            // Add all the verticesof PolyFaceMesh
                            foreach (Quad q in m.Quads)
                            {
                                // Vertices are appended per quad without sharing, in quad order,
                                // each a copy of a face vertex passed through Extent with the face
                                // normal and offset.
                                foreach (var v in q.Face.Vertecies)
                                {
                                    Point3D v1 = new Point3D(v.X, v.Y, v.Z);
                                    v1.Extent(q.Face.Normal, offset);
                                    PolyFaceMeshVertex pfVertex = new PolyFaceMeshVertex(new Point3d(v1.X, v1.Y, v1.Z));

                                    pf.AppendVertex(pfVertex);
                                    acTrans.AddNewlyCreatedDBObject(pfVertex, true);
                                }
                            }

                            // Add the faces to PolyFaceMesh, vertexIndices are 1-based:

                            short i = 0;
                            foreach (Quad q in m.Quads)
                            {
                                // Arguments are evaluated left to right, so quad k (from 0) gets
                                // the 1-based indices 4k+1 to 4k+4, e.g. the second quad gets 5,
                                // 6, 7 and 8.
                                using (FaceRecord fr = new FaceRecord((short) (++i), (short) (++i),
                                    (short) (++i), ++i))
                                {
                                    fr.Color = Autodesk.AutoCAD.Colors.Color.FromColor(q.Face.Color);
                                    pf.AppendFaceRecord(fr);
                                    acTrans.AddNewlyCreatedDBObject(fr, true);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                OnErrorOccured(e);
            }
            return resultingObjectIds;
        }

        /// <summary>
        /// Total number of quads across all meshes.
        /// </summary>
        public int GetCount(List<Mesh> meshes)
        {
            return meshes.Sum(m => m.Quads.Count);
        }

        /// <summary>
        /// Rebuilds each mesh's ID in place for lookup in the current drawing and returns those
        /// same ID objects.
        /// </summary>
        public ID[] GetIDsFromMesh(List<Mesh> meshes)
        {
            List<ID> result = new List<ID>();
            if (meshes.HasElement())
            {
                foreach (var mesh in meshes)
                {
                    // A stored solid face index takes priority; otherwise a material ID, when
                    // present, supplies NativeObject.
                    if (mesh.SubFaceIdExist ?? false)
                    {
                        mesh.Id.NativeObject = (int) mesh.Id.SerializableId;
                    }
                    else if (mesh.MaterialId != null)
                    {
                        mesh.Id.NativeObject = (int) mesh.MaterialId.SerializableId;
                    }

                    // HandleId is parsed as hexadecimal, e.g. "2A" gives 42.
                    long handleVal = Convert.ToInt64(mesh.Id.HandleId, 16);
                    // A handle of zero or below is not looked up, so such an ID keeps its existing
                    // SessionId.
                    if (handleVal > 0)
                    {
                        mesh.Id.SessionId = acCurDb.GetObjectId(false, new Handle(handleVal), 0);
                    }
                    result.Add(mesh.Id);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Two IDs match on equal HandleId, and their NativeObjects are compared only when both are
        /// ints, e.g. same handle with one NativeObject null counts as the same.
        /// </summary>
        public bool IsIDTheSame(ID id1, ID id2)
        {
            return id1 != null && id2 != null && id1.HandleId == id2.HandleId && 
                   (!(id1.NativeObject is int) || !(id2.NativeObject is int) || 
                    (int) id1.NativeObject == (int) id2.NativeObject);
        }

        
    
        /// <summary>
        /// Erases the result meshes with these ids; the layer they were put on is not needed to
        /// find them in a drawing.
        /// </summary>
        public void DeleteMeshes(ID[] ids, string layer)
        {
            try
            {
                using (acCurDoc.LockDocument())
                {
                    // Uses its own transaction and commits it, independent of any connection
                    // transaction.
                    using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                    {
                        foreach (ID id in ids)
                        {
                            // Null IDs and IDs without a SessionId are skipped, and objects that
                            // are not entities are ignored.
                            if (id?.SessionId == null) continue;
                            (acTrans.GetObject((ObjectId)id.SessionId, OpenMode.ForWrite) as Entity)?.Erase();
                        }
                        acTrans.Commit();
                    }
                }
            }
            catch (Exception e)
            {
                OnErrorOccured(e);
            }
        }

        /// <summary>
        /// Legends are not supported by this facade layer, and every call throws.
        /// </summary>
        public void InsertLegend(LegendInfo legendInfo, LegendMode legendMode, string analysisDisplayName, string unit, bool showLegendBar, int legendTransparency, List<string> floors = null) => throw new NotSupportedException();
    }
}
