using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using static BridaNex.Helper;

namespace BrameRo.DataAccessLayer
{
    /// <summary>
    /// Entity members IEntityDal asks for: the drawing's pre-selection, deleting entities by layer
    /// name, and the view and material members that only a Revit model has.
    /// </summary>
    partial class AcadEntityDal
    {
        /// <summary>
        /// The entities selected before the command started (the implied selection) that are
        /// registered as the given type; a Group filter keeps every entity.
        /// </summary>
        public ID[] GetPreSelectedEntity(FilterType filterType)
        {
            var result = acCurEd.SelectImplied();
            if (result.Status != PromptStatus.OK) return new ID[0];
            string type = filterType == FilterType.Room ? "ROOM" : filterType == FilterType.Window ? "WINDOW" : filterType == FilterType.Amenity ? "AMENITY" : null;
            var ids = new List<ID>();
            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in result.Value.GetObjectIds())
                {
                    var obj = tr.GetObject(id, OpenMode.ForRead);
                    using (ResultBuffer rb = obj.GetXDataForApplication("BRIROLIA"))
                    {
                        var xd = rb?.AsArray();
                        if (type == null || (xd != null && xd.Length > 1 && xd[1].Value.ToString() == type))
                            ids.Add(Wrapper.WrapId(id));
                    }
                }
            }
            return ids.ToArray();
        }

        /// <summary>
        /// Erases the entities on the layer called name (or on every layer whose name holds it,
        /// when matchFullName is false). A drawing has no categories, so categoryName is not used.
        /// </summary>
        public void DeleteEntitiesByName(string name, bool matchFullName, string categoryName)
        {
            DeleteEntitiesByNames(new List<string> { name }, matchFullName, categoryName);
        }

        public void DeleteEntitiesByNames(List<string> names, bool matchFullName, string categoryName)
        {
            try
            {
                using (acCurDoc.LockDocument())
                {
                    using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                    {
                        var ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(acCurDb), OpenMode.ForRead);
                        foreach (ObjectId id in ms)
                        {
                            var ent = (Autodesk.AutoCAD.DatabaseServices.Entity)tr.GetObject(id, OpenMode.ForRead);
                            if (names.Any(n => matchFullName ? string.Equals(ent.Layer, n, StringComparison.OrdinalIgnoreCase) : ent.Layer.IndexOf(n, StringComparison.OrdinalIgnoreCase) >= 0))
                            {
                                ent.UpgradeOpen();
                                ent.Erase();
                            }
                        }
                        tr.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                OnErrorOccured(ex);
            }
        }

        public MBSView GetViewForEntity(ComputableEntity entity) => throw new NotSupportedException();

        public List<MaterialParameters> SelectAllMaterials() => throw new NotSupportedException();

        public ID InsertMaterial(MaterialParameters material) => throw new NotSupportedException();

        public MaterialParameters SelectFaceMaterial(DrasaVan.DataAccessLayer.Framework.Face face) => throw new NotSupportedException();

        public void ChangeViewDisplayStyle(string displayStyleName) => throw new NotSupportedException();

        public void ChangeTo3DView() => throw new NotSupportedException();

        public void SetActivePlanView(MBSView mbsView) => throw new NotSupportedException();

        public void ShowSelectedResults(ResultType type, Dictionary<string, bool> resultsVisibility) => throw new NotSupportedException();
    }
}
