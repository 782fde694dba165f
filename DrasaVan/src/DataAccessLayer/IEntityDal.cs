/*
 * Declares the drawing-side data access contract. Entities are addressed by ID values and come
 * back as framework types such as Face, Point3D, Block, Camera and MaterialParameters. The same
 * contract also covers layers and layer filters, prompts for picking entities and points, view and
 * UCS control, materials, and named parameter maps and lists. Many members take an IConnectionDal,
 * so a caller can run several reads and writes on one connection and its transaction; members
 * without that parameter carry no connection in their signature.
 */
using System.Collections.Generic;
using System.Drawing;
using MathNet.Numerics.Distributions;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Cameras;
using DrasaVan.DataAccessLayer.Framework.Materials;

namespace DrasaVan.DataAccessLayer
{
    public interface IEntityDal : IDALBase
    {
        ID[] SelectAllEntities();

        ID[] SelectEntitiesByLayer(string layerName);

        /// <summary>
        /// Takes the connection as well as the ID, so the layer lookup can share an open
        /// transaction with other calls made on the same conn.
        /// </summary>
        string SelectEntityLayername(ID entid, IConnectionDal conn);

        Face SelectFaceBy(ID id, IConnectionDal conn);

        /// <summary>
        /// Batch form of SelectFaceBy: it takes a list of IDs and returns a list of Face, with all
        /// lookups going through the one connection passed in.
        /// </summary>
        List<Face> SelectFacesBy(List<ID> ids, IConnectionDal conn);

        Block GetBlockById(ID blockID);

        Point3D GetEntitySampleCoordinate(ID id);

        Face SelectSolidBy(ID id);

        Face[] SelectSolidsBy(string groupName);

        bool IsCertainType(ID id, string type);

        bool IsSelfIntersect(ID polyId, Point3D shift); // Note: Polyon MUST lies on a plane to be checked for self intersection

        /// <summary>
        /// Two overloads: this one checks only the ID, and the next also passes a name string; both
        /// take a connection.
        /// </summary>
        bool IsRegistered(ID id, IConnectionDal conn);

        bool IsRegistered(ID id, string name, IConnectionDal conn);

        string GetXdataByAppName(ID id, string appName, IConnectionDal conn);

        MBSView GetViewForEntity(ComputableEntity entity);

        ID InsertEntity(object entity, string space);

        void DeleteEntity(ID id, IConnectionDal conn);

        void DeleteEntity(ID[] ids, IConnectionDal conn);

        /// <summary>
        /// Returns the ID of the created hatch; every source id is handled through the single
        /// connection given.
        /// </summary>
        ID HatchEntity(ID[] ids, string layer, string pattern, int color, double scale, double angle, double z, IConnectionDal conn);

        void DeleteEntitiesByName(string name, bool matchFullName, string categoryName);

        void DeleteEntitiesByNames(List<string> names, bool matchFullName, string categoryName);

        void ChangeEntityVisibilty(ID id, bool visible);

        void ChangeEntityVisibilty(ID[] ids, bool visible);

        void InsertBlock(Block block, string blockPath);

        /// <summary>
        /// Works only on plain coordinates between the two coordinate systems and returns a new
        /// list; no ID or connection is involved.
        /// </summary>
        List<Point3D> Move(List<Point3D> pnts, CoordinateSystem fromUCS, CoordinateSystem toUCS);

        ID InsertPoint(Point3D p, string layer, IConnectionDal conn);

        List<ID> InsertPoints(List<Point3D> pnts, string layer);

        bool UpdatePoint(ID pid, Point3D p, string layer, IConnectionDal conn);

        List<ID> InsertLines(List<Line> lines, string layer);

        object CreatePolyline(Face face);

        object CreatePolyline(List<Point3D> vertecies);

        /// <summary>
        /// Returns the ID of the new solid, built from the face with the given height, SolidColour
        /// and layer.
        /// </summary>
        ID ConvertPolyToSolid(Face face, IConnectionDal conn, string layer, SolidColour solidColour, double height);

        Face Scale(Face f, double scale);

        Face GetOffset(Face f, double offset);

        /// <summary>
        /// Returns nothing, so no resulting entity comes back through this signature. The operation
        /// enum is written fully qualified from BridaNex.Helper, which keeps it visibly apart from
        /// the method's own name.
        /// </summary>
        void BooleanOperation(ID leftOperand, ID rightOperand, BridaNex.Helper.BooleanOperation boolOperation, bool retainInterference, string layername, IConnectionDal conn);

        ID InsertSolid(Point3D p, Face face);

        ID InsertFace(Face f, IConnectionDal conn, bool convertToSurface = false);

        /// <summary>
        /// Unlike the single-face overload, this array form returns no IDs; groupInBlock defaults
        /// to null and convertToSurface to false.
        /// </summary>
        void InsertFace(Face[] faces, IConnectionDal conn, bool convertToSurface = false, Block groupInBlock = null);

        bool UpdateFace(ID id, List<Point3D> vertecies, Vector normal, double elevation, string layername, Color c, bool closed, IConnectionDal conn);

        /// <summary>
        /// Takes no connection; the triangles are placed using shiftCoord and the given material
        /// ID.
        /// </summary>
        void InsertTriangles(LightTriangle[] tris, string layername, ID materialID, Point3D shiftCoord);

        void InsertCells(List<int> cellIds, int resX, int resY, Point3D stPoint, double dim, string layername, Point3D shiftCoord);

        void UpdateEntityLayer(ID id, string newLayerName, IConnectionDal conn);

        void DeleteImagesReference(List<string> imagespaths, IConnectionDal conn);

        void SetColor(ID id, Color c, IConnectionDal conn);

        void SetColor(ID[] ids, Color c, IConnectionDal conn);

        void Highlight(ID id);

        void Highlight(ID[] ids);

        void UnHighlight(ID id);

        void UnHighlight(ID[] ids);

        void UnHighlight();

        bool LayerExist(string name, IConnectionDal conn);

        List<string> SelectAllLayerNames(IConnectionDal conn);

        /// <summary>
        /// The four flags are out parameters, and C# requires each of them to be assigned on every
        /// normal return, so callers get all four even when the method returns false.
        /// </summary>
        bool GetLayerInfo(string layerName, out bool frozen, out bool hidden, out bool locked, out bool off);

        void DeleteLayerFilter(string layerFilterName);

        void CreateLayerFilter(string layerFilterName, string filterExpression);

        void SetLayerCurrent(string layerName, IConnectionDal conn);

        /// <summary>
        /// transparency defaults to 0 when omitted.
        /// </summary>
        bool CreateLayer(string name, Color color, bool frozen, bool hidden, bool locked, bool updateIfExists, IConnectionDal conn, int transparency = 0);

        void UpdateLayer(string layerName, Color color, bool frozen, bool hidden, bool locked, bool off, IConnectionDal conn);

        void DeleteLayer(string name, IConnectionDal conn);

        void DeleteLayer(List<string> names, IConnectionDal conn);

        /// <summary>
        /// The single-pick prompts return the pick plus an out status string, while the multi-pick
        /// forms return only an array.
        /// </summary>
        ID SelectSolidFaceFromCommand(string msg, out string status);

        ID[] SelectSolidFacesFromCommand(string msg);

        ID SelectEntityFromCommand(string msg, FilterType filterType, out string status, HashSet<string> exclusionTypes);

        ID[] SelectEntitiesFromCommand(string msg, FilterType filterType, HashSet<string> exclusionTypes);

        Face SelectFaceFromCommand(string msg, out string status);

        Face SelectFace2DFromCommand(string msg, out string status);

        Point3D SelectPoint(string msg);

        List<Point3D> SelectPoints(string msg, int numberOfPoints);

        string GetUserOptions(string message, string[] options);

        ID[] GetPreSelectedEntity(FilterType filterType);

        bool IsPromptedForSelection { get; }

        string ActiveCommand();

        /// <summary>
        /// params lets callers pass any number of command strings, including none.
        /// </summary>
        void SendCommand(params string[] commands);

        void SaveAs(string fullpath);

        object Open(string fullpath);

        void GetModelExtent(Point3D min, Point3D max);

        void GetModelExtent(string filename, Point3D min, Point3D max);

        Color GetColorByDialogue(out string colorMethod, out int colorIndex);

        /// <summary>
        /// lookAt is passed by ref, so the call may replace the caller's LightVector, whereas
        /// viewPosition is passed by value.
        /// </summary>
        Camera CreateCameraFromView(BridaNex.Helper.CameraType type, LBBox bbox, int width, int height, double aHorizontalFoV, Point3D modelOffset, double aperture, LightVector viewPosition, ref LightVector lookAt);

        List<Camera> GetAllCameras(int width, int height, Point3D modelOffset);

        CoordinateSystem GetUCS();

        void SetUCS(CoordinateSystem ucs);

        void SetUCSToWorld();

        /// <summary>
        /// Reports the modified state as an int rather than a bool.
        /// </summary>
        int IsModified();

        void RefreshScreen();

        void DisplayMessage(string message);

        List<MaterialParameters> SelectAllMaterials();

        // to insert/update if material with same name does not exist else try insert with new name
        ID InsertMaterial(MaterialParameters material);

        MaterialParameters SelectFaceMaterial(Face face);

        void ChangeViewDisplayStyle(string displayStyleName);

        void ChangeTo3DView();

        void SetActivePlanView(MBSView mbsView);

        void ShowSelectedResults(ResultType type, Dictionary<string, bool> resultsVisibility);

        bool CheckXrefsStatus();

        /// <summary>
        /// Parameter maps (name to double) and parameter lists (names only) each have get,
        /// get-default, update and delete members keyed by ParameterMapName; update and delete
        /// return a bool.
        /// </summary>
        Dictionary<string, double> GetParameterMap(ParameterMapName parameterName);

        Dictionary<string, double> GetDefaultParameterMap(ParameterMapName parameterName);

        bool UpdateParameterMap(ParameterMapName parameterName, Dictionary<string, double> parameterListMap);

        bool DeleteParameterMap(ParameterMapName parameterName);

        List<string> GetParameterList(ParameterMapName parameterName);

        List<string> GetDefaultParameterList(ParameterMapName parameterName);

        bool UpdateParameterList(ParameterMapName parameterName, List<string> parameterList);

        bool DeleteParameterList(ParameterMapName parameterName);

        /// <summary>
        /// A HashSet, unlike the List used by the other contracts' supported-type properties.
        /// </summary>
        HashSet<CalculationType> SupportedLegendCalcTypes { get; }
    }
}
