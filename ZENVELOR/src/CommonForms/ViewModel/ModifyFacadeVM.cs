/*
 * Backs the facade editing dialog, where each facade is a protobuf-serialized list of Mesh objects
 * kept in a ".MSH" file and drawn as coloured entities. The facade list comes from the files in
 * the facade folder, and ticking entries drives HighlightFacade. HighlightFacade and
 * ChangeFacadeHighlightColor recolour drawing entities inside transactions on the shared _conn.
 * selectedObjectMeshes holds meshes whose own colour is later reapplied, and meshesToHighlight
 * holds copies that carry the highlight colour. Editing is a two-step flow: SelectFacades gathers
 * face IDs into _newFacesID, merges them with the stored facade and regenerates the meshes, then
 * Button_AddRemove_Click writes those meshes back to the file.
 */
using BridaNex;
using SelteVel;
using ZENVELOR.CommonForms.Model;
using ZENVELOR.CommonForms.View;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.ViewModel;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using SerializationHelper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ZENVELOR.CommonForms.ViewModel
{
    /// <summary>
    /// Each UI property writes through to the ModifyFacadeModel in _facade and raises Changed with
    /// its own name, so the model must exist before any property is read or set.
    /// </summary>
    public class ModifyFacadeVM : ViewModelBase
    {
        //Fields
        private IConnectionDal _conn;
        /// <summary>
        /// Root folder whose "Facades" subfolder holds the ".MSH" files that highlighting,
        /// updating, unregistering and add/remove read or write.
        /// </summary>
        private string _meshDir;
        /// <summary>
        /// Folder that GetAllFacade enumerates to build the list and that Button_Rename_Click moves
        /// files within.
        /// </summary>
        protected string _facadeDir;
        protected ZENVELORBase _uiBase;
        protected FacadeBll facadeBll = new FacadeBll();
        private ModifyFacadeModel _facade;
        /// <summary>
        /// Text spliced into the selection prompts and hint messages in SelectFacades.
        /// </summary>
        private readonly string threeDFace = "3D";
        private bool _ignoreDuplicates = true;
        private Dictionary<int, Int16> CadColorsMapDict;
        /// <summary>
        /// Face IDs gathered over repeated Select clicks; only Button_ClearSelection_Click and
        /// Button_AddRemove_Click empty it.
        /// </summary>
        private List<ID> _newFacesID = new List<ID>();
        /// <summary>
        /// Entity ID and mesh pairs; passing this list to ChangeFacadeHighlightColor applies each
        /// mesh's own Color to its entity, which is how highlighting is undone.
        /// </summary>
        public List<KeyValuePair<ID, Mesh>> selectedObjectMeshes = new List<KeyValuePair<ID, Mesh>>();
        /// <summary>
        /// Copies of facade meshes that carry the highlight colour; HighlightFacade clears and
        /// rebuilds it on each call.
        /// </summary>
        protected List<KeyValuePair<ID, Mesh>> meshesToHighlight = new List<KeyValuePair<ID, Mesh>>();
        private readonly SELLARIOProgressBarViewModel _pBar;

        //Properties
        [System.ComponentModel.TypeConverter(typeof(LengthConverter))]
        public double ColorPickerWidth { get; set; } = 180;
        public double ColorPreviewWidth { get; set; } = 22;

        //UI Properities
        public ObservableCollection<SelectedFacade> FacadeNames { get { return _facade.FacadeNames; } set { _facade.FacadeNames = value; Changed("FacadeNames"); } }
        /// <summary>
        /// Assigning any of these replaces the model value and notifies the view; FacadeNames is
        /// usually replaced as a whole collection so bound lists refresh.
        /// </summary>
        public double MeshLength { get { return _facade.MeshLength; } set { _facade.MeshLength = value; Changed("MeshLength"); } }
        public ObservableCollection<string> SelectionType { get { return _facade.SelectionType; } set { _facade.SelectionType = value; Changed("SelectionType"); } }
        public string SelectedSlectionType { get { return _facade.SelectedSlectionType; } set { _facade.SelectedSlectionType = value; Changed("SelectedSlectionType"); } }
        public string HighlightColorName { get { return _facade.HighlightColorName; } set { _facade.HighlightColorName = value; Changed("HighlightColorName"); } }
        public System.Windows.Media.Brush HighlightColor { get { return _facade.HighlightColor; } set { _facade.HighlightColor = value; Changed("HighlightColor"); } }
        public string SelectedFacade { get { return _facade.SelectedFacade; } set { _facade.SelectedFacade = value; Changed("SelectedFacade"); } }
        public string RenameFacade { get { return _facade.RenameFacade; } set { _facade.RenameFacade = value; Changed("RenameFacade"); } }
        public Visibility EditFormVisibility { get { return _facade.EditFormVisibility; } set { _facade.EditFormVisibility = value; Changed("EditFormVisibility"); } }
        public Visibility RenameFormVisibility { get { return _facade.RenameFormVisibility; } set { _facade.RenameFormVisibility = value; Changed("RenameFormVisibility"); } }
        public string FacadeActionText { get { return _facade.FacadeActionText; } set { _facade.FacadeActionText = value; Changed("FacadeActionText"); } }
        public FacadeAction ActionType { get { return _facade.ActionType; } set { _facade.ActionType = value; Changed("ActionType"); } }
        public bool IsMeshLengthEnable { get { return _facade.IsMeshLengthEnable; } set { _facade.IsMeshLengthEnable = value; Changed("IsMeshLengthEnable"); } }
        public string HintText { get { return _facade.HintText; } set { _facade.HintText = value; Changed("HintText"); } }
        public Visibility SelectionHintVisibility { get { return _facade.SelectionHintVisibility; } set { _facade.SelectionHintVisibility = value; Changed("SelectionHintVisibility"); } }

        //Commands
        public CommandHandler QueryAllCommand { get { return new CommandHandler(Button_ReloadAll_Click); } }
        /// <summary>
        /// Each getter builds a new CommandHandler around its handler on every read, so the command
        /// objects are not cached.
        /// </summary>
        public CommandHandler UnregisterCommand { get { return new CommandHandler(Button_Unregister_Click); } }
        public CommandHandler UpdateCommand { get { return new CommandHandler(Button_UpdateFacade_Click); } }
        public CommandHandler ColorCommand { get { return new CommandHandler(Button_Color_Click); } }
        public CommandHandler SelectCommand { get { return new CommandHandler(Button_Select_Click); } }
        public CommandHandler RenameCommand { get { return new CommandHandler(Button_Rename_Click); } }
        public CommandHandler ClearSelectionCommand { get { return new CommandHandler(Button_ClearSelection_Click); } }
        public CommandHandler AddRemoveCommand { get { return new CommandHandler(Button_AddRemove_Click); } }

        /// <summary>
        /// The folders are created before GetAllFacade runs because Directory.GetFiles throws when
        /// the folder does not exist; CreateDirectory does nothing when it already exists.
        /// </summary>
        public ModifyFacadeVM(ZENVELORBase uiBase, SELLARIOProgressBarViewModel pBar)
        {
            _uiBase = uiBase;
            _pBar = pBar;
            _conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
            _meshDir = _uiBase.EntityBll.DocumentMeshFolder;
            Directory.CreateDirectory(_meshDir);
            _facadeDir = _uiBase.EntityBll.DocumentFacadesFolder;
            Directory.CreateDirectory(_facadeDir);

            // SetBrushColor returns a pair: Item1 is cast to a WPF Brush and Item2 is the colour's
            // display name.
            var defaultHighlightColor = _uiBase.SetBrushColor(Settings.Instance.ConfigSection.Facade.HighlightCol);
            var facadeNamesWithDetails = GetAllFacade();
            // _facade is assigned only here, so no property getter may run earlier in the
            // constructor.
            _facade = new ModifyFacadeModel
            {
                FacadeNames = new ObservableCollection<SelectedFacade>(facadeNamesWithDetails),
                MeshLength = Settings.Instance.ConfigSection.Facade.QuadLength,
                SelectionType = new ObservableCollection<string>(GetGroupNames()),
                HighlightColor = (System.Windows.Media.Brush)defaultHighlightColor.Item1,
                HighlightColorName = defaultHighlightColor.Item2,
                EditFormVisibility = Visibility.Collapsed,
                RenameFormVisibility = Visibility.Collapsed,
                IsMeshLengthEnable = true,
                SelectionHintVisibility = Visibility.Collapsed
            };
            // Uses the first entry of GetGroupNames, which is "Solids/Regions/Polylines" unless a
            // subclass overrides it; an empty list gives null.
            _facade.SelectedSlectionType = SelectionType.FirstOrDefault();
        }

        /// <summary>
        /// Clears the current highlight, then loads the mesh file of each ticked facade and
        /// recolours its entities with the configured highlight colour. Errors are only logged.
        /// </summary>
        public virtual void HighlightFacade()
        {
            try
            {
                _uiBase.EntityBll.UnHighLight();
                // Reapplies the stored colours of the previously highlighted meshes before the new
                // selection is drawn.
                if (selectedObjectMeshes.HasElement())
                {
                    ChangeFacadeHighlightColor(selectedObjectMeshes);
                    selectedObjectMeshes.Clear();
                }

                // meshesToHighlight builds up across the loop below, so each
                // ChangeFacadeHighlightColor call recolours every facade handled so far.
                meshesToHighlight.Clear();

                var selectedFacades = FacadeNames.Where(x => x.IsSelected).ToList();
                var selectedFacadeCount = selectedFacades.Count();

                // With nothing ticked, the status line is blanked and no facade is drawn
                // highlighted.
                if (selectedFacadeCount == 0)
                {
                    ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, string.Empty);
                    return;
                }

                foreach (var item in selectedFacades)
                {
                    var meshPath = Path.Combine(_meshDir, "Facades", item.FacadeName + ".MSH");
                    if (File.Exists(meshPath))
                    {
                        var meshes = ProtoBufHelper.DeSerialize<List<Mesh>>(meshPath);
                        if (meshes.HasElement())
                        {
                            facadeBll.GetIDsFromMesh(meshes);
                            // MeshLength follows the first mesh of each facade, so with several
                            // ticked facades the last one that loads wins.
                            SetMeshLength(meshes[0]);
                            var highlightColor = System.Drawing.Color.FromArgb(Settings.Instance.ConfigSection.Facade.HighlightCol);
                            AddToHighlightedObjects(meshes, highlightColor);
                            ChangeFacadeHighlightColor(meshesToHighlight);
                        }
                    }
                }
                BridaNex.Helper.SetFocus(_uiBase.EntityBll.MainWindowHandlePtr);
                // For example, two ticked out of five listed facades gives "Selected: 2 of 5".
                ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, $"Selected: {selectedFacadeCount} of {FacadeNames.Count}");
            }
            catch (Exception exc)
            {
                BridaNex.Helper.Logger.Log(exc.Message);
            }
        }

        /// <summary>
        /// Hook for subclasses, empty here; it runs inside the recolour transaction, after the
        /// colours are set and before the refresh and commit.
        /// </summary>
        protected virtual void ChangeViewDisplayStyle()
        {
        }

        /// <summary>
        /// Sets each entity (pair key) to its mesh's Color in one transaction, then refreshes the
        /// screen. An empty list returns before any transaction starts. Errors are logged and not
        /// rethrown, and the connection is disposed in finally whether or not the commit ran.
        /// </summary>
        private void ChangeFacadeHighlightColor(List<KeyValuePair<ID, Mesh>> meshes)
        {
            if (meshes.HasNoElement())
            {
                return;
            }

            try
            {
                _conn.StartTransaction();

                foreach (var mesh in meshes)
                {
                    _uiBase.EntityBll.ChangeColor(mesh.Key, mesh.Value.Color, _conn);
                }
                ChangeViewDisplayStyle();

                BridaNex.Helper.SetFocus(_uiBase.EntityBll.MainWindowHandlePtr);
                _uiBase.EntityBll.RefreshScreen();
                _conn.CommitTransaction();
            }
            catch (Exception exc)
            {
                BridaNex.Helper.Logger.Log(exc, "Error occurred when reseting Facade highlight colour", LogCategory.Error);
            }
            finally
            {
                _conn?.Dispose(true);
            }
        }

        /// <summary>
        /// Takes object so it can serve as a callback with an untyped argument; an argument of any
        /// other type becomes null through the as cast.
        /// </summary>
        public virtual void ChangeFacadeHighlightColorWrapper(object _meshes)
        {
            var meshes = _meshes as List<KeyValuePair<ID, Mesh>>;
            ChangeFacadeHighlightColor(meshes);
        }

        /// <summary>
        /// Appends the meshes that have an Id without clearing the list first; meshes with a null
        /// Id are skipped.
        /// </summary>
        protected void AddToSelectedObjects(List<Mesh> meshes)
        {
            if (meshes.HasNoElement())
            {
                return;
            }

            try
            {
                foreach (var mesh in meshes)
                {
                    if (mesh.Id != null)
                    {
                        selectedObjectMeshes.Add(new KeyValuePair<ID, Mesh>(mesh.Id, mesh));
                    }
                }
            }
            catch (Exception exc)
            {
                BridaNex.Helper.Logger.Log(exc.Message);
            }
        }

        /// <summary>
        /// For each mesh with an Id, queues a highlight copy and records the original in
        /// selectedObjectMeshes, so the original colour can be reapplied later. Meshes without an
        /// Id are skipped.
        /// </summary>
        protected virtual void AddToHighlightedObjects(List<Mesh> meshes, System.Drawing.Color highlightColor)
        {
            if (meshes.HasNoElement())
            {
                return;
            }

            foreach (var item in meshes)
            {
                if (item.Id != null)
                {
                    // The copy gets a cloned Id and only the highlight colour; the original mesh
                    // keeps its own colour.
                    var replacementMesh = new Mesh
                    {
                        Id = item.Id.Clone(),
                        Color = highlightColor
                    };
                    var replacementMesh1 = replacementMesh;
                    // The native object is assigned to the cloned Id explicitly, so recolouring
                    // the copy targets the same drawing entity as the original.
                    replacementMesh1.Id.NativeObject = item.Id.NativeObject;
                    meshesToHighlight.Add(new KeyValuePair<ID, Mesh>(replacementMesh1.Id, replacementMesh1));
                    selectedObjectMeshes.Add(new KeyValuePair<ID, Mesh>(item.Id, item));
                }
            }
        }

        /// <summary>
        /// Rebuilds one facade file at the current MeshLength: it reads the stored meshes, takes
        /// their face IDs, creates new meshes and overwrites the file. A blank path or an empty
        /// file returns early, and the finally block still disposes the connection.
        /// </summary>
        protected virtual void UpdateMeshLength(object _facadeFullPath)
        {
            try
            {
                var facadeFullPath = _facadeFullPath as string;
                if (string.IsNullOrWhiteSpace(facadeFullPath))
                {
                    return;
                }

                var meshes = ProtoBufHelper.DeSerialize<List<Mesh>>(facadeFullPath);
                if (meshes.HasNoElement())
                {
                    return;
                }

                //Get the Ids from the meshes we created and apply it as an entity layer
                var ids = facadeBll.GetIDsFromMesh(meshes);
                // MeshLength is read once, so the whole facade is regenerated with a single
                // length.
                var meshLength = MeshLength;

                _conn.StartTransaction();
                // Color.Empty is passed, unlike SelectFacades, which passes the highlight colour.
                var newMeshes = facadeBll.CreateMeshes(ids, meshLength, System.Drawing.Color.Empty, Settings.Instance.ConfigSection.Facade.IgnoreFaces, _conn);
                //update mesh on file
                if (newMeshes.HasElement())
                {
                    // After overwriting, the reload rebuilds the list from disk and undoes the
                    // current highlight.
                    ProtoBufHelper.Serialize(newMeshes, facadeFullPath);
                    Button_ReloadAll_Click();
                }
                else
                {
                    // The transaction is still committed on this path; only the file is left
                    // untouched.
                    _uiBase.EntityBll.DisplayMessage("No meshes found on the selected facade");
                }

                _conn.CommitTransaction();
            }
            catch (Exception exc)
            {
                BridaNex.Helper.Logger.Log(exc, "Error occurred when updating the facade", LogCategory.Error);
            }
            finally
            {
                _conn.Dispose(false);
            }
        }

        /// <summary>
        /// Stores the current mesh length and highlight colour in the shared settings.
        /// Button_Color_Click, SelectFacades and the update command call it.
        /// </summary>
        protected void SaveSettings()
        {
            Settings.Instance.ConfigSection.Facade.QuadLength = MeshLength;
            Settings.Instance.ConfigSection.Facade.HighlightCol = _uiBase.GetBrushColor(HighlightColor);
            Settings.Update();
        }

        /// <summary>
        /// Rebuilds the list from disk, so every IsSelected flag is reset to false. It then
        /// reapplies the stored colours of the highlighted meshes and forgets them.
        /// </summary>
        protected virtual void Button_ReloadAll_Click()
        {
            try
            {
                ModifyDialogBase.StatusMessageChangedEvent(this, $"Searching facade.");
                FacadeNames = new ObservableCollection<SelectedFacade>(GetAllFacade());
                ChangeFacadeHighlightColor(selectedObjectMeshes);
                selectedObjectMeshes.Clear();
                ModifyDialogBase.StatusMessageChangedEvent(this, FacadeNames.HasElement() ? $"{FacadeNames.Count} facade fetched." : "Facade not found.");
            }
            catch (Exception exc)
            {
                BridaNex.Helper.Logger.Log(exc.Message);
                ModifyDialogBase.StatusMessageChangedEvent(this, "Error occurred when fetching facade.");
            }
        }

        /// <summary>
        /// For each ticked facade, removes its drawing layers and entities through ClearResult,
        /// deletes its mesh file if present and drops it from the list.
        /// </summary>
        protected virtual void Button_Unregister_Click()
        {
            try
            {
                // ToList takes a copy, so removing items from FacadeNames inside the loop does not
                // disturb the enumeration.
                var selectedFacadeNames = FacadeNames.Where(x => x.IsSelected).ToList();
                var totalSelectedFacadeCount = selectedFacadeNames.Count();
                if (totalSelectedFacadeCount == 0)
                {
                    return;
                }

                var names = new List<string>();
                foreach (var facade in selectedFacadeNames)
                {
                    names.Add(facade.FacadeName);
                }

                // ClearResult runs before the files are deleted, and its errors are shown rather
                // than thrown, so the files are still deleted when layer removal fails.
                ClearResult(names);

                foreach (var item in selectedFacadeNames)
                {
                    var fileName = item.FacadeName + ".MSH";
                    var fullPath = Path.Combine(_meshDir, "Facades", fileName);
                    if (File.Exists(fullPath))
                    {
                        File.Delete(fullPath);
                    }
                    FacadeNames.Remove(item);
                }
                // Reapplies the stored colours; selectedObjectMeshes is not emptied here.
                ChangeFacadeHighlightColor(selectedObjectMeshes);

                ModifyDialogBase.StatusMessageChangedEvent(this, $"{totalSelectedFacadeCount} facade unregistered.");
            }
            catch (Exception exc)
            {
                MessageBox.Show("Something went wrong while deleting facade.", "Delete Facade", MessageBoxButton.OK, MessageBoxImage.Error);
                BridaNex.Helper.Logger.Log(exc.Message);
            }
        }

        /// <summary>
        /// Re-meshes every ticked facade whose file exists, then saves settings and reports the
        /// count.
        /// </summary>
        private void Button_UpdateFacade_Click()
        {
            try
            {
                var selectedFacades = FacadeNames.Where(x => x.IsSelected);
                if (!selectedFacades.Any())
                {
                    return;
                }

                // The count includes ticked facades whose file is missing, so the status can
                // report more facades than were regenerated.
                var count = selectedFacades.Count();
                foreach (var item in selectedFacades)
                {
                    var fullPath = Path.Combine(_meshDir, "Facades", item.FacadeName + ".MSH");
                    if (File.Exists(fullPath))
                    {
                        if (selectedObjectMeshes.HasElement())
                        {
                            // The first UpdateMeshLength call reloads the list and clears
                            // selectedObjectMeshes, so later iterations normally skip this step.
                            ChangeFacadeHighlightColorWrapper(selectedObjectMeshes);
                        }
                        UpdateMeshLength(fullPath);
                    }
                }
                SaveSettings();

                ModifyDialogBase.StatusMessageChangedEvent(this, $"{count} facade(s) updated.");
            }
            catch (Exception exc)
            {
                BridaNex.Helper.Logger.Log(exc.Message);
            }
        }

        /// <summary>
        /// Opens a colour dialog seeded with the saved highlight colour; a null result, such as a
        /// cancelled dialog, leaves the brush, name and settings unchanged.
        /// </summary>
        private void Button_Color_Click()
        {
            try
            {
                var color = _uiBase.SetBrushColorFromDialog(Settings.Instance.ConfigSection.Facade.HighlightCol);
                if (color != null)
                {
                    HighlightColor = (System.Windows.Media.Brush)color.Item1;
                    HighlightColorName = color.Item2;

                    SaveSettings();
                }
            }
            catch (Exception exc)
            {
                BridaNex.Helper.Logger.Log(exc.Message);
            }
        }

        private void Button_Select_Click()
        {
            SelectFacades();
        }

        /// <summary>
        /// Renames a facade file in _facadeDir from SelectedFacade to RenameFacade, asks before
        /// replacing an existing target, and then renames matching list entries.
        /// </summary>
        protected virtual void Button_Rename_Click()
        {
            try
            {
                var oldFullPath = Path.Combine(_facadeDir, SelectedFacade + ".MSH");
                if (File.Exists(oldFullPath))
                {
                    var newFullPath = Path.Combine(_facadeDir, RenameFacade + ".MSH");
                    if (File.Exists(newFullPath))
                    {
                        // Answering Yes replaces the existing target file below.
                        if (MessageBox.Show(RenameFacade + " already exist in your destination folder. Do you want to overwrite it?", "", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                        {
                            return;
                        }
                    }

                    // The drawing layers of the old name are removed before the file moves.
                    ClearResult(new List<string>() { SelectedFacade });
                    // File.Move fails when the destination exists, so a confirmed target is
                    // deleted first. A case-only rename gives paths that are equal ignoring case,
                    // so the source file is never deleted.
                    if (File.Exists(newFullPath) && !string.Equals(newFullPath, oldFullPath, StringComparison.OrdinalIgnoreCase))
                    {
                        File.Delete(newFullPath);
                    }
                    File.Move(oldFullPath, newFullPath);
                }
                // The form is collapsed and the list renamed even when the old file is missing.
                RenameFormVisibility = Visibility.Collapsed;

                UpdateFacadeNames();
            }
            catch (Exception exc)
            {
                BridaNex.Helper.Logger.Log(exc.Message);
            }
        }

        /// <summary>
        /// Renames the matching entries in place and copies all entries into a new collection, so
        /// assigning FacadeNames raises the change. For example, SelectedFacade "A" and
        /// RenameFacade "B" turn every entry named "A" into "B".
        /// </summary>
        private void UpdateFacadeNames()
        {
            var tmp = new ObservableCollection<SelectedFacade>();
            for (int i = 0; i < FacadeNames.Count; i++)
            {
                if (FacadeNames[i].FacadeName == SelectedFacade)
                {
                    FacadeNames[i].FacadeName = RenameFacade;
                }
                tmp.Add(FacadeNames[i]);
            }
            FacadeNames = tmp;
        }

        /// <summary>
        /// A layer is removed when it contains "_Facade" and starts with a given facade name and
        /// "_", as the writer names its layers ("<facade>_<type>_<group>_Facade").
        /// </summary>
        protected virtual void ClearResult(List<string> facadeNames)
        {
            // All entity and layer deletions share one transaction. Errors are shown to the user
            // and not rethrown, so callers carry on afterwards.
            try
            {
                _conn.StartTransaction();

                List<ID> oldIDs = new List<ID>();
                List<string> layers = new List<string>();
                var layerNames = _uiBase.EntityBll.GetAllLayerNames(_conn);
                foreach (var layer in layerNames)
                {
                    // The "_" after the name keeps one facade from matching another that extends
                    // its name: "F1" matches "F1_x_y_Facade" but not "F10_x_y_Facade".
                    if (facadeNames.Any(name => layer.StartsWith(name + "_")) && layer.Contains("_Facade"))
                    {
                        var tmp = _uiBase.EntityBll.GetEntitiesByLayer(layer, _conn);
                        if (tmp.HasElement())
                        {
                            oldIDs.AddRange(tmp);
                        }
                        // A matching layer is queued for deletion even when it holds no entities.
                        layers.Add(layer);
                    }
                }

                // Entities are deleted before their layers in the same transaction.
                _uiBase.EntityBll.DeleteEntity(oldIDs.ToArray(), _conn);
                _uiBase.EntityBll.DeleteLayer(layers, _conn);
                _conn.CommitTransaction();

                BridaNex.Helper.SetFocus(_uiBase.EntityBll.MainWindowHandlePtr);

                _uiBase.EntityBll.RefreshScreen();
            }
            catch (Exception exc)
            {
                _uiBase.EntityBll.DisplayMessage("Error occurred when deleting Facade results" + exc.Message);
            }
            finally
            {
                _conn?.Dispose(true);
            }
        }

        /// <summary>
        /// Undoes the highlight of the regenerated meshes, discards the pending face IDs and hides
        /// the hint; meshesToHighlight is left as it is.
        /// </summary>
        protected virtual void Button_ClearSelection_Click()
        {
            ChangeFacadeHighlightColor(selectedObjectMeshes);
            selectedObjectMeshes.Clear();
            _newFacesID.Clear();
            HintText = "";
            SelectionHintVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Commits an add or remove edit: it writes the meshes that SelectFacades regenerated to
        /// the selected facade's file, recolours them and reloads the list. It needs at least one
        /// pending face ID first.
        /// </summary>
        protected virtual void Button_AddRemove_Click()
        {
            try
            {
                //User did not select any face
                if (_newFacesID.HasNoElement())
                {
                    SelectionHintVisibility = Visibility.Visible;
                    HintText = "Please select face from model before continue next step.";
                    return;
                }

                // With pending IDs but no regenerated meshes, nothing is written; the form still
                // closes and the list reloads.
                if (selectedObjectMeshes.HasElement())
                {
                    //write to file
                    var oldFullPath = Path.Combine(_meshDir, "Facades", SelectedFacade + ".MSH");
                    // Only the Mesh values are stored, since each one carries its own Id.
                    ProtoBufHelper.Serialize(selectedObjectMeshes.Select(kvp => kvp.Value).ToList(), oldFullPath);
                    ModifyDialogBase.StatusMessageChangedEvent(this, "Facade " + SelectedFacade + " modified successfully");
                }

                ChangeFacadeHighlightColor(selectedObjectMeshes);

                HintText = "";
                EditFormVisibility = Visibility.Collapsed;
                SelectionHintVisibility = Visibility.Collapsed;

                FacadeNames = new ObservableCollection<SelectedFacade>(GetAllFacade());
            }
            catch (Exception exc)
            {
                _uiBase.EntityBll.DisplayMessage(exc.Message);
            }
            finally
            {
                // Pending IDs are dropped even when writing fails, so a new selection starts
                // empty.
                _newFacesID.Clear();
            }
        }

        /// <summary>
        /// Prompts for faces of the chosen type and adds them to the pending IDs. It then merges or
        /// subtracts the pending IDs against the stored facade and regenerates its meshes into
        /// selectedObjectMeshes for Button_AddRemove_Click to write.
        /// </summary>
        protected virtual void SelectFacades()
        {
            try
            {
                BridaNex.Helper.SetFocus(_uiBase.EntityBll.MainWindowHandlePtr);

                // Saving first means the QuadLength read below equals the current MeshLength; the
                // input stays disabled until the finally block.
                SaveSettings();
                IsMeshLengthEnable = false;
                ID[] newFaceIDs = new ID[0];
                // The type strings must match GetGroupNames exactly; any other value collects no
                // new IDs and goes on with the existing pending set.
                if (SelectedSlectionType == "Solid Faces")
                {
                    _ignoreDuplicates = false;
                    newFaceIDs = _uiBase.EntityBll.GetSolidFacesFromCommand($"Select {threeDFace} Solid(s) Faces(s)");
                    // An empty pick shows a hint and returns; the finally block still re-enables
                    // the input and disposes the connection, although no transaction was started.
                    if (newFaceIDs.HasNoElement())
                    {
                        HintText = "No valid " + threeDFace + " Solid(s) Faces(s) selected";
                        SelectionHintVisibility = Visibility.Visible;
                        return;
                    }

                    foreach (var id in newFaceIDs)
                    {
                        _newFacesID.Add(id);
                    }
                }
                else if (SelectedSlectionType == "Solids/Regions/Polylines" || SelectedSlectionType == "PolyFace, Polygon Meshes/3D Faces")
                {
                    // For example, "Solids/Regions/Polylines" gives the prompt "Select 3D
                    // Solid(s)/Regions/Closed Polylines".
                    var text = SelectedSlectionType == "Solids/Regions/Polylines" ? threeDFace + " Solid(s)/Regions/Closed Polylines" : "PolyFace, Polygon Meshes/3D Faces";
                    newFaceIDs = _uiBase.EntityBll.GetEntitiesFromCommand($"Select {text}", FilterType.Face, null);
                    if (newFaceIDs.HasNoElement())
                    {
                        HintText = "No valid " + text;
                        SelectionHintVisibility = Visibility.Visible;
                        return;
                    }

                    foreach (var id in newFaceIDs)
                    {
                        _newFacesID.Add(id);
                    }

                }

                // The count covers every pending ID so far, not just this pick: picking 3 faces
                // and then 2 gives 5.
                HintText = $"{_newFacesID.Count} {SelectedSlectionType} Selected. Continue Selection or Press {FacadeActionText} button.";
                SelectionHintVisibility = Visibility.Visible;

                // The regenerated meshes use the current brush colour, unlike UpdateMeshLength,
                // which passes Color.Empty.
                var facadeColor = System.Drawing.Color.FromArgb(_uiBase.GetBrushColor(HighlightColor));
                // The stored file is read again on every pick, and the full pending set is applied
                // to it, so repeated picks recompute from the file instead of stacking edits.
                var oldMeshes = ProtoBufHelper.DeSerialize<List<Mesh>>(Path.Combine(_meshDir, "Facades", SelectedFacade + ".MSH"));
                //get the ids of the old Facade
                var oldFacesID = facadeBll.GetIDsFromMesh(oldMeshes).ToList();
                List<ID> finalFacesID;
                //add selected mesh to the old one for add facade
                if (ActionType == FacadeAction.AddFace)
                {
                    // AddFace and RemoveFace change oldFacesID in place and return that same list.
                    finalFacesID = AddFace(oldFacesID, _newFacesID);
                }
                //remove selected mesh from the old one for remove facade
                else
                {
                    finalFacesID = RemoveFace(oldFacesID, _newFacesID);
                }

                //Reset highlighted color for all previous meshes
                ChangeFacadeHighlightColor(selectedObjectMeshes);
                selectedObjectMeshes.Clear();

                _conn.StartTransaction();

                // oldMeshes is reused to hold the regenerated meshes of the merged ID set.
                oldMeshes = facadeBll.CreateMeshes(finalFacesID.ToArray(), Settings.Instance.ConfigSection.Facade.QuadLength, facadeColor, Settings.Instance.ConfigSection.Facade.IgnoreFaces, _conn);
                // These meshes are what Button_AddRemove_Click later serializes.
                AddToSelectedObjects(oldMeshes);

                BridaNex.Helper.SetFocus(_uiBase.EntityBll.MainWindowHandlePtr);
                _uiBase.EntityBll.RefreshScreen();

                _conn.CommitTransaction();
            }
            catch (Exception exc)
            {
                _uiBase.EntityBll.DisplayMessage(exc.Message);
            }
            finally
            {
                IsMeshLengthEnable = true;
                _conn.Dispose(false);
            }
        }

        /// <summary>
        /// Appends each new ID that IsIDTheSame does not match against the growing list, so
        /// duplicates within newFacesID are skipped too. For example, old [a,b] and new [b,c,c]
        /// give [a,b,c].
        /// </summary>
        public List<ID> AddFace(List<ID> oldFacesID, List<ID> newFacesID)
        {
            foreach (var newID in newFacesID)
            {
                if (!oldFacesID.Exists(x => facadeBll.IsIDTheSame(x, newID)))
                {
                    oldFacesID.Add(newID);
                }
            }

            return oldFacesID;
        }

        /// <summary>
        /// Removes every old ID that matches any new ID and ignores new IDs that are absent. For
        /// example, old [a,b,c] and new [b,x] give [a,c].
        /// </summary>
        public List<ID> RemoveFace(List<ID> oldFacesID, List<ID> newFacesID)
        {
            oldFacesID.RemoveAll(x => newFacesID.Any(id => facadeBll.IsIDTheSame(x, id)));
            return oldFacesID;
        }

        /// <summary>
        /// Lists one unselected entry per ".MSH" file in _facadeDir, named after the file without
        /// its extension, with TotalPoint from facadeBll.GetCount. The entries are sorted by the
        /// key that BridaNex.Helper.PadNumbers builds from each name.
        /// </summary>
        private List<SelectedFacade> GetAllFacade()
        {
            var returnValue = new List<SelectedFacade>();

            var meshFullPaths = Directory.GetFiles(_facadeDir, "*.MSH");
            if (meshFullPaths != null && meshFullPaths.Length > 0)
            {
                foreach (var item in meshFullPaths)
                {
                    var facadeName = Path.GetFileNameWithoutExtension(item);
                    returnValue.Add(new SelectedFacade
                    {
                        FacadeName = facadeName,
                        IsSelected = false,
                        TotalPoint = facadeBll.GetCount(facadeName)
                    });
                }
            }
            return returnValue.OrderBy(sf => BridaNex.Helper.PadNumbers(sf.FacadeName)).ToList();
        }

        /// <summary>
        /// These strings are the cases that SelectFacades tests for; an override with other text
        /// makes those choices collect no faces.
        /// </summary>
        protected virtual List<string> GetGroupNames()
        {
            return new List<string>()
            {
                "Solids/Regions/Polylines",
                "Solid Faces",
                "PolyFace, Polygon Meshes/3D Faces"
            };
        }

        /// <summary>
        /// A stored QuadLength of zero or less falls back to the configured length; for example, 0
        /// gives the settings value and 1.5 stays 1.5.
        /// </summary>
        private void SetMeshLength(Mesh mesh)
        {
            MeshLength = mesh.QuadLength > 0 ? mesh.QuadLength : Settings.Instance.ConfigSection.Facade.QuadLength;
        }

        /// <summary>
        /// Clears the shared status line by sending an empty message.
        /// </summary>
        public void ResetStatusText()
        {
            ModifyDialogBase.StatusMessageChangedEvent?.Invoke(this, string.Empty);
        }
    }
}
