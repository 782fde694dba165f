/*
 * Contract for builders that turn LEntity shapes within an LBBox into an AccelarateIntersect
 * structure, from one set or combined using start indices for a second and third set; it also
 * saves model and window materials, optionally through the user materials map, and exposes an
 * Abort flag and its aggregate method.
 */
using BridaNex;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System.Collections.Generic;
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;

namespace DrasaVan.Converter
{
    public interface IAcceleraterCreater
    {
        AggregateMethod AggregateType { get; }

        bool Abort { get; set; }

        AccelarateIntersect Create(List<LEntity> shapes, LBBox bbox, ModelDetails modeldetails, int nextTriSetStartIndx);

        AccelarateIntersect CreateCombined(List<LEntity> shapes, LBBox bbox, ModelDetails modeldetails, int set2StartIndx, int set3StartIndx);

        void SaveModelMaterials(ModelDetails modeldetails, MaterialSection modelMaterials, bool useUserMaterialsMap);

        void SaveWindowMaterials(ModelDetails modeldetails, MaterialSection windowMaterials, bool useUserMaterialsMap);
    }
}
