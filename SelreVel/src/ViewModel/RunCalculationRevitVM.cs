/*
 * Specializes the shared run-calculation view model so that loading and clearing results go
 * through RevitUI's static handlers: each override raises a handler with its payload and the base
 * implementation as the callback. The constructor takes PD and GLARE off the list of calculation
 * types to clear, and the amenities-with-date menu is suppressed. Text notes and facade results
 * are cleared by local methods that also run as handler callbacks, building entity names or
 * reading stored meshes. RevitUI.Initialize must already have created the static handlers before
 * any of these overrides runs.
 */
using BridaNex;
using static BridaNex.Helper;
using SelreVel.UIBase;
using ZENVELOR.WriteResults;
using ZENVELOR.WPFControls;
using DrasaVan;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using ZENVELOR.CommonForms.ViewModel;
using SelreVel.Events;

namespace SelreVel.ViewModel
{
    public class RunCalculationRevitVM : RunCalculationVM
    {
        /// <summary>
        /// Supplies the facade calculation types and the business object that the facade result
        /// writer works with.
        /// </summary>
        private FacadeBll facadeBll;

        public RunCalculationRevitVM(ZENVELOR.UIBase.ZENVELORBase uiBase)
            : base(uiBase)
        {
            facadeBll = new FacadeBll();
            // Removing the two types means base clearing for this product skips PD and GLARE
            // results.
            calcTypesToClear.Remove(CalculationType.PD);
            calcTypesToClear.Remove(CalculationType.GLARE);
        }

        /// <summary>
        /// To avoid adding it
        /// </summary>
        /// <param name="toolsMenuItem"></param>
        protected override void AddLoadAmenitiesWithDateMenu(MenuItemVM toolsMenuItem)
        {
        }

        #region Load results

        /// <summary>
        /// The incoming argument is replaced with a new ServiceDetails tagged
        /// "PiggyBackConnection", and the base method receives that object through
        /// RevitContextHandlerSD.
        /// </summary>
        protected override void LoadMultipleResults(ServiceDetails sdWithConnForRevit)
        {
            sdWithConnForRevit = new ServiceDetails
            {
                Tag = "PiggyBackConnection"
            };
            RevitUI.RevitContextHandlerSD.Raise(sdWithConnForRevit, base.LoadMultipleResults, true);
        }

        /// <summary>
        /// Same replacement as LoadMultipleResults, here for the single-result base call.
        /// </summary>
        protected override void LoadSingleResult(ServiceDetails sdWithConnForRevit)
        {
            sdWithConnForRevit = new ServiceDetails
            {
                Tag = "PiggyBackConnection"
            };
            RevitUI.RevitContextHandlerSD.Raise(sdWithConnForRevit, base.LoadSingleResult, true);
        }

        #endregion Load results

        #region Clean results

        /// <summary>
        /// The group object is passed unchanged to the base method through the handler; the next
        /// two overrides do the same.
        /// </summary>
        protected override void ClearRoomsResults(object _group)
        {
            RevitUI.RevitContextHandler.Raise(_group, base.ClearRoomsResults, true);
        }

        protected override void ClearAmenitiesResults(object _group)
        {
            RevitUI.RevitContextHandler.Raise(_group, base.ClearAmenitiesResults, true);
        }

        protected override void ClearWindowsResults(object dummy)
        {
            RevitUI.RevitContextHandler.Raise(dummy, base.ClearWindowsResults, true);
        }

        /// <summary>
        /// Uses the Raise overload without a payload, since the callback needs no argument.
        /// </summary>
        protected override void ClearTexts()
        {
            RevitUI.RevitContextHandler.Raise(ClearTextsRevit, true);
        }

        /// <summary>
        /// Each room or amenity gives a name template with {0} and {1} placeholders, which are
        /// later filled with a calculation type and a group. Every supported text type gets a NoExt
        /// name, and BollDel and POLL_UK also get an Ext name; for example, 3 rooms and 4 supported
        /// types including both of those give 3×(4+2)=18 names.
        /// </summary>
        private void ClearTextsRevit()
        {
            var sd = new ServiceDetails
            {
                Rooms = uiBase.RoomBll.GetAll(),
                Amenities = uiBase.AmenityBll.GetAll(),
                RenderingGroups = new List<GROUPS>()
            };

            // Returns when there are no rooms and no amenities, so no delete call is made.
            if (sd.Rooms.HasNoElement() && sd.Amenities.HasNoElement())
            {
                return;
            }

            var bll = new TextBll();
            var textureImageNames = new List<string>();
            var deletionTextNoteNames = new List<string>();

            if (sd.Rooms.HasElement())
            {
                foreach (var r in sd.Rooms)
                {
                    textureImageNames.Add(uiBase.RoomBll.GetResultTextureImageName(r.UniqueId, "{0}", "{1}", "_Text"));
                }

                foreach (var calcType in bll.SupportedResultTextCalcTypes)
                {
                    foreach (var str in textureImageNames)
                    {
                        deletionTextNoteNames.Add(string.Format(str, calcType, GROUPS.NoExt));
                        if (calcType == CalculationType.BollDel || calcType == CalculationType.POLL_UK)
                            deletionTextNoteNames.Add(string.Format(str, calcType, GROUPS.Ext));
                    }
                }
            }

            if (sd.Amenities.HasElement())
            {
                foreach (var amenity in sd.Amenities)
                {
                    // Amenity templates are added to the same list that already holds the room
                    // templates, so the Daylight loop below also formats the room templates.
                    textureImageNames.Add(uiBase.RoomBll.GetResultTextureImageName(amenity.UniqueId, "{0}", "{1}", "_Text"));
                }
                var calcType = CalculationType.Daylight;
                foreach (var str in textureImageNames)
                {
                    deletionTextNoteNames.Add(string.Format(str, calcType, GROUPS.NoExt));
                    // The Ext name for amenities is added only when neighbour analysis is enabled.
                    if (ProjectDetails.Instance.NeighbourAnalysis)
                        deletionTextNoteNames.Add(string.Format(str, calcType, GROUPS.Ext));
                }
            }

            //Delete Text Notes from Model
            uiBase.EntityBll.DeleteEntitiesByNames(deletionTextNoteNames, true, "Text Notes");
        }

        protected override void ClearFacadeResults()
        {
            RevitUI.RevitContextHandler.Raise(ClearFacadeResultsRevit, true);
        }

        /// <summary>
        /// Clears facade results from every file in the Facades folder: each file is read as a
        /// protobuf list of meshes, the meshes are renamed to the file name without extension, and
        /// the writer clears every supported facade type for them. A missing or empty folder
        /// returns quietly.
        /// </summary>
        private void ClearFacadeResultsRevit()
        {
            try
            {
                // NoExt is always cleared; Ext and BefInter are added only under neighbour
                // analysis.
                var renderingGroups = new List<GROUPS> { GROUPS.NoExt };
                if (ProjectDetails.Instance.NeighbourAnalysis)
                {
                    renderingGroups.Add(GROUPS.Ext);
                    renderingGroups.Add(GROUPS.BefInter);
                }

                var facadesFolder = Path.Combine(uiBase.EntityBll.DocumentMeshFolder, "Facades");
                if (!Directory.Exists(facadesFolder))
                {
                    return;
                }

                var facadeFilePaths = Directory.GetFiles(facadesFolder);
                if (facadeFilePaths == null || facadeFilePaths.Length == 0)
                {
                    return;
                }

                foreach (var filepath in facadeFilePaths)
                {
                    var meshes = SerializationHelper.ProtoBufHelper.DeSerialize<List<Mesh>>(filepath);
                    var sd = new ServiceDetails
                    {
                        Meshes = meshes,
                        RenderingGroups = renderingGroups,
                    };
                    // Files that hold no meshes are skipped without creating a writer.
                    if (meshes.HasElement())
                    {
                        var facadeName = Path.GetFileNameWithoutExtension(filepath);
                        meshes.ForEach((mesh) => mesh.Name = facadeName);
                        var writeResultsFacade = WriteResultsFacadeBase.GetInstance(uiBase.EntityBll, facadeBll, null, new DrasaVan.Notification.Events());
                        foreach (var calcType in facadeBll.SupportedFacadeCalcTypes)
                        {
                            sd.Calc_Type = calcType;
                            writeResultsFacade.ClearResults(sd);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // One exception, such as a file that fails to deserialize, ends the loop and shows
                // one message, so later files are not cleared.
                MessageBox.Show("Error occurred when deleting facade Results: " + ex.Message);
            }
        }

        /// <summary>
        /// The calculation type object goes to the base method unchanged through the handler.
        /// </summary>
        protected override void ClearCalcTypeResults(object _calculationType)
        {
            RevitUI.RevitContextHandler.Raise(_calculationType, base.ClearCalcTypeResults, true);
        }

        #endregion Clean results

        #region Revit UI Methods

        /// <summary>
        /// Runs the base translation-point logic as a handler callback instead of calling it
        /// directly.
        /// </summary>
        public override void GetSetTranslationPoint()
        {
            RevitUI.RevitContextHandler.Raise(base.GetSetTranslationPoint, true);
        }

        #endregion Revit UI Methods
    }
}
