/*
 * Converts between a framework Building and an AutoCAD entity's extended data, which arrives as a
 * dictionary of TypedValue arrays keyed by AcadEntityDataKeys. Wrap reads the unique id back from
 * the XData array. Write puts the id there and replaces the SolidHandle array with one hex handle
 * string per solid id.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using DrasaVan.DataAccessLayer.Framework;
using System.Collections.Generic;
using BridaNex;
using Entity = DrasaVan.DataAccessLayer.Framework.Entity;

namespace BrameRo.DataAccessLayer.AcadWrapper
{
    class WrapBuilding : WrapEntity
    {
        public WrapBuilding(Database db) : base(db) { }

        /// <summary>
        /// The AutoCAD entity itself is not read; without an XData entry the Building keeps its
        /// default UniqueId.
        /// </summary>
        public override Entity Wrap(Dictionary<string, object> exData, Autodesk.AutoCAD.DatabaseServices.Entity acadEntity)
        {
            var bu = new Building();

            if (exData.ContainsKey(AcadEntityDataKeys.XData))
            {
                var xData = (TypedValue[])exData[AcadEntityDataKeys.XData];
                // The unique id sits at slot 2 of the extended data; a shorter record keeps the
                // default UniqueId.
                if (xData.Length > 2)
                    bu.UniqueId = (xData[2].Value).ToString();
            }

            return bu;
        }

        /// <summary>
        /// Only entries already present in exData are updated; the XData and SolidHandle keys are
        /// never added here.
        /// </summary>
        public override void Write(Entity ent, Autodesk.AutoCAD.DatabaseServices.Entity acadEntity,
            ref Dictionary<string, object> exData)
        {
            var building = (Building)ent;

            if (exData.ContainsKey(AcadEntityDataKeys.XData))
            {
                var xData = (TypedValue[])exData[AcadEntityDataKeys.XData];
                // Array.Resize allocates a new array, so the grown one must be stored back into
                // the dictionary. When no resize happens, the existing array is edited in place.
                // New slots hold default TypedValues.
                if (xData.GetLength(0) < 3)
                {
                    Array.Resize(ref xData, 3);
                    exData[AcadEntityDataKeys.XData] = xData;
                }

                xData[2] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, building.UniqueId);
            }

            // Write solids
            if (exData.ContainsKey(AcadEntityDataKeys.SolidHandle))
            {
                // An empty Ids array leaves the stored SolidHandle entry unchanged.
                if (building.Ids.Length > 0)
                {
                    var xData = new TypedValue[building.Ids.Length];
                    for (var i = 0; i < building.Ids.Length; i++)
                    {
                        var id = building.Ids[i];
                        if (id != null)
                        {
                            xData[i] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, id.HandleId);
                        }
                        else
                        {
                            // A missing id becomes the hex text of -1 (FFFFFFFF), so each slot
                            // stays aligned with its index in Ids.
                            xData[i] = new TypedValue((int)DxfCode.ExtendedDataAsciiString, (-1).ToString("X"));
                        }
                    }

                    exData[AcadEntityDataKeys.SolidHandle] = xData;
                }
            }
        }

    }
}
