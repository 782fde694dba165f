/*
 * Lets the user pick buildings, floors, a result group and a result type, then freezes or thaws
 * drawing layers so that only the matching layers stay visible. In model space this is done
 * globally; in paper space it is done in the active viewport. Layer names are built by joining
 * uppercased building and floor names with suffixes from FloorFilterSettings, and every layer in
 * the layer table is then sorted into a thaw set or a freeze set inside one locked transaction.
 * Selections are stored in a list keyed by layout, or by layout plus viewport handle. Layout
 * switches and CVPORT changes save the outgoing selection and restore the incoming one, and
 * closing the form writes the list to filter.xml. The facade and solid tabs switch result layers
 * by calculation type, and the settings tab edits the configured layer lists for each category.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using BridaNex;
using static BridaNex.Helper;
using DrasaVan;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using SerializationHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace IxdaTia
{
    /// <summary>
    /// One instance serves the document that is active when it is constructed. It listens to
    /// application-wide layout and system-variable events until the form closes.
    /// </summary>
    public class FloorFilter : Form
    {

        

        /// <summary>
        /// Supplies the document settings folder, the model name, the building and floor parameter
        /// lists and message display. It also holds the sort lists that LoadNamesFromModel fills.
        /// </summary>
        private EntityBll entBll = new EntityBll(true);
        /// <summary>
        /// Used only for the building names of windows. The solid and facade objects supply the
        /// calculation types their tabs can show.
        /// </summary>
        private WindowBll winBll = new WindowBll();
        private SolidBll solidBll = new SolidBll();
        private FacadeBll facadeBll = new FacadeBll();
        /// <summary>
        /// Each of these maps a generated toggle button to its calculation type.
        /// AddCalcTypeRadioButtons fills them, and the handlers find the checked type with
        /// FirstOrDefault over them.
        /// </summary>
        private Dictionary<CalculationType, RadioButton> solidCalcTypeRadioButtons = new Dictionary<CalculationType, RadioButton>();
        private Dictionary<CalculationType, RadioButton> facadeCalcTypeRadioButtons = new Dictionary<CalculationType, RadioButton>();
        private Dictionary<CalculationType, RadioButton> contourCalcTypeRadioButtons = new Dictionary<CalculationType, RadioButton>();

        /// <summary>
        /// Characters that CheckInvalidName rejects in a name.
        /// </summary>
        public char[] InvalidLayerChars = new[] { '<', '>', '^', '"', ':', '?', '*', '|', ';', '=', ',' };
        /// <summary>
        /// filter.xml in the document settings folder, which holds the saved per-layout selections.
        /// </summary>
        private readonly string _xmlFile;
        /// <summary>
        /// One FloorFilterData per layout key. LayoutName is the only thing used to find an entry.
        /// </summary>
        private List<FloorFilterData> _filter;
        /// <summary>
        /// The key for the current selection: the layout name in model space, or "layout-handle"
        /// when a paper-space viewport is active. It stays null when the form opens in paper space
        /// with no viewport active.
        /// </summary>
        private string _currentLayout;
        // The drawing the form filters; layout and viewport events come from every open drawing.
        private readonly Document _document = Application.DocumentManager.MdiActiveDocument;
        /// <summary>
        /// The settings category whose lists the grids currently show. A value of -1 means the
        /// grids hold nothing that should be saved back.
        /// </summary>
        private int prevCategoryIndex = -1;
        /// <summary>
        /// The last contour result type that was applied. UpdateData stores it as the Results of
        /// the current layout entry.
        /// </summary>
        private CalculationType _currentCalcType;
        private bool populatingFilterData; //to supress control events when populating filter data. for performance
        /// <summary>
        /// While true, the list SelectedIndexChanged handlers return at once, so a Select All or
        /// Unselect All loop triggers a single thaw pass instead of one per item.
        /// </summary>
        public bool IsSelectAllClicked = false;

        /// <summary>
        /// The saved list must be loaded before any event can call UpdateData or
        /// PopulateDataAndApplyFilter, and the controls must exist before the key is computed from
        /// the editor state.
        /// </summary>
        public FloorFilter()
        {
            // Creating a folder that already exists does nothing, so the path is ready for the
            // later read and write of filter.xml.
            Directory.CreateDirectory(entBll.DocumentSettingsFolder);
            _xmlFile = Path.Combine(entBll.DocumentSettingsFolder, "filter.xml");

            LoadData();

            InitializeComponent();

            // These subscriptions reach the form for every open drawing. The handlers compare
            // against _document, and FormClosing removes both subscriptions.
            Autodesk.AutoCAD.DatabaseServices.LayoutManager.Current.LayoutSwitched += LayoutSwitched;

            Application.SystemVariableChanged += OnSystemVariableChanged;

            var db = Application.DocumentManager.MdiActiveDocument;
            Editor ed = db.Editor;


            // TileMode true means the model tab is current. Only a layout with an active viewport
            // gets a viewport-specific key, for example layout Layout1 with viewport handle 1F
            // gives "Layout1-1F".
            if (db.Database.TileMode)
            {
                _currentLayout =  Autodesk.AutoCAD.DatabaseServices.LayoutManager.Current.CurrentLayout;
            }
            else
            {
                if (IsLayoutVPActive())  _currentLayout = Autodesk.AutoCAD.DatabaseServices.LayoutManager.Current.CurrentLayout + "-" + ed.ActiveViewportId.Handle;
            }
          
            
        }

        /// <summary>
        /// Saves the selection under the old key, works out the key for the new layout, and
        /// restores whatever was saved for it.
        /// </summary>
        private   void LayoutSwitched(object sender, Autodesk.AutoCAD.DatabaseServices.LayoutEventArgs e)
        {
            var dbDoc = Application.DocumentManager.MdiActiveDocument;
            // Switches that happen in other open drawings are ignored.
            if (dbDoc != _document) return;
            Editor ed = dbDoc.Editor;
            Database db = dbDoc.Database;
            // This must run before _currentLayout changes, otherwise the selection would be filed
            // under the new layout's key.
            UpdateData();

            var currentViewportId = ed.ActiveViewportId;
            
            string newLayoutName = _currentLayout;

            // In paper space with no active viewport, newLayoutName keeps the old key, so the
            // equality test below returns without repopulating.
            if (db.TileMode)
            {
                newLayoutName = Autodesk.AutoCAD.DatabaseServices.LayoutManager.Current.CurrentLayout;
            }
            else if (IsLayoutVPActive())
            {
                newLayoutName = Autodesk.AutoCAD.DatabaseServices.LayoutManager.Current.CurrentLayout + "-" + ed.ActiveViewportId.Handle;
            }

            // Returning here keeps the current list selections when the key does not change, for
            // example when returning to the same viewport.
            if (newLayoutName == _currentLayout)
                return;

            _currentLayout = newLayoutName;

            PopulateDataAndApplyFilter();
        }

        /// <summary>
        /// Reacts when the user activates a different viewport on a layout. The selection is saved
        /// under the previous viewport's key, and the new viewport's saved selection is applied.
        /// </summary>
        private void OnSystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {


            // Only CVPORT changes in this form's own document, in paper space, with a model
            // viewport active, cause a rekey. Switching back to paper space itself (CVPORT 1)
            // changes nothing.
            if (e.Name == "CVPORT" && Application.DocumentManager.MdiActiveDocument == _document && !Application.DocumentManager.MdiActiveDocument.Database.TileMode && IsLayoutVPActive())
            {
                var dbDoc = Application.DocumentManager.MdiActiveDocument;
                Editor ed = dbDoc.Editor;
                UpdateData();

                var currentViewportId = ed.ActiveViewportId;

                // No comparison with the old key is made here, so reactivating the same viewport
                // reapplies its saved filter.
                _currentLayout = Autodesk.AutoCAD.DatabaseServices.LayoutManager.Current.CurrentLayout + "-" + ed.ActiveViewportId.Handle;

                PopulateDataAndApplyFilter();
            }
           
        }

        /// <summary>
        /// CVPORT is 1 when paper space itself is current and 2 or more when a model-space viewport
        /// on a layout is active.
        /// </summary>
        public bool IsLayoutVPActive()
        {
            // GetSystemVariable returns a boxed short for CVPORT, and unboxing requires the exact
            // Int16 type.
            if (((Int16)Application.GetSystemVariable("CVPORT")) < 2) return false;
            return true;
        }

        /// <summary>
        /// The order matters: the list items and the generated result buttons must exist before
        /// PopulateDataAndApplyFilter selects them from the saved entry.
        /// </summary>
        private void FloorFilter_Load(object sender, EventArgs e)
        {
            base.Text = "SELLARIO Floor Filter | " + entBll.ModelName;

            // The project settings of this drawing, as the plug-in's other forms load them on opening.
            ProjectDetails.Load();

            //if it is self test mode, set contour type to proposed
            if (ProjectDetails.Instance.SelfTest)
                rdBtn_ContourProposed.Checked = true;

            //load the all building and floor names from model
            LoadNamesFromModel();

            // LoadSettings sets checkBox_MultipleFloors, whose designer-wired handler fires only
            // when the value changes. For that reason the handler is also called explicitly
            // further down.
            LoadSettings();

            // Must follow LoadSettings so the label file, when readable, decides the Extra Room
            // Label checkbox.
            LoadLabelSettings();

            //for neighbour analysis it will by default be loss, for regular it will be proposed
            if (ProjectDetails.Instance.NeighbourAnalysis)
                radioBtn_FacadeLoss.Checked = true;
            else
                radioBtn_FacadeProposed.Checked = true;

            //load the calc type
            PopulateContourCalcTypes();
            // The contour and facade group radios above are set before these methods attach their
            // CheckedChanged handlers, so those defaults change no layers on opening.
            PopulateFacadeCalcTypes();
            PopulateSolidCalcTypes();

            //set the floor list mutiselect or not based on ui setting.
            checkBox_MultipleFloors_CheckedChanged(null, null);

            //now select the buildings, floors and calc type from the document saved settings
            PopulateDataAndApplyFilter();
        }

     

        /// <summary>
        /// Detaches every handler that the Populate methods attached, and the two application
        /// events, so no further event reaches the closed form. The current selection is then saved
        /// to disk.
        /// </summary>
        private void FloorFilter_FormClosing(object sender, FormClosingEventArgs e)
        {
            radioBtn_FacadeExisting.CheckedChanged -= new EventHandler(facadeCalcType_CheckedChanged);
            radioBtn_FacadeProposed.CheckedChanged -= new EventHandler(facadeCalcType_CheckedChanged);
            radioBtn_FacadeLoss.CheckedChanged -= new EventHandler(facadeCalcType_CheckedChanged);
            radioBtn_FacadeNone.CheckedChanged -= new EventHandler(facadeCalcType_CheckedChanged);
            // The facade group radios and the generated buttons are detached separately because
            // they were attached separately in PopulateFacadeCalcTypes.
            foreach (var calcType in facadeCalcTypeRadioButtons)
            {
                calcType.Value.CheckedChanged -= new EventHandler(facadeCalcType_CheckedChanged);
            }


            checkBox_WindowSolid.CheckedChanged -= new EventHandler(solidCalcType_CheckedChanged);
            checkBox_RoomSolid.CheckedChanged-= new EventHandler(solidCalcType_CheckedChanged);
            foreach (var calcType in solidCalcTypeRadioButtons)
            {
                calcType.Value.CheckedChanged -= new EventHandler(solidCalcType_CheckedChanged);
            }

            foreach (var calcType in contourCalcTypeRadioButtons)
            {
                calcType.Value.CheckedChanged -= new EventHandler(contourCalcType_CheckedChanged);
            }

            rdBtn_ContourExisting.CheckedChanged -= new EventHandler(contourCalcType_CheckedChanged);
            rdBtn_ContourProposed.CheckedChanged -= new EventHandler(contourCalcType_CheckedChanged);
            rdBtn_ContourBoth.CheckedChanged -= new EventHandler(contourCalcType_CheckedChanged);

            // Application events are static, so without this the closed form would stay referenced
            // and keep receiving events.
            Autodesk.AutoCAD.DatabaseServices.LayoutManager.Current.LayoutSwitched -= LayoutSwitched;
            Application.SystemVariableChanged -= OnSystemVariableChanged;



            // UpdateData folds the on-screen selection into _filter first, so the file written by
            // SaveSettings includes the layout being viewed.
            UpdateData();
            SaveSettings();
        }

        /// <summary>
        /// Fills BuildingList and FloorList. Any failure is reported through the entity object and
        /// leaves the lists with whatever was added before the error.
        /// </summary>
        private void LoadNamesFromModel()
        {
            try
            {
                //get the names from SELLARIO model. x xreferenced models provides the names with file name
                entBll.BuildingIdsSortRef = entBll.GetParameterList(ParameterMapName.BuildingName);

                //floor names remain unique
                entBll.FloorIdsSortRef = entBll.GetParameterList(ParameterMapName.FloorName);


                //from x ref files
                HashSet<string> allBuildingNames = new HashSet<string>(entBll.BuildingIdsSortRef, StringComparer.OrdinalIgnoreCase);
                // Windows can carry building names that the parameter list lacks. These are merged
                // into a case-insensitive set, so "B1" and "b1" appear once, as whichever was
                // inserted first.
                var windowBuildingNames = winBll.GetAll()
              .Select(w => w.BuildingName)
             .Distinct()
             .ToList();

                // Count() is used on a List here, which simply returns its count.
                if (windowBuildingNames != null && windowBuildingNames.Count() > 0)
                {
                    windowBuildingNames.ForEach(n => allBuildingNames.Add(n));
                }


                // Floor names are added straight from the sort list without de-duplication.
                // Building names come from the merged set.
                allBuildingNames.ToList().ForEach(id => BuildingList.Items.Add(id));
                entBll.FloorIdsSortRef.ForEach(id => FloorList.Items.Add(id));


            }
            catch (Exception e)
            {
                entBll.DisplayMessage("Cannot load building/floor names.\n" + e.Message + "\n");
            }



        }

        private void button_SelectAll_Click(object sender, EventArgs e)
        {
            // The flag makes BuildingList_SelectedIndexChanged return on every SetSelected call,
            // and the single call after the loop applies the filter once.
            IsSelectAllClicked = true;

            for (int index = 0; index < BuildingList.Items.Count; index++)
            {
                BuildingList.SetSelected(index, true);
            }
            IsSelectAllClicked = false;
            // A null sender passes the radio-button check in contourCalcType_CheckedChanged, so
            // the thaw runs.
            BuildingList_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// This mirrors Select All. After the loop no building is selected, so
        /// ThawSelectedContourType returns before changing any layer.
        /// </summary>
        private void button_UnselectAll_Click(object sender, EventArgs e)
        {
            IsSelectAllClicked = true;

            for (int index = 0; index < BuildingList.Items.Count; index++)
            {
                BuildingList.SetSelected(index, false);
            }
            IsSelectAllClicked = false;
            BuildingList_SelectedIndexChanged(null, null);
        }

       
        /// <summary>
        /// Builds the contour result buttons and attaches contourCalcType_CheckedChanged both to
        /// them and to the three group radios.
        /// </summary>
        private void PopulateContourCalcTypes()
        {
            // This fixed set is the only contour result list. A HashSet feeds
            // AddCalcTypeRadioButtons, whose Dictionary.Add throws on a duplicate type.
            var supportedCalcTypes = new HashSet<CalculationType>
            {
                CalculationType.LitAREA,
                CalculationType.NSLitAREA,
                CalculationType.DLAREA,
                CalculationType.DIAREA,
                CalculationType.SDAAREA,
                CalculationType.ASEAREA,
                CalculationType.UDIAREA,
                CalculationType.VIEWAREA,
                CalculationType.SGAAREA,
                CalculationType.ROOM,
                CalculationType.AMENITY
            };
            AddCalcTypeRadioButtons(groupBox_ContourCalcTypes, supportedCalcTypes.ToList(), contourCalcTypeRadioButtons);

            foreach (var calcType in contourCalcTypeRadioButtons)
            {
                calcType.Value.CheckedChanged += new EventHandler(contourCalcType_CheckedChanged);
            }

            // The Existing, Proposed and Both radios share the handler, so changing the group
            // reapplies the current result type.
            rdBtn_ContourExisting.CheckedChanged += new EventHandler(contourCalcType_CheckedChanged);
            rdBtn_ContourProposed.CheckedChanged += new EventHandler(contourCalcType_CheckedChanged);
            rdBtn_ContourBoth.CheckedChanged += new EventHandler(contourCalcType_CheckedChanged);
        }

        /// <summary>
        /// Builds the full list of layer-name fragments to keep visible for the selected buildings,
        /// floors, group and result type. Every other layer except the current one is then frozen
        /// in the active space.
        /// </summary>
        private void ThawSelectedContourType(CalculationType contourCalcType)
        {
            //lock document
            var docMdi = Application.DocumentManager.MdiActiveDocument;
            Database db = docMdi.Database;
            Editor ed = docMdi.Editor;

            // With no floor or no building selected, nothing changes; this is the path taken while
            // lists are being cleared.
            if (FloorList.SelectedItem == null || BuildingList.SelectedItem == null) return;
            //or closing
            if (!db.TileMode && !IsLayoutVPActive()) return;

            try
            {

                ObjectId acLyrTblId;
                List<string> layerNamesToThaw = new List<string>();

                // The configured Contours names for model space or paper space, depending on
                // TileMode.
                var layerNamesToFreeze = FloorFilterSettings.GetLayerNamesForCategory("Contours", db.TileMode);
                // Names without a leading underscore are thawed as they are, whatever buildings
                // and floors are selected.
                var permanentLayerNames = layerNamesToFreeze.Where(n => !n.StartsWith("_")).ToList();
                // Names with a leading underscore are suffixes joined to each building and floor.
                // For AMENITY only the suffixes containing "_AMENITY" are kept; for other types
                // those suffixes are dropped.
                var filterLayerNames= layerNamesToFreeze.Where(n => n.StartsWith("_")).ToList();
                 layerNamesToThaw.AddRange(permanentLayerNames); //always add permanent layers;
             
                //but remove the one not aplicable
                if (contourCalcType == CalculationType.AMENITY)
                    filterLayerNames.RemoveAll(l => !l.Contains("_AMENITY"));
                else
                    filterLayerNames.RemoveAll(l => l.Contains("_AMENITY"));


                // In the old section style, each selected floor also keeps a prefix-floor layer,
                // for example prefix SECTION and floor Ground gives "SECTION_GROUND_".
                if (FloorFilterSettings.Instance.IsSectionStyleOld)
                    foreach (string f in FloorList.SelectedItems)
                        layerNamesToThaw.Add(FloorFilterSettings.Instance.SectionLayerPrefix.ToUpper() + "_" + f.ToUpper() + "_");
                

         
                // Every selected building is paired with every selected floor, so 2 buildings and
                // 3 floors give 6 filter ids.
                foreach (string b in BuildingList.SelectedItems)
                {

                    foreach (string f in FloorList.SelectedItems)
                    {
                        // For example, building "b1" and floor "Ground" give "B1_GROUND"; with a
                        // configured suffix "_Wall" this becomes "B1_GROUND_Wall", which is
                        // uppercased before matching.
                        var filterId = b.ToUpper() + "_" + f.ToUpper();
                        foreach (var l in filterLayerNames)
                            layerNamesToThaw.Add(filterId + l);

                        // Amenity results have their own layer set and skip the room label and
                        // room contour layers below.
                        if (contourCalcType == CalculationType.AMENITY)
                            layerNamesToThaw.AddRange(GetAmenityLayersToThaw(filterId));
                        else
                        {


                            //add rooom label
                            if (layerNamesToFreeze.Contains("_ROOM_LABEL",StringComparer.OrdinalIgnoreCase) && !checkBox_HideResultLabels.Checked)
                            {
                                //if "Aligned to View" make sure the room label is not in the thaw list so that it remains frozen when all spaces are thawed in  Layer dialog
                                if (checkBox_RoomLabelAlignedToView.Checked) layerNamesToThaw.Remove(filterId + "_ROOM_LABEL");
                                //add the result Room Label, it remains frozen by default
                                layerNamesToThaw.Add(string.Format("{0}_{1}_ROOM_LABEL", filterId, contourCalcType));
                            }


                            //only for room do suffix thawinbg applies
                            //suffix
                            string contourAreaNameEnding = string.Empty;
                            string hatchNameEnding = string.Empty;


                            // This picks the layer-name endings for each result type. A non-empty
                            // hatch ending adds a loss/gain layer in GetRoomLayersToThaw. Only
                            // LitAREA and NSLitAREA set one.
                            switch (contourCalcType)
                            {
                                case CalculationType.LitAREA:
                                    contourAreaNameEnding = CalculationType.LitAREA.ToString();
                                    hatchNameEnding = CalculationType.LitAREA.ToString();
                                    break;
                                case CalculationType.NSLitAREA:
                                    // NSLitAREA layers use endings that differ from the enum name:
                                    // NOSKYLINE for contours and NOSKYAREA for hatches.
                                    contourAreaNameEnding = "NOSKYLINE";
                                    hatchNameEnding = "NOSKYAREA";
                                    break;
                                case CalculationType.VIEWAREA:
                                    contourAreaNameEnding = CalculationType.VIEWAREA.ToString();                         
                                    break;
                                case CalculationType.DLAREA:
                                    // DLAREA contour layers end in DFAREA, not the enum name.
                                    contourAreaNameEnding = "DFAREA";
                                    break;
                                case CalculationType.DIAREA:
                                    contourAreaNameEnding = CalculationType.DIAREA.ToString();
                                    break;
                                case CalculationType.SDAAREA:
                                    contourAreaNameEnding = CalculationType.SDAAREA.ToString();
                                    break;
                                case CalculationType.ASEAREA:
                                    contourAreaNameEnding = CalculationType.ASEAREA.ToString();
                                    break;
                                case CalculationType.UDIAREA:
                                    contourAreaNameEnding = CalculationType.UDIAREA.ToString();
                                    break;
                                case CalculationType.SGAAREA:
                                    contourAreaNameEnding = CalculationType.SGAAREA.ToString();
                                    break;
                                // Undress leaves the ending empty, so the check below adds no
                                // result layers and only the configured layers for each building
                                // and floor stay visible.
                                case CalculationType.Undress:
                                    break;
                                default:
                                    // Types without their own case, such as ROOM, get their name
                                    // plus AREA, for example "ROOMAREA".
                                    contourAreaNameEnding = $"{contourCalcType}AREA";
                                    break;
                            }

                            
                            // Adds the existing, proposed or loss/gain layers for this building
                            // and floor, depending on the group radios.
                            if (contourAreaNameEnding != string.Empty)
                            {  //based on which radio button clicked, thaw the corresponding layer name 
                                layerNamesToThaw.AddRange(GetRoomLayersToThaw(contourCalcType, filterId, contourAreaNameEnding, hatchNameEnding));
                            }
                    }





                    }
                }

                //if checked, the layer names must start with the names to thaw instead of just containing them
                var matchFullName = checkBox_MatchFullName.Checked;
                // Layer names are uppercased in the loop below, so uppercasing both sides makes
                // the comparison case-insensitive.
                layerNamesToThaw = layerNamesToThaw.ConvertAll(l => l.ToUpper());

                // The document is locked for the whole write, and all freeze and thaw changes are
                // committed together in one transaction.
                using (DocumentLock acLckDoc = docMdi.LockDocument())
                {
                    using (Transaction acTrans = db.TransactionManager.StartTransaction())
                    {
                        // Get the identifier of the setting we're going to change
                        acLyrTblId = db.LayerTableId;

                        LayerTable acLyrTbl;
                        acLyrTbl = acLyrTblId.GetObject(OpenMode.ForWrite) as LayerTable;

                        ObjectIdCollection thawColl = new ObjectIdCollection();
                        ObjectIdCollection freezeColl = new ObjectIdCollection();

                        // Every layer ends up in exactly one of the two sets, except layer 0 when
                        // it is thawed and the current layer. Anything that matches no fragment is
                        // frozen.
                        foreach (ObjectId idLayer in acLyrTbl)
                        {
                            LayerTableRecord acLyrTblRec;
                            acLyrTblRec = acTrans.GetObject(idLayer, OpenMode.ForWrite) as LayerTableRecord;

                            //0 is default, make it current when it is not frozen
                            if (acLyrTblRec.Name.Equals("0") && !acLyrTblRec.IsFrozen)
                            {
                                // A thawed layer 0 is made current and kept out of both sets, so
                                // the current layer is never among those being frozen.
                                db.Clayer = acLyrTbl["0"];
                                continue;
                            }

                            //always keep current layer on
                            if (db.Clayer == idLayer) continue;

                            var acLyrTblRecName = acLyrTblRec.Name.ToUpper();
                            // With Match Full Names, a layer must start with a fragment; otherwise
                            // containing it is enough. For example, "12 HIGH STREET_GROUND_WALL"
                            // contains "2 HIGH STREET_GROUND_WALL" but does not start with it.
                            var condition = matchFullName ? new Func<string, bool>(acLyrTblRecName.StartsWith) : new Func<string, bool>(acLyrTblRecName.Contains);

                            //freeze whatever not needed
                            if (layerNamesToThaw.Any(condition))
                                thawColl.Add(idLayer);
                            else
                               freezeColl.Add(idLayer);
                         }

                        // Thawing is done before freezing. Both go through ThawlayersById, which
                        // acts globally in model space and on the active viewport in paper space.
                        ThawlayersById(thawColl, false, db.TileMode, acTrans);
                        ThawlayersById(freezeColl, true, db.TileMode, acTrans);//freeze


                        // Commit the changes and dispose of the transaction
                        acTrans.Commit();
                    }
                }

            }
            catch (System.Exception ex)
            {
                // Errors are only echoed to the command line, and the transaction is then disposed
                // without a commit.
                ed.WriteMessage("Error occurred " + ex.Message);
            }
            finally
            {
                // Runs after the try whether it succeeded or not; the early returns above skip the
                // redraw.
                Application.UpdateScreen();
                ed.Regen();

            }
        }

        /// <summary>
        /// These results exist only for the proposed scheme. DLAREA counts as proposed-only just
        /// under the BRADENO and Leicester regulations.
        /// </summary>
        private bool CalcTypeIsProposedOnly(CalculationType calcType)
        {
            var regulation = ProjectDetails.Instance.ClimateDaylighting.Regulation;

            // DLAREA depends on the project regulation, while the other listed types are always
            // proposed-only. WVIEWAREA is listed even though no contour button is generated for
            // it.
            if (calcType == CalculationType.DLAREA && ( regulation== Regulations.BRADENO  ||  regulation== Regulations.Leicester))
                return true;
            else if (calcType == CalculationType.SGAAREA || calcType == CalculationType.UDIAREA || calcType == CalculationType.DIAREA || calcType == CalculationType.ASEAREA || calcType == CalculationType.SDAAREA
               || calcType == CalculationType.VIEWAREA || calcType == CalculationType.WVIEWAREA)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns fragments of the form id + group + ending with no separator between group and
        /// ending, for example "B1_GROUND" + "_EXISTING" + "DFAREA".
        /// </summary>
        private List<string> GetRoomLayersToThaw(CalculationType calcType, string floorFilterId, string contourAreaSuffix, string hatchAreaSuffix)
        {
            List<string> layerNamesToThaw = new List<string>();

            //based on which radio button clicked, thaw the corresponding layer name            
            if (rdBtn_ContourExisting.Checked)
            {
                // The Existing radio always shows only the existing layer, even for proposed-only
                // types.
                layerNamesToThaw.Add(floorFilterId + "_EXISTING" + contourAreaSuffix);                
            }
            else if (rdBtn_ContourBoth.Checked && !CalcTypeIsProposedOnly(calcType))
            {
                //if taken as image...it will be single layer(hatched area with image texture; a type without one shows both groups)
                if (!checkBox_ImageTextureResults.Checked || string.IsNullOrWhiteSpace(hatchAreaSuffix))
                { 
                    //thaw existing and proposed contour/hatch line layer seperatelu
                    layerNamesToThaw.Add(floorFilterId + "_EXISTING" + contourAreaSuffix);
                    // Example for LitAREA with Both checked and image textures off: the existing,
                    // proposed and loss/gain layers are all thawed. With image textures on, only
                    // the loss/gain layer is thawed.
                    layerNamesToThaw.Add(floorFilterId + "_PROPOSED" + contourAreaSuffix);
                }

                // Types without a hatch ending have no loss/gain layer. For them, Both shows
                // existing and proposed even when image textures are on.
                if (!string.IsNullOrWhiteSpace(hatchAreaSuffix))
                    layerNamesToThaw.Add(floorFilterId + "_LOSSGAIN" + hatchAreaSuffix);
            }
            else
            {
                // This is reached for Proposed, and for Both when the type exists only in the
                // proposed scheme.
                layerNamesToThaw.Add(floorFilterId + "_PROPOSED" + contourAreaSuffix);

                // In self-test mode the loss/gain layer is added beside the proposed layer, but
                // only for contour results (image textures off) of types with a hatch ending.
                if (!checkBox_ImageTextureResults.Checked && !string.IsNullOrWhiteSpace(hatchAreaSuffix))
                {
                    //Always Thaw Loss Gain layer when self test is checked
                    if (ProjectDetails.Instance.SelfTest)
                        layerNamesToThaw.Add(floorFilterId + "_LOSSGAIN" + hatchAreaSuffix);
                }
            }
            return layerNamesToThaw;
        }

        /// <summary>
        /// Amenity layers use fixed LITAREA endings for every group, following the same rules as
        /// the room layers with LitAREA.
        /// </summary>
        private List<string> GetAmenityLayersToThaw(string floorFilterId)
        {
            var layerNamesToThaw = new List<string>();

       
            // With image textures on, Both shows only the loss/gain amenity layer.
            if (rdBtn_ContourBoth.Checked)
            {
                if(!checkBox_ImageTextureResults.Checked)
                { 
                    layerNamesToThaw.Add(floorFilterId + "_AMENITY_EXISTINGLITAREA");
                    layerNamesToThaw.Add(floorFilterId + "_AMENITY_PROPOSEDLITAREA");
                }
                layerNamesToThaw.Add(floorFilterId + "_AMENITY_LOSSGAINLITAREA");
            }
            else if (rdBtn_ContourExisting.Checked)
                layerNamesToThaw.Add(floorFilterId + "_AMENITY_EXISTINGLITAREA");
            else
                layerNamesToThaw.Add(floorFilterId+ "_AMENITY_PROPOSEDLITAREA");

            return layerNamesToThaw;
        }


        /// <summary>
        /// Single-item selection changes reapply the contour filter. Bulk changes are applied once
        /// by the Select All and Unselect All buttons.
        /// </summary>
        private void BuildingList_SelectedIndexChanged(object sender, EventArgs e)
        {
            //run only once for all buildings and floors selected. this is to suppress click events
            if (IsSelectAllClicked) return;
            

            contourCalcType_CheckedChanged(sender, e);

        }

        private void FloorList_SelectedIndexChanged(object sender, EventArgs e)
        {
            //run only once for all buildings and floors selected. this is to suppress click events
            if (IsSelectAllClicked) return;
            
            contourCalcType_CheckedChanged(sender, e);

        }

        /// <summary>
        /// Shared by the generated contour buttons, the group radios, both lists and
        /// PopulateDataAndApplyFilter. It determines the checked result type and rebuilds the
        /// contour layer visibility.
        /// </summary>
        private void contourCalcType_CheckedChanged(object sender, System.EventArgs e)
        {
            if (populatingFilterData) return;

            //to work around click and twic events for radio button control
            RadioButton btn = sender as RadioButton;
            // Switching radios raises CheckedChanged twice, once for the button losing the check
            // and once for the one gaining it; only the checked one continues. A null or non-radio
            // sender always continues.
            if (btn != null && !btn.Checked) return;

            // When no generated button is checked, FirstOrDefault yields a default pair whose key
            // is the enum's zero value.
            var contourCalcType = contourCalcTypeRadioButtons.FirstOrDefault(kvp => kvp.Value.Checked).Key;
            //if none then thaw undress contours only
            if (contourCalcType == CalculationType.None) contourCalcType = CalculationType.Undress;

            // Stored before thawing so UpdateData saves the type that was applied.
            _currentCalcType = contourCalcType;
            ThawSelectedContourType(contourCalcType);
        }

        /// <summary>
        /// Used by the 3D view buttons. The given names are matched against every layer, with no
        /// building or floor prefix, and every non-matching layer except the current one is frozen.
        /// </summary>
        private void ThawSelectedLayers(List<string> layerNamesToThaw, bool matchFullName = false)
        {
            //lock document
            var docMdi = Application.DocumentManager.MdiActiveDocument;
            Database db = docMdi.Database;
            Editor ed = docMdi.Editor;

            //or closing
            if (!db.TileMode && !IsLayoutVPActive()) return;

            try
            {
                //var of the entried passed as parameter in upper case
                layerNamesToThaw = layerNamesToThaw.ConvertAll(l => l.ToUpper());

                ObjectId acLyrTblId;

                using (DocumentLock acLckDoc = docMdi.LockDocument())
                {
                    using (Transaction acTrans = db.TransactionManager.StartTransaction())
                    {
                        // Get the identifier of the setting we're going to change
                        acLyrTblId = db.LayerTableId;

                        LayerTable acLyrTbl;
                        acLyrTbl = acLyrTblId.GetObject(OpenMode.ForRead) as LayerTable;

                        ObjectIdCollection thawColl = new ObjectIdCollection();
                        ObjectIdCollection freezeColl = new ObjectIdCollection();

                        foreach (ObjectId idLayer in acLyrTbl)
                        {
                            LayerTableRecord acLyrTblRec;
                            acLyrTblRec = acTrans.GetObject(idLayer, OpenMode.ForRead) as LayerTableRecord;

                            //0 is default, make it current when it is not frozen
                            if (acLyrTblRec.Name.Equals("0") && !acLyrTblRec.IsFrozen)
                            {
                                db.Clayer = acLyrTbl["0"];
                                continue;
                            }

                            //always keep current layer on
                            if (db.Clayer == idLayer) continue;



                            var acLyrTblRecName = acLyrTblRec.Name.ToUpper();
                            // With matchFullName, a layer must equal a name exactly; without it,
                            // containing the name is enough. The 3D buttons use the default,
                            // containment.
                            if (matchFullName)
                            {
                                if (layerNamesToThaw.Any(acLyrTblRecName.Equals))
                                    thawColl.Add(idLayer);
                                else
                                    freezeColl.Add(idLayer);
                            }
                            else
                            {
                                //freeze whatever not needed
                                if (layerNamesToThaw.Any(acLyrTblRecName.Contains))
                                    thawColl.Add(idLayer);
                                else
                                    freezeColl.Add(idLayer);
                            }
                        }

                        ThawlayersById(thawColl, false, db.TileMode, acTrans);
                        ThawlayersById(freezeColl, true, db.TileMode, acTrans);//freeze


                        // Commit the changes and dispose of the transaction
                        acTrans.Commit();
                    }
                }



            }
            catch (System.Exception ex)
            {
                ed.WriteMessage("Error occurred " + ex.Message);
            }
            finally
            {
                Application.UpdateScreen();
                ed.Regen();

            }



        }

      





        /// <summary>
        /// Thaws everything in the current space: globally in model space, or every layer in the
        /// active viewport on a layout. It needs no building or floor selection.
        /// </summary>
        private void button_VPThawAll_Click(object sender, EventArgs e)
        {
            //lock document
            var docMdi = Application.DocumentManager.MdiActiveDocument;
            Database db = docMdi.Database;
            Editor ed = docMdi.Editor;


            try
            {
                var currentLayout = Autodesk.AutoCAD.DatabaseServices.LayoutManager.Current.CurrentLayout;

                ObjectId acLyrTblId;

                using (DocumentLock acLckDoc = docMdi.LockDocument())
                {
                    using (Transaction acTrans = db.TransactionManager.StartTransaction())
                    {
                        // Get the identifier of the setting we're going to change
                        acLyrTblId = db.LayerTableId;

                        LayerTable acLyrTbl;
                        acLyrTbl = acLyrTblId.GetObject(OpenMode.ForRead) as LayerTable;

                        // The current layer is skipped, so it keeps whatever frozen state it
                        // already has.
                        if (db.TileMode)
                        {
                            foreach (ObjectId idLayer in acLyrTbl)
                            {
                                LayerTableRecord acLyrTblRec;
                                acLyrTblRec = acTrans.GetObject(idLayer,
                                                                OpenMode.ForWrite) as LayerTableRecord;

                                //skip the current layer
                                if (db.Clayer != idLayer)
                                    acLyrTblRec.IsFrozen = false;
                            }
                        }
                        else if (!IsLayoutVPActive())
                        {
                            // In paper space with no active viewport there is nothing to act on.
                            // The empty transaction is still committed.
                            MessageBox.Show("No Viewport current.");
                        }
                        else
                        {
                            // CurrentViewportObjectId is the viewport entity active on the layout;
                            // ThawAllLayersInViewport clears all its viewport freezes at once.
                            var currentViewportId = ed.CurrentViewportObjectId;

                            var vpObj = acTrans.GetObject(currentViewportId,
                                                                 OpenMode.ForWrite) as Viewport;
                            vpObj.ThawAllLayersInViewport();
                        }
                        // Commit the changes and dispose of the transaction
                        acTrans.Commit();
                    }
                }



            }
            catch (System.Exception ex)
            {
                ed.WriteMessage("Error occurred " + ex.Message);
            }
            finally
            {
                Application.UpdateScreen();
                ed.Regen();
            }

        }

        /// <summary>
        /// Shows the configured Existing layers for the current space, using containment matching.
        /// </summary>
        private void button_3DViewExisting_Click(object sender, EventArgs e)
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            List<string> layerNamesToThaw = FloorFilterSettings.GetLayerNamesForCategory("Existing", db.TileMode);          
            ThawSelectedLayers(layerNamesToThaw);
        }

        private void button_3DViewProposed_Click(object sender, EventArgs e)
        {
           
            var db = Application.DocumentManager.MdiActiveDocument.Database;

            List<string> layerNamesToThaw = FloorFilterSettings.GetLayerNamesForCategory("Proposed", db.TileMode);         
            ThawSelectedLayers(layerNamesToThaw);

        }

        private void button_3DViewWindowMap_Click(object sender, EventArgs e)
        {
              var db = Application.DocumentManager.MdiActiveDocument.Database;
            List<string> layerNamesToThaw = FloorFilterSettings.GetLayerNamesForCategory("WindowMap", db.TileMode);
            ThawSelectedLayers(layerNamesToThaw);
        }

        /// <summary>
        /// Layers that are solid results of other types are frozen and the layers of the chosen
        /// type are thawed. Layers named in neither list keep their state.
        /// </summary>
        private void ThawSelectedSolids(CalculationType calcType, bool roomSolid, bool windowSolid)
        {
            List<string> layerNamesToThaw = new List<string>();
            List<string> layerNamesToFreeze = new List<string>();
            // This is the enum member's name, for example ADF; room solid layers add "_HZ" to it.
            string selectedCalcTypeString = ((CalculationType)Enum.Parse(typeof(CalculationType), calcType.ToString())).ToString();

            //Get Room and window results names to hide
            solidBll.SupportedWinSolidCalcTypes.ForEach(ct => layerNamesToFreeze.Add(ct.ToString().ToUpper()));
            // Every supported room solid type contributes an "_HZ" name and every window solid
            // type its plain name, so choosing one type hides all the others.
            solidBll.SupportedRoomSolidCalcTypes.ForEach(ct => layerNamesToFreeze.Add(ct.ToString().ToUpper() + "_HZ"));
            // Amenity solids are hidden unless AMENITY itself is chosen.
            layerNamesToFreeze.Add("AMENITY");

            //If roomSolid is checked AND selected Calc type is supported for room solid, then thaw the corrosponding layer name
            if (roomSolid && solidBll.SupportedRoomSolidCalcTypes.Contains(calcType))
            {
                // selectedSolidName in this scenario will be ADF, BINIMP etc, which is ADF_HZ and BINIMP_HZ in CAD for thawing
                layerNamesToThaw.Add(selectedCalcTypeString + "_HZ");
                // The freeze list is uppercase while this string uses the enum's own casing. If
                // Remove finds no match, the thaw list still takes precedence because
                // ThawSelectedItems checks it first.
                layerNamesToFreeze.Remove(selectedCalcTypeString + "_HZ");
            }


            //If windowSolid is checked AND selected Calc type is supported for window solid, then thaw the corrosponding layer name
            if (windowSolid && solidBll.SupportedWinSolidCalcTypes.Contains(calcType))
            {
                layerNamesToThaw.Add(selectedCalcTypeString);
                layerNamesToFreeze.Remove(selectedCalcTypeString);
            }

            // AMENITY is thawed whatever the Room and Window checkboxes say.
            if (calcType == CalculationType.AMENITY)
            {
                layerNamesToThaw.Add(selectedCalcTypeString);
                layerNamesToFreeze.Remove(selectedCalcTypeString);
            }

            // Exact name matching, so "ADF" does not also catch "ADF_HZ".
            ThawSelectedItems(layerNamesToThaw, layerNamesToFreeze, true);

        }

        /// <summary>
        /// Facade layers are named TYPE_GROUP_FACADE. Every supported type is frozen in all three
        /// groups except the single chosen type and group.
        /// </summary>
        private void ThawSelectedFacade(CalculationType calcType, GROUPS group)
        {
            List<string> layerNamesToThaw = new List<string>();
            List<string> layerNamesToFreeze = new List<string>();

            //Get All the Results
            facadeBll.SupportedFacadeCalcTypes.ForEach(ct =>
            {
                // The uppercase type name keeps the fragments aligned with the uppercased layer
                // names in ThawSelectedItems.
                var calcTypeName=ct.ToString().ToUpper();
                layerNamesToFreeze.Add(calcTypeName+ "_EXISTING_FACADE");
                layerNamesToFreeze.Add(calcTypeName + "_PROPOSED_FACADE");
                layerNamesToFreeze.Add(calcTypeName + "_LOSS_FACADE");
            });

            //if not none
            if (group != GROUPS.NONE && calcType != CalculationType.Undress)
            {
                // For example, a DF type with the Proposed group gives "DF_PROPOSED_FACADE". Group
                // NONE or type Undress thaws nothing and hides all facade results.
                string groupName = group == GROUPS.LOSS ? "LOSS" : group.ToString();
                layerNamesToThaw.Add(string.Format("{0}_{1}_FACADE", calcType, groupName).ToUpper());
                layerNamesToFreeze.Remove(string.Format("{0}_{1}_FACADE", calcType, groupName).ToUpper());
            }

           

            // Containment matching, so layers whose names merely include the facade name, such as
            // prefixed xref layers, are also affected.
            ThawSelectedItems(layerNamesToThaw, layerNamesToFreeze, false);
        }

        /// <summary>
        /// Sorts layers into thaw or freeze using two explicit lists. Unlike ThawSelectedLayers, a
        /// layer that matches neither list is left untouched.
        /// </summary>
        private void ThawSelectedItems(List<string> layerNamesToThaw, List<string> layerNamesToFreeze, bool matchFullName)
        {

            //lock document
            var docMdi = Application.DocumentManager.MdiActiveDocument;
            Database db = docMdi.Database;
            Editor ed = docMdi.Editor;

            //or closing
            if (!db.TileMode && !IsLayoutVPActive()) return;

            try
            {
                //var of the entried passed as parameter in upper case
                layerNamesToThaw = layerNamesToThaw.ConvertAll(l => l.ToUpper());

                ObjectId acLyrTblId;

                using (DocumentLock acLckDoc = docMdi.LockDocument())
                {
                    using (Transaction acTrans = db.TransactionManager.StartTransaction())
                    {
                        // Get the identifier of the setting we're going to change
                        acLyrTblId = db.LayerTableId;

                        LayerTable acLyrTbl;
                        acLyrTbl = acLyrTblId.GetObject(OpenMode.ForRead) as LayerTable;

                        ObjectIdCollection thawColl = new ObjectIdCollection();
                        ObjectIdCollection freezeColl = new ObjectIdCollection();

                        foreach (ObjectId idLayer in acLyrTbl)
                        {
                            LayerTableRecord acLyrTblRec;
                            acLyrTblRec = acTrans.GetObject(idLayer, OpenMode.ForRead) as LayerTableRecord;

                            //0 is default, make it current when it is not frozen
                            if (acLyrTblRec.Name.Equals("0") && !acLyrTblRec.IsFrozen)
                            {
                                db.Clayer = acLyrTbl["0"];
                                continue;
                            }

                            //always keep current layer on
                            if (db.Clayer == idLayer) continue;

                            //get the layer name
                            var acLyrTblRecName = acLyrTblRec.Name.ToUpper();
                            // The thaw list is tested first, so a name on both lists is thawed.
                            if (matchFullName)
                            {
                                if (layerNamesToThaw.Any(acLyrTblRecName.Equals))
                                    thawColl.Add(idLayer);
                                else if (layerNamesToFreeze.Any(acLyrTblRecName.Equals))
                                    freezeColl.Add(idLayer);
                            }
                            else
                            {
                                //freeze whatever not needed
                                if (layerNamesToThaw.Any(acLyrTblRecName.Contains))
                                    thawColl.Add(idLayer);
                                else if (layerNamesToFreeze.Any(acLyrTblRecName.Contains))
                                    freezeColl.Add(idLayer);
                            }
                        }

                        // Only the layers listed here change; everything else in the drawing is
                        // left as it was.
                        ThawlayersById(thawColl, false, db.TileMode, acTrans);
                        ThawlayersById(freezeColl, true, db.TileMode, acTrans);//freeze


                        // Commit the changes and dispose of the transaction
                        acTrans.Commit();
                    }
                }



            }
            catch (System.Exception ex)
            {
                ed.WriteMessage("Error occurred " + ex.Message);
            }
            finally
            {
                Application.UpdateScreen();
                ed.Regen();

            }

        }

        /// <summary>
        /// Determines the facade type and group from the checked controls and reapplies facade
        /// layer visibility. Unlike the contour handler, it has no populating guard.
        /// </summary>
        private void facadeCalcType_CheckedChanged(object sender, EventArgs e)
        {
            //to work around click and twic events for radio button control
            RadioButton btn = sender as RadioButton;
            // Ignores the unchecking half of a radio switch, as in contourCalcType_CheckedChanged.
            if (btn != null && !btn.Checked) return;

            var calcType = facadeCalcTypeRadioButtons.FirstOrDefault(kvp => kvp.Value.Checked).Key;
            //if none then thaw undress contours only
            if (calcType == CalculationType.None) calcType = CalculationType.Undress;

            GROUPS group = GROUPS.NONE;

            // When the None radio is checked, none of these branches match, so the group stays
            // NONE.
            if (radioBtn_FacadeExisting.Checked)
            {
                group = GROUPS.EXISTING;
            }
            else if (radioBtn_FacadeProposed.Checked)
            {
                group = GROUPS.PROPOSED;
            }
            else if (radioBtn_FacadeLoss.Checked)
            {
                group = GROUPS.LOSS;
            }


            ThawSelectedFacade(calcType, group); ;

        }

        /// <summary>
        /// Generates one button per supported facade type and wires them and the four group radios
        /// to facadeCalcType_CheckedChanged.
        /// </summary>
        private void PopulateFacadeCalcTypes()
        {

            // The set removes any repeated types before buttons are generated, since a repeat
            // would throw in Dictionary.Add.
            var supportedCalcTypes = new HashSet<CalculationType>(facadeBll.SupportedFacadeCalcTypes);

            AddCalcTypeRadioButtons(groupBox_FacadeCalcTypes, supportedCalcTypes.ToList(), facadeCalcTypeRadioButtons);

            foreach (var calcType in facadeCalcTypeRadioButtons)
            {
                calcType.Value.CheckedChanged += new EventHandler(facadeCalcType_CheckedChanged);
            }

            radioBtn_FacadeExisting.CheckedChanged += new EventHandler(facadeCalcType_CheckedChanged);
            radioBtn_FacadeProposed.CheckedChanged += new EventHandler(facadeCalcType_CheckedChanged);
            radioBtn_FacadeLoss.CheckedChanged += new EventHandler(facadeCalcType_CheckedChanged);
            radioBtn_FacadeNone.CheckedChanged += new EventHandler(facadeCalcType_CheckedChanged);

        }

        /// <summary>
        /// Reports the first character of the name that appears in InvalidLayerChars. For example,
        /// "B1:Ground" returns true with invalid ':'; an empty name returns false with invalid
        /// '\0'.
        /// </summary>
        public bool CheckInvalidName(string name, out char invalid)
        {
            invalid = '\0';

            int index;
            if ((index = name.IndexOfAny(InvalidLayerChars)) >= 0)
            {
                invalid = name[index];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies one freeze state to a set of layers inside the caller's transaction, which the
        /// caller commits.
        /// </summary>
        public void ThawlayersById(ObjectIdCollection idCollection, bool freeze, bool tileMode, Transaction acTrans)
        {
            //lock document
            var docMdi = Application.DocumentManager.MdiActiveDocument;
            Editor ed = docMdi.Editor;

            // Model space changes the layer's global frozen flag. Paper space changes only the
            // active viewport's per-viewport freeze list, so other viewports keep their own
            // filters.
            if (tileMode)
            {
                foreach (ObjectId idLayer in idCollection)
                {
                    LayerTableRecord acLyrTblRec;
                    acLyrTblRec = acTrans.GetObject(idLayer,
                                                    OpenMode.ForWrite) as LayerTableRecord;

                    acLyrTblRec.IsFrozen = freeze;

                }

            }
            else
            {
                // This assumes a viewport is active; every caller returns early in paper space
                // when CVPORT is below 2.
                ObjectId currViewportId = ed.CurrentViewportObjectId;

                Viewport mViewPort = acTrans.GetObject(currViewportId,
                                                       OpenMode.ForWrite) as Viewport;

                if (freeze)
                {
                    mViewPort.FreezeLayersInViewport(idCollection.GetEnumerator());
                }
                else
                {
                    mViewPort.ThawLayersInViewport(idCollection.GetEnumerator());
                }
            }

        }


        /// <summary>
        /// Copies the stored options into the controls. This runs on load and after a reset.
        /// </summary>
        private void LoadSettings()
        {
         
            label_Version.Text = string.Format("Settings Version: {0}", FloorFilterSettings.Instance.Version);
          
            checkBox_SectionStyle.Checked = FloorFilterSettings.Instance.IsSectionStyleOld;
            checkBox_MultipleFloors.Checked = FloorFilterSettings.Instance.AllowMultiFloorSelect;
            checkBox_HideResultLabels.Checked = FloorFilterSettings.Instance.HideResultLabels;
            checkBox_MatchFullName.Checked = FloorFilterSettings.Instance.MatchFullName;
            // Moving the index from -1 to 0 fires the category handler, which fills the grids with
            // the Contour lists. When the index is already 0 it does not fire, so the reset path
            // calls the handler itself.
            comboBox_LayerCategory.SelectedIndex = 0;

            //set image or result as contourb
            checkBox_ImageTextureResults.Checked = Settings.Instance.ConfigSection.Calculation.ResultAsTextureImage;

        }

        /// <summary>
        /// Reads the saved room label options. Any read or deserialisation failure is ignored and
        /// leaves the checkbox as it was.
        /// </summary>
        private void LoadLabelSettings()
        {
            try
            {
              var roomLabelSettings = ProtoBufHelper.DeSerializeX<LabelDetails>(Path.Combine(Helper.GetTempFolder(), "UserInput", "Labels", "RoomLbl.UIN"));

                if (roomLabelSettings != null)
                {
                    // The checkbox is ticked only when the label is annotative and also has the
                    // extra room reference label.
                    checkBox_RoomLabelAlignedToView.Checked = roomLabelSettings.annotative && roomLabelSettings.extraRoomRefLabel;
                }
            }
            catch(Exception) { }
        }

        /// <summary>
        /// Copies the option checkboxes and the grids of the shown category into the settings
        /// instance, then persists it.
        /// </summary>
        private void button_UpdateSettings_Click(object sender, EventArgs e)
        {
            FloorFilterSettings.Instance.IsSectionStyleOld = checkBox_SectionStyle.Checked;
            FloorFilterSettings.Instance.AllowMultiFloorSelect = checkBox_MultipleFloors.Checked;
            FloorFilterSettings.Instance.HideResultLabels = checkBox_HideResultLabels.Checked;
            FloorFilterSettings.Instance.MatchFullName = checkBox_MatchFullName.Checked ;

            //save the dgv content to layers
            //Contours is 0, Existing 1, Proposed 2, WindowMap 3
            var layersBySpace = GetCurrentLayerBySpace(comboBox_LayerCategory.SelectedIndex);
            // Null only if no category is selected. The three grids are written into the lists
            // owned by the settings instance.
            if(layersBySpace != null)
            {
                SaveLayersFromDGV(dgv_AllSpaces, layersBySpace.AllSpacesLayers);
                SaveLayersFromDGV(dgv_ModelSpace, layersBySpace.ModelSpaceLayers);
                SaveLayersFromDGV(dgv_PaperSpace, layersBySpace.PaperSpaceLayers);
            }


            // Changes from earlier category switches are already in the instance, so they are
            // saved here too.
            FloorFilterSettings.Update();
        }

        /// <summary>
        /// Restores the default settings and redisplays them, discarding edits that were not yet
        /// saved.
        /// </summary>
        private void button_ResetSettings_Click(object sender, EventArgs e)
        {
            // With the previous index set to -1, the handler below does not save the grids'
            // current, pre-reset rows into the freshly reset lists.
            prevCategoryIndex = -1;  //simulate reload for current index
            FloorFilterSettings.Reset();
            // The options shown are those restored, so Update Settings does not write the old ones back.
            LoadSettings();
            comboBox_LayerCategory_SelectedIndexChanged(null, null);
        }

        private void comboBox_LayerCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            label_ContourNotes.Visible = comboBox_LayerCategory.SelectedIndex == 0;

            //save the dgv into the ctivated layers..
            var selectedLayersBySpace = GetCurrentLayerBySpace(prevCategoryIndex);
            // Grid edits are kept in memory per category when the user switches, and reach disk
            // only through Update.
            if (selectedLayersBySpace != null)
            {
                SaveLayersFromDGV(dgv_AllSpaces, selectedLayersBySpace.AllSpacesLayers);
                SaveLayersFromDGV(dgv_ModelSpace, selectedLayersBySpace.ModelSpaceLayers);
                SaveLayersFromDGV(dgv_PaperSpace, selectedLayersBySpace.PaperSpaceLayers);
            }

            //populate the dgv from the new category

            var layersBySpace = GetCurrentLayerBySpace(comboBox_LayerCategory.SelectedIndex);
            // Recorded before the null check, so an index with no category still prevents a stale
            // save on the next switch.
            prevCategoryIndex = comboBox_LayerCategory.SelectedIndex;
            if (layersBySpace == null) return;

            LoadLayersToDGV(dgv_AllSpaces, layersBySpace.AllSpacesLayers);
            LoadLayersToDGV(dgv_ModelSpace, layersBySpace.ModelSpaceLayers);
            LoadLayersToDGV(dgv_PaperSpace, layersBySpace.PaperSpaceLayers);
        }

        /// <summary>
        /// Maps the combo index to the settings lists for that category. Any other index, including
        /// -1, gives null.
        /// </summary>
        private LayersBySpace GetCurrentLayerBySpace(int index)
        {
            //Contours is 0, Existing 1, Proposed 2, WindowMap 3
            LayersBySpace layersBySpace = null;
            if (index == 0)
            {
                layersBySpace = FloorFilterSettings.Instance.ContourLayers;
            }
            else if (index == 1)
            {
                layersBySpace = FloorFilterSettings.Instance.ExistingLayers;
            }
            else if (index == 2)
            {
                layersBySpace = FloorFilterSettings.Instance.ProposedLayers;
            }
            else if (index == 3)
            {
                layersBySpace = FloorFilterSettings.Instance.WindowMapLayers;
            }

            return layersBySpace;
        }


        /// <summary>
        /// Refills the given list in place, so the settings instance sees the change. Rows with an
        /// empty first cell, such as the editable grid's new-row placeholder, are skipped.
        /// </summary>
        private void SaveLayersFromDGV(DataGridView dgv, List<string> layerNames)
        {
            //Save the dgv to all spaces layers list. show that dgv in the Settings Tab for editing
            layerNames.Clear();
            foreach (DataGridViewRow row in dgv.Rows)
            {
                if (row.Cells[0].Value != null) layerNames.Add(row.Cells[0].Value.ToString());
            }
        }

        /// <summary>
        /// Replaces all grid rows with one row per layer name, in list order.
        /// </summary>
        private void LoadLayersToDGV(DataGridView dgv, List<string> layerNames)
        {
            dgv.Rows.Clear();
            foreach (var layer in layerNames)
            {
                var rowIndex = dgv.Rows.Add();
                dgv.Rows[rowIndex].Cells[0].Value = layer;
            }
            dgv.Refresh();
        }



        /// <summary>
        /// Places one button-style radio per type in a column stepping down 28 pixels (height 23
        /// plus a 5 pixel gap). After maxColumnCount buttons, it moves to a second column.
        /// </summary>
        private void AddCalcTypeRadioButtons(GroupBox calcTypeGroupBox, List<CalculationType> calcTypes, Dictionary<CalculationType, RadioButton> radioButtons)
        {
            int x = 10;
            int y = 30;
            int buttonCount = 1;

            // With fewer than 24 types the column holds 11 buttons. For 25 types, 25/2 = 12 > 11,
            // so the first column holds (25+1)/2 = 13 and the second the remaining 12.
            int maxColumnCount =  calcTypes.Count / 2 > 11 ? (calcTypes.Count + 2 - 1) / 2 : 11;

            foreach (var calcType in calcTypes)
            {
                var radButton = new RadioButton();
                // PopulateDataAndApplyFilter finds the saved result by comparing this Text with
                // the stored type's name.
                radButton.Tag = calcType;
                radButton.Text = calcType.ToString();
                radButton.AutoSize = false;
                radButton.Height = 23;
                radButton.Width = 115;
                radButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                radButton.UseVisualStyleBackColor = true;
                // Button appearance makes each radio look like a toggle button. Radios in the same
                // group box remain mutually exclusive.
                radButton.Appearance = System.Windows.Forms.Appearance.Button;
                radButton.Location = new System.Drawing.Point(x, y);
                y += radButton.Height + 5;
                radioButtons.Add(calcType, radButton);
                calcTypeGroupBox.Controls.Add(radButton);


                //next column
                if (buttonCount++ == maxColumnCount)
                {
                    // The second column starts at y 20 rather than 30.
                    x = 80;
                    y = 20;
                }
            }
        }

        /// <summary>
        /// Also wired to the Room and Window checkboxes. For those the cast gives null, so both
        /// checking and unchecking reapply the solid filter.
        /// </summary>
        void solidCalcType_CheckedChanged(object sender, EventArgs e)
        {
            //to work around click and twic events for radio button control
            RadioButton btn = sender as RadioButton;
            if (btn != null && !btn.Checked) return;

            var roomSolid = checkBox_RoomSolid.Checked;
            var windowSolid = checkBox_WindowSolid.Checked;
            // With no type button checked this yields the enum's zero value, which
            // ThawSelectedSolids thaws only if it is a supported type.
            var calcType = solidCalcTypeRadioButtons.FirstOrDefault(kvp => kvp.Value.Checked).Key;
            ThawSelectedSolids(calcType, roomSolid, windowSolid); ;

        }


        /// <summary>
        /// One button list serves both room and window solids, plus AMENITY. The set makes a type
        /// supported by both appear once.
        /// </summary>
        private void PopulateSolidCalcTypes()
        {
            var supportedCalcTypes = new HashSet<CalculationType>(solidBll.SupportedWinSolidCalcTypes);
            supportedCalcTypes.UnionWith(solidBll.SupportedRoomSolidCalcTypes);
            supportedCalcTypes.Add(CalculationType.AMENITY);
            AddCalcTypeRadioButtons(groupBox_SolidCalcTypes, supportedCalcTypes.ToList(), solidCalcTypeRadioButtons);

            foreach (var calcType in solidCalcTypeRadioButtons)
            {
                calcType.Value.CheckedChanged += new EventHandler(solidCalcType_CheckedChanged);
            }

            // Toggling either checkbox reapplies the currently selected type with the new
            // Room/Window choice.
            checkBox_WindowSolid.CheckedChanged += new EventHandler(solidCalcType_CheckedChanged);
            checkBox_RoomSolid.CheckedChanged += new EventHandler(solidCalcType_CheckedChanged);
        }

        /// <summary>
        /// Multi-floor mode enables the floor Select All buttons and allows extended selection.
        /// Otherwise only one floor can be selected.
        /// </summary>
        private void checkBox_MultipleFloors_CheckedChanged(object sender, EventArgs e)
        {
            button_SelectAllFloors.Enabled =button_UnSelectAllFloors.Enabled= checkBox_MultipleFloors.Checked;

            if (checkBox_MultipleFloors.Checked)      
                FloorList.SelectionMode = SelectionMode.MultiExtended;
            else
                FloorList.SelectionMode = SelectionMode.One;                        
        }

        /// <summary>
        /// Same pattern as the building Select All: one filter pass after the loop instead of one
        /// per floor.
        /// </summary>
        private void button_SelectAllFloors_Click(object sender, EventArgs e)
        {
            IsSelectAllClicked = true;

            for (int index = 0; index < FloorList.Items.Count; index++)
            {
                FloorList.SetSelected(index, true);
            }
            IsSelectAllClicked = false;
            FloorList_SelectedIndexChanged(null, null);
        }

        private void button_UnSelectAllFloors_Click(object sender, EventArgs e)
        {
            IsSelectAllClicked = true;

            for (int index = 0; index < FloorList.Items.Count; index++)
            {
                FloorList.SetSelected(index, false);
            }
            IsSelectAllClicked = false;
            FloorList_SelectedIndexChanged(null, null);
        }


        /// <summary>
        /// A missing file starts an empty list. An existing file replaces the whole list with its
        /// contents.
        /// </summary>
        private void LoadData()
        {
            if (File.Exists(_xmlFile))
            {
                _filter = XMLSerializeHelper.Deserialize<List<FloorFilterData>>(_xmlFile);
            }
            else
            {
                _filter = new List<FloorFilterData>();
            }
        }

        /// <summary>
        /// Writes the current selection into the entry for _currentLayout, or adds one. It does
        /// nothing while no layout key is known.
        /// </summary>
        private void UpdateData()
        {
            if (string.IsNullOrWhiteSpace(_currentLayout)) return;

            string group = "";
            List<string> buildings = BuildingList.SelectedItems.Cast<string>().ToList();
            List<string> floors = FloorList.SelectedItems.Cast<string>().ToList();
            // The group is stored as the radio's caption ("Existing", "Proposed" or "Both") and
            // restored by comparing captions.
            if (rdBtn_ContourExisting.Checked)
            {
                group = rdBtn_ContourExisting.Text;
            }
            else if (rdBtn_ContourProposed.Checked)
            {
                group = rdBtn_ContourProposed.Text;
            }
            else
            {
                group = rdBtn_ContourBoth.Text;
            }

            // An existing entry is always overwritten, even with empty selections, so clearing the
            // lists is remembered.
            if (_filter.Exists(x => x.LayoutName == _currentLayout))
            {
                FloorFilterData filter = _filter.Find(x => x.LayoutName == _currentLayout);

                filter.BuildingsName = buildings;
                filter.FloorsName = floors;
                filter.Group = group;
                filter.Results = _currentCalcType;
                filter.IsMultiFloorSelect = checkBox_MultipleFloors.Checked;

            }
            else
            {

                // A new entry is added only when HasElement holds for both lists and the type is
                // not None, so untouched layouts create no entries.
                if (_currentCalcType != CalculationType.None && buildings.HasElement() && floors.HasElement())
                    _filter.Add(new FloorFilterData
                    {
                        LayoutName = _currentLayout,
                        BuildingsName = buildings,
                        FloorsName = floors,
                        Group = group,
                        Results = _currentCalcType,
                        IsMultiFloorSelect = checkBox_MultipleFloors.Checked

                    });
            }
        }

        /// <summary>
        /// Clears the controls, selects what is saved for the current key, and then applies the
        /// contour filter once.
        /// </summary>
        private void PopulateDataAndApplyFilter()
        {
            // Runs without the populating guard. Clearing the floor list first means the handlers
            // it triggers return early because no floor is selected.
            ResetBind();
            // A key with no saved entry leaves the cleared lists and the Both group, so no contour
            // filter is applied.
            if (!_filter.Exists(x => x.LayoutName == _currentLayout))
                return;

            //fence it doe the control events do not fire when populating data
            populatingFilterData = true;
            try
            {

                var currentLayoutFilterData = _filter.Find(x => x.LayoutName == _currentLayout);

                List<string> buildings = currentLayoutFilterData.BuildingsName;
                List<string> floors = currentLayoutFilterData.FloorsName;

                // Buildings are matched with exact, case-sensitive equality; saved names no longer
                // in the list are simply not selected.
                for (int i = 0; i < BuildingList.Items.Count; i++)
                {
                    var currentBuilding = BuildingList.Items[i].ToString();
                    BuildingList.SetSelected(i, buildings.Exists(x => x == currentBuilding));
                }

                // Restored before the floors so that multi-floor mode lets every saved floor stay
                // selected. In single mode each SetSelected replaces the last, leaving only the
                // final saved floor.
                checkBox_MultipleFloors.Checked = currentLayoutFilterData.IsMultiFloorSelect;

                foreach (var value in floors)
                {
                    int index = FloorList.Items.IndexOf(value);
                    if (index >= 0) FloorList.SetSelected(index, true);
                }


                // Exactly one radio is checked when the saved group matches a caption. Otherwise
                // the Both radio set by ResetBind is unchecked and none stays checked.
                rdBtn_ContourExisting.Checked = rdBtn_ContourExisting.Text == currentLayoutFilterData.Group;
                rdBtn_ContourProposed.Checked = rdBtn_ContourProposed.Text == currentLayoutFilterData.Group;
                rdBtn_ContourBoth.Checked = rdBtn_ContourBoth.Text == currentLayoutFilterData.Group;

                var calcTypesControl = groupBox_ContourCalcTypes.Controls;
                if (calcTypesControl != null && calcTypesControl != null)
                {
                    // The group box holds only generated radio buttons, so the cast in foreach
                    // succeeds. The first button whose text equals the saved type is checked.
                    foreach (RadioButton calcType in calcTypesControl)
                    {
                        if (calcType.Text == currentLayoutFilterData.Results.ToString())
                        {
                            calcType.Checked = true;
                            break;
                        }
                    }
                }

            }
            catch (Exception)
            {

            }
            finally
            {
                // Cleared even after a swallowed exception. The contour handler is then called
                // once with a null sender, applying the restored state to the layers.
                populatingFilterData = false;
            }

            //only at the end when populatingData has finished
            contourCalcType_CheckedChanged(null, null);

        }

        /// <summary>
        /// Clears both lists and all result buttons and selects single-floor mode and the Both
        /// group, ready for the saved entry to be applied.
        /// </summary>
        private void ResetBind()
        {
            FloorList.ClearSelected();
            BuildingList.ClearSelected();

            // If this changes the value, the designer-wired handler switches FloorList to single
            // selection.
            checkBox_MultipleFloors.Checked = false;

            var calcTypesControl = groupBox_ContourCalcTypes.Controls;

            if (calcTypesControl != null && calcTypesControl != null)
            {
                foreach (RadioButton calcType in calcTypesControl)
                {
                    calcType.Checked = false;
                }
            }
            // Checking Both fires the contour handler, which returns early because the lists are
            // now empty.
            rdBtn_ContourBoth.Checked = true;
        }




        /// <summary>
        /// Writes every layout entry to filter.xml, replacing the file.
        /// </summary>
        private void SaveSettings()
        {
            XMLSerializeHelper.Serialize<List<FloorFilterData>>(_filter, _xmlFile);
        }

        /// <summary>
        /// True only on a layout with paper space itself current, the state in which the thaw
        /// methods return without changing layers.
        /// </summary>
        private bool CheckIsPaperSpace()
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            return !db.TileMode && !IsLayoutVPActive();
        }

        /// <summary>
        /// Deletes the saved file, reloads an empty list, and clears the on-screen selection.
        /// Closing the form can still save the selection made afterwards.
        /// </summary>
        private void button_ResetSavedList_Click(object sender, EventArgs e)
        {
            if (File.Exists(_xmlFile))
            {
                File.Delete(_xmlFile);
            }
            LoadData();

            PopulateDataAndApplyFilter();
        }

        /// <summary>
        /// Container for components such as the tooltip, disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private ToolTip toolTip1;
        private TabControl tabControl1;
        private TabPage tab_Contours;
        private TabPage tab_Facades;
        private GroupBox groupBox_FacadeCalcTypes;
        private GroupBox groupBox_ContourCalcTypes;
        internal Button button_UnselectAll;
        internal Button button_SelectAll;
        internal ListBox BuildingList;
        internal Button button_3DViewWindowMap;
        internal Button button_3DViewProposed;
        internal Button button_3DViewExisting;
        internal Button button_ThawAll;
        internal ListBox FloorList;
        private GroupBox groupBox5;
        private RadioButton rdBtn_ContourBoth;
        private RadioButton rdBtn_ContourProposed;
        private RadioButton rdBtn_ContourExisting;
        private TabPage tab_Settings;
        private CheckBox checkBox_SectionStyle;
        private Button button_UpdateSettings;
        private Label label_Version;
        private ComboBox comboBox_LayerCategory;
        private GroupBox groupBox_PaperSpace;
        private DataGridView dgv_PaperSpace;
        private GroupBox groupBox_ModelSpace;
        private DataGridView dgv_ModelSpace;
        private GroupBox groupBox_AllSpaces;
        private DataGridView dgv_AllSpaces;
        private DataGridViewTextBoxColumn LayerNameP;
        private DataGridViewTextBoxColumn LayerNameM;
        private DataGridViewTextBoxColumn LayerNameA;
        private Button button_ResetSettings;
        private Label label_ContourNotes;
        private GroupBox groupBox2;
        private GroupBox groupBox1;
        private Button button_UnSelectAllFloors;
        private Button button_SelectAllFloors;
        private CheckBox checkBox_MultipleFloors;
        private CheckBox checkBox_ImageTextureResults;
        private TabPage tabPage_Solids;
        private CheckBox checkBox_RoomSolid;
        private CheckBox checkBox_WindowSolid;
        private GroupBox groupBox_SolidEntityTypes;
        private GroupBox groupBox_SolidCalcTypes;
        private GroupBox groupBox3;
        private RadioButton radioBtn_FacadeExisting;
        private RadioButton radioBtn_FacadeNone;
        private RadioButton radioBtn_FacadeProposed;
        private RadioButton radioBtn_FacadeLoss;
        private CheckBox checkBox_HideResultLabels;
        private CheckBox checkBox_RoomLabelAlignedToView;
        private GroupBox groupBox_Options;
        private CheckBox checkBox_MatchFullName;
        internal Button button_ResetSavedList;

        /// <summary>
        /// Disposes the component container, then the form and its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out every control and wires the list, button, checkbox, combo, Load and
        /// FormClosing handlers. The result-type buttons and the group radio handlers are added
        /// later in the Populate methods. Defaults set here include the Both contour group, both
        /// solid checkboxes ticked and the contour note hidden.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FloorFilter));
            toolTip1 = new ToolTip(components);
            checkBox_HideResultLabels = new CheckBox();
            checkBox_ImageTextureResults = new CheckBox();
            checkBox_RoomLabelAlignedToView = new CheckBox();
            checkBox_MatchFullName = new CheckBox();
            tabControl1 = new TabControl();
            tab_Contours = new TabPage();
            groupBox_Options = new GroupBox();
            groupBox2 = new GroupBox();
            BuildingList = new ListBox();
            button_SelectAll = new Button();
            button_UnselectAll = new Button();
            groupBox1 = new GroupBox();
            button_UnSelectAllFloors = new Button();
            button_SelectAllFloors = new Button();
            checkBox_MultipleFloors = new CheckBox();
            FloorList = new ListBox();
            groupBox5 = new GroupBox();
            rdBtn_ContourBoth = new RadioButton();
            rdBtn_ContourProposed = new RadioButton();
            rdBtn_ContourExisting = new RadioButton();
            groupBox_ContourCalcTypes = new GroupBox();
            button_3DViewWindowMap = new Button();
            button_3DViewProposed = new Button();
            button_3DViewExisting = new Button();
            button_ThawAll = new Button();
            tab_Facades = new TabPage();
            groupBox3 = new GroupBox();
            radioBtn_FacadeExisting = new RadioButton();
            radioBtn_FacadeNone = new RadioButton();
            radioBtn_FacadeProposed = new RadioButton();
            radioBtn_FacadeLoss = new RadioButton();
            groupBox_FacadeCalcTypes = new GroupBox();
            tabPage_Solids = new TabPage();
            groupBox_SolidEntityTypes = new GroupBox();
            checkBox_RoomSolid = new CheckBox();
            checkBox_WindowSolid = new CheckBox();
            groupBox_SolidCalcTypes = new GroupBox();
            tab_Settings = new TabPage();
            label_ContourNotes = new Label();
            button_ResetSettings = new Button();
            groupBox_PaperSpace = new GroupBox();
            dgv_PaperSpace = new DataGridView();
            LayerNameP = new DataGridViewTextBoxColumn();
            groupBox_ModelSpace = new GroupBox();
            dgv_ModelSpace = new DataGridView();
            LayerNameM = new DataGridViewTextBoxColumn();
            groupBox_AllSpaces = new GroupBox();
            dgv_AllSpaces = new DataGridView();
            LayerNameA = new DataGridViewTextBoxColumn();
            label_Version = new Label();
            comboBox_LayerCategory = new ComboBox();
            button_UpdateSettings = new Button();
            checkBox_SectionStyle = new CheckBox();
            button_ResetSavedList = new Button();
            tabControl1.SuspendLayout();
            tab_Contours.SuspendLayout();
            groupBox_Options.SuspendLayout();
            groupBox2.SuspendLayout();
            groupBox1.SuspendLayout();
            groupBox5.SuspendLayout();
            tab_Facades.SuspendLayout();
            groupBox3.SuspendLayout();
            tabPage_Solids.SuspendLayout();
            groupBox_SolidEntityTypes.SuspendLayout();
            tab_Settings.SuspendLayout();
            groupBox_PaperSpace.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(dgv_PaperSpace)).BeginInit();
            groupBox_ModelSpace.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(dgv_ModelSpace)).BeginInit();
            groupBox_AllSpaces.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(dgv_AllSpaces)).BeginInit();
            SuspendLayout();
            // 
            // checkBox_HideResultLabels
            // 
            checkBox_HideResultLabels.AutoSize = true;
            checkBox_HideResultLabels.Location = new System.Drawing.Point(7, 15);
            checkBox_HideResultLabels.Name = "checkBox_HideResultLabels";
            checkBox_HideResultLabels.Size = new System.Drawing.Size(110, 17);
            checkBox_HideResultLabels.TabIndex = 61;
            checkBox_HideResultLabels.Text = "Hide Result Label";
            toolTip1.SetToolTip(checkBox_HideResultLabels, "Tick this option to just show the room ref label and hide result labels.\r\nwhen Extra Room Ref Labels are created with Aligned to View option in the label dialog.");
            checkBox_HideResultLabels.UseVisualStyleBackColor = true;
            // 
            // checkBox_ImageTextureResults
            // 
            checkBox_ImageTextureResults.AutoSize = true;
            checkBox_ImageTextureResults.Location = new System.Drawing.Point(7, 65);
            checkBox_ImageTextureResults.Name = "checkBox_ImageTextureResults";
            checkBox_ImageTextureResults.Size = new System.Drawing.Size(132, 17);
            checkBox_ImageTextureResults.TabIndex = 60;
            checkBox_ImageTextureResults.Text = "Image Texture Results";
            toolTip1.SetToolTip(checkBox_ImageTextureResults, "Tick this option if the ROL,DD and Amenity results are created as texture image. Untick for contour results");
            checkBox_ImageTextureResults.UseVisualStyleBackColor = true;
            // 
            // checkBox_RoomLabelAlignedToView
            // 
            checkBox_RoomLabelAlignedToView.AutoSize = true;
            checkBox_RoomLabelAlignedToView.Location = new System.Drawing.Point(7, 40);
            checkBox_RoomLabelAlignedToView.Name = "checkBox_RoomLabelAlignedToView";
            checkBox_RoomLabelAlignedToView.Size = new System.Drawing.Size(144, 17);
            checkBox_RoomLabelAlignedToView.TabIndex = 62;
            checkBox_RoomLabelAlignedToView.Text = "Extra Room Label Added";
            toolTip1.SetToolTip(checkBox_RoomLabelAlignedToView, "Tick this option if the Room label was created with Align to View option in the Labels dialog\r\nAnd Extra Room Ref Label option was also ticked");
            checkBox_RoomLabelAlignedToView.UseVisualStyleBackColor = true;
            // 
            // checkBox_MatchFullName
            // 
            checkBox_MatchFullName.AutoSize = true;
            checkBox_MatchFullName.Location = new System.Drawing.Point(226, 17);
            checkBox_MatchFullName.Name = "checkBox_MatchFullName";
            checkBox_MatchFullName.Size = new System.Drawing.Size(111, 17);
            checkBox_MatchFullName.TabIndex = 12;
            checkBox_MatchFullName.Text = "Match Full Names";
            toolTip1.SetToolTip(checkBox_MatchFullName, "Untick this for filtering rooms from xref model.\r\n\r\nTick this when wrong building names are shown.\r\ne.g. 12 High Street is shown when 2 High Street is selected\r\n");
            checkBox_MatchFullName.UseVisualStyleBackColor = true;
            // 
            // tabControl1
            // 
            tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tabControl1.Controls.Add(tab_Contours);
            tabControl1.Controls.Add(tab_Facades);
            tabControl1.Controls.Add(tabPage_Solids);
            tabControl1.Controls.Add(tab_Settings);
            tabControl1.Location = new System.Drawing.Point(2, 4);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new System.Drawing.Size(635, 719);
            tabControl1.TabIndex = 0;
            // 
            // tab_Contours
            // 
            tab_Contours.Controls.Add(button_ResetSavedList);
            tab_Contours.Controls.Add(groupBox_Options);
            tab_Contours.Controls.Add(groupBox2);
            tab_Contours.Controls.Add(groupBox1);
            tab_Contours.Controls.Add(groupBox5);
            tab_Contours.Controls.Add(groupBox_ContourCalcTypes);
            tab_Contours.Controls.Add(button_3DViewWindowMap);
            tab_Contours.Controls.Add(button_3DViewProposed);
            tab_Contours.Controls.Add(button_3DViewExisting);
            tab_Contours.Controls.Add(button_ThawAll);
            tab_Contours.Location = new System.Drawing.Point(4, 22);
            tab_Contours.Name = "tab_Contours";
            tab_Contours.Padding = new Padding(3);
            tab_Contours.Size = new System.Drawing.Size(627, 693);
            tab_Contours.TabIndex = 0;
            tab_Contours.Text = "Contours";
            tab_Contours.UseVisualStyleBackColor = true;
            // 
            // groupBox_Options
            // 
            groupBox_Options.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            groupBox_Options.Controls.Add(checkBox_ImageTextureResults);
            groupBox_Options.Controls.Add(checkBox_RoomLabelAlignedToView);
            groupBox_Options.Controls.Add(checkBox_HideResultLabels);
            groupBox_Options.Location = new System.Drawing.Point(461, 156);
            groupBox_Options.Name = "groupBox_Options";
            groupBox_Options.Size = new System.Drawing.Size(156, 86);
            groupBox_Options.TabIndex = 56;
            groupBox_Options.TabStop = false;
            // 
            // groupBox2
            // 
            groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBox2.Controls.Add(BuildingList);
            groupBox2.Controls.Add(button_SelectAll);
            groupBox2.Controls.Add(button_UnselectAll);
            groupBox2.Location = new System.Drawing.Point(19, 6);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(306, 684);
            groupBox2.TabIndex = 59;
            groupBox2.TabStop = false;
            // 
            // BuildingList
            // 
            BuildingList.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            BuildingList.FormattingEnabled = true;
            BuildingList.Location = new System.Drawing.Point(6, 15);
            BuildingList.Name = "BuildingList";
            BuildingList.SelectionMode = SelectionMode.MultiExtended;
            BuildingList.Size = new System.Drawing.Size(294, 602);
            BuildingList.TabIndex = 53;
            BuildingList.SelectedIndexChanged += new EventHandler(BuildingList_SelectedIndexChanged);
            // 
            // button_SelectAll
            // 
            button_SelectAll.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            button_SelectAll.Location = new System.Drawing.Point(6, 626);
            button_SelectAll.Name = "button_SelectAll";
            button_SelectAll.Size = new System.Drawing.Size(294, 22);
            button_SelectAll.TabIndex = 54;
            button_SelectAll.Text = "Select All";
            button_SelectAll.UseVisualStyleBackColor = true;
            button_SelectAll.Click += new EventHandler(button_SelectAll_Click);
            // 
            // button_UnselectAll
            // 
            button_UnselectAll.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            button_UnselectAll.Location = new System.Drawing.Point(6, 654);
            button_UnselectAll.Name = "button_UnselectAll";
            button_UnselectAll.Size = new System.Drawing.Size(294, 22);
            button_UnselectAll.TabIndex = 55;
            button_UnselectAll.Text = "Unselect All";
            button_UnselectAll.UseVisualStyleBackColor = true;
            button_UnselectAll.Click += new EventHandler(button_UnselectAll_Click);
            // 
            // groupBox1
            // 
            groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            groupBox1.Controls.Add(button_UnSelectAllFloors);
            groupBox1.Controls.Add(button_SelectAllFloors);
            groupBox1.Controls.Add(checkBox_MultipleFloors);
            groupBox1.Controls.Add(FloorList);
            groupBox1.Location = new System.Drawing.Point(331, 6);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(124, 684);
            groupBox1.TabIndex = 58;
            groupBox1.TabStop = false;
            // 
            // button_UnSelectAllFloors
            // 
            button_UnSelectAllFloors.Location = new System.Drawing.Point(6, 654);
            button_UnSelectAllFloors.Name = "button_UnSelectAllFloors";
            button_UnSelectAllFloors.Size = new System.Drawing.Size(112, 23);
            button_UnSelectAllFloors.TabIndex = 51;
            button_UnSelectAllFloors.Text = "Unselect All";
            button_UnSelectAllFloors.UseVisualStyleBackColor = true;
            button_UnSelectAllFloors.Click += new EventHandler(button_UnSelectAllFloors_Click);
            // 
            // button_SelectAllFloors
            // 
            button_SelectAllFloors.Location = new System.Drawing.Point(6, 625);
            button_SelectAllFloors.Name = "button_SelectAllFloors";
            button_SelectAllFloors.Size = new System.Drawing.Size(112, 23);
            button_SelectAllFloors.TabIndex = 50;
            button_SelectAllFloors.Text = "Select All";
            button_SelectAllFloors.UseVisualStyleBackColor = true;
            button_SelectAllFloors.Click += new EventHandler(button_SelectAllFloors_Click);
            // 
            // checkBox_MultipleFloors
            // 
            checkBox_MultipleFloors.AutoSize = true;
            checkBox_MultipleFloors.Location = new System.Drawing.Point(6, 602);
            checkBox_MultipleFloors.Name = "checkBox_MultipleFloors";
            checkBox_MultipleFloors.Size = new System.Drawing.Size(93, 17);
            checkBox_MultipleFloors.TabIndex = 49;
            checkBox_MultipleFloors.Text = "Multiple Floors";
            checkBox_MultipleFloors.UseVisualStyleBackColor = true;
            checkBox_MultipleFloors.CheckedChanged += new EventHandler(checkBox_MultipleFloors_CheckedChanged);
            // 
            // FloorList
            // 
            FloorList.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            FloorList.FormattingEnabled = true;
            FloorList.Location = new System.Drawing.Point(6, 15);
            FloorList.Name = "FloorList";
            FloorList.Size = new System.Drawing.Size(112, 576);
            FloorList.TabIndex = 48;
            FloorList.SelectedIndexChanged += new EventHandler(FloorList_SelectedIndexChanged);
            // 
            // groupBox5
            // 
            groupBox5.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            groupBox5.Controls.Add(rdBtn_ContourBoth);
            groupBox5.Controls.Add(rdBtn_ContourProposed);
            groupBox5.Controls.Add(rdBtn_ContourExisting);
            groupBox5.Location = new System.Drawing.Point(461, 244);
            groupBox5.Name = "groupBox5";
            groupBox5.Size = new System.Drawing.Size(156, 100);
            groupBox5.TabIndex = 57;
            groupBox5.TabStop = false;
            groupBox5.Text = "Groups";
            // 
            // rdBtn_ContourBoth
            // 
            rdBtn_ContourBoth.AutoSize = true;
            rdBtn_ContourBoth.Checked = true;
            rdBtn_ContourBoth.Location = new System.Drawing.Point(8, 66);
            rdBtn_ContourBoth.Name = "rdBtn_ContourBoth";
            rdBtn_ContourBoth.Size = new System.Drawing.Size(47, 17);
            rdBtn_ContourBoth.TabIndex = 2;
            rdBtn_ContourBoth.TabStop = true;
            rdBtn_ContourBoth.Text = "Both";
            rdBtn_ContourBoth.UseVisualStyleBackColor = true;
            // 
            // rdBtn_ContourProposed
            // 
            rdBtn_ContourProposed.AutoSize = true;
            rdBtn_ContourProposed.Location = new System.Drawing.Point(8, 43);
            rdBtn_ContourProposed.Name = "rdBtn_ContourProposed";
            rdBtn_ContourProposed.Size = new System.Drawing.Size(70, 17);
            rdBtn_ContourProposed.TabIndex = 1;
            rdBtn_ContourProposed.Text = "Proposed";
            rdBtn_ContourProposed.UseVisualStyleBackColor = true;
            // 
            // rdBtn_ContourExisting
            // 
            rdBtn_ContourExisting.AutoSize = true;
            rdBtn_ContourExisting.Location = new System.Drawing.Point(8, 20);
            rdBtn_ContourExisting.Name = "rdBtn_ContourExisting";
            rdBtn_ContourExisting.Size = new System.Drawing.Size(61, 17);
            rdBtn_ContourExisting.TabIndex = 0;
            rdBtn_ContourExisting.Text = "Existing";
            rdBtn_ContourExisting.UseVisualStyleBackColor = true;
            // 
            // groupBox_ContourCalcTypes
            // 
            groupBox_ContourCalcTypes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            groupBox_ContourCalcTypes.Location = new System.Drawing.Point(461, 350);
            groupBox_ContourCalcTypes.Name = "groupBox_ContourCalcTypes";
            groupBox_ContourCalcTypes.Size = new System.Drawing.Size(151, 340);
            groupBox_ContourCalcTypes.TabIndex = 56;
            groupBox_ContourCalcTypes.TabStop = false;
            groupBox_ContourCalcTypes.Text = "Results";
            // 
            // button_3DViewWindowMap
            // 
            button_3DViewWindowMap.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            button_3DViewWindowMap.Location = new System.Drawing.Point(472, 131);
            button_3DViewWindowMap.Name = "button_3DViewWindowMap";
            button_3DViewWindowMap.Size = new System.Drawing.Size(133, 25);
            button_3DViewWindowMap.TabIndex = 52;
            button_3DViewWindowMap.Text = "3d View Window Map";
            button_3DViewWindowMap.UseVisualStyleBackColor = true;
            button_3DViewWindowMap.Click += new EventHandler(button_3DViewWindowMap_Click);
            // 
            // button_3DViewProposed
            // 
            button_3DViewProposed.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            button_3DViewProposed.Location = new System.Drawing.Point(472, 99);
            button_3DViewProposed.Name = "button_3DViewProposed";
            button_3DViewProposed.Size = new System.Drawing.Size(133, 25);
            button_3DViewProposed.TabIndex = 51;
            button_3DViewProposed.Text = "3d View Proposed";
            button_3DViewProposed.UseVisualStyleBackColor = true;
            button_3DViewProposed.Click += new EventHandler(button_3DViewProposed_Click);
            // 
            // button_3DViewExisting
            // 
            button_3DViewExisting.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            button_3DViewExisting.Location = new System.Drawing.Point(472, 67);
            button_3DViewExisting.Name = "button_3DViewExisting";
            button_3DViewExisting.Size = new System.Drawing.Size(133, 25);
            button_3DViewExisting.TabIndex = 50;
            button_3DViewExisting.Text = "3d View Existing";
            button_3DViewExisting.UseVisualStyleBackColor = true;
            button_3DViewExisting.Click += new EventHandler(button_3DViewExisting_Click);
            // 
            // button_ThawAll
            // 
            button_ThawAll.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            button_ThawAll.Location = new System.Drawing.Point(472, 35);
            button_ThawAll.Name = "button_ThawAll";
            button_ThawAll.Size = new System.Drawing.Size(133, 25);
            button_ThawAll.TabIndex = 49;
            button_ThawAll.Text = "Thaw All";
            button_ThawAll.UseVisualStyleBackColor = true;
            button_ThawAll.Click += new EventHandler(button_VPThawAll_Click);
            // 
            // tab_Facades
            // 
            tab_Facades.Controls.Add(groupBox3);
            tab_Facades.Controls.Add(groupBox_FacadeCalcTypes);
            tab_Facades.Location = new System.Drawing.Point(4, 22);
            tab_Facades.Name = "tab_Facades";
            tab_Facades.Padding = new Padding(3);
            tab_Facades.Size = new System.Drawing.Size(599, 693);
            tab_Facades.TabIndex = 1;
            tab_Facades.Text = "Facades";
            tab_Facades.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            groupBox3.Controls.Add(radioBtn_FacadeExisting);
            groupBox3.Controls.Add(radioBtn_FacadeNone);
            groupBox3.Controls.Add(radioBtn_FacadeProposed);
            groupBox3.Controls.Add(radioBtn_FacadeLoss);
            groupBox3.Location = new System.Drawing.Point(10, 6);
            groupBox3.Name = "groupBox3";
            groupBox3.Size = new System.Drawing.Size(261, 81);
            groupBox3.TabIndex = 42;
            groupBox3.TabStop = false;
            groupBox3.Text = "Groups";
            // 
            // radioBtn_FacadeExisting
            // 
            radioBtn_FacadeExisting.AutoSize = true;
            radioBtn_FacadeExisting.Location = new System.Drawing.Point(8, 31);
            radioBtn_FacadeExisting.Name = "radioBtn_FacadeExisting";
            radioBtn_FacadeExisting.Size = new System.Drawing.Size(61, 17);
            radioBtn_FacadeExisting.TabIndex = 8;
            radioBtn_FacadeExisting.Text = "Existing";
            radioBtn_FacadeExisting.UseVisualStyleBackColor = true;
            // 
            // radioBtn_FacadeNone
            // 
            radioBtn_FacadeNone.AutoSize = true;
            radioBtn_FacadeNone.Location = new System.Drawing.Point(204, 31);
            radioBtn_FacadeNone.Name = "radioBtn_FacadeNone";
            radioBtn_FacadeNone.Size = new System.Drawing.Size(51, 17);
            radioBtn_FacadeNone.TabIndex = 11;
            radioBtn_FacadeNone.Text = "None";
            radioBtn_FacadeNone.UseVisualStyleBackColor = true;
            // 
            // radioBtn_FacadeProposed
            // 
            radioBtn_FacadeProposed.AutoSize = true;
            radioBtn_FacadeProposed.Location = new System.Drawing.Point(75, 31);
            radioBtn_FacadeProposed.Name = "radioBtn_FacadeProposed";
            radioBtn_FacadeProposed.Size = new System.Drawing.Size(70, 17);
            radioBtn_FacadeProposed.TabIndex = 9;
            radioBtn_FacadeProposed.Text = "Proposed";
            radioBtn_FacadeProposed.UseVisualStyleBackColor = true;
            // 
            // radioBtn_FacadeLoss
            // 
            radioBtn_FacadeLoss.AutoSize = true;
            radioBtn_FacadeLoss.Location = new System.Drawing.Point(151, 31);
            radioBtn_FacadeLoss.Name = "radioBtn_FacadeLoss";
            radioBtn_FacadeLoss.Size = new System.Drawing.Size(47, 17);
            radioBtn_FacadeLoss.TabIndex = 10;
            radioBtn_FacadeLoss.Text = "Loss";
            radioBtn_FacadeLoss.UseVisualStyleBackColor = true;
            // 
            // groupBox_FacadeCalcTypes
            // 
            groupBox_FacadeCalcTypes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            groupBox_FacadeCalcTypes.Location = new System.Drawing.Point(10, 93);
            groupBox_FacadeCalcTypes.Name = "groupBox_FacadeCalcTypes";
            groupBox_FacadeCalcTypes.Size = new System.Drawing.Size(145, 551);
            groupBox_FacadeCalcTypes.TabIndex = 41;
            groupBox_FacadeCalcTypes.TabStop = false;
            groupBox_FacadeCalcTypes.Text = "Results";
            // 
            // tabPage_Solids
            // 
            tabPage_Solids.Controls.Add(groupBox_SolidEntityTypes);
            tabPage_Solids.Controls.Add(groupBox_SolidCalcTypes);
            tabPage_Solids.Location = new System.Drawing.Point(4, 22);
            tabPage_Solids.Name = "tabPage_Solids";
            tabPage_Solids.Padding = new Padding(3);
            tabPage_Solids.Size = new System.Drawing.Size(599, 693);
            tabPage_Solids.TabIndex = 3;
            tabPage_Solids.Text = "Solids";
            tabPage_Solids.UseVisualStyleBackColor = true;
            // 
            // groupBox_SolidEntityTypes
            // 
            groupBox_SolidEntityTypes.Controls.Add(checkBox_RoomSolid);
            groupBox_SolidEntityTypes.Controls.Add(checkBox_WindowSolid);
            groupBox_SolidEntityTypes.Location = new System.Drawing.Point(16, 6);
            groupBox_SolidEntityTypes.Name = "groupBox_SolidEntityTypes";
            groupBox_SolidEntityTypes.Size = new System.Drawing.Size(177, 62);
            groupBox_SolidEntityTypes.TabIndex = 2;
            groupBox_SolidEntityTypes.TabStop = false;
            // 
            // checkBox_RoomSolid
            // 
            checkBox_RoomSolid.AutoSize = true;
            checkBox_RoomSolid.Checked = true;
            checkBox_RoomSolid.CheckState = CheckState.Checked;
            checkBox_RoomSolid.Location = new System.Drawing.Point(96, 19);
            checkBox_RoomSolid.Name = "checkBox_RoomSolid";
            checkBox_RoomSolid.Size = new System.Drawing.Size(54, 17);
            checkBox_RoomSolid.TabIndex = 46;
            checkBox_RoomSolid.Text = "Room";
            checkBox_RoomSolid.UseVisualStyleBackColor = true;
            // 
            // checkBox_WindowSolid
            // 
            checkBox_WindowSolid.AutoSize = true;
            checkBox_WindowSolid.Checked = true;
            checkBox_WindowSolid.CheckState = CheckState.Checked;
            checkBox_WindowSolid.Location = new System.Drawing.Point(16, 19);
            checkBox_WindowSolid.Name = "checkBox_WindowSolid";
            checkBox_WindowSolid.Size = new System.Drawing.Size(65, 17);
            checkBox_WindowSolid.TabIndex = 47;
            checkBox_WindowSolid.Text = "Window";
            checkBox_WindowSolid.UseVisualStyleBackColor = true;
            // 
            // groupBox_SolidCalcTypes
            // 
            groupBox_SolidCalcTypes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            groupBox_SolidCalcTypes.Location = new System.Drawing.Point(16, 74);
            groupBox_SolidCalcTypes.Name = "groupBox_SolidCalcTypes";
            groupBox_SolidCalcTypes.Size = new System.Drawing.Size(177, 570);
            groupBox_SolidCalcTypes.TabIndex = 1;
            groupBox_SolidCalcTypes.TabStop = false;
            groupBox_SolidCalcTypes.Text = "Results";
            // 
            // tab_Settings
            // 
            tab_Settings.Controls.Add(checkBox_MatchFullName);
            tab_Settings.Controls.Add(label_ContourNotes);
            tab_Settings.Controls.Add(button_ResetSettings);
            tab_Settings.Controls.Add(groupBox_PaperSpace);
            tab_Settings.Controls.Add(groupBox_ModelSpace);
            tab_Settings.Controls.Add(groupBox_AllSpaces);
            tab_Settings.Controls.Add(label_Version);
            tab_Settings.Controls.Add(comboBox_LayerCategory);
            tab_Settings.Controls.Add(button_UpdateSettings);
            tab_Settings.Controls.Add(checkBox_SectionStyle);
            tab_Settings.Location = new System.Drawing.Point(4, 22);
            tab_Settings.Name = "tab_Settings";
            tab_Settings.Size = new System.Drawing.Size(627, 693);
            tab_Settings.TabIndex = 2;
            tab_Settings.Text = "Settings";
            tab_Settings.UseVisualStyleBackColor = true;
            // 
            // label_ContourNotes
            // 
            label_ContourNotes.AutoSize = true;
            label_ContourNotes.Location = new System.Drawing.Point(183, 42);
            label_ContourNotes.Name = "label_ContourNotes";
            label_ContourNotes.Size = new System.Drawing.Size(391, 13);
            label_ContourNotes.TabIndex = 11;
            label_ContourNotes.Text = "Start Layer name with _ to filter with building and floor name e.g. B1_Ground_Wall";
            label_ContourNotes.Visible = false;
            // 
            // button_ResetSettings
            // 
            button_ResetSettings.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            button_ResetSettings.Location = new System.Drawing.Point(108, 502);
            button_ResetSettings.Name = "button_ResetSettings";
            button_ResetSettings.Size = new System.Drawing.Size(111, 28);
            button_ResetSettings.TabIndex = 10;
            button_ResetSettings.Text = "Reset To Defaults";
            button_ResetSettings.UseVisualStyleBackColor = true;
            button_ResetSettings.Click += new EventHandler(button_ResetSettings_Click);
            // 
            // groupBox_PaperSpace
            // 
            groupBox_PaperSpace.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBox_PaperSpace.Controls.Add(dgv_PaperSpace);
            groupBox_PaperSpace.Location = new System.Drawing.Point(365, 285);
            groupBox_PaperSpace.Name = "groupBox_PaperSpace";
            groupBox_PaperSpace.Size = new System.Drawing.Size(247, 211);
            groupBox_PaperSpace.TabIndex = 9;
            groupBox_PaperSpace.TabStop = false;
            groupBox_PaperSpace.Text = "Paper Space";
            // 
            // dgv_PaperSpace
            // 
            dgv_PaperSpace.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgv_PaperSpace.Columns.AddRange(new DataGridViewColumn[] { LayerNameP });
            dgv_PaperSpace.Dock = DockStyle.Fill;
            dgv_PaperSpace.Location = new System.Drawing.Point(3, 16);
            dgv_PaperSpace.Name = "dgv_PaperSpace";
            dgv_PaperSpace.SelectionMode = DataGridViewSelectionMode.CellSelect;
            dgv_PaperSpace.Size = new System.Drawing.Size(241, 192);
            dgv_PaperSpace.TabIndex = 4;
            // 
            // LayerNameP
            // 
            LayerNameP.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            LayerNameP.HeaderText = "Layer Name";
            LayerNameP.Name = "LayerNameP";
            LayerNameP.Width = 89;
            // 
            // groupBox_ModelSpace
            // 
            groupBox_ModelSpace.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            groupBox_ModelSpace.Controls.Add(dgv_ModelSpace);
            groupBox_ModelSpace.Location = new System.Drawing.Point(365, 66);
            groupBox_ModelSpace.Name = "groupBox_ModelSpace";
            groupBox_ModelSpace.Size = new System.Drawing.Size(243, 216);
            groupBox_ModelSpace.TabIndex = 8;
            groupBox_ModelSpace.TabStop = false;
            groupBox_ModelSpace.Text = "Model Space";
            // 
            // dgv_ModelSpace
            // 
            dgv_ModelSpace.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgv_ModelSpace.Columns.AddRange(new DataGridViewColumn[] { LayerNameM });
            dgv_ModelSpace.Dock = DockStyle.Fill;
            dgv_ModelSpace.Location = new System.Drawing.Point(3, 16);
            dgv_ModelSpace.Name = "dgv_ModelSpace";
            dgv_ModelSpace.SelectionMode = DataGridViewSelectionMode.CellSelect;
            dgv_ModelSpace.Size = new System.Drawing.Size(237, 197);
            dgv_ModelSpace.TabIndex = 3;
            // 
            // LayerNameM
            // 
            LayerNameM.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            LayerNameM.HeaderText = "Layer Name";
            LayerNameM.Name = "LayerNameM";
            LayerNameM.Width = 89;
            // 
            // groupBox_AllSpaces
            // 
            groupBox_AllSpaces.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            groupBox_AllSpaces.Controls.Add(dgv_AllSpaces);
            groupBox_AllSpaces.Location = new System.Drawing.Point(10, 66);
            groupBox_AllSpaces.Name = "groupBox_AllSpaces";
            groupBox_AllSpaces.Size = new System.Drawing.Size(349, 430);
            groupBox_AllSpaces.TabIndex = 7;
            groupBox_AllSpaces.TabStop = false;
            groupBox_AllSpaces.Text = "All Spaces";
            // 
            // dgv_AllSpaces
            // 
            dgv_AllSpaces.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgv_AllSpaces.Columns.AddRange(new DataGridViewColumn[] { LayerNameA });
            dgv_AllSpaces.Dock = DockStyle.Fill;
            dgv_AllSpaces.Location = new System.Drawing.Point(3, 16);
            dgv_AllSpaces.Name = "dgv_AllSpaces";
            dgv_AllSpaces.SelectionMode = DataGridViewSelectionMode.CellSelect;
            dgv_AllSpaces.Size = new System.Drawing.Size(343, 411);
            dgv_AllSpaces.TabIndex = 2;
            // 
            // LayerNameA
            // 
            LayerNameA.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            LayerNameA.HeaderText = "Layer Name";
            LayerNameA.Name = "LayerNameA";
            LayerNameA.Width = 89;
            // 
            // label_Version
            // 
            label_Version.AutoSize = true;
            label_Version.Location = new System.Drawing.Point(438, 17);
            label_Version.Name = "label_Version";
            label_Version.Size = new System.Drawing.Size(45, 13);
            label_Version.TabIndex = 3;
            label_Version.Text = "Version:";
            // 
            // comboBox_LayerCategory
            // 
            comboBox_LayerCategory.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox_LayerCategory.FormattingEnabled = true;
            comboBox_LayerCategory.Items.AddRange(new object[] {
            "Contour",
            "Existing",
            "Proposed",
            "Window Map"});
            comboBox_LayerCategory.Location = new System.Drawing.Point(13, 39);
            comboBox_LayerCategory.Name = "comboBox_LayerCategory";
            comboBox_LayerCategory.Size = new System.Drawing.Size(159, 21);
            comboBox_LayerCategory.TabIndex = 0;
            comboBox_LayerCategory.SelectedIndexChanged += new EventHandler(comboBox_LayerCategory_SelectedIndexChanged);
            // 
            // button_UpdateSettings
            // 
            button_UpdateSettings.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            button_UpdateSettings.Location = new System.Drawing.Point(17, 502);
            button_UpdateSettings.Name = "button_UpdateSettings";
            button_UpdateSettings.Size = new System.Drawing.Size(75, 29);
            button_UpdateSettings.TabIndex = 1;
            button_UpdateSettings.Text = "Update";
            button_UpdateSettings.UseVisualStyleBackColor = true;
            button_UpdateSettings.Click += new EventHandler(button_UpdateSettings_Click);
            // 
            // checkBox_SectionStyle
            // 
            checkBox_SectionStyle.AutoSize = true;
            checkBox_SectionStyle.Location = new System.Drawing.Point(17, 16);
            checkBox_SectionStyle.Name = "checkBox_SectionStyle";
            checkBox_SectionStyle.Size = new System.Drawing.Size(201, 17);
            checkBox_SectionStyle.TabIndex = 0;
            checkBox_SectionStyle.Text = "Show Section_FloorName_     Layers";
            checkBox_SectionStyle.UseVisualStyleBackColor = true;
            // 
            // button_ResetSavedList
            // 
            button_ResetSavedList.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            button_ResetSavedList.Location = new System.Drawing.Point(473, 3);
            button_ResetSavedList.Name = "button_ResetSavedList";
            button_ResetSavedList.Size = new System.Drawing.Size(133, 25);
            button_ResetSavedList.TabIndex = 60;
            button_ResetSavedList.Text = "Reset Saved Lists";
            toolTip1.SetToolTip(button_ResetSavedList, "Clear Saved Building, Floor, Calculation type combinations");
            button_ResetSavedList.UseVisualStyleBackColor = true;
            button_ResetSavedList.Click += new EventHandler(button_ResetSavedList_Click);
            // 
            // FloorFilter
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(640, 720);
            Controls.Add(tabControl1);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Name = "FloorFilter";
            StartPosition = FormStartPosition.Manual;
            Text = "SELLARIO Floor Filter";
            FormClosing += new FormClosingEventHandler(FloorFilter_FormClosing);
            Load += new EventHandler(FloorFilter_Load);
            tabControl1.ResumeLayout(false);
            tab_Contours.ResumeLayout(false);
            groupBox_Options.ResumeLayout(false);
            groupBox_Options.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            groupBox5.ResumeLayout(false);
            groupBox5.PerformLayout();
            tab_Facades.ResumeLayout(false);
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            tabPage_Solids.ResumeLayout(false);
            groupBox_SolidEntityTypes.ResumeLayout(false);
            groupBox_SolidEntityTypes.PerformLayout();
            tab_Settings.ResumeLayout(false);
            tab_Settings.PerformLayout();
            groupBox_PaperSpace.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(dgv_PaperSpace)).EndInit();
            groupBox_ModelSpace.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(dgv_ModelSpace)).EndInit();
            groupBox_AllSpaces.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(dgv_AllSpaces)).EndInit();
            ResumeLayout(false);
        }
    }

}
