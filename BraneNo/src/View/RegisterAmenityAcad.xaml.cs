/*
 * Lets the user register 2D polylines picked in the drawing as amenities. Each amenity is named
 * from the building, floor and entity selector controls and gets the grid spacing typed in the
 * text box. The grid spacing persists in a protobuf file under the temp folder: LoadState reads it
 * when the control initializes, and SaveState writes it on unload or when called from outside.
 * Both register buttons run the same per-face step, RegisterSingleAmenity, and then move the
 * entity name selector on, appending a new numbered name when the list runs out. New names go to
 * the shared parameter list and are announced through
 * SelectEntitiesControl.ParameterListChangedEvent once per batch.
 */
using BraneNo.BusinessLayer.RegisterBlls;
using ZENVELORHelper;
using SerializationHelper;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static BridaNex.Helper;
using ZENVELOR.UIBase;
using DrasaVan.DataAccessLayer;
using DrasaVan.BusinessLayer.RegisterBlls;
using ZENVELOR.WPFControls.View;
using System.Collections.Generic;
using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.BusinessLayer.Settings;

namespace BraneNo.View
{
    /// <summary>
    /// Interaction logic for RegisterAmenityAcad.xaml
    /// </summary>
    public partial class RegisterAmenityAcad : UserControl
    {
        ZENVELORBase uiBase;
        /// <summary>
        /// Created in the constructor; RegisterSingleAmenity calls its Add once for each face.
        /// </summary>
        AmenityRegisterBll amenityRgstBll;
        SelectEntitiesControl buildingNamesControl;
        SelectEntitiesControl floorNamesControl;
        SelectEntitiesControl entityNamesControl;

        /// <summary>
        /// Set by both LoadState and SaveState from the temp folder, so nothing else needs to set
        /// it.
        /// </summary>
        string stateFilePath;
        /// <summary>
        /// Persisted UI state; only its GridSpacing is shown in the control, and its Face is
        /// replaced by an empty one after every load.
        /// </summary>
        Amenity amenityState;
        
        public RegisterAmenityAcad(ZENVELORBase _uiBase)
        {
            uiBase = _uiBase;

            // uiBase is assigned first because the Initialized handler, which reads uiBase, can
            // run as part of InitializeComponent.
            InitializeComponent();

            amenityRgstBll = new AcadAmenityRegisterBll();
        }
        /// <summary>
        /// Also called by Reset, which reloads the saved state and replaces the selector
        /// controls in the rows after removing the old ones.
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e)
        {
            // State must be loaded before the text box is filled from amenityState.GridSpacing at
            // the end of this method.
            LoadState();

            // The three selectors take their entries from the sorted name lists held by uiBase;
            // only the building selector gets the final true argument.
            buildingNamesControl = new SelectEntitiesControl(ParameterMapName.BuildingName, EntityType.SpatialZone, uiBase.EntityBll.BuildingIdsSortRef, "Building", "Building Name", uiBase, "", "", true);
            floorNamesControl = new SelectEntitiesControl(ParameterMapName.FloorName, EntityType.SpatialZone, uiBase.EntityBll.FloorIdsSortRef, "Floor", "Floor Name", uiBase, "", "");
            entityNamesControl = new SelectEntitiesControl(ParameterMapName.EntityName, EntityType.SpatialZone, uiBase.AmenityBll.AmenityIdsSortRef, "Ref", "Entity Name", uiBase, "","");


            // Added in code, not XAML; Reset removes exactly these instances, so the fields must
            // keep pointing at the controls placed in the rows.
            grid_EntityInfoBuildingNameRow.Children.Add(buildingNamesControl);
            grid_EntityInfoFloorNameRow.Children.Add(floorNamesControl);
            grid_EntityInfoAmenityNameRow.Children.Add(entityNamesControl);

            textBox_GridSpacing.Text = UIHelper.WrapNumberToText(amenityState.GridSpacing, 2);
        }

        private void LoadState()
        {
            var tempFolder = GetTempFolder();
            string inputFolder = System.IO.Path.Combine(tempFolder, "UserInput", "Register");

            stateFilePath = System.IO.Path.Combine(inputFolder, "AmenityRgst.UIN");
            // A null result falls back to a new Amenity filled by LoadDefaultValues.
            amenityState = ProtoBufHelper.DeSerializeX<Amenity>(stateFilePath);
            if (amenityState == null)
            {
                amenityState = new Amenity();
                amenityState.LoadDefaultValues();
            }
            // Any saved face is discarded; geometry always comes from each pick, not from saved
            // state.
            amenityState.Face = new Face();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Save errors are swallowed, so unloading the control does not fail on a file problem.
            try
            {
                SaveState();
            }
            catch
            {
            }
        }

        public void SaveState()
        {
            string tempFolder = GetTempFolder();
            string inputFolder = System.IO.Path.Combine(tempFolder, "UserInput", "Register");
            // CreateDirectory does nothing when the folder already exists, so the first save
            // creates it.
            System.IO.Directory.CreateDirectory(inputFolder);
            stateFilePath = System.IO.Path.Combine(inputFolder, "AmenityRgst.UIN");
            // The text box is read back into the state before writing, with the stored spacing
            // passed as the second argument to UIHelper.Parse.
            amenityState.GridSpacing = UIHelper.Parse(textBox_GridSpacing.Text, amenityState.GridSpacing);
            ProtoBufHelper.SerializeX(amenityState, stateFilePath);
        }

        public void Reset()
        {
            // The old selectors are removed first; UserControl_Initialized adds new ones, and
            // without the removal each row would hold two selectors.
            grid_EntityInfoBuildingNameRow.Children.Remove(buildingNamesControl);
            grid_EntityInfoFloorNameRow.Children.Remove(floorNamesControl);
            grid_EntityInfoAmenityNameRow.Children.Remove(entityNamesControl);
            UserControl_Initialized(null, null);
        }

        public void RefreshParameterList(ParameterMapName parameterMapName)
        {
            // Room, shell and any other name have no selector in this control and are ignored.
            switch (parameterMapName)
            {
                case ParameterMapName.BuildingName:
                    buildingNamesControl.UpdateEntries(uiBase.EntityBll.BuildingIdsSortRef, null, "");
                    break;
                case ParameterMapName.FloorName:
                    floorNamesControl.UpdateEntries(uiBase.EntityBll.FloorIdsSortRef, null, "");
                    break;
                case ParameterMapName.RoomName:
                    break;
                case ParameterMapName.Shell:
                    break;
                case ParameterMapName.EntityName:
                    entityNamesControl.UpdateEntries(uiBase.AmenityBll.AmenityIdsSortRef, null, "");
                    break;
                default:
                    break;
            }
        }
        private void button_RegisterSingle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var faceSelResult = "ok";
                var addNew = false;
                var addLabel = RegisterSettings.Instance.AddLabels;
                // Passed down so each registration adds its UniqueId to this set; the set is not
                // read again in this handler.
                var allRgstRoomNames = uiBase.RoomBll.GetNamesBy("-1", "-1", "-1");
                //register as much as the user can
                while (faceSelResult.ToLower() == "ok")
                {
                    var face = uiBase.EntityBll.GetFace2DFromCommand("\nPick up a amenity polyline to register...", out faceSelResult);
                    // The loop keeps prompting until the pick result, compared case-insensitively,
                    // is not "ok"; that last pick breaks out before registration and is never
                    // registered.
                    if (faceSelResult.ToLower() != "ok")
                    {
                        break;
                    }
                    //Warning message for performance issue
                    if (face != null && face.Area > 1500)
                    {
                        uiBase.EntityBll.DisplayMessage(string.Format("\nThe registration could take longer than 1 minute due to big area size({0}). Please wait...\n", face.Area));
                    }
                    // A failed registration throws, which ends the loop and goes to the catch
                    // below.
                    RegisterSingleAmenity(face, allRgstRoomNames, addLabel);
                    // When the last entry was just used and ExtractNumber gives n > 0, a new name
                    // of AmenityNamePrefix followed by n+1 (3 gives the prefix plus 4) is added to
                    // the shared list and the selector, which moves onto it. If n is 0 or less,
                    // the index stays and the next face gets the same name.
                    if (entityNamesControl.EntityInfoViewModel.CurrentIndex == entityNamesControl.EntityInfoViewModel.ComboBoxEntries.Count - 1)
                    {
                        var number = BridaNex.Helper.ExtractNumber(entityNamesControl.CurrentName);
                        if (number > 0)
                        {
                            string newRoomName = $"{AmenityBll.AmenityNamePrefix}{number + 1}";
                            this.uiBase.AmenityBll.AmenityIdsSortRef.Add(newRoomName);
                            this.entityNamesControl.AppendEntry(newRoomName);
                            this.entityNamesControl.EntityInfoViewModel.CurrentIndex++;
                            addNew = true;
                        }
                    }
                    else
                    {
                        // Otherwise the next existing entry is selected for the next face.
                        this.entityNamesControl.EntityInfoViewModel.CurrentIndex++;
                    }
                }
                // The shared parameter list and its listeners are updated once per batch, and only
                // when a name was appended.
                if (addNew)
                {
                    this.uiBase.EntityBll.UpdateParameterList(ParameterMapName.AmenityName, uiBase.AmenityBll.AmenityIdsSortRef);
                    SelectEntitiesControl.ParameterListChangedEvent?.Invoke(EntityType.SpatialZone, ParameterMapName.EntityName);
                }
                // addLabel is passed to every Add call; a single refresh after the loop shows all
                // new labels.
                if (addLabel)
                {
                    uiBase.EntityBll.RefreshScreen();
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Register Room Error!");
            }
        }
        private void button_RegisterMultiple_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var addNew = false;
                var addLabel = RegisterSettings.Instance.AddLabels;
                var allRgstRoomNames = uiBase.RoomBll.GetNamesBy("-1", "-1", "-1");
                // One selection prompt returns all chosen ids; an empty selection throws and is
                // reported in the message box below.
                var ids = uiBase.EntityBll.GetEntitiesFromCommand("\nPick up a amenity polylines to register...", FilterType.Selection);
                if (ids.HasNoElement())
                {
                    throw new Exception(@"Please select valid 2D Polylines to register as Amenity");
                }
                List<Face> faceList = new List<Face>();
                foreach (var id in ids)
                {
                    // Ids that yield no face are skipped without a message.
                    var face = uiBase.EntityBll.GetFaceBy(id);
                    if (face != null)
                    {
                        faceList.Add(face);
                    }
                }
                // Sorting by the first vertex fixes the naming order: faces starting at (5,2),
                // (1,9) and (1,3) are registered as (1,3), (1,9), (5,2), so names run by X, then
                // Y.
                faceList = faceList.OrderBy(f => f.Vertecies[0].X).ThenBy(f => f.Vertecies[0].Y).ToList();
                foreach (var face in faceList)
                {
                    //Warning message for performance issue
                    if (face != null && face.Area > 1500)
                    {
                        uiBase.EntityBll.DisplayMessage(string.Format("\nThe registration could take longer than 1 minute due to big area size({0}). Please wait...\n", face.Area));
                    }
                    // A failure throws and stops the remaining faces; faces already processed are
                    // not rolled back here.
                    RegisterSingleAmenity(face, allRgstRoomNames, addLabel);
                    if (entityNamesControl.EntityInfoViewModel.CurrentIndex == entityNamesControl.EntityInfoViewModel.ComboBoxEntries.Count - 1)
                    {
                        var number = BridaNex.Helper.ExtractNumber(entityNamesControl.CurrentName);
                        if (number > 0)
                        {
                            string newRoomName = $"{AmenityBll.AmenityNamePrefix}{number + 1}";
                            this.uiBase.AmenityBll.AmenityIdsSortRef.Add(newRoomName);
                            this.entityNamesControl.AppendEntry(newRoomName);
                            this.entityNamesControl.EntityInfoViewModel.CurrentIndex++;
                            addNew = true;
                        }
                    }
                    else
                    {
                        this.entityNamesControl.EntityInfoViewModel.CurrentIndex++;
                    }
                }
                if (addNew)
                {
                    this.uiBase.EntityBll.UpdateParameterList(ParameterMapName.AmenityName, uiBase.AmenityBll.AmenityIdsSortRef);
                    SelectEntitiesControl.ParameterListChangedEvent?.Invoke(EntityType.SpatialZone, ParameterMapName.EntityName);
                }
                if (addLabel)
                {
                    uiBase.EntityBll.RefreshScreen();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Register Amenity Error!");
            }
        }

        private void RegisterSingleAmenity(Face amenityFace, HashSet<string> registeredAmenityNames, bool addLabel)
        {
            #region Amenity in Acad
            // A new Amenity per face, separate from the persisted amenityState field it shadows;
            // the names come from the selectors' current entries.
            var amenityState = new Amenity()
            {
                Name = this.entityNamesControl.CurrentName,
                FloorName = this.floorNamesControl.CurrentName,
                BuildingName = this.buildingNamesControl.CurrentName,
                Face = amenityFace
            };
            // The text is parsed with the new object's own GridSpacing as the second argument.
            amenityState.GridSpacing = UIHelper.Parse(textBox_GridSpacing.Text, amenityState.GridSpacing);
            // The translation point comes from the face's first vertex, so the face needs at least
            // one vertex.
            if (!amenityRgstBll.Add(amenityState, uiBase.GetTranslationPoint(amenityState.Face.Vertecies[0]), addLabel))
            {
                var exMsg = "Cannot register the amenity.";
                uiBase.EntityBll.DisplayMessage(exMsg);
                // Shown in the drawing's message area and then thrown, so the calling loop stops.
                throw new Exception(exMsg);
            }
            // The UniqueId, not the Name, is added to the caller's set.
            registeredAmenityNames.Add(amenityState.UniqueId);

            #endregion
        }
    }
}
