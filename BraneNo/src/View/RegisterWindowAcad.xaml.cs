/*
 * Hosts the page for registering windows drawn in the CAD host. Selected polylines become Window
 * entities named and configured from the page's selectors and property editors. The offset, factor
 * and glazing editors are built around one Window object read from a temp state file, and that
 * object is written back on unload. Name selectors cascade, so a building change resets the floor,
 * and a floor change resets the window name. Registration loops over user picks until the command
 * returns a non-"ok" status. Each pick is checked against the names fetched at the start and
 * against those added during the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BraneNo.BusinessLayer.RegisterBlls;
using BridaNex;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.View;
using ZENVELOR.WPFControls.View.WindowProperties;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using SerializationHelper;
using static ZENVELOR.WPFControls.View.SelectEntitiesControl;
using Window = DrasaVan.DataAccessLayer.Framework.Window;

namespace BraneNo.View
{
    /// <summary>
    /// Interaction logic for RegisterWindowAcad.xaml
    /// </summary>
    public partial class RegisterWindowAcad : UserControl
    {
        /// <summary>
        /// Shared host services; the selectors, the glazing editor and every command prompt reach
        /// the entity and window business layers through it.
        /// </summary>
        private ZENVELORBase uiBase;
        private AcadWindowRegisterBll winRgstBll;
        private SelectEntitiesControl buildingNamesControl;
        private SelectEntitiesControl floorNamesControl;
        private SelectEntitiesControl entityNamesControl;
        private SelectEntitiesControl attributeNamesControl;
        private WindowOffsetsControl windowOffsetsControl;
        private WindowFactorsControl windowFactorsControl;
        private WindowGlazingControl windowGlazingControl;
        /// <summary>
        /// Recomputed on both load and save, so it always points at WindowRgst.UIN under the temp
        /// folder's UserInput\Register subfolder.
        /// </summary>
        private string stateFilePath;
        /// <summary>
        /// The single Window instance handed to all three property editors at construction;
        /// SaveState pulls their values back into it before serializing.
        /// </summary>
        private Window windowState;

        public RegisterWindowAcad(ZENVELORBase _uiBase)
        {
            this.uiBase = _uiBase;
            InitializeComponent();

            winRgstBll = new AcadWindowRegisterBll();
        }

        #region Control Events
        /// <summary>
        /// Builds the name selectors and the offset, factor and glazing editors from the saved
        /// state (written from the room and amenity pages, which do the same).
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e)
        {
            // Must run before the editors are built, because their constructors read windowState.
            LoadState();

            // Clearing first lets Reset call this handler again without stacking a second set of
            // controls in each grid row.
            grid_EntityInfoBuildingNameRow.Children.Clear();
            grid_EntityInfoFloorNameRow.Children.Clear();
            grid_EntityInfoWindowNameRow.Children.Clear();
            grid_EntityInfoAttributeNameRow.Children.Clear();
            grid_Offsets.Children.Clear();
            grid_Factors.Children.Clear();
            grid_Glazing.Children.Clear();

            buildingNamesControl = new SelectEntitiesControl(Helper.ParameterMapName.BuildingName, Helper.EntityType.Window, uiBase.EntityBll.BuildingIdsSortRef, "Building",
                "Building Name", uiBase, string.Empty, string.Empty, true);
            floorNamesControl = new SelectEntitiesControl(Helper.ParameterMapName.FloorName, Helper.EntityType.Window, uiBase.EntityBll.FloorIdsSortRef, "Floor",
                "Floor Name", uiBase, string.Empty, string.Empty, false);
            entityNamesControl = new SelectEntitiesControl(Helper.ParameterMapName.WindowName, Helper.EntityType.Window, uiBase.WindowBll.WinIdsSortRef, "Ref",
                "Entity Name", uiBase, string.Empty, string.Empty, false);
            // Unlike the other selectors, this one passes "None" as an extra entry, so a window
            // with no description can still be shown and chosen.
            attributeNamesControl = new SelectEntitiesControl(Helper.ParameterMapName.WinDescription, Helper.EntityType.Window, uiBase.WindowBll.WindowAttributes,
                "Attribute", "Attribute", uiBase, string.Empty, "None", false);

            grid_EntityInfoBuildingNameRow.Children.Add(buildingNamesControl);
            grid_EntityInfoFloorNameRow.Children.Add(floorNamesControl);
            grid_EntityInfoWindowNameRow.Children.Add(entityNamesControl);
            grid_EntityInfoAttributeNameRow.Children.Add(attributeNamesControl);

            windowOffsetsControl = new WindowOffsetsControl(windowState);
            windowFactorsControl = new WindowFactorsControl(windowState);
            windowGlazingControl = new WindowGlazingControl(windowState, uiBase.EntityBll.GetParameterMap(Helper.ParameterMapName.GlassTransmittance), uiBase);

            grid_Offsets.Children.Add(windowOffsetsControl);
            grid_Factors.Children.Add(windowFactorsControl);
            grid_Glazing.Children.Add(windowGlazingControl);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Null-conditional because Loaded can fire for a control whose Initialized handler
            // never built the selectors.
            buildingNamesControl?.SubscribeToDropDownClosed(this.BuildingNameChanged);
            floorNamesControl?.SubscribeToDropDownClosed(this.FloorNameChanged);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs before unsubscribing so the editors' current values are persisted even if
                // unsubscribing throws.
                SaveState();
                buildingNamesControl?.UnSubscribeToDropDownClosed(this.BuildingNameChanged);
                floorNamesControl?.UnSubscribeToDropDownClosed(this.FloorNameChanged);
            }
            catch
            {
                //eat all exception during unloading phase
            }
        }

        private void LoadState()
        {
            this.stateFilePath = System.IO.Path.Combine(Helper.GetTempFolder(), @"UserInput\Register", "WindowRgst.UIN");
            // A null result, such as when the file does not exist yet, falls through to default
            // values below.
            this.windowState = ProtoBufHelper.DeSerializeX<Window>(stateFilePath);

            if (this.windowState == null)
            {
                this.windowState = new Window();
                this.windowState.LoadDefaultValues();
            }

            // Any saved face is replaced with an empty one, so the stored state carries editor
            // settings only, never geometry.
            this.windowState.Face = new Face(null);

            //force some values
            this.windowState.VSCDaylightHeightCenterOption = true;
            // These two values are overwritten after every load, so whatever the file or the
            // defaults held, the editors always start with the daylight-centre option on and
            // secondary glazing off.
            this.windowState.IsSecondaryGlazing = false;
        }

        public void SaveState()
        {
            // Each editor writes its on-screen values into windowState; editors not yet built are
            // skipped.
            this.windowOffsetsControl?.GetDetail(this.windowState);
            this.windowFactorsControl?.GetDetail(this.windowState);
            this.windowGlazingControl?.GetDetail(this.windowState);

            string windowStateParentFolder = System.IO.Path.Combine(Helper.GetTempFolder(), @"UserInput\Register");
            // CreateDirectory does nothing if the folder already exists, so this is safe on every
            // save and needed on the first.
            System.IO.Directory.CreateDirectory(windowStateParentFolder);

            stateFilePath = System.IO.Path.Combine(windowStateParentFolder, "WindowRgst.UIN");
            ProtoBufHelper.SerializeX(windowState, stateFilePath);
        }

        public void Reset()
        {
            // Rebuilds every selector and editor from a fresh LoadState. Because the Loaded
            // handler will not fire again on an already loaded control, it is invoked by hand to
            // re-attach the drop-down handlers.
            this.UserControl_Initialized(null, null);
            if (this.IsLoaded)
                this.UserControl_Loaded(null, null);
        }

        public void RefreshParameterList(Helper.ParameterMapName parameterMapName)
        {
            // Pulls the current list for the named parameter from the business layer into the
            // matching selector. InternalShadeArrangement and any unlisted name leave the page
            // unchanged.
            switch (parameterMapName)
            {
                case Helper.ParameterMapName.BuildingName:
                    buildingNamesControl.UpdateEntries(this.uiBase.EntityBll.BuildingIdsSortRef);
                    break;

                case Helper.ParameterMapName.FloorName:
                    floorNamesControl.UpdateEntries(this.uiBase.EntityBll.FloorIdsSortRef);
                    break;

                case Helper.ParameterMapName.WindowName:
                    entityNamesControl.UpdateEntries(this.uiBase.WindowBll.WinIdsSortRef);
                    break;

                case Helper.ParameterMapName.WinDescription:
                    attributeNamesControl.UpdateEntries(this.uiBase.WindowBll.WindowAttributes, noneEntryText: "None");
                    break;

                case Helper.ParameterMapName.GlassTransmittance:
                    var glazingParameterMap = this.uiBase.EntityBll.GetParameterMap(Helper.ParameterMapName.GlassTransmittance);
                    windowGlazingControl.UpdateEntries(glazingParameterMap);
                    break;

                case Helper.ParameterMapName.InternalShadeArrangement:
                    break;
            }
        }

        private void BuildingNameChanged(object sender, EventArgs args)
        {
            // Moving the floor back to its first entry, then cascading to FloorNameChanged, keeps
            // the floor and window-name selections from pointing past a list that the building
            // change may have altered.
            this.floorNamesControl.EntityInfoViewModel.CurrentIndex = 0;
            this.FloorNameChanged(sender, args);
        }

        private void FloorNameChanged(object sender, EventArgs args)
        {
            this.entityNamesControl.EntityInfoViewModel.CurrentIndex = 0;
        }
        #endregion

        private void button_MatchWindowProperties_Click(object sender, RoutedEventArgs e)
        {
            // Focus moves to the host's main window so the user can pick in the drawing; the
            // command blocks until a pick or cancel.
            Helper.SetFocus(this.uiBase.EntityBll.MainWindowHandlePtr);
            var refWindow = this.uiBase.WindowBll.GetSingleFromCommand("\nSelect a window");

            // Cancelling the pick leaves every selector and editor as it was.
            if (refWindow == null) return;

            this.buildingNamesControl.SetCurrentEntry(refWindow.BuildingName);
            this.floorNamesControl.SetCurrentEntry(refWindow.FloorName);
            this.entityNamesControl.SetCurrentEntry(refWindow.Name);

            // An empty or whitespace description maps to the "None" entry, the inverse of
            // SetProperties.
            string currentWindowDescription = string.IsNullOrWhiteSpace(refWindow.Description) ? "None" : refWindow.Description;
            this.attributeNamesControl.SetCurrentEntry(currentWindowDescription);

            // Copies the picked window's offsets, factors and glazing into the editors, so the
            // next registration reuses them.
            this.windowOffsetsControl?.SetDetail(refWindow);
            this.windowFactorsControl?.SetDetail(refWindow);
            this.windowGlazingControl?.SetDetail(refWindow);
        }

        private void button_FindNextWindowRef_Click(object sender, RoutedEventArgs e)
        {
            Helper.SetFocus(this.uiBase.EntityBll.MainWindowHandlePtr);
            string blkId = this.buildingNamesControl.CurrentName;
            string flrId = this.floorNamesControl.CurrentName;

            // Names come back with underscore-separated parts, and only the segment after the last
            // underscore is used as the window name.
            var items = this.uiBase.WindowBll.GetNamesBy(blkId, flrId, "-1");

            // With no windows on this building and floor, numbering restarts from the first known
            // window name instead.
            if (items.HasNoElement())
            {
                this.entityNamesControl.SetCurrentEntry(this.uiBase.WindowBll.WinIdsSortRef.FirstOrDefault());
                return;
            }

            // Example: if the names end in "W2", "W10" and "W9", the alphanumeric sort puts "W10"
            // last. If ExtractNumber gives 10, Replace produces "W11".
            var winNames = items.Select(n => n.Split('_').Last()).ToList();
            winNames = Helper.SortByAlphaNumericRule(winNames);
            string lastWinName = winNames.Last();
            int selectedNumber = Helper.ExtractNumber(lastWinName);
            int nextNumber = selectedNumber + 1;
            string nextWinName = lastWinName.Replace(string.Format("{0}", selectedNumber), string.Format("{0}", nextNumber));

            // The new name is added to the selector's entries only when the business layer's name
            // list lacks it, so no duplicate entry appears.
            if (!this.uiBase.WindowBll.WinIdsSortRef.Contains(nextWinName))
            {
                this.entityNamesControl.AppendEntry(nextWinName);
            }

            this.entityNamesControl.SetCurrentEntry(nextWinName);
        }

        private void button_FindNextWindowRefBySelection_Click(object sender, RoutedEventArgs e)
        {
            Helper.SetFocus(this.uiBase.EntityBll.MainWindowHandlePtr);
            var refWindow = this.uiBase.WindowBll.GetSingleFromCommand("\nSelect a window");
            if (refWindow == null) return;

            this.buildingNamesControl.SetCurrentEntry(refWindow.BuildingName);
            this.floorNamesControl.SetCurrentEntry(refWindow.FloorName);

            // Same next-name derivation as the Find Next button, but the building and floor come
            // from the picked window rather than from the selectors.
            var items = this.uiBase.WindowBll.GetNamesBy(refWindow.BuildingName, refWindow.FloorName, "-1");

            var winNames = items.Select(n => n.Split('_').Last()).ToList() ;
            winNames = Helper.SortByAlphaNumericRule(winNames);
            string lastWinName = winNames.Last();
            int selectedNumber = Helper.ExtractNumber(lastWinName);
            int nextNumber = selectedNumber + 1;
            string nextWinName = lastWinName.Replace(string.Format("{0}", selectedNumber), string.Format("{0}", nextNumber)); 

            if (!this.uiBase.WindowBll.WinIdsSortRef.Contains(nextWinName))
            {
                this.entityNamesControl.AppendEntry(nextWinName);
            }

            this.entityNamesControl.SetCurrentEntry(nextWinName);
            // The picked window's description is carried over, with blank mapped to "None" as in
            // the match button.
            string currentWindowDescription = string.IsNullOrWhiteSpace(refWindow.Description) ? "None" : refWindow.Description;
            this.attributeNamesControl.SetCurrentEntry(currentWindowDescription);
        }

        private void button_RegisterWindow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string error = "ok";
                bool itemAdded = false;
                // Read once, so a settings change mid-loop does not affect windows registered in
                // this run.
                bool addLabel = RegisterSettings.Instance.AddLabels;
                // Collected as a set before the loop; RegisterSingleWindow adds each success to
                // it, so a name reused within one run is rejected too.
                var registeredWindowNames = this.uiBase.WindowBll.GetNamesBy("-1", "-1", "-1");

                // The loop ends only when the pick command reports a status other than "ok". A
                // failure while registering one window is shown and the prompt repeats, because
                // error stays "ok".
                while (error.ToLower() == "ok")
                {
                    try
                    {
                        Helper.SetFocus(this.uiBase.EntityBll.MainWindowHandlePtr);

                        Face windowFace = this.uiBase.EntityBll.GetFace2DFromCommand("\nSelect a window polyline to register...", out error);

                        // Leaving here skips the registration and name advancing for the cancelled
                        // pick.
                        if (error.ToLower() != "ok") break;

                        this.RegisterSingleWindow(windowFace, registeredWindowNames, addLabel);

                        //check if we need auto generate next new opening
                        if (this.entityNamesControl.EntityInfoViewModel.CurrentIndex == this.entityNamesControl.EntityInfoViewModel.ComboBoxEntries.Count - 1)
                        {
                            // Example: with "W7" as the last entry and ExtractNumber returning 7,
                            // the prefix followed by 8 is appended and selected. A name yielding 0
                            // or less is left selected, so the next pick reuses it and is rejected
                            // as a duplicate.
                            int selectedNumber = Helper.ExtractNumber(this.entityNamesControl.CurrentName);
                            if (selectedNumber > 0)
                            {
                                string nextWindowName = string.Format("{0}{1}", DrasaVan.BusinessLayer.WindowBll.WindowNamePrefix, selectedNumber + 1);
                                this.uiBase.WindowBll.WinIdsSortRef.Add(nextWindowName);
                                this.entityNamesControl.AppendEntry(nextWindowName);
                                this.entityNamesControl.EntityInfoViewModel.CurrentIndex++;
                                itemAdded = true;
                            }

                        }
                        else
                        {
                            // When the current name is not the last entry, the next existing name
                            // is selected for the next pick.
                            this.entityNamesControl.EntityInfoViewModel.CurrentIndex++;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Register Window Error!");
                    }
                }

                // The shared name list is published and listeners notified only once after the
                // loop, not after each pick.
                if (itemAdded)
                {
                    this.uiBase.EntityBll.UpdateParameterList(Helper.ParameterMapName.WindowName, this.uiBase.WindowBll.WinIdsSortRef);
                    ParameterListChangedEvent?.Invoke(Helper.EntityType.Building, Helper.ParameterMapName.WindowName);
                }

                if (addLabel)
                {
                    // Labels added during registration appear only after this redraw.
                    this.uiBase.EntityBll.RefreshScreen();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Register Window Error!");
            }
        }

        private void RegisterSingleWindow(Face windowFace, HashSet<string> registeredWindowNames, bool addLabel)
        {
            try
            {
                Window winToAdd = new Window();
                winToAdd.Face = windowFace;
                // UI values are applied first; SetPropertiesFromLayer then runs on the face's
                // layer name, so any property it sets takes precedence over the page's value.
                this.SetProperties(winToAdd);
                this.winRgstBll.SetPropertiesFromLayer(winToAdd, winToAdd.Face.LayerName);

                // UniqueId is computed from properties just set, so the duplicate check reflects
                // the selected building, floor and name.
                if (registeredWindowNames.Contains(winToAdd.UniqueId))
                {
                    throw new Exception("Window name " + winToAdd.UniqueId + " is already in use. Please try another combination");
                }

                // A false return is reported both in the host's message area and, through the
                // thrown exception, in the caller's message box.
                if (!this.winRgstBll.Add(winToAdd, addLabel))
                {
                    string error = "Cannot register the window!";
                    this.uiBase.EntityBll.DisplayMessage(error);
                    throw new Exception(error);
                }

                // Only windows that were actually added enter the set, so a failed attempt does
                // not block its name.
                registeredWindowNames.Add(winToAdd.UniqueId);
            }
            catch (Exception)
            {
                throw;
            }

        }

        private void properties_Grid_Expander_Expanded(object sender, RoutedEventArgs e)
        {
            // Opening offsets or factors collapses the other of those two; expanders not listed
            // here are never collapsed by this handler.
            var otherExpanders = new List<Expander> { this.grid_OffsetsExpander, this.grid_FactorsExpander };
            var selectedExpander = sender as Expander;
            if (selectedExpander == null) return;

            foreach (Expander expander in otherExpanders)
            {
                if (expander == null || expander.Name == selectedExpander.Name) continue;

                expander.IsExpanded = false;
            }
        }

        public void SetProperties(Window win)
        {
            // Copies the four selector values and all editor values onto the given window;
            // RegisterSingleWindow relies on this before computing UniqueId.
            win.Name = this.entityNamesControl.CurrentName;
            win.FloorName = this.floorNamesControl.CurrentName;
            win.BuildingName = this.buildingNamesControl.CurrentName;
            // "None" is a display-only entry and is stored as an empty description.
            win.Description = this.attributeNamesControl.CurrentName == "None" ? "" : this.attributeNamesControl.CurrentName;
            this.windowOffsetsControl?.GetDetail(win);
            this.windowFactorsControl?.GetDetail(win);
            this.windowGlazingControl?.GetDetail(win);
        }
    }
}
