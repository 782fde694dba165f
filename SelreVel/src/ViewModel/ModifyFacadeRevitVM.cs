/*
 * Adapts the facade-editing view model to Revit. Highlighting adds a colour material, then fills
 * the base collections meshesToHighlight and selectedObjectMeshes, pairing each selected mesh with
 * a copy whose Id points at that material. Most button and view actions pass their base
 * implementation to RevitContextHandler.Raise; selection first switches to a 3D view. Clearing
 * results reads stored meshes from the facade directory and clears written results once per
 * supported calculation type.
 */
using Autodesk.Revit.UI.Selection;
using BridaNex;
using static SelreVel.UIBase.RevitUI;
using ZENVELOR.CommonForms.ViewModel;
using ZENVELOR.UIBase;
using ZENVELOR.WriteResults;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using System;
using System.Collections.Generic;
using System.IO;
using ZENVELOR.WPFControls.ViewModel;

namespace SelreVel.ViewModel
{
    class ModifyFacadeRevitVM : ModifyFacadeVM
    {
        public double ColorPreviewWidth = 122;

        public ModifyFacadeRevitVM(ZENVELORBase uiBase, SELLARIOProgressBarViewModel progressBar) : base(uiBase, progressBar)
        {
        }

        protected override void AddToHighlightedObjects(List<Mesh> meshes, System.Drawing.Color highlightColor)
        {

            // Returns before any material is created, so an empty input adds no material.
            if (meshes.HasNoElement())
            {
                return;
            }

            // The material name comes from Color.Name, so Color.Red gives
            // SELLARIO_Facade_Red_Material, and repeated calls with the same colour ask for the
            // same name.
            string materialName = $"SELLARIO_Facade_{highlightColor.Name}_Material";
            var materialParameters = new MaterialParameters
            {
                Name = materialName,
                Reflectance = new LightVector(highlightColor.R, highlightColor.G, highlightColor.B)
            };
            var materialId = _uiBase.EntityBll.AddMaterial(materialParameters); 
            foreach (var mesh in meshes)
            {
                if (mesh.Id != null)
                {
                    // The highlight copy carries only the cloned Id, with NativeObject set to the
                    // material id; the original mesh goes into selectedObjectMeshes under its own
                    // Id.
                    var highlightMesh = new Mesh() { Id = mesh.Id.Clone() };
                    highlightMesh.Id.NativeObject = materialId;
                    meshesToHighlight.Add(new System.Collections.Generic.KeyValuePair<ID, Mesh>(highlightMesh.Id, highlightMesh));
                    selectedObjectMeshes.Add(new System.Collections.Generic.KeyValuePair<ID, Mesh>(mesh.Id, mesh));
                }
            }
        }

        public override void HighlightFacade()
        {
            RevitContextHandler.Raise(base.HighlightFacade, false);
        }

        public override void ChangeFacadeHighlightColorWrapper(object _meshes)
        {
            RevitContextHandler.Raise(_meshes, base.ChangeFacadeHighlightColorWrapper, false);
        }

        protected override void Button_ReloadAll_Click()
        {
            RevitContextHandler.Raise(base.Button_ReloadAll_Click, false);
        }

        protected override void Button_ClearSelection_Click()
        {
            RevitContextHandler.Raise(base.Button_ClearSelection_Click, false);
        }

        protected override void ClearResult(List<string> facadeNames)
        {
            // Each facade is handled in its own try block, so a missing or unreadable file is
            // logged and the loop moves on to the next name.
            foreach (var facadeName in facadeNames)
            {
                try
                {
                    // Meshes are read from the file named after the facade in _facadeDir; a facade
                    // named North is read from North.MSH there.
                    var meshes = SerializationHelper.ProtoBufHelper.DeSerialize<List<Mesh>>(Path.Combine(_facadeDir, $"{facadeName}.MSH"));
                    var rGroups = new List<BridaNex.Helper.GROUPS>() { BridaNex.Helper.GROUPS.FACADE, BridaNex.Helper.GROUPS.ACTIVE, BridaNex.Helper.GROUPS.INACTIVE };
                    var serviceDetails = new ServiceDetails
                    {
                        Meshes = meshes,
                        RenderingGroups = rGroups
                    };

                    if (meshes.HasElement())
                    {
                        // serviceDetails holds this same list, so the renamed meshes are what
                        // ClearResults receives.
                        meshes.ForEach(mesh =>
                        {
                            mesh.Name = facadeName;
                        });

                        var writeResults = WriteResultsFacadeBase.GetInstance(_uiBase.EntityBll, facadeBll, null, new DrasaVan.Notification.Events());
                        // serviceDetails is reused with only Calc_Type changing, so ClearResults
                        // runs once per supported calculation type with the same meshes and
                        // groups.
                        foreach (var calcType in facadeBll.SupportedFacadeCalcTypes)
                        {
                            serviceDetails.Calc_Type = calcType;
                            writeResults.ClearResults(serviceDetails);
                        }
                    }
                }
                catch (Exception ex)
                {
                    BridaNex.Helper.Logger.Log(ex);
                }
            }

        }
        protected override void UpdateMeshLength(object _facadeFullPath)
        {
            RevitContextHandler.Raise(_facadeFullPath, base.UpdateMeshLength, false);
        }



        /// <summary>
        /// The view is switched to 3D directly, before the base selection is passed to
        /// RevitContextHandler.Raise.
        /// </summary>
        protected override void SelectFacades()
        {
            _uiBase.EntityBll.Changeto3DView();
            RevitContextHandler.Raise(base.SelectFacades, false);
        }

        protected override System.Collections.Generic.List<string> GetGroupNames()
        {
            return new System.Collections.Generic.List<string>() { "Solid Faces" };
        }

        protected override void ChangeViewDisplayStyle()
        {
            // A failure to set Shading is turned into a message asking for a manual change to
            // Shaded, and is not rethrown.
            try
            {
                _uiBase.EntityBll.ChangeViewDisplayStyle("Shading");
            }
            catch
            {
                _uiBase.EntityBll.DisplayMessage("Please change the Display Style on the View Template manually to Shaded.");
            }
        }

        protected override void Button_AddRemove_Click()
        {
            RevitContextHandler.Raise(base.Button_AddRemove_Click, false);
        }

        protected override void Button_Unregister_Click()
        {
            // Unregister and rename pass true to Raise, unlike the other button handlers here,
            // which pass false.
            RevitContextHandler.Raise(base.Button_Unregister_Click, true);
        }

        protected override void Button_Rename_Click()
        {
            RevitContextHandler.Raise(base.Button_Rename_Click, true);
        }
    }
}
