/*
 * Declares triangulation of drawing entities into LEntity lists, either by group name or by an
 * array of IDs. Initialize takes the shift coordinate, material map and detection flags in one
 * call, separate from the Triangulate overloads. Failed IDs are grouped per TriangulationErrorType
 * in FailedIdsByErrorTypes, and conversion can be cancelled through a token.
 */
using System.Collections.Generic;
using System.IO;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using Settings = DrasaVan.BusinessLayer.Settings;
using static BridaNex.Helper;
using System;

namespace DrasaVan.DataAccessLayer
{
    public interface ITriangulateDal : IDALBase
    {
        Dictionary<string, System.Tuple<LayerMaterial, List<ID>>> Layer_Entities { get; }

        string MessageForSelectById { get; }

        Dictionary<TriangulationErrorType, List<ID>> FailedIdsByErrorTypes { get; set; }

        void Initialize(Point3D ShiftCoordinate, Dictionary<string, System.Tuple<LayerMaterial, MaterialDetails>> MaterialsMap,
            bool useMaterialMap, bool detectInteriorSurfaces, bool detectWindowFrames, int lastMaterialLayerID);

        List<LEntity> Triangulate(string groupname, StreamWriter sw, bool triangulateWindows, List<string> conversionExclusionTypes = null, bool loadMaterialEntitiesMap = false);

        /// <summary>
        /// Generic over T, so the same member accepts arrays of different element types; group
        /// defaults to GROUPS.BOTH.
        /// </summary>
        List<LEntity> Triangulate<T>(T[] entIds, bool triangulatePoly, bool loadMaterialEntitiesMap = false, GROUPS group = GROUPS.BOTH);

        List<LEntity> TriangulatePolyline(ID entId, Face face, Point3D shiftCoord, bool isWindow);

        void SetCancelConversionToken();

        void CancelConversion();
    }
}
