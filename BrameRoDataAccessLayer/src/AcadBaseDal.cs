/*
 * Binds to the AutoCAD document that is active at construction and uses its database for three
 * jobs: path-based document properties, small records kept in the named object dictionary (NOD),
 * and conversion of drawing objects into the framework Mesh. The NOD, group and
 * registered-application helpers each open their own transaction, and all but SelectNODByName also
 * lock the document. Errors caught in the NOD, group and quad-building helpers go to
 * OnErrorOccured, which fills the shared ErrorArgs and raises the DAL error event. Mesh conversion
 * runs inside a transaction the caller supplies: GetMeshForObject picks a path by object type, and
 * each face becomes a temporary closed polyline that SubDMesh.GetObjectMesh facets. GetMeshQuads
 * then turns the faceting result into vertices and quads, and per-face results are merged by
 * offsetting their vertex indices.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using BrameRo.DataAccessLayer.AcadWrapper;
using BridaNex;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using Exception = System.Exception;
using Mesh = DrasaVan.DataAccessLayer.Framework.Mesh;
using Vertex = DrasaVan.DataAccessLayer.Framework.Vertex;
using Face = Autodesk.AutoCAD.DatabaseServices.Face;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using Group = Autodesk.AutoCAD.DatabaseServices.Group;
using FaceType = BridaNex.Helper.FaceType;
using Matrix3d = Autodesk.AutoCAD.Geometry.Matrix3d;
using Point2d = Autodesk.AutoCAD.Geometry.Point2d;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;
using Point3dCollection = Autodesk.AutoCAD.Geometry.Point3dCollection;
using Vector3d = Autodesk.AutoCAD.Geometry.Vector3d;

using BrameRo;

namespace BrameRo.DataAccessLayer
{
    /// <summary>
    /// Base data-access layer over one AutoCAD document. The document, database and editor are
    /// captured once in the constructor, so an instance keeps working on that drawing even after
    /// the user switches to another one.
    /// </summary>
    public class AcadBaseDal : IDALBase
    {
        /// <summary>
        /// Assigned only in the constructor, together with acCurDb and acCurEd; every transaction
        /// and document lock in this class goes through these fields.
        /// </summary>
        protected Autodesk.AutoCAD.ApplicationServices.Document acCurDoc;
        protected Autodesk.AutoCAD.DatabaseServices.Database acCurDb;
        protected Autodesk.AutoCAD.EditorInput.Editor acCurEd;
        /// <summary>
        /// A single instance reused for every error: OnErrorOccured(Exception) overwrites its
        /// fields, so a handler that keeps a reference will see the values of later errors.
        /// </summary>
        protected ErrorInfoArgs ErrorArgs { get; set; }
        /// <summary>
        /// Converts AutoCAD points into framework points when GetMeshQuads builds vertices; it is
        /// created against acCurDb.
        /// </summary>
        protected WrapEntity Wrapper { get; set; }

        public Events EntityEvents { get; set; }

        public EntityArgs EntityArgs { get; set; }

        public IntPtr MainWindowHandlePtr
        {
            get
            {
                // Window handle of the AutoCAD main window, read fresh on each access.
                return Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle;
            }
        }

        /// <summary>
        /// Empty when the drawing path cannot be resolved; otherwise the bare file name, for
        /// example C:\Jobs\Site.dwg gives "Site". The setter discards the value.
        /// </summary>
        public string ModelName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(DocumentFilePath))
                {
                    return string.Empty;
                }
                return Path.GetFileNameWithoutExtension(DocumentFilePath);
            }
            set
            {
            }
        }

        public string DocumentFilePath
        {
            get
            {
                try
                {
                    // FindFile resolves the document name against the host's search rules. If it
                    // throws for any reason, the getter returns an empty string instead of
                    // raising.
                    return HostApplicationServices.Current.FindFile(acCurDoc.Name, acCurDb, FindFileHint.Default);
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
            set
            {
            }
        }

        /// <summary>
        /// Reading this property creates the folder on disk when it is missing;
        /// Directory.CreateDirectory does nothing if the folder exists. Any failure is rethrown to
        /// the caller.
        /// </summary>
        public string DocumentJobFolder
        {
            get
            {
                try
                {
                    var modelParentDir = Path.GetDirectoryName(DocumentFilePath);
                    var modelFileName = Path.GetFileNameWithoutExtension(DocumentFilePath);

                    // The job folder sits beside the drawing and is named after it, for example
                    // C:\Jobs\Site.dwg gives C:\Jobs\Site_Brirolia.
                    var JobfolderName = Path.Combine(modelParentDir, string.Format("{0}_Brirolia", modelFileName));
                    Directory.CreateDirectory(JobfolderName);
                    return JobfolderName;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            set { }
        }

        public string ApplicationVersionNumber
        {
            get { return ""; }
            set { }
        }

        public int ProductVersion
        {
            // Fixed value that does not depend on the running AutoCAD release.
            get { return 2024; }
        }

        public string FileExtension
        {
            get { return ".dwg"; }
        }

        public char[] InvalidLayerChars
        {
            get
            {
                // Characters the code treats as not allowed in layer names. A new array is built
                // on each call, so a caller may change it without affecting others.
                return new[] { '<', '>', '^', '"', ':', '?', '*', '|', ';', '=', ',', '\\', '/'};
            }
        }

        /// <summary>
        /// Day comes before month; the getter and setter of DocumentUserData both use this format
        /// with the invariant culture.
        /// </summary>
        private static readonly string dateTimeFormat = "dd/MM/yyyy HH:mm:ss";

        /// <summary>
        /// The getter reads the Xrecord stored under "SELLARIOModelTranslations" as a flat list of
        /// text values, four per translation: version, date, point as "x y z", and the
        /// added-by-user flag. It returns null when the key is missing or the record holds no
        /// values.
        /// </summary>
        public ModelUserData DocumentUserData
        {
            get
            {
                ModelUserData userData = null;
                using (acCurDoc.LockDocument())
                {
                    using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                    {
                        DBDictionary acLyrTbl = (DBDictionary)acTrans.GetObject(acCurDb.NamedObjectsDictionaryId, OpenMode.ForRead);
                        if (acLyrTbl.Contains("SELLARIOModelTranslations"))
                        {
                            var id = acLyrTbl.GetAt("SELLARIOModelTranslations");
                            var data = (acTrans.GetObject(id, OpenMode.ForRead) as Xrecord).Data.AsArray();
                            if (data.HasElement())
                            {
                                userData = new ModelUserData();

                                var j = 0;
                                // Each pass consumes four values, so a record of 8 values yields 2
                                // history entries. An exception inside an entry is swallowed and
                                // the loop carries on from wherever j has reached.
                                while (j < data.Length)
                                {
                                    try
                                    {
                                        var version = data[j++].Value.ToString();
                                        DateTime datetime;
                                        // If the stored date does not match dateTimeFormat,
                                        // TryParseExact leaves datetime at default(DateTime) and
                                        // the entry is still added.
                                        DateTime.TryParseExact(data[j++].Value.ToString(), dateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out datetime);
                                        var split = data[j++].Value.ToString().Split(new[] { ' ' });
                                        // Expects the three coordinates that the setter wrote
                                        // through TranslationPoint.ToString(), split on single
                                        // spaces.
                                        var translationPoint = new Point3D(double.Parse(split[0]), double.Parse(split[1]), double.Parse(split[2]));
                                        var addedByUser = bool.Parse(data[j++].Value.ToString());
                                        userData.TranslationsHistory.Add(new TranslationDetails(translationPoint, version, datetime, addedByUser));
                                    }
                                    catch (Exception)
                                    {

                                    }                                   
                                }
                            }
                        }
                    }
                }

                return userData;
            }
            // Writes only when LastTranslationPoint is set; otherwise the transaction commits with
            // no change. A new Xrecord is built on each write, and SetAt replaces any record
            // already stored under the key, so the stored history is the full TranslationsHistory,
            // not an append.
            set
            {
                using (acCurDoc.LockDocument())
                {
                    using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                    {
                        DBDictionary acLyrTbl = (DBDictionary)acTrans.GetObject(acCurDb.NamedObjectsDictionaryId, OpenMode.ForWrite);
                        if (value.LastTranslationPoint != null)
                        {
                            using (Xrecord xRec = new Autodesk.AutoCAD.DatabaseServices.Xrecord())
                            {
                                using (ResultBuffer resBuffer = new Autodesk.AutoCAD.DatabaseServices.ResultBuffer())
                                {
                                    foreach (
                                    TranslationDetails translation in
                                        value.TranslationsHistory)
                                    {
                                        // The order version, date, point, flag must stay in step
                                        // with the four reads in the getter.
                                        resBuffer.Add(new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)DxfCode.Text, translation.Version));
                                        // The same dateTimeFormat and culture are used for writing and
                                        // parsing so stored dates round-trip.
                                        resBuffer.Add(new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)DxfCode.Text, translation.Datetime.ToString(dateTimeFormat, CultureInfo.InvariantCulture)));
                                        resBuffer.Add(new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)DxfCode.Text, translation.TranslationPoint.ToString()));
                                        resBuffer.Add(new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)DxfCode.Text, translation.AddedByUser.ToString()));
                                        // Reassigned on every iteration; the buffer keeps growing,
                                        // so the last assignment holds all entries. An empty
                                        // history leaves the record without data.
                                        xRec.Data = resBuffer;
                                    }
                                }

                                acLyrTbl.SetAt("SELLARIOModelTranslations", xRec);
                                // Registers the new Xrecord with the transaction so it is saved
                                // with the dictionary entry on Commit.
                                acTrans.AddNewlyCreatedDBObject(xRec, true);
                            }
                        }
                        acTrans.Commit();
                    }
                }
            }
        }

        public void SetApplicationObject(object value)
        {

        }

        public void SetLinkedModelOptions(bool includeEntities, bool enableSelectEntities)
        {
            
        }

        public void ReloadId(ID id)
        {
            // Delegates to AcadHelper.LoadId against this instance's database.
            AcadHelper.LoadId(acCurDb, id);
        }

        public bool AreIdsSame(ID id1, ID id2)
        {
            // A null id or a null handle on either side gives false, even when both sides are
            // null.
            if (id1 == null || id2 == null || id1.HandleId == null || id2.HandleId == null)
            {
                return false;
            }
            return id1.HandleId == id2.HandleId;
        }

        public AcadBaseDal()
        {
            // Requires a document to be active when the instance is constructed; the Database and
            // Editor are read from it immediately.
            acCurDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            acCurDb = acCurDoc.Database;
            acCurEd = acCurDoc.Editor;
            EntityEvents = new Events();
            EntityArgs = new EntityArgs();
            ErrorArgs = new ErrorInfoArgs();
            Wrapper = new WrapEntity(acCurDb);
        }

        /// <summary>
        /// Reads the Xrecord under dataName as alternating key and value items into a map whose
        /// keys ignore case. For example, the values "Width", 2.5, "width", 3.0 yield a single
        /// entry: the key "Width" with the value 3.0. An error is reported through OnErrorOccured,
        /// and the map filled so far is returned.
        /// </summary>
        protected Dictionary<string, double> SelectNODByName(string dataName)
        {
            Dictionary<string, double> doubleMap = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
            {
                try
                {
                    using (Transaction acTransaction = acCurDb.TransactionManager.StartTransaction())
                    {
                        //get dictionary

                        DBDictionary acDBDict = (DBDictionary)acTransaction.GetObject(acCurDb.NamedObjectsDictionaryId, OpenMode.ForRead);
                        if (acDBDict.Contains(dataName))
                        {
                            var id = acDBDict.GetAt(dataName);
                            var stringCollection =
                                ((Xrecord) acTransaction.GetObject(id, OpenMode.ForRead)).Data.AsArray();

                            // The loop index advances twice per pass, once here and once in ++i
                            // below. An odd item count makes the final ++i read past the end; the
                            // exception is caught by the outer handler.
                            for (int i = 0; i < stringCollection.Length; i++)
                            {
                                string str = Convert.ToString(stringCollection[i].Value);
                                double val = Convert.ToDouble(stringCollection[++i].Value);

                                doubleMap[str] = val;
                            }
                        }

                        acTransaction.Commit();
                    }

                }
                catch (Exception ex)
                {
                    OnErrorOccured(ex);
                }
            }
            return doubleMap;
        }

        /// <summary>
        /// Stores doubleMap under dataName, reusing the existing Xrecord when one can be opened and
        /// creating one otherwise. With an empty map, an existing record keeps its old data and a
        /// new record is added with no data.
        /// </summary>
        protected void UpdateNODByName(string dataName, Dictionary<string, double> doubleMap)
        {
            try
            {
                using (acCurDoc.LockDocument())
                {
                    using (Transaction acTransaction = acCurDb.TransactionManager.StartTransaction())
                    {

                        Xrecord acProdRecord = null;
                        bool addNew = false;
                        DBDictionary acDBDict = (DBDictionary)acTransaction.GetObject(acCurDb.NamedObjectsDictionaryId, OpenMode.ForWrite);

                        //Check if the object already exists
                        try
                        {
                            // Any failure while opening an existing entry is ignored here. A new
                            // Xrecord is then created, and SetAt puts it in place of whatever the
                            // key held.
                            if (acDBDict.Contains(dataName))
                            {
                                var id = acDBDict.GetAt(dataName);
                                acProdRecord = (Xrecord)acTransaction.GetObject(id, OpenMode.ForWrite);
                            }
                        }
                        catch
                        {
                        }

                        if (acProdRecord == null)
                        {
                            acProdRecord = new Autodesk.AutoCAD.DatabaseServices.Xrecord();
                            addNew = true;
                        }

                        if (doubleMap.HasElement())
                        {
                            // Two slots per entry; i starts at -1 so the first ++i writes index 0.
                            // For example, {A:1, B:2} becomes A, 1.0, B, 2.0, the layout
                            // SelectNODByName reads back.
                            TypedValue[] typedValues = new TypedValue[doubleMap.Count * 2];
                            int i = -1;
                            foreach (KeyValuePair<string, double> kvp in doubleMap)
                            {
                                typedValues[++i] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, kvp.Key);
                                typedValues[++i] = new TypedValue((int)DxfCode.ExtendedDataReal, kvp.Value);
                            }

                            acProdRecord.Data = new ResultBuffer(typedValues);
                        }


                        //insert into the dictionary
                        if (addNew)
                        {
                            // Only a newly created record needs adding to the dictionary and
                            // registering with the transaction; an existing one was opened for
                            // write and is updated in place.
                            acDBDict.SetAt(dataName, acProdRecord);
                            acTransaction.AddNewlyCreatedDBObject(acProdRecord, true);
                        }

                        acTransaction.Commit();
                    }
                }

            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
            }
        }

        /// <summary>
        /// Erases the Xrecord and removes its dictionary entry. Commit happens only when the key
        /// exists; otherwise the transaction is disposed without changes.
        /// </summary>
        protected void DeleteNODByName(string dataName)
        {
            try
            {
                using (acCurDoc.LockDocument())
                {
                    using (Transaction acTransaction = acCurDb.TransactionManager.StartTransaction())
                    {
                        DBDictionary acDBDict = (DBDictionary)acTransaction.GetObject(acCurDb.NamedObjectsDictionaryId, OpenMode.ForWrite);
                        if (acDBDict.Contains(dataName))
                        {
                            var id = acDBDict.GetAt(dataName);
                            ((Xrecord)acTransaction.GetObject(id, OpenMode.ForWrite)).Erase();
                            acDBDict.Remove(id);
                            acTransaction.Commit();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
            }
        }

        protected void OnEntityFound(object sender, EntityArgs args)
        {
            // Forwards to the shared Events object so subscribers to EntityEvents receive the
            // notification.
            this.EntityEvents.OnEntityFound(sender, args);
        }

        protected void OnEntityAdded(object sender, EntityArgs args)
        {
        }

        protected void OnEntityUpdated(object sender, EntityArgs args)
        {
            this.EntityEvents.OnEntityUpdated(sender, args);
        }

        protected void OnErrorOccured(object sender, ErrorInfoArgs args)
        {
            this.EntityEvents.OnDALError(sender, args);
        }

        /// <summary>
        /// Copies the stack trace, message and source into the shared ErrorArgs and raises the DAL
        /// error event with this instance as sender; the exception is not rethrown here.
        /// </summary>
        protected void OnErrorOccured(System.Exception ex)
        {
            this.ErrorArgs.Details = ex.StackTrace;
            this.ErrorArgs.ErrorMessage = ex.Message;
            this.ErrorArgs.Source = ex.Source;
            this.EntityEvents.OnDALError(this, this.ErrorArgs);
        }

        /// <summary>
        /// Creates and starts a transaction connection only when the caller passes none. A true
        /// result tells the caller it owns the new connection and should end it. EndNewConnection
        /// commits any non-null connection, so calling it after a false result would commit the
        /// outer caller's transaction.
        /// </summary>
        protected bool StartNewConnection(ref IConnectionDal conn)
        {
            if (conn == null)
            {
                conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                conn.StartTransaction();
                return true;
            }
            return false;
        }

        protected void EndNewConnection(IConnectionDal conn)
        {
            if (conn != null)
            {
                // Commits before disposing, so work done on the connection is kept.
                conn.CommitTransaction();
                conn.Dispose(false);
            }
        }

        /// <summary>
        /// Looks up a group by name in the drawing's group dictionary. Returns null when the name
        /// is absent or on error; in the absent case, returning inside the using blocks disposes
        /// the read-only transaction without commit.
        /// </summary>
        protected Autodesk.AutoCAD.DatabaseServices.Group SelectGroupByName(string name)
        {
            Group group = null;
            try
            {
                using (acCurDoc.LockDocument())
                {
                    using (Transaction acTransaction = acCurDb.TransactionManager.StartTransaction())
                    {
                        var dict = acTransaction.GetObject(acCurDb.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                        // The group dictionary's key is taken from the name of the Helper enum
                        // member.
                        dict = acTransaction.GetObject(dict[Helper.ACADNAMEDDICTIONARY.ACAD_GROUP.ToString()], OpenMode.ForRead) as DBDictionary;

                        if (!dict.Contains(name))
                        {
                            return group;
                        }

                        group = acTransaction.GetObject(dict[name], OpenMode.ForRead) as Group;

                        acTransaction.Commit();
                    }
                }
            }
            catch (System.Exception ex)
            {
                OnErrorOccured(ex);
            }

            return group;
        }

        /// <summary>
        /// Registers an application name in the RegAppTable; calling it again with the same name
        /// changes nothing. Unlike the NOD helpers, exceptions here are not caught and reach the
        /// caller.
        /// </summary>
        protected void AddRegAppId(string Name)
        {
            using (acCurDoc.LockDocument())
            {
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    RegAppTable acLyrTbl = acTrans.GetObject(acCurDb.RegAppTableId, OpenMode.ForRead) as RegAppTable;

                    // Only add the application id if it doesn't already exist

                    if (!acLyrTbl.Has(Name))
                    {
                        RegAppTableRecord acLyrTblRec = new RegAppTableRecord();

                        // The table was opened for read to check Has cheaply, so it must be
                        // upgraded to write before Add.
                        acLyrTbl.UpgradeOpen();
                        acLyrTblRec.Name = Name;

                        acLyrTbl.Add(acLyrTblRec);
                        acTrans.AddNewlyCreatedDBObject(acLyrTblRec, true);
                    }

                    // Commit the changes and dispose of the transaction

                    acTrans.Commit();
                }
            }
        }

        /// <summary>
        /// Walks the polyface mesh's sub-entities, collecting vertex positions and meshing each
        /// face record on its own. Returns null if anything throws, including a face index beyond
        /// the vertices collected so far.
        /// </summary>
        private Mesh GetMeshesForPolyFaceMesh(PolyFaceMesh pfMesh, double length, Vector3d shiftVector, List<FaceType> excludedOrientations, Transaction acTrans)
        {
            if (pfMesh == null)
            {
                return null;
            }

            try
            {
                var vertexArry = new Point3dCollection();
                var quads = new Mesh();
                quads.Vertices = new List<Vertex>();
                quads.Quads = new List<Quad>();

                foreach (ObjectId objId in pfMesh)
                {
                    var entity = acTrans.GetObject(objId, OpenMode.ForRead);
                    if (entity is PolyFaceMeshVertex)
                    {
                        PolyFaceMeshVertex pFMvert = (PolyFaceMeshVertex)entity;
                        vertexArry.Add(pFMvert.Position);
                    }
                    else if (entity is FaceRecord)
                    {
                        FaceRecord pFace = (FaceRecord)entity;
                        List<int> vertex = new List<int>();

                        for (short faceVertex = 0; faceVertex < 4; faceVertex++)
                        {
                            short faceIndex = pFace.GetVertexAt(faceVertex);

                            // Face indices are 1-based, and a negative index marks an invisible
                            // edge. Zero means an unused slot, and short.MinValue is skipped as
                            // well. For example, 1, -2, 3, 0 gives zero-based vertices 0, 1, 2, a
                            // triangle.
                            if (faceIndex != 0 && faceIndex != short.MinValue)
                            {
                                vertex.Add((Math.Abs(faceIndex) - 1));
                            }
                        }

                        if (vertex.Count > 0)
                        {
                            var vertexArray = new Point3dCollection();
                            for (int j = 0; j < vertex.Count; j++)
                            {
                                vertexArray.Add(vertexArry[vertex[j]]);
                            }

                            Mesh mesh = GetMeshForPoint3dVertices(vertexArray, length, shiftVector, excludedOrientations, acTrans);
                            if (mesh != null)
                            {
                                // Each face's mesh numbers its vertices from 0, so its indices are
                                // shifted by the vertices already merged. For example, if the
                                // first face contributed 4 vertices, the second face's 0..3 become
                                // 4..7. Shared vertices are not merged.
                                var startIndex = quads.Vertices.Count;
                                mesh.Quads.ForEach(q =>
                                                    {
                                                        for (var x = 0; x < q.VertexIndices.Length; x++)
                                                        {
                                                            q.VertexIndices[x] += startIndex;
                                                        }
                                                    });
                                quads.Vertices.AddRange(mesh.Vertices);
                                quads.Quads.AddRange(mesh.Quads);                                
                                quads.SurfaceArea += mesh.SurfaceArea;
                            }
                        }
                    }
                }
                return quads;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Explodes the polygon mesh into separate entities and meshes each one as a 3D face. An
        /// exploded entity that is not a Face gives null through the as cast and is skipped. Index
        /// offsetting works as in GetMeshesForPolyFaceMesh.
        /// </summary>
        private Mesh GetMeshesForPolygonMesh(PolygonMesh pgMesh, double length, Vector3d shiftVector, List<FaceType> excludedOrientations, Transaction acTrans)
        {
            if (pgMesh == null)
            {
                return null;
            }

            try
            {
                MeshDataCollection mdata = default(MeshDataCollection);
                DBObjectCollection entitySet;
                BlockTable acBlkTbl;
                BlockTableRecord acBlkTblRec;

                acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                mdata.VertexArray = new Point3dCollection();
                mdata.FaceArray = new Int32Collection();

                entitySet = new DBObjectCollection();
                // Explode fills entitySet with new entities that are not added to the database.
                pgMesh.Explode(entitySet);

                var quads = new Mesh();
                quads.Vertices = new List<Vertex>();
                quads.Quads = new List<Quad>();

                foreach (Entity ent in entitySet)
                {
                    var singleQuads = GetMeshForThreeDFace(ent as Face, length, shiftVector, excludedOrientations, acTrans);

                    if (singleQuads != null)
                    {
                        var startIndex = quads.Vertices.Count;
                        singleQuads.Quads.ForEach(q =>
                        {
                            for (var x = 0; x < q.VertexIndices.Length; x++)
                            {
                                q.VertexIndices[x] += startIndex;
                            }
                        });
                        quads.Vertices.AddRange(singleQuads.Vertices);
                        quads.Quads.AddRange(singleQuads.Quads);
                        quads.SurfaceArea += singleQuads.SurfaceArea;
                        ent.Dispose();
                    }
                }

                return quads;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A 3D face always reports four vertices, and a triangle repeats its third vertex as the
        /// fourth. IsEqualTo, with the default tolerance, detects this, and the duplicate is
        /// dropped before meshing.
        /// </summary>
        private Mesh GetMeshForThreeDFace(Face threeDFace, double length, Vector3d shiftVector, List<FaceType> excludedOrientations, Transaction acTrans)
        {
            if (threeDFace == null)
            {
                return null;
            }

            var vertexArray = new Point3dCollection();
            for (short vertex = 0; vertex < 4; vertex++)
            {
                vertexArray.Add(threeDFace.GetVertexAt(vertex));
            }

            int actualNumberOfVertices = vertexArray[2].IsEqualTo(vertexArray[3]) ? 3 : 4;
            if (actualNumberOfVertices == 3)
            {
                vertexArray.RemoveAt(3);
            }

            return GetMeshForPoint3dVertices(vertexArray, length, shiftVector, excludedOrientations, acTrans);
        }

        /// <summary>
        /// Builds a temporary closed polyline in the plane of the given vertices, appends it to
        /// model space in the caller's transaction, facets it with SubDMesh.GetObjectMesh, and
        /// converts the result through GetMeshQuads with face data loaded. Returns null on any
        /// exception.
        /// </summary>
        private Mesh GetMeshForPoint3dVertices(Point3dCollection vertices, double length, Vector3d shiftVector, List<FaceType> excludedOrientations, Autodesk.AutoCAD.DatabaseServices.Transaction acTrans)
        {
            Polyline boundary = new Polyline();
            try
            {
                // Create a new polyline object
                BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead, false) as BlockTable;
                BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false) as BlockTableRecord;

                List<Point3D> points = new List<Point3D>();
                for (int i = 0; i < vertices.Count; i++)
                {
                    points.Add(new Point3D(vertices[i].X, vertices[i].Y, vertices[i].Z));
                }

                DrasaVan.DataAccessLayer.Framework.Face face = new DrasaVan.DataAccessLayer.Framework.Face(points);

                //calculate normal
                face.CalcNormal();

                // The polyline's plane follows the normal computed from the vertices, so vertex
                // order decides which side the normal faces.
                boundary.Normal = new Vector3d(face.Normal.X, face.Normal.Y, face.Normal.Z);
                // WorldToPlane maps world points into that plane's coordinates: X and Y become the
                // 2D vertex, and Z is the offset along the normal.
                Matrix3d mtx = Matrix3d.WorldToPlane(boundary.Normal);

                for (int i = 0; i < vertices.Count; i++)
                {
                    Point3d pt3d = new Point3d(vertices[i].X, vertices[i].Y, vertices[i].Z);
                    Point3d ptForPoly2d = pt3d.TransformBy(mtx);
                    // Add a vertex at each location, specifying a width of zero
                    boundary.AddVertexAt(i, new Point2d(ptForPoly2d.X, ptForPoly2d.Y), 0, 0, 0);
                    // For coplanar points Z is the same for every vertex, so the elevation from
                    // the last vertex places the whole polyline. If the points are not coplanar,
                    // the last vertex's Z is still the one used.
                    boundary.Elevation = ptForPoly2d.Z;
                }
                // Set the Polyline to be closed (have the last point
                // automatically joined to the first)

                boundary.Closed = true;

                // Add the new object to the model BlockTableRecord
                Entity acEnt = boundary as Entity;

                acBlkTblRec.AppendEntity(acEnt);
                acTrans.AddNewlyCreatedDBObject(acEnt, true);

                // Facets are kept no longer than length along any edge, so a smaller length gives
                // more, smaller quads.
                MeshFaceterData meshData = new MeshFaceterData() { FaceterMaxEdgeLength = length };
                MeshDataCollection mdata = SubDMesh.GetObjectMesh(acEnt, meshData);

                return GetMeshQuads(mdata, shiftVector, excludedOrientations, true);
            }
            catch (System.Exception)
            {
                return null;
            }
            finally
            {
                // Runs on success and on failure alike, so the temporary polyline is disposed
                // either way and erased when its area is not zero.
                if (boundary != null)
                {
                    if (boundary.Area != 0)
                    {
                        boundary.Erase();
                    }
                    boundary.Dispose();
                }
            }
        }

        /// <summary>
        /// Turns a faceting result into a Mesh. Each vertex is optionally transformed by matrixRef,
        /// then moved by shiftVector. FaceArray holds, for each face, its vertex count followed by
        /// that many indices. For example, 4,0,1,2,3,3,2,3,4 is a quad (0,1,2,3) followed by a
        /// triangle (2,3,4). Errors are reported and then rethrown. Returns null when no face
        /// survives.
        /// </summary>
        private Mesh GetMeshQuads(MeshDataCollection mdc, Vector3d shiftVector, List<FaceType> excludedOrientations, bool loadheavydata, MatrixRef matrixRef = null)
        {
            var quads = new Mesh();
            try
            {
                if (matrixRef == null)
                {
                    for (int i = 0; i < mdc.VertexArray.Count; i++)
                    {
                        quads.Vertices.Add(new Vertex(Wrapper.WrapPoint3D(mdc.VertexArray[i].Add(shiftVector))));
                    }
                }
                else
                {
                    for (int i = 0; i < mdc.VertexArray.Count; i++)
                    {
                        quads.Vertices.Add(new Vertex(Wrapper.WrapPoint3D(mdc.VertexArray[i].TransformBy(matrixRef.mtx).Add(shiftVector))));
                    }
                }

                if (loadheavydata)
                {
                    for (int i = 0; i < mdc.FaceArray.Count; i++)
                    {
                        int vCnt = mdc.FaceArray[i];
                        var quad = new Quad(new int[vCnt]);
                        for (int j = 0; j < vCnt; j++)
                        {
                            // The pre-increment consumes the face's indices from the same array,
                            // so the next pass of the outer loop lands on the next count.
                            int pVertexIndex = mdc.FaceArray[++i];
                            quad.VertexIndices[j] = pVertexIndex;
                            quad.Face.Vertecies.Add(quads.Vertices[pVertexIndex].Point);
                        }

                        quad.Face.CalcNormal();
                        //discard if the normal has an excluded orientation
                        if (quad.Face.Normal.Ignore(excludedOrientations))
                        {
                            // A face whose normal falls in an excluded orientation is dropped, but
                            // its vertices stay in the list.
                            continue;
                        }

                        quads.SurfaceArea += quad.Face.CalculateArea(false);
                        quad.Face.Centre = quad.Face.CalculateCentriod();
                        var vertNormal = quad.Face.Normal.ToLightVector();
                        for (int j = 0; j < vCnt; j++)
                        {
                            // Each vertex normal sums the light vectors of every kept face that
                            // uses it; the pass below then normalizes these sums into averaged
                            // directions.
                            quads.Vertices[quad.VertexIndices[j]].Normal += vertNormal;
                        }
                        quads.Quads.Add(quad);
                    }

                    for (int i = 0; i < quads.Vertices.Count; i++)
                    {
                        quads.Vertices[i].Normal.Normalize();
                    }
                }
            }

            catch (Exception ex)
            {
                OnErrorOccured(ex);
                throw ex;
            }

            if (!quads.Quads.HasElement())
            {
                return null;
            }

            return quads;
        }

        /// <summary>
        /// Entry point for meshing a drawing object. Polyface meshes, polygon meshes and 3D faces
        /// take their own paths and ignore loadHeavyData and matrix. Any other object is faceted
        /// directly, and only that path uses both. The caller owns the transaction, and any
        /// exception results in null.
        /// </summary>
        protected Mesh GetMeshForObject(DBObject dbObj, double length, Vector3d shiftVector, bool loadHeavyData, List<FaceType> excludedOrientations, Autodesk.AutoCAD.DatabaseServices.Transaction acTrans, MatrixRef matrix = null)
        {
            try
            {
                if (dbObj is PolyFaceMesh)
                {
                    return GetMeshesForPolyFaceMesh(dbObj as PolyFaceMesh, length, shiftVector, excludedOrientations, acTrans);
                }

                if (dbObj is PolygonMesh)
                {
                    return GetMeshesForPolygonMesh(dbObj as PolygonMesh, length, shiftVector, excludedOrientations, acTrans);
                }

                if (dbObj is Face)
                {
                    return GetMeshForThreeDFace(dbObj as Face, length, shiftVector, excludedOrientations, acTrans);
                }
                MeshFaceterData meshData = new MeshFaceterData() { FaceterMaxEdgeLength = length };
                MeshDataCollection mdata = SubDMesh.GetObjectMesh(dbObj, meshData);

                return GetMeshQuads(mdata, shiftVector, excludedOrientations, loadHeavyData, matrix);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Wraps Matrix3d, a struct, in a class so GetMeshQuads and GetMeshForObject can take it as
        /// an optional parameter that defaults to null, meaning no transform.
        /// </summary>
        protected class MatrixRef
        {
            public Matrix3d mtx;

            public MatrixRef(Matrix3d matrix)
            {
                this.mtx = matrix;
            }
        }
    }
}
