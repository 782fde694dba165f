// Missing from the shipped files: the view model of RegisterFacadeCtrl, written from its callers
// (RegisterFacadeCtrl, RegisterFacadeAcadVM, RegisterFacadeRevitVM), its model (RegisterFacadeModel)
// and its sibling ModifyFacadeVM, whose steps it shares.
using BridaNex;
using ZENVELOR.CommonForms.Model;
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
using System.IO;
using System.Linq;
using System.Windows;
using static BridaNex.Helper;

namespace ZENVELOR.CommonForms.ViewModel
{
    /// <summary>
    /// Registers a facade: the faces picked (or those of a facade group) are meshed with the quad
    /// length, highlighted, and saved as one protobuf List&lt;Mesh&gt; file named prefix + name in the
    /// Facades folder of the mesh folder, the file ModifyFacadeVM and FacadeBll read.
    /// </summary>
    public class RegisterFacadeVM : ViewModelBase
    {
        /// <summary>
        /// Host services: EntityBll for picking, colours, messages and the facade folder, GroupBll
        /// for facade group contents, and the brush/colour conversions used for the highlight.
        /// </summary>
        protected ZENVELORBase _uiBase;
        protected FacadeBll facadeBll = new FacadeBll();
        /// <summary>
        /// Status bar for the registration message; RegisterSingleFace calls it through a null
        /// check.
        /// </summary>
        protected readonly SELLARIOProgressBarViewModel _pBar;
        private readonly RegisterFacadeModel _facade;
        /// <summary>
        /// One connection from the factory's "Transaction" DAL serves every mesh build and colour
        /// reset. Each of those starts its own transaction and disposes the connection in finally.
        /// </summary>
        private readonly IConnectionDal _conn;
        private readonly string _facadeDir;
        /// <summary>
        /// Face IDs accumulated over successive picks. Every pick meshes the whole list again, and
        /// a facade group replaces the list outright.
        /// </summary>
        private List<ID> _newFacesID = new List<ID>();
        /// <summary>The meshes shown in the highlight colour, with the colour each one is saved with.</summary>
        public List<KeyValuePair<ID, Mesh>> selectedObjectMeshes = new List<KeyValuePair<ID, Mesh>>();

        /// <summary>
        /// Each bound property below stores its value in the RegisterFacadeModel and raises Changed
        /// with its own name.
        /// </summary>
        public ObservableCollection<string> SelectionType { get { return _facade.SelectionType; } set { _facade.SelectionType = value; Changed("SelectionType"); } }
        public string SelectedSlectionType { get { return _facade.SelectedSlectionType; } set { _facade.SelectedSlectionType = value; Changed("SelectedSlectionType"); } }
        public ObservableCollection<SurfaceOrient> SurfaceOrientType { get { return _facade.SurfaceOrientType; } set { _facade.SurfaceOrientType = value; Changed("SurfaceOrientType"); } }
        public double MeshLength { get { return _facade.MeshLength; } set { _facade.MeshLength = value; Changed("MeshLength"); } }
        public bool IsMeshLengthEnable { get { return _facade.IsMeshLengthEnable; } set { _facade.IsMeshLengthEnable = value; Changed("IsMeshLengthEnable"); } }
        public bool IsFacadeNameEnable { get { return _facade.IsFacadeNameEnable; } set { _facade.IsFacadeNameEnable = value; Changed("IsFacadeNameEnable"); } }
        public bool IsSelectEnable { get { return _facade.IsSelectEnable; } set { _facade.IsSelectEnable = value; Changed("IsSelectEnable"); } }
        public string FacadePrefix { get { return _facade.FacadePrefix; } set { _facade.FacadePrefix = value; Changed("FacadePrefix"); } }
        public string FacadeName { get { return _facade.FacadeName; } set { _facade.FacadeName = value; Changed("FacadeName"); } }
        public System.Windows.Media.Brush HighlightColor { get { return _facade.HighlightColor; } set { _facade.HighlightColor = value; Changed("HighlightColor"); } }
        public string HighlightColorName { get { return _facade.HighlightColorName; } set { _facade.HighlightColorName = value; Changed("HighlightColorName"); } }
        public string HintText { get { return _facade.HintText; } set { _facade.HintText = value; Changed("HintText"); } }
        public Visibility SelectionHintVisibility { get { return _facade.SelectionHintVisibility; } set { _facade.SelectionHintVisibility = value; Changed("SelectionHintVisibility"); } }
        public Visibility ClearButtonVisibility { get { return _facade.ClearButtonVisibility; } set { _facade.ClearButtonVisibility = value; Changed("ClearButtonVisibility"); } }

        /// <summary>
        /// Every read builds a new CommandHandler around the matching method.
        /// </summary>
        public CommandHandler SelectCommand { get { return new CommandHandler(SelectFacades); } }
        public CommandHandler RegisterCommand { get { return new CommandHandler(RegisterSingleFace); } }
        public CommandHandler ColorCommand { get { return new CommandHandler(Button_Color_Click); } }
        public CommandHandler ClearSelectionCommand { get { return new CommandHandler(Button_ClearSelection_Click); } }

        public RegisterFacadeVM(ZENVELORBase uiBase, SELLARIOProgressBarViewModel pBar)
        {
            _uiBase = uiBase;
            _pBar = pBar;
            _conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
            _facadeDir = _uiBase.EntityBll.DocumentFacadesFolder;
            // Created up front so RegisterSingleFace can write into it; CreateDirectory does
            // nothing when the folder already exists.
            Directory.CreateDirectory(_facadeDir);

            var facadeSettings = Settings.Instance.ConfigSection.Facade;
            // Item1 is the brush shown for the highlight and Item2 its name; both come from the
            // stored highlight colour.
            var defaultHighlightColor = _uiBase.SetBrushColor(facadeSettings.HighlightCol);
            // The orientation list has one entry per FaceType value, ticked as ignored when the
            // settings list it. MeshLength starts at the saved quad length.
            _facade = new RegisterFacadeModel
            {
                SelectionType = new ObservableCollection<string>(GetGroupNames()),
                SurfaceOrientType = new ObservableCollection<SurfaceOrient>(((FaceType[])Enum.GetValues(typeof(FaceType)))
                    .Select(f => new SurfaceOrient { Orientation = f, IsIgnored = facadeSettings.IgnoreFaces.Contains(f) })),
                MeshLength = facadeSettings.QuadLength,
                IsMeshLengthEnable = true,
                IsFacadeNameEnable = true,
                IsSelectEnable = true,
                FacadePrefix = "FC_",
                FacadeName = "",
                HighlightColor = (System.Windows.Media.Brush)defaultHighlightColor.Item1,
                HighlightColorName = defaultHighlightColor.Item2,
                SelectionHintVisibility = Visibility.Collapsed,
                ClearButtonVisibility = Visibility.Collapsed
            };
            // The selection defaults to the first name GetGroupNames returns, which is
            // "Solids/Regions/Polylines" in this class. GetGroupNames is virtual and called from
            // this constructor, so an override runs before the derived constructor body.
            _facade.SelectedSlectionType = SelectionType.FirstOrDefault();
        }

        /// <summary>
        /// SelectFacades tests for these three names; any other name an override adds is handled as
        /// a facade group.
        /// </summary>
        protected virtual List<string> GetGroupNames()
        {
            return new List<string>() { "Solids/Regions/Polylines", "Solid Faces", "PolyFace, Polygon Meshes/3D Faces" };
        }

        /// <summary>The object whose colour shows a mesh's highlight: the entity of the mesh.</summary>
        protected virtual object GetNativebject(Mesh mesh)
        {
            return mesh.Id;
        }

        /// <summary>
        /// Runs inside the colour-reset transaction, before the refresh; it does nothing here.
        /// </summary>
        protected virtual void ChangeViewDisplayStyle()
        {
        }

        /// <summary>
        /// Picks the faces for the chosen selection type (or takes a facade group's entities) and
        /// meshes them in the highlight colour. Picks add up until the facade is registered or the
        /// selection cleared.
        /// </summary>
        protected virtual void SelectFacades()
        {
            try
            {
                // Quad length, highlight colour and ignored orientations are saved first, so what
                // is on screen when picking is what the settings keep.
                SaveSettings();
                // Quad length is locked while the pick runs. The finally block unlocks it on every
                // path, the early returns included.
                IsMeshLengthEnable = false;
                ID[] newFaceIDs;
                // Solid Faces picks faces of 3D solids; the two other fixed types pick whole
                // entities filtered to faces.
                if (SelectedSlectionType == "Solid Faces")
                    newFaceIDs = _uiBase.EntityBll.GetSolidFacesFromCommand("Select 3D Solid(s) Faces(s)");
                else if (SelectedSlectionType == "Solids/Regions/Polylines" || SelectedSlectionType == "PolyFace, Polygon Meshes/3D Faces")
                    newFaceIDs = _uiBase.EntityBll.GetEntitiesFromCommand("Select " + SelectedSlectionType, FilterType.Face, null);
                else
                {
                    // Any other entry is a group name. The group path has its own catch, and it
                    // replaces _newFacesID instead of extending it.
                    CreateMeshesFromGroup();
                    return;
                }

                // An empty pick only shows a hint: the IDs and meshes from earlier picks stay as
                // they were.
                if (newFaceIDs.HasNoElement())
                {
                    HintText = "No valid " + SelectedSlectionType + " selected";
                    SelectionHintVisibility = Visibility.Visible;
                    return;
                }
                _newFacesID.AddRange(newFaceIDs);
                // All accumulated IDs are meshed again, not just the new ones: after picks of 2
                // and 3 faces, CreateMeshes gets 5 IDs.
                CreateMeshes(_newFacesID.ToArray());
            }
            catch (Exception exc)
            {
                _uiBase.EntityBll.DisplayMessage(exc.Message);
            }
            finally
            {
                IsMeshLengthEnable = true;
            }
        }

        /// <summary>The selection type names a facade group (FG_...): its entities are the faces.</summary>
        protected virtual void CreateMeshesFromGroup()
        {
            try
            {
                // GetEntities takes the selected entry as the group name.
                var ids = _uiBase.GroupBll.GetEntities(SelectedSlectionType);
                if (ids.HasNoElement())
                {
                    HintText = "No entity found in " + SelectedSlectionType;
                    SelectionHintVisibility = Visibility.Visible;
                    return;
                }
                // A group is registered as a whole, so it replaces the faces picked so far.
                _newFacesID = ids.ToList();
                // An empty facade name takes the group name: with the default prefix, group
                // FG_North registers as FC_FG_North.
                if (string.IsNullOrWhiteSpace(FacadeName))
                    FacadeName = SelectedSlectionType;
                CreateMeshes(ids);
            }
            catch (Exception exc)
            {
                _uiBase.EntityBll.DisplayMessage(exc.Message);
            }
        }

        private void CreateMeshes(ID[] faceIds)
        {
            // The previous meshes' colours are restored before the list is dropped, because after
            // that nothing else holds their keys to restore them.
            ResetFacadeHighlightColor(selectedObjectMeshes);
            selectedObjectMeshes.Clear();
            // Orientations ticked as ignored go to the mesher, and FromArgb turns the brush's
            // integer colour into the colour the meshes are built with.
            var ignoreFaces = SurfaceOrientType.Where(s => s.IsIgnored).Select(s => s.Orientation).ToList();
            var highlightColor = System.Drawing.Color.FromArgb(_uiBase.GetBrushColor(HighlightColor));
            try
            {
                // The mesh build runs in its own transaction on the shared connection and is
                // committed before the result is checked. The connection is disposed in finally on
                // every path.
                _conn.StartTransaction();
                var meshes = facadeBll.CreateMeshes(faceIds, MeshLength, highlightColor, ignoreFaces, _conn);
                _conn.CommitTransaction();
                if (meshes.HasNoElement())
                {
                    HintText = "No facade mesh created from the selection";
                    SelectionHintVisibility = Visibility.Visible;
                    return;
                }
                foreach (var mesh in meshes)
                {
                    // Only meshes whose native object is an ID are kept. With the base
                    // GetNativebject that is the mesh's own Id, which becomes the pair's key.
                    if (GetNativebject(mesh) is ID id)
                        selectedObjectMeshes.Add(new KeyValuePair<ID, Mesh>(id, mesh));
                }
                // The count is of face IDs, not meshes: 5 accumulated faces of type Solid Faces
                // read "5 Solid Faces Selected. ...".
                HintText = $"{_newFacesID.Count} {SelectedSlectionType} Selected. Continue Selection or Press Register button.";
                SelectionHintVisibility = ClearButtonVisibility = Visibility.Visible;
                _uiBase.EntityBll.RefreshScreen();
            }
            finally
            {
                _conn.Dispose(false);
            }
        }

        /// <summary>
        /// Saves the meshes of the selection as facade prefix + name; an existing facade of that name
        /// is replaced.
        /// </summary>
        protected virtual void RegisterSingleFace()
        {
            try
            {
                // Prefix and trimmed name are joined before the check, e.g. prefix FC_ and " North
                // " give FC_North, saved as FC_North.MSH.
                var name = (FacadePrefix ?? "") + (FacadeName ?? "").Trim();
                // The untrimmed FacadeName is tested, and IsNullOrWhiteSpace also rejects a name
                // of only spaces.
                if (string.IsNullOrWhiteSpace(FacadeName))
                {
                    HintText = "Please enter a facade name.";
                    SelectionHintVisibility = Visibility.Visible;
                    return;
                }
                if (selectedObjectMeshes.HasNoElement())
                {
                    HintText = "Please select face from model before continue next step.";
                    SelectionHintVisibility = Visibility.Visible;
                    return;
                }
                // Only the meshes are saved; the entity keys stay in the list for the colour reset
                // that follows.
                var meshes = selectedObjectMeshes.Select(kvp => kvp.Value).ToList();
                ProtoBufHelper.Serialize(meshes, Path.Combine(_facadeDir, name + ".MSH"));
                // Colours are restored only after the file is written. If serialising throws, the
                // entities stay highlighted and the selection is kept.
                ResetFacadeHighlightColor(selectedObjectMeshes);
                _pBar?.UpdateStatusBarLabel($"Facade {name} registered with {meshes.Count} mesh(es).");
                // Clearing afterwards makes the next pick start a new facade.
                Button_ClearSelection_Click();
            }
            catch (Exception exc)
            {
                _uiBase.EntityBll.DisplayMessage(exc.Message);
            }
        }

        /// <summary>
        /// Gives the highlighted entities their own colour back (the argument is the list of mesh
        /// pairs, as the palette hide handler passes it).
        /// </summary>
        public virtual void ResetFacadeHighlightColor(object _meshes)
        {
            var meshes = _meshes as List<KeyValuePair<ID, Mesh>>;
            if (meshes.HasNoElement())
                return;
            try
            {
                // Every colour change, the display-style hook and the refresh share one
                // transaction, which is committed last.
                _conn.StartTransaction();
                foreach (var mesh in meshes)
                    _uiBase.EntityBll.ChangeColor(mesh.Key, mesh.Value.Color, _conn);
                ChangeViewDisplayStyle();
                _uiBase.EntityBll.RefreshScreen();
                _conn.CommitTransaction();
            }
            catch (Exception exc)
            {
                // Failures are only logged, so callers get no exception from the reset itself.
                BridaNex.Helper.Logger.Log(exc, "Error occurred when reseting Facade highlight colour", LogCategory.Error);
            }
            finally
            {
                _conn?.Dispose(true);
            }
        }

        private void Button_Color_Click()
        {
            // The dialog starts from the saved highlight colour; a null result leaves the colour
            // unchanged.
            var color = _uiBase.SetBrushColorFromDialog(Settings.Instance.ConfigSection.Facade.HighlightCol);
            if (color != null)
            {
                HighlightColor = (System.Windows.Media.Brush)color.Item1;
                HighlightColorName = color.Item2;
                // The new colour is saved at once, but it reaches entities only when CreateMeshes
                // next builds meshes.
                SaveSettings();
            }
        }

        private void Button_ClearSelection_Click()
        {
            // Empties both the meshes and the accumulated IDs, then hides the hint and the clear
            // button.
            selectedObjectMeshes.Clear();
            _newFacesID.Clear();
            HintText = "";
            SelectionHintVisibility = ClearButtonVisibility = Visibility.Collapsed;
        }

        private void SaveSettings()
        {
            var facadeSettings = Settings.Instance.ConfigSection.Facade;
            // The three facade settings are written back together and persisted by
            // Settings.Update.
            facadeSettings.QuadLength = MeshLength;
            facadeSettings.HighlightCol = _uiBase.GetBrushColor(HighlightColor);
            facadeSettings.IgnoreFaces = SurfaceOrientType.Where(s => s.IsIgnored).Select(s => s.Orientation).ToList();
            Settings.Update();
        }
    }
}
