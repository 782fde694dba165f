/*
 * A WPF user control that registers building, room and window polylines drawn in a CAD drawing, in
 * three steps. Building polylines are paired with the building-detail blocks inside them to form
 * the list of buildings the user picks from, and other buttons create, freeze or thaw the
 * registration layers and insert polylines or blocks. Each step is started by sending a command
 * wrapped in an undo group to the host's command line. When the host reports the job done,
 * RegisterModelEvent_JobDone runs pre-registration of rooms, of windows, or full registration, and
 * with the combine box checked each step calls the next. Each step opens a transaction on the
 * shared conn field, commits it and disposes conn in finally, and the undo buttons work on the
 * faces, rooms and windows that the last run stored in fields.
 */
using BraneNo.BusinessLayer.RegisterBlls;
using BraneNo.Model;
using BraneNo.ViewModel;
using BridaNex;
using ZENVELOR.CommonForms;
using ZENVELOR.UIBase;
using ZENVELORHelper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using SerializationHelper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DrasaVan.Notification;
using ZENVELOR.Info;
using System.Collections.ObjectModel;
using ZENVELOR;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Window = DrasaVan.DataAccessLayer.Framework.Window;

namespace BraneNo.View.Registration
{
    /// <summary>
    /// Interaction logic for RegisterByModelAcad.xaml
    /// </summary>
    public partial class RegisterByModelAcad : UserControl
    {
        #region Private Fields

        /// <summary>
        /// Host object through which all drawing work goes: EntityBll for layers, entities and
        /// commands, RoomBll for floor lookups, and GetTranslationPoint.
        /// </summary>
        private ZENVELORBase uiBase;
        /// <summary>
        /// One connection created in the constructor and shared by every handler; each handler
        /// starts its own transaction on it and disposes it in its finally block.
        /// </summary>
        private IConnectionDal conn;
        /// <summary>
        /// Buildings currently known to the control, each with an IsSelected flag; the selection
        /// dialog replaces it, block insertion appends to it, and every registration step works
        /// only on its selected entries.
        /// </summary>
        private List<BuildingInfo> allBuildingInfos;
        private AcadModelRegisterBll modelRgstBll;
        private AcadRoomRegisterBll roomRgstBll;
        private AcadWindowRegisterBll winRgstBll;
        /// <summary>
        /// Bound as the DataContext so the layer grid shows LayerInfos; GetSelectedLayers reads its
        /// SelectedLayerInfos.
        /// </summary>
        private LayerInfoViewModel layerInfoViewModel;
        #endregion Private Fields

        /// <summary>
        /// Both controls must be assigned before RegisterByModel runs, because it calls
        /// SetProperties on them to fill the template Window and Room passed to registration.
        /// </summary>
        public RegisterWindowAcad RegisterWinControl;
        public RegisterRoomAcad RegisterRoomControl;

        /// <summary>
        /// The registration logic objects are created before InitializeComponent, so their
        /// DefaultRegLayer values are ready when the Initialized handler reads them.
        /// </summary>
        public RegisterByModelAcad(ZENVELORBase _uiBase)
        {
            uiBase = _uiBase;
            modelRgstBll = new AcadModelRegisterBll();
            roomRgstBll = new AcadRoomRegisterBll();
            winRgstBll = new AcadWindowRegisterBll();
            // The factory result is cast with "as", so conn is null if the created instance does
            // not implement IConnectionDal.
            conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
            InitializeComponent();

            // The same handler serves both Checked and Unchecked, so the buttons are recomputed on
            // every toggle.
            checkBox_CombinePreReg.Checked += checkBox_CombinePreReg_CheckedChanged;
            checkBox_CombinePreReg.Unchecked += checkBox_CombinePreReg_CheckedChanged;
            // The direct call makes the enabled state of the pre-registration buttons match the
            // checkbox's starting value before the user clicks anything.
            checkBox_CombinePreReg_CheckedChanged(checkBox_CombinePreReg, new RoutedEventArgs());
        }

        /// <summary>
        /// Runs on the control's Initialized event: it fills the layer table, binds it, then reads
        /// the buildings already in the drawing.
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e)
        {
            layerInfoViewModel = new LayerInfoViewModel();

            // One row per entity kind. Building polylines and detail blocks share
            // modelRgstBll.DefaultRegLayer, so two rows name the same layer.
            var layerInfos = new ObservableCollection<LayerInfo>
            {
                new LayerInfo(){EntityType="Room Polyline" , LayerName=roomRgstBll.DefaultRegLayer} ,
                new LayerInfo(){EntityType="Window Polyline" , LayerName=winRgstBll.DefaultRegLayer} ,
                new LayerInfo(){EntityType="Building Polyline" , LayerName=modelRgstBll.DefaultRegLayer} ,
                new LayerInfo(){EntityType="Building Detail Block" , LayerName=modelRgstBll.DefaultRegLayer} ,
                new LayerInfo(){EntityType="Building Sub Polyline" , LayerName=modelRgstBll.DefaultRegLayerSub}
            };

            layerInfoViewModel.LayerInfos = layerInfos;
            this.DataContext = layerInfoViewModel;

            // An empty list comes back when the drawing has no building faces or no detail blocks,
            // so later Count and Where calls always have a list to work on.
            allBuildingInfos = GetAllBuildingInfos();
            UpdateSelectedLabel();
        }

        /// <summary>
        /// Example: three buildings with two selected gives "2 out of 3 Building Polylines
        /// Selected", and the two names are joined with commas and appended to the log.
        /// </summary>
        private void UpdateSelectedLabel()
        {
            int totalCount = allBuildingInfos.Count();
            int selectedCount = allBuildingInfos.Count(bi => bi.IsSelected);
            label_SelectedBuildings.Content = $"{selectedCount} out of {totalCount} Building Polylines Selected";

            string names = string.Join(",", allBuildingInfos.Where(bi => bi.IsSelected).Select(bi=>bi.BuildingName));
            richTextBox.AppendText($" Selected Buildings: {names}\n");
        }

        /// <summary>
        /// Creates the four registration layers, each with its own color, then rebuilds a layer
        /// filter that groups them.
        /// </summary>
        private void button_CreateRegistrationLayers_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                uiBase.EntityBll.CreateLayer(roomRgstBll.DefaultRegLayer, System.Drawing.Color.Magenta);
                uiBase.EntityBll.CreateLayer(winRgstBll.DefaultRegLayer, System.Drawing.Color.Cyan);
                uiBase.EntityBll.CreateLayer(modelRgstBll.DefaultRegLayer, System.Drawing.Color.White);
                uiBase.EntityBll.CreateLayer(modelRgstBll.DefaultRegLayerSub, System.Drawing.Color.White);

                // The existing filter is deleted before it is created again, so each click
                // rebuilds it. Its rule matches layer names that contain "_Polylines".
                uiBase.EntityBll.DeleteLayerFilter("RegPolylines");
                uiBase.EntityBll.CreateLayerFilter("RegPolylines", "NAME==\"*_Polylines*\"");

                MessageBox.Show("Registration Layers are created successfully");
            }
            catch (Exception)
            {
                MessageBox.Show("Error occurred when trying to Create Registration Layers");
            }
        }

        private void button_CreateRoomTypeLayers_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Modal dialog; this handler shows a message only if the dialog throws.
                new RoomTypesLayerFrm(uiBase).ShowDialog();
            }
            catch (Exception)
            {
                MessageBox.Show("Error occurred when trying to Create Room Type Registration Layers");
            }
        }


        /// <summary>
        /// Makes the building layer current so that the polyline the user draws next lands on it.
        /// The trailing space in the command string acts as Enter on the command line.
        /// </summary>
        private void button_InsertBuildingPolyline_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                uiBase.EntityBll.SetLayerCurrent(modelRgstBll.DefaultRegLayer);
                uiBase.EntityBll.SendCommand("._pline ");
            }
            catch (Exception)
            {
                uiBase.EntityBll.DisplayMessage("Something went wrong while creating the polyline in " + modelRgstBll.DefaultRegLayer + " layer.");
            }
        }

        /// <summary>
        /// Asks the user to pick a building polyline, asks for building and floor names, and
        /// inserts the detail block at a point inside the polyline. The new building is then added
        /// to the list as selected.
        /// </summary>
        private void button_InsertBuildingBlock_Click(object sender, RoutedEventArgs e)
        {
            string programPath = string.Empty;
            string blockFile = "BuildingDetail";
            string layerName = modelRgstBll.DefaultRegLayer;
            try
            {
                // Focus goes to the main drawing window so that the selection prompt receives the
                // user's input.
                BridaNex.Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
                var face = uiBase.EntityBll.GetFace2DFromCommand("\nSelect one building polyline to insert the building detail block", out var errorMessage);
                // The layer comparison ignores case. A cancelled pick (null face) and a polyline
                // on any other layer both stop the handler here.
                if (face == null || face.LayerName.ToLower() != layerName.ToLower())
                {
                    MessageBox.Show($"Please select one building polyline. It must be on {layerName} layer", 
                        "Register By Model", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Folder under Program Files that is passed to InsertBlock as the location of the
                // BuildingDetail block file.
                programPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Autodesk", "ApplicationPlugins", "Brirolia.bundle", "Contents");

                // The result is null when the input dialog is not confirmed, so nothing is
                // inserted.
                var atts = GetBuildingDetailAttributes(sender as Button);
                if (atts == null)
                    return;

                // The picked face is cloned so it stays as drawn. The clone is closed and made
                // clockwise before the IsWithin tests that follow.
                Face faceCwArea = Helper.CloneObject<Face>(face);
               faceCwArea.JoinEnds();
                faceCwArea.MakeClockWise();

                Point3D pt = faceCwArea.Centre;
                // The centroid of a concave outline, such as an L shape, can fall outside it. In
                // that case the search below looks for another point that is inside.
                if (!faceCwArea.IsWithin(faceCwArea.Centre))
                {
                    bool ptFound = false;
                    // For each vertex in turn, the point moves halfway toward that vertex up to
                    // three times. Example: centre (0,0) and vertex (8,0) give the tries (4,0),
                    // (6,0) and (7,0). The first try inside the face wins, and if none is inside,
                    // pt stays at the centroid.
                    for (int i = 0; i < faceCwArea.Vertecies.Count; i++)
                    {
                        Point3D newCentre = pt.Clone() as Point3D;
                        for (int j = 0; j < 3; j++)
                        {
                            newCentre = (faceCwArea.Vertecies[i] + newCentre) / 2;
                            if (faceCwArea.IsWithin(newCentre))
                            {
                                ptFound = true;
                                pt = newCentre;
                                break;
                            }
                        }
                        if (ptFound)
                            break;
                    }
                }

                var block = new Block(blockFile, pt);
                block.LayerName = layerName;
                // The two attributes come straight from the dialog: the building name first, then
                // the starting floor name.
                block.AttributeCollection = new()
                {
                    {"BUILDINGNAME" , atts[0]},
                    {"FLOORNAME" , atts[1]}
                };
                uiBase.EntityBll.InsertBlock(block, programPath);

                // The entry is built from the just-inserted block and picked face rather than by
                // reading the drawing again, and it starts out selected.
                var bi = new BuildingInfo()
                {
                    IsSelected = true,
                    BuildingName = atts[0],
                    StartingFloorName = atts[1],
                    BuildingFace = face,
                    BuildingDetailBlock = block,
                    BuildingFaceCW = faceCwArea
                };
                allBuildingInfos.Add(item: bi);
                UpdateSelectedLabel();
            }
            catch (Exception ex)
            {
                // Any failure is logged with the exception and reported with a message box.
                Helper.Logger.Log(ex, "Error occurred when trying to insert the building detail block");
                MessageBox.Show($"Error occurred when trying to insert the building detail block. Please check log file for details");
                return;
            }
            finally
            {
                // Runs on success, failure and early return alike. It writes a newline to the
                // host's message line after the selection prompt.
                uiBase.EntityBll.DisplayMessage("\n");
            }
        }

        /// <summary>
        /// Clears frozen, hidden, locked and off on every selected layer inside one transaction,
        /// then regenerates the drawing so the thawed entities show.
        /// </summary>
        private void button_ThawSelectedLayers_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                conn.StartTransaction();
                var selectedLayerNames = GetSelectedLayers();
                foreach (var layerName in selectedLayerNames)
                {
                    uiBase.EntityBll.UpdateLayer(layerName: layerName, color: Color.Empty, 
                        frozen: false , hidden: false, locked: false,off: false , conn:conn);
                }
                conn.CommitTransaction();

                uiBase.EntityBll.DisplayMessage("\nSelected layers are Thawed\n");
                uiBase.EntityBll.SendCommand(".regen ");
                return;
            }
            catch
            {
                MessageBox.Show("Error occurred when Thawing selected layers");
            }
            finally
            {
                conn?.Dispose();
            }
        }

        /// <summary>
        /// Same flow as thawing, but sets frozen to true. It then refocuses and refreshes the main
        /// window instead of sending a regen.
        /// </summary>
        private void button_FreezeSelectedLayers_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                conn.StartTransaction();
                var selectedLayerNames = GetSelectedLayers();
                foreach (var layerName in selectedLayerNames)
                {
                    uiBase.EntityBll.UpdateLayer(layerName: layerName, color: Color.Empty,
                         frozen: true,hidden: false, locked: false,off: false, conn: conn);
                }
                conn.CommitTransaction();
                BridaNex.Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
                uiBase.EntityBll.DisplayMessage("\nSelected layers are Frozen\n");
                uiBase.EntityBll.RefreshScreen();
                return;
            }
            catch
            {
                MessageBox.Show("Error occurred when Freezing selected layers");
            }
            finally
            {
                conn?.Dispose();
            }
        }

        /// <summary>
        /// Collects layer names from the selected grid rows. The set ignores case, so the building
        /// polyline and detail block rows, which share a layer, give one entry.
        /// </summary>
        private HashSet<string> GetSelectedLayers()
        {
            var selectedLayerNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var layerInfo in layerInfoViewModel.SelectedLayerInfos)
            {
                selectedLayerNames.Add(layerInfo.LayerName);
            }

            // When the layer literally named room_polylines is selected (any case), every drawing
            // layer whose name starts with "room_polylines_" is added as well. Freeze and thaw
            // then cover those layers too.
            if (selectedLayerNames.Contains("room_polylines"))
            {
                var allRoomTypeLayers = uiBase.EntityBll.GetAllLayerNames()
                    .Where(l => l.ToLower().StartsWith("room_polylines_")).ToList();
                if(allRoomTypeLayers.HasElement())
                {
                    allRoomTypeLayers.ForEach(l => selectedLayerNames.Add(l));
                }
            }

            return selectedLayerNames;
        }

        /// <summary>
        /// Opens the building-detail input dialog and returns the building name followed by the
        /// floor name. It returns null unless ShowDialog returns true, so a cancel or a close both
        /// count as no input.
        /// </summary>
        private List<string> GetBuildingDetailAttributes(Button sender)
        {
            var frm = new BuildingDetailInput();
            frm.Width = 400;
            frm.Height = 200;

            if (uiBase.EntityBll.FloorIdsSortRef.HasElement())
            {
                // Floor names that start with "All" are left out of the dialog's list.
                foreach (var floorName in uiBase.EntityBll.FloorIdsSortRef)
                {
                    if (!floorName.StartsWith("All"))
                        frm.AddFloorName(floorName);
                }
            }

            List<string> atts = null;

            var result = frm.ShowDialog();
            if (result == true)
            {
                atts = new List<string>() { frm.BuildingName , frm.FloorName };
            }

            return atts;
        }

        /// <summary>
        /// Reads the buildings in the drawing again so that polylines or blocks added or removed
        /// since the last read show up. Each selection flag is carried over from the current list
        /// by matching the polyline handle.
        /// </summary>
        private void button_SelectBuildingPolylines_Click(object sender, RoutedEventArgs e)
        {
            var latestBuildingInfos = GetAllBuildingInfos();
            foreach (var latestBi in latestBuildingInfos)
            {
                var tempBuldingInfo = allBuildingInfos.Where(bi => bi.BuildingFace.Id.HandleId == latestBi.BuildingFace.Id.HandleId).FirstOrDefault();
                if (tempBuldingInfo != null)
                    latestBi.IsSelected = tempBuldingInfo.IsSelected;
            }
            var frm = new ZENVELOR.CommonForms.SelectPolylines(latestBuildingInfos);
            var result = frm.ShowDialog();
            // The dialog is reopened for as long as it returns Retry. Only Yes replaces the list;
            // any other result leaves the current list and label as they were.
            while (result == System.Windows.Forms.DialogResult.Retry)
            {
                 result = frm.ShowDialog();
            }

            if (result == System.Windows.Forms.DialogResult.Yes)
            {
                allBuildingInfos = frm.BuildingInfos;
                UpdateSelectedLabel();

            }
        }

        /// <summary>
        /// Returns null rather than an empty list when there are no building polylines, and logs
        /// the layer they are expected on.
        /// </summary>
        private List<Face> GetBuildingFaces(IConnectionDal conn)
        {
            var polylineFaces = modelRgstBll.GetBuildingPolylineFaces(conn: conn);
            if (polylineFaces.Count == 0)
            {
                Helper.Logger.Log("No building polylines found!" + "\n" + "The polylines must be in the layer named:" + modelRgstBll.DefaultRegLayer);
                return null;
            }
            return polylineFaces;
        }

        /// <summary>
        /// Pairs each building polyline with one detail block whose insertion point lies inside it.
        /// Polylines without such a block are left out of the result.
        /// </summary>
        private List<BuildingInfo> GetAllBuildingInfos()
        {
            var buildingFaces = GetBuildingFaces(conn: null);
            var buildingDetails = modelRgstBll.GetBuildingDetailBlocks();

            var bis = new List<BuildingInfo>();
            // If either lookup gives nothing, the result is the empty list and no pairing is
            // tried.
            if (buildingFaces.HasNoElement() || buildingDetails.HasNoElement())
                return bis;

            foreach (var face in buildingFaces)
            {
                Face cwFace = Helper.CloneObject<Face>(face);
                cwFace.JoinEnds();
                cwFace.MakeClockWise();
                // The blocks are scanned from last to first and the first match wins. Example: if
                // blocks b0 and b2 both lie inside a face, b2 is used.
                for (int i = buildingDetails.Count - 1 ; i >= 0 ; i--)
                {
                    var bd = buildingDetails[i];
                    if (cwFace.IsWithin(bd.Location))
                    {
                        // The name and floor are read from the block's attributes. Each new entry
                        // starts out selected and keeps both the original face and its clockwise
                        // clone.
                        bis.Add(new BuildingInfo()
                        {
                            BuildingName = bd.AttributeCollection["buildingname"],
                            StartingFloorName = bd.AttributeCollection["floorname"],
                            BuildingFace = face,
                            BuildingDetailBlock = bd,
                            IsSelected = true,
                            BuildingFaceCW = cwFace
                        });
                        break;
                    }
                }
            }
            
            return bis;
        }

        /// <summary>
        /// Sends the names of the selected buildings to modelRgstBll and reports how many were new.
        /// It returns false on any exception so the caller stops the step.
        /// </summary>
        private bool UpdateBuildingNames(List<BuildingInfo> selectedBuildingInfos)
        {
            richTextBox.AppendText($" Checking for new building names ...\n");
            try
            {
                var buildingNames = selectedBuildingInfos.Where(bi => bi.IsSelected).Select(bi => bi.BuildingName).ToList();
                int result = modelRgstBll.UpdateBuildingNames(buildingNames);
                // A positive result is the number of names added. The BuildingName parameter list
                // is then refreshed, and the room and window selection controls are notified so
                // their lists update.
                if (result > 0)
                {
                    uiBase.EntityBll.UpdateParameterList(Helper.ParameterMapName.BuildingName, uiBase.EntityBll.BuildingIdsSortRef);
                    ZENVELOR.WPFControls.View.SelectEntitiesControl.ParameterListChangedEvent?.Invoke(Helper.EntityType.Room, Helper.ParameterMapName.BuildingName);
                    ZENVELOR.WPFControls.View.SelectEntitiesControl.ParameterListChangedEvent?.Invoke(Helper.EntityType.Window, Helper.ParameterMapName.BuildingName);
                    richTextBox.AppendText($" {result} building name(s) added. The text file is also updated\n");
                }
                else
                {
                    richTextBox.AppendText(" done.\n");
                }
            }
            catch (Exception ex)
            {
                richTextBox.AppendText(ex.Message + "\n" + "Fix the error and Try again");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Faces moved by the last room pre-registration, kept so undo_Preregister can move them
        /// back. They are cleared when each pre-registration starts and when RegisterByModel
        /// starts.
        /// </summary>
        private List<DrasaVan.DataAccessLayer.Framework.Face> preRegRoomFaces = new List<DrasaVan.DataAccessLayer.Framework.Face>();
        private List<DrasaVan.DataAccessLayer.Framework.Face> preRegWindowFaces = new List<DrasaVan.DataAccessLayer.Framework.Face>();

        /// <summary>
        /// Opens an undo group and sends a command that carries the job name register_rooms, one of
        /// the names RegisterModelEvent_JobDone compares sender against.
        /// </summary>
        private void button_PreRegRooms_Click(object sender, RoutedEventArgs e)
        {
            uiBase.EntityBll.SendCommand("._UNDO Begin syncCommandComplete register_rooms ");
        }

        private void button_PreRegWindows_Click(object sender, RoutedEventArgs e)
        {
            uiBase.EntityBll.SendCommand("._UNDO Begin syncCommandComplete register_windows ");
        }

        /// <summary>
        /// With combine checked, the chain starts at windows when "without rooms" is also checked
        /// and at rooms otherwise. Without combine, only full registration is sent.
        /// </summary>
        private void button_RegisterByModel_Click(object sender, RoutedEventArgs e)
        {
            if (checkBox_CombinePreReg.IsChecked.GetValueOrDefault())
            {
                if (checkBox_WithoutRooms.IsChecked.GetValueOrDefault())
                    button_PreRegWindows_Click(null, null);
                else
                    button_PreRegRooms_Click(null, null);
            }

            else
                uiBase.EntityBll.SendCommand("._UNDO Begin syncCommandComplete register_model ");
        }

        /// <summary>
        /// The sender is the job name as a string. Whichever step runs, the undo group opened by
        /// the button is then closed and focus returns to the drawing window.
        /// </summary>
        public void RegisterModelEvent_JobDone(object sender, JobArgs args)
        {
            // The log expander is opened so the user sees the step's progress messages.
            logExpander.IsExpanded = true;
            if (sender.Equals("register_rooms"))
            {
                PreRegisterRooms();
            }
            else if(sender.Equals("register_windows"))
            {
                PreRegisterWindows();
            }
            else if (sender.Equals("register_model"))
            {
                RegisterByModel();
            }
            uiBase.EntityBll.SendCommand("._UNDO End ");
            BridaNex.Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);

        }

        /// <summary>
        /// Sends undo with a count of 1, which targets the last undo group, the one a registration
        /// job opens and closes.
        /// </summary>
        private void button_UndoBack_Click(object sender, RoutedEventArgs e)
        {
            uiBase.EntityBll.SendCommand("._UNDO 1 ");
        }

        /// <summary>
        /// Step 1: for each selected building, passes the usable room polylines to
        /// modelRgstBll.PreRegRoomsInBuilding and stores the faces it returns.
        /// </summary>
        private void PreRegisterRooms()
        {
            try
            {
                // Only this step clears the log, so a combined run keeps the output of all three
                // steps together.
                richTextBox.Document.Blocks.Clear();
                preRegRoomFaces.Clear();
                richTextBox.AppendText("Step 1: Starting Pre-Registration of Rooms...\n");

                 conn.StartTransaction();

                var selectedBuildingInfos = allBuildingInfos.Where(bi => bi.IsSelected).ToList();
                if (selectedBuildingInfos.HasNoElement())
                {
                    richTextBox.AppendText($" Please Select at least one Building to start Register By Model\n");
                    return;
                }

                // Building names are registered before any rooms are assigned to buildings. A
                // failure ends the step.
                if (!UpdateBuildingNames(selectedBuildingInfos))
                    return;

                var layerName = roomRgstBll.DefaultRegLayer;

                var allRoomPolylinseIds = uiBase.EntityBll.GetEntitiesContainingLayerName(layerName, conn);
                if (allRoomPolylinseIds.HasNoElement())
                {
                    richTextBox.AppendText(" No room polylines found!" + "\n" + "The polylines must be in the layer named: " + layerName + "\n");
                    return;
                }

                var allRoomFaces = new List<Face>();
                for (int i = 0; i < allRoomPolylinseIds.Length; i++)
                {
                    var face = uiBase.EntityBll.GetFaceBy(allRoomPolylinseIds[i], conn);
                    // Null faces, zero-area faces and faces already on a layer containing
                    // "_PREREG_" are skipped, so running the step again does not pick up rooms it
                    // has already pre-registered.
                    if (face != null && face.Area != 0d && !face.LayerName.ToUpper().Contains("_PREREG_"))
                        allRoomFaces.Add(face);
                }

                // The floor height tolerance is read once from the settings and used for every
                // building.
                var tolerance = RegisterSettings.Instance.FloorHeightTolerance;

                foreach (var bi in selectedBuildingInfos)
                {
                    var buildingName = bi.BuildingName;
                    var floorName = bi.StartingFloorName;
                    // A building with no name or no starting floor is skipped, and its polyline is
                    // highlighted so the user can find it.
                    if (buildingName is null || floorName is null )
                    {
                        richTextBox.AppendText($" Could not determine building name for the highlighted building polyline \n");
                        uiBase.EntityBll.HighLight(bi.BuildingFace.Id);
                        continue;
                    }
                    // A result of -1 means the floor name is not among the known floors, so the
                    // building is skipped.
                    var floorIndex = uiBase.RoomBll.GetFloorIndex(floorName);
                    if (floorIndex == -1)
                    {
                        richTextBox.AppendText($" Couldnot determine starting floor for {buildingName} Floor name must be present in the combobox.\n");
                        continue;
                    }

                    var bldgRoomFaces = modelRgstBll.PreRegRoomsInBuilding(bi,buildingName, floorIndex, allRoomFaces, tolerance, layerName, conn);
                    if (bldgRoomFaces.HasNoElement())
                    {
                        richTextBox.AppendText($" No room polylines found in {buildingName}\n");
                        continue;
                    }
                    preRegRoomFaces.AddRange(bldgRoomFaces);
                }

                // The PreReg layer filter is rebuilt to match every layer name that contains
                // "PreReg".
                uiBase.EntityBll.DeleteLayerFilter("PreReg");
                uiBase.EntityBll.CreateLayerFilter("PreReg", "NAME==\"*PreReg*\"");
                conn.CommitTransaction();
                if (preRegRoomFaces.HasElement())
                {
                    richTextBox.AppendText($" Pre-Registration of Rooms is complete. \n Check if all rooms are on correct floor\n");
                }
                else
                {
                    richTextBox.AppendText($" No Room polylines were found within the selected buildings. \n");
                }
                
                // With combine checked, Step 2 runs right away on the same shared connection.
                if ( checkBox_CombinePreReg.IsChecked.GetValueOrDefault())
                {
                     PreRegisterWindows();
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(" Error during Pre-Registration of rooms in " + uiBase.EntityBll.ModelName + "\n" + ex.Message + "\n" + ex.StackTrace);
                richTextBox.AppendText($" Error occurred! Check log file for details\n");
            }
            finally
            {
                conn?.Dispose();
            }
        }

        /// <summary>
        /// Step 2: same flow as the room step, but for window polylines, with the "without rooms"
        /// flag passed on to modelRgstBll.PreRegWindowsInBuilding.
        /// </summary>
        private void PreRegisterWindows()
        {
            try
            {
                preRegWindowFaces.Clear();
                richTextBox.AppendText("Step 2: Starting Pre-Registration of Windows...\n");
                conn.StartTransaction();

                var selectedBuildingInfos = allBuildingInfos.Where(bi => bi.IsSelected).ToList();
                if (selectedBuildingInfos.HasNoElement())
                {
                    richTextBox.AppendText($" Please Select at least one Building to start Register By Model\n");
                    return;
                }

                // Building names are updated here only when rooms are skipped. Otherwise the room
                // step has already done it.
                if (checkBox_WithoutRooms.IsChecked.GetValueOrDefault() && !UpdateBuildingNames(selectedBuildingInfos))
                    return;

                var winLayerName = winRgstBll.DefaultRegLayer;
                var roomLayerName = roomRgstBll.DefaultRegLayer;

                var allWindowFaces = new List<Face>();

                var allWindowPolylineIds = uiBase.EntityBll.GetEntitiesContainingLayerName(winLayerName, conn);
                if (allWindowPolylineIds.HasNoElement())
                {
                    richTextBox.AppendText(" No window polylines found!" + "\n" + "The polylines must be in the layer named: " + winLayerName + "\n");
                    return;
                }
                foreach (var id in allWindowPolylineIds)
                {
                    var face = uiBase.EntityBll.GetFaceBy(id, conn);
                    // The same filter as for rooms: no null faces, no zero-area faces, and nothing
                    // already pre-registered.
                    if (face != null && face.Area != 0d && !face.LayerName.ToUpper().Contains("_PREREG_"))
                        allWindowFaces.Add(face);
                }

                // Declared outside the loop but assigned again for each building before it is
                // used.
                int floorIndex = 0;
                foreach (var bi in selectedBuildingInfos)
                {
                    var buildingName = bi.BuildingName;
                    var floorName = bi.StartingFloorName;
                    if (buildingName is null || floorName is null)
                    {
                        richTextBox.AppendText($" Could not determine building name for the highlighted building polyline \n");
                        uiBase.EntityBll.HighLight(bi.BuildingFace.Id);
                        continue;
                    }
                    floorIndex = uiBase.RoomBll.GetFloorIndex(floorName);
                    if (floorIndex == -1)
                    {
                        richTextBox.AppendText($" Couldnot determine starting floor for {buildingName} Floor name must be present in the combobox.\n");
                        continue;
                    }

                    var bldgWinFaces = modelRgstBll.PreRegWindowsInBuilding(
                        bi, buildingName, floorIndex, allWindowFaces, 
                        checkBox_WithoutRooms.IsChecked.Value, 
                        winLayerName, roomLayerName, conn);

                    if (bldgWinFaces.HasNoElement())
                    {
                        richTextBox.AppendText($" No window polylines found in {buildingName}\n");
                        continue;
                    }
                    preRegWindowFaces.AddRange(bldgWinFaces);
                }
                conn.CommitTransaction();
                if (preRegWindowFaces.HasElement())
                {
                    richTextBox.AppendText($" Pre-Registration of Windows is complete.\n Check if all windows are on correct floor.\n");
                }
                else
                {
                    richTextBox.AppendText($" No Window polylines were found within the selected buildings. \n");
                }

                // With combine checked, Step 3 follows.
                if (checkBox_CombinePreReg.IsChecked.GetValueOrDefault())
                {
                    RegisterByModel();
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log("Error during Pre-Registration of windows in " + uiBase.EntityBll.ModelName + "\n" + ex.Message + "\n" + ex.StackTrace);
                richTextBox.AppendText($" Error occurred! Check log file for details.\n");
            }
            finally
            {
                conn?.Dispose();
            }
        }


        private List<Room> tempRegRooms;
        private List<Window> tempRegWindows;

        /// <summary>
        /// Step 3: registers windows and then rooms in each selected building and writes a summary
        /// from the counters. It keeps the rooms and windows it registered so they can be undone.
        /// </summary>
        private void RegisterByModel()
        {
            try
            {
                // New lists replace the old ones, so the undo button only affects the latest run.
                tempRegRooms = new List<Room>();
                tempRegWindows = new List<Window>();

                // Clearing these stops the pre-registration undo buttons from moving faces that
                // registration now owns.
                preRegRoomFaces.Clear();
                preRegWindowFaces.Clear();

                List<Window> tempWindowInRoom = new List<Window>();
                richTextBox.AppendText("Step 3: Starting Registration of Rooms and Windows...\n");
                conn.StartTransaction();

                // These counters are passed by ref and add up over all buildings. The cleanup step
                // sets the two not-registered counts, and all five decide which warnings are
                // printed.
                int fourFacedWinCount = 0;
                int notAttachedWinCount = 0;
                int notRegisteredRoomCount = 0;
                int notRegisteredWinCount = 0;
                int lessThanFiveHairlinesCount = 0;

                var selectedBuildingInfos = allBuildingInfos.Where(bi => bi.IsSelected).ToList();
                if (selectedBuildingInfos.HasNoElement())
                {
                    richTextBox.AppendText($" Please Select at least one Building to start Register By Model\n");
                    return;
                }

                var buildings = modelRgstBll.GetBuildingDetailBlocks(conn);
                var subPolylines = modelRgstBll.GetBuildingSubPolylineFaces(conn);

                if (buildings.Count == 0)
                {
                    richTextBox.AppendText(" No building detail block found. They must be in the layer named: " + modelRgstBll.DefaultRegLayer + "\n");
                    return;
                }

                bool addWinLabel = RegisterSettings.Instance.AddLabels;

                double tolerance = RegisterSettings.Instance.WindowDetectionTolerance;

                // Template window and room are filled once from the two registration controls and
                // then shared by every building.
                Window tempWindow = new Window();
                RegisterWinControl.SetProperties(tempWindow);

                Room room = new Room() { Face = new Face() };
                RegisterRoomControl.SetProperties(room);

                string winLayerName = winRgstBll.DefaultRegLayer;
                string roomLayerName = roomRgstBll.DefaultRegLayer;

                List<string> floorNames = new List<string>();
                foreach (var bi in selectedBuildingInfos)
                {
                    var buildingName = bi.BuildingName;
                    var floorName = bi.StartingFloorName;
                    if (buildingName is null || floorName is null)
                    {
                        richTextBox.AppendText($" Could not determine building name for the highlighted building polyline \n");
                        uiBase.EntityBll.HighLight(bi.BuildingFace.Id);
                        continue;
                    }
                    // The list receives building names and is passed to PostRegistrationCleanUp
                    // after the loop.
                    floorNames.Add(buildingName);

                    var floorIndex = uiBase.RoomBll.GetFloorIndex(floorName);
                    if (floorIndex == -1)
                    {
                        richTextBox.AppendText($" Couldnot determine starting floor for {buildingName} Floor name must be present in the combobox.\n");
                        continue;
                    }
                   
                    // The building's own polyline comes first. Sub polylines whose centre lies
                    // inside the clockwise building face are added, and the list is then sorted by
                    // centre height, lowest first.
                    List<Face> subFaces = new List<Face>() { bi.BuildingFace };
                    foreach (var sub in subPolylines)
                    {
                        if (bi.BuildingFaceCW.IsWithin(sub.Centre))
                        {
                            subFaces.Add(sub);
                        }
                    }
                    subFaces = subFaces.OrderBy(f=>f.Centre.Z).ToList();

                    bool addRoomLabel = false;
                    // Room labels are added only when window labels are on and the saved window
                    // label settings file has roomRef set. If the file is missing or cannot be
                    // read, details is null and room labels stay off.
                    if (addWinLabel)
                    {
                        LabelDetails details = null;
                        string fileName = "WindowLbl.UIN";
                        string lblFile = Path.Combine(Helper.GetTempFolder(), "UserInput", "Labels", fileName);
                        details = SerializationHelper.ProtoBufHelper.DeSerializeX<LabelDetails>(lblFile);
                        if (details != null)
                        {
                            addRoomLabel = details.roomRef;
                        }
                    }

                    var leastRegisteredWindows = modelRgstBll.RegisterWindowsInBuilding(subFaces,buildingName,floorIndex , tempWindow, addWinLabel , winLayerName , conn);
                    tempRegWindows.AddRange(leastRegisteredWindows);

                    richTextBox.AppendText($"{UIHelper.EntityCountPrefix(leastRegisteredWindows.Count, "Window")} registered in the building : {buildingName}\n");

                    int newRegRoomCount = 0;
                    // The building's first vertex, converted by GetTranslationPoint, is passed as
                    // a reference point. The tuple returns the registered rooms first and the
                    // windows found in them second.
                    var tuppleRoomWindow = modelRgstBll.RegisterRoomsInBuilding(buildingName, floorIndex, room, addWinLabel , tolerance , 
                        uiBase.GetTranslationPoint(bi.BuildingFace.Vertecies[0]), 
                        ref fourFacedWinCount , ref notAttachedWinCount , ref lessThanFiveHairlinesCount , ref newRegRoomCount , roomLayerName , conn);
                    tempRegRooms.AddRange(tuppleRoomWindow.Item1);
                    tempWindowInRoom.AddRange(tuppleRoomWindow.Item2);

                    richTextBox.AppendText($"{UIHelper.EntityCountPrefix(newRegRoomCount, "Room")} registered in the building : {buildingName}\n");

                    // The current UCS is saved, labels are added in the world system, and the
                    // saved UCS is restored afterwards.
                    if (addRoomLabel)
                    {
                        var UCS = uiBase.EntityBll.GetUCS();
                        uiBase.EntityBll.SetUCSToWorld();
                        new TextBll().AddWindowLabel(tuppleRoomWindow.Item2, false, conn);
                        uiBase.EntityBll.SetUCS(UCS);
                    }
                }

                richTextBox.AppendText($" Preparing summary...");
                // Runs once after all buildings, using the names collected above, and sets the
                // not-registered room and window counts.
                modelRgstBll.PostRegistrationCleanUp(floorNames,ref notRegisteredWinCount, ref notRegisteredRoomCount , 
                    winLayerName, roomLayerName, conn);
                richTextBox.AppendText($" done\n");

                if (notRegisteredRoomCount > 0)
                {
                    // Each message picks singular or plural. Example: a count of 1 gives "1 Room
                    // polyline is not registered", and a count of 3 gives "3 Room polylines are
                    // not registered".
                    richTextBox.AppendText($" Error !! " + notRegisteredRoomCount.ToString() + " Room polyline" + (notRegisteredRoomCount == 1 ? " is " : "s are") + " not registered.\n");
                }
                if (notRegisteredWinCount > 0)
                {
                    richTextBox.AppendText($" Error !! " + notRegisteredWinCount.ToString() + " Window polyline" + (notRegisteredWinCount == 1 ? " is " : "s are") + " not registered.\n");
                }
                if (fourFacedWinCount > 0)
                {
                    richTextBox.AppendText($" Error !! " + fourFacedWinCount.ToString() + " Window" + (fourFacedWinCount == 1 ? " is " : "s are") + " facing inside.\n");
                }
                if (notAttachedWinCount > 0)
                {
                    richTextBox.AppendText($" Warning ! " + notAttachedWinCount.ToString() + " Window" + (notAttachedWinCount == 1 ? " is " : "s are") + " not attached to any room.\n");
                }
                if (lessThanFiveHairlinesCount > 0)
                {
                    richTextBox.AppendText($" Warning ! " + lessThanFiveHairlinesCount.ToString() + " Window" + (lessThanFiveHairlinesCount == 1 ? " is " : "s are") + " slightly inclined.\n");
                }

                conn.CommitTransaction();
                uiBase.EntityBll.RefreshScreen();
                richTextBox.AppendText($"Registration by model is complete.\n Please see log file for detail\n");

                // Windows whose UniqueId also appears among the room-attached windows are removed
                // from the list, so UnRegisterWindow only handles windows not reported with a
                // room.
                if (tempRegWindows.HasElement() && tempWindowInRoom.HasElement())
                {
                    tempRegWindows = tempRegWindows.Where(w => !tempWindowInRoom.Any(t => t.UniqueId == w.UniqueId)).ToList();
                }

            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex, "Error during Registration of rooms and windows in " + uiBase.EntityBll.ModelName);
                richTextBox.AppendText($" Error occurred! Check log file for details\n");
                // For an out-of-range error, its message is also shown in the log panel besides
                // being written to the log file.
                if (ex is ArgumentOutOfRangeException)
                {
                    richTextBox.AppendText(ex.Message);
                }
            }
            finally
            {
                conn?.Dispose();
            }
        }
        /// <summary>
        /// Pre-registering rooms alone is disabled when either combine or "without rooms" is
        /// checked.
        /// </summary>
        private void checkBox_WithoutRooms_CheckedChanged(object sender, RoutedEventArgs e)
        {
            bool isEnabled = !(checkBox_CombinePreReg.IsChecked.GetValueOrDefault() || checkBox_WithoutRooms.IsChecked.GetValueOrDefault());
            button_PreRegRooms.IsEnabled = isEnabled;
            button_PreRegisterRoom_Undo.IsEnabled =isEnabled;
        }

        /// <summary>
        /// Room buttons are enabled only when neither box is checked. Window buttons are enabled
        /// only when IsChecked is neither true nor null, so an indeterminate state also disables
        /// them.
        /// </summary>
        private void checkBox_CombinePreReg_CheckedChanged(object sender, RoutedEventArgs e)
        {
            bool roomControlsEnabled = true;
            if (checkBox_CombinePreReg.IsChecked.GetValueOrDefault() ||
                checkBox_WithoutRooms.IsChecked.GetValueOrDefault())
            {
                roomControlsEnabled = false;
            }

            button_PreRegRooms.IsEnabled = roomControlsEnabled;
            button_PreRegisterRoom_Undo.IsEnabled = roomControlsEnabled;

            bool winControlsEnabled = checkBox_CombinePreReg.IsChecked == false ;
            button_PreRegWindows.IsEnabled = winControlsEnabled;
            button_PreRegisterWindow_Undo.IsEnabled = winControlsEnabled;
        }


        /// <summary>
        /// Expanding one of the two expanders collapses the other. The expanders are compared by
        /// Name.
        /// </summary>
        private void layer_Log_Expander_Expanded(object sender, RoutedEventArgs e)
        {
            var otherExpanders = new List<Expander> { layerActionsExpander, logExpander };
            var curExpander = sender as Expander;
            if (curExpander is null) return;

            foreach (var exp in otherExpanders)
            {
                if (exp is not null && exp.Name != curExpander.Name)
                    exp.IsExpanded = false;
            }
        }


        /// <summary>
        /// Uses the stored faces for the given mode: "window" selects window faces and any other
        /// value selects room faces. Each face's entity is put back on the layer named by that
        /// face, with the layer created first, all inside one transaction.
        /// </summary>
        private void undo_Preregister(string defaultRegLayer,string mode)
        {
            try
            {
                var idsToUndo = mode == "window" ? preRegWindowFaces : preRegRoomFaces;
                if (idsToUndo.HasNoElement())
                {
                    richTextBox.AppendText($" No pre-registered {mode} found to undo.\n");
                    return;
                }

                conn.StartTransaction();
                foreach (var face in idsToUndo)
                {
                    var layerName = face.LayerName;
                    uiBase.EntityBll.CreateLayer(layerName, Color.Empty);
                    uiBase.EntityBll.UpdateEntityLayer(face.Id, layerName, conn);
                }
                conn.CommitTransaction();

                BridaNex.Helper.SetFocus(uiBase.EntityBll.MainWindowHandlePtr);
                uiBase.EntityBll.RefreshScreen();
                richTextBox.AppendText("Undo pre register " + mode + " is complete.\n");
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex, "Error during undo pre-registered " + mode);
                richTextBox.AppendText($"Error: Failed to undo pre-registered " + mode + ".\n");
            }
            finally
            {
                conn?.Dispose();
            }
        }

        /// <summary>
        /// Rooms are undone before windows. Each call returns at once if its list from the last
        /// registration is empty.
        /// </summary>
        private void button_RegisterByModel_Undo_Click(object sender, RoutedEventArgs e)
        {
            UnRegsiterRoom();
            UnRegisterWindow();
        }

        /// <summary>
        /// Keeps the newest log line in view after each append.
        /// </summary>
        private void richTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            richTextBox.ScrollToEnd();
        }

        private void button_PreRegisterWindow_Undo_Click(object sender, RoutedEventArgs e)
        {
            undo_Preregister(winRgstBll.DefaultRegLayer ,"window");
        }

        private void button_PreRegisterRoom_Undo_Click(object sender, RoutedEventArgs e)
        {
            undo_Preregister(roomRgstBll.DefaultRegLayer,"room");
        }

        /// <summary>
        /// Deletes every room from the last registration, including its bottom and top faces. Each
        /// deletion has its own try, so a failure on one room is counted and logged, and the loop
        /// moves on to the next room.
        /// </summary>
        private void UnRegsiterRoom()
        {
            if (tempRegRooms.HasNoElement())
                return;
            int unRegCount = 0 ;
            bool deleteTopFace = true;
            bool deleteBottomFace = true;
           List<ID> roomIDs = new List<ID>();
            try
            {
                conn.StartTransaction();
                foreach (var room in tempRegRooms)
                {
                    roomIDs.Add(room.Face.Id);
                    room.Windows?.ForEach(w =>
                        {
                            roomIDs.Add(w.Face.Id);
                        });
                    bool deleteSuccess = false;
                    try
                    {
                        deleteSuccess = roomRgstBll.Delete(room, deleteBottomFace, deleteTopFace, conn: conn);
                    }
                    catch
                    {
                        deleteSuccess = false;
                    }

                    if (!deleteSuccess)
                    {
                        unRegCount++;
                        Helper.Logger.Log("Cannot unregister room: ", room.UniqueId);
                    }
                }
                conn.CommitTransaction();

                richTextBox.AppendText($"Undo registered room is complete.\n");

                if (unRegCount > 0)
                {
                    richTextBox.AppendText($"Error: Failed to undo registered for {unRegCount} rooms.\n");
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log("Error during undo registered room " + uiBase.EntityBll.ModelName + "\n" + ex.Message + "\n" + ex.StackTrace);
                richTextBox.AppendText($"Error: Failed to undo registered room.\n");
            }
            finally
            {
                conn?.Dispose();
            }
        }

        /// <summary>
        /// Deletes each window kept from the last registration, along with its room face. Failures
        /// are counted per window the same way as for rooms.
        /// </summary>
        private void UnRegisterWindow()
        {
            if (tempRegWindows.HasNoElement())
                return;

            int unRegCount = 0;
            bool deleteRoomFace = true;
            try
            {
                conn.StartTransaction();
                foreach (var window in tempRegWindows)
                {
                    bool deleteSuccess = false;
                    try
                    {
                        // A window without an Id takes its face's Id, so Delete receives a window
                        // that has one.
                        if (window.Id == null)
                        {
                            window.Id = window.Face.Id;
                        }
                        deleteSuccess = winRgstBll.Delete(window, deleteRoomFace, conn: conn);
                    }
                    catch
                    {
                        deleteSuccess = false;
                    }

                    if (!deleteSuccess)
                    {
                        unRegCount++;
                        Helper.Logger.Log("Cannot unregister window: ", window.UniqueId);
                    }
                }
                conn.CommitTransaction();

                richTextBox.AppendText($"Undo registered window is complete.\n");

                if (unRegCount > 0)
                {
                    richTextBox.AppendText($"Error: Failed to undo registered for {unRegCount} window.\n");
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log("Error during undo registered window " + uiBase.EntityBll.ModelName + "\n" + ex.Message + "\n" + ex.StackTrace);
                richTextBox.AppendText($"Error: Failed to undo registered window.\n");
            }
            finally
            {
                conn?.Dispose();
            }
        }
    }
}
