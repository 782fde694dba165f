/*
 * Triangulates CAD import instances in the top-level document only. An element is processed only
 * if its type is a CADLinkType, and, when that type references an external file, only if the file
 * is loaded; unloaded links are recorded as failures. Face materials come from the face's graphics
 * style category. Meshes without a material get the base default before triangles are emitted.
 * Layer names for DWG categories are prefixed with the file name.
 */
using Autodesk.Revit.DB;
using DrasaVan.DataAccessLayer.Framework.Materials;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;
using BridaNex;
using System;
using System.Linq;

using Face = Autodesk.Revit.DB.Face;
using Material = Autodesk.Revit.DB.Material;
using Mesh = Autodesk.Revit.DB.Mesh;

namespace ZallaRia.DataAccessLayer
{
    class RevitDwgTriangulateDal : RevitTriangulateDal
    {
        protected override void Triangulate(Autodesk.Revit.DB.Element element, ElementTriangulationOptions elementTriOptions)
        {
            string isLinkedName = string.Empty;
            // Stays "Imported" unless the type proves to be an external file reference, which
            // changes it to "Linked" for the log line.
            string linkType = "Imported";

            //if we are processing a linked model, no need to process the directly imported dwg files
            if (hostDocument.IsLinked)
                return;

            ElementId typeId = element.GetTypeId();
            CADLinkType cADLinkType = hostDocument.GetElement(typeId) as CADLinkType;
            if (cADLinkType == null)
                return;

            if (cADLinkType.IsExternalFileReference())
            {
                ExternalFileReference externalFileReference = cADLinkType.GetExternalFileReference();
                if (externalFileReference == null)
                    return;

                // An external reference that is not loaded has no geometry to convert, so it is
                // recorded under the CAD-not-loaded error and skipped.
                if (externalFileReference.GetLinkedFileStatus() != LinkedFileStatus.Loaded)
                {
                    if (!hostDocument.IsLinked)
                        AddFailedId(TriangulationErrorType.Cad_Reference_Not_Loaded, element.Id);

                    return;
                }
                linkType = "Linked";
            }

            // Uses the same exclusion set that link processing fills, plus a skip for a category
            // with an empty name.
            if (element.Category != null && categoriesToExcludeFromRevitLink.Contains(element.Category.Name))
                return;

            if (element.Category != null && string.IsNullOrEmpty(element.Category.Name))
                return;

            if (hostDocument.IsLinked)
                isLinkedName = " (Parent Document: " + hostDocument.Title + ")";

            Logger.Log("Converting " + linkType + " dwg file: " + element.Category.Name + isLinkedName);
            base.Triangulate(element, elementTriOptions);
        }

        protected override Material GetFaceMaterial(Face face)
        {
            // The style's category material is returned when present; a face with no graphics
            // style or style category yields null.
            GraphicsStyle gStyle = document.GetElement(face.GraphicsStyleId) as GraphicsStyle;
            if (gStyle != null && gStyle.GraphicsStyleCategory != null)
                return gStyle.GraphicsStyleCategory.Material;

            return null;
        }

        protected override void GetTrianglesFromMesh(Mesh mesh, ElementTriangulationOptions elementTriOptions)
        {
            // Ensures a layer material exists before triangles are emitted when GetFaceMaterial
            // found none.
            if (elementTriOptions.LayerMaterial == null)
                base.SetMaterial(null, elementTriOptions);

            base.GetTrianglesFromMesh(mesh, elementTriOptions);
        }

        /// <summary>
        /// For DWG we prefix the filename before the layername since it wont be a valid layer name without the filename
        /// </summary>
        /// <param name="layerName"></param>
        /// <param name="categoryName"></param>
        /// <returns></returns>
        protected override string CreateLayerName(string layerName, string categoryName)
        {
            // The check ignores case. For example, category "plan.dwg" and layer "A-WALL" give
            // "plan.dwg_A-WALL"; other categories keep the layer name unchanged.
            if (categoryName != null && categoryName.ToUpper().EndsWith(".DWG"))
            { 
                layerName = categoryName + "_" + layerName;  
            }
            return layerName;
        }

    }
}
