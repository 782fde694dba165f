/*
 * Declares facade analysis access. Mesh objects are built from entity IDs using a length,
 * highlight colour and excluded face orientations. Those meshes are inserted on a layer, counts
 * and IDs are read back from mesh lists, and a legend is placed. Mesh creation and insertion take
 * an IConnectionDal so they can share a transaction.
 */
using System.Collections.Generic;
using System.Drawing;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace DrasaVan.DataAccessLayer
{
    public interface IFacadeDal : IDALBase
    {
        List<CalculationType> SupportedFacadeCalcTypes { get; }

        void DeleteMeshes(ID[] ids, string layer);

        Mesh CreateMesh(ID id, double length, Color highlightColor, List<FaceType> excludedOrientations, IConnectionDal conn);

        List<Mesh> CreateMeshes(ID[] ids, double length, Color highlightColor, List<FaceType> excludedOrientations, IConnectionDal conn);

        /// <summary>
        /// offset defaults to 0.001 when omitted.
        /// </summary>
        List<ID> InsertMeshes(List<Mesh> meshes, string layer, IConnectionDal conn, int resultIndex, double offset = 0.001);

        void InsertLegend(LegendInfo legendInfo, LegendMode legendMode, string analysisDisplayName, string unit, bool showLegendBar, int legendTransparency, List<string> floors = null);

        int GetCount(List<Mesh> meshes);

        ID[] GetIDsFromMesh(List<Mesh> meshes);

        bool IsIDTheSame(ID id1, ID id2);
    }
}
