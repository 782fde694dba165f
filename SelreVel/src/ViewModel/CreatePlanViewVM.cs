/*
 * Turns the rooms of the host model into new Revit levels and cropped floor plan views, one plan
 * view per building or group of buildings. SelectLinkedModel groups rooms by building and lets the
 * user pick buildings. SelectBuildings records each floor's height in meters and each building's
 * plan extent. RefreshGridForTolerance and CreateLinkData then merge floors whose heights fall
 * within Tolerance into shared generated level names, which become grid rows. CreatePlanViews
 * creates a level and view for each selected row inside one transaction, and GetReferences groups
 * existing plan views by building for deletion.
 */
using Autodesk.Revit.DB;
using BridaNex;
using ZallaRia.DataAccessLayer;
using SelreVel.Model;
using SelreVel.View;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.View;
using DrasaVan.BusinessLayer;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Autodesk.Revit.UI;
using Element = Autodesk.Revit.DB.Element;

namespace SelreVel.ViewModel
{
    /// <summary>
    /// Reads and writes members it does not declare, such as GridViewData, Prefix, Tolerance,
    /// usedPrefix, planViewDal, instanceLevels and activeDoc, so grid rows and prefixes are shared
    /// with CreateLinkedPlanViewVM.
    /// </summary>
    public class CreatePlanViewVM:CreateLinkedPlanViewVM
    {
        public override string SelectButtonText { get { return "Select Building"; } }
        public override string DialogTitle { get { return "Manage Model Plan Views"; } }
        /// <summary>
        /// Building names from the last accepted dialog, passed back into the next SelectBuilding
        /// dialog; SetSelectedBuildings may shrink this list.
        /// </summary>
        private List<string> CurrentlySelectedBuildings = new List<string>();
        /// <summary>
        /// Building name to floor name to floor height in meters, filled by SelectBuildings; every
        /// tolerance pass starts from this.
        /// </summary>
        private Dictionary<string, Dictionary<string, double>> buildingLevels = new Dictionary<string, Dictionary<string, double>>();
        /// <summary>
        /// Per building, Item1 is the lowest floor height in meters and Item2 is the CeilingHeight
        /// of the first room on that floor; GetLevelInTolerance sorts and compares on these values.
        /// </summary>
        private Dictionary<string, Tuple<double, double>> buildingLowestLevel = new Dictionary<string, Tuple<double, double>>();
        /// <summary>
        /// Plan extent of each building, built from its room vertices and later unioned into the
        /// crop box of each created view.
        /// </summary>
        private Dictionary<string, DrasaVan.DataAccessLayer.Framework.BoundingBox> buildingBouding
            = new Dictionary<string, DrasaVan.DataAccessLayer.Framework.BoundingBox>();
        /// <summary>
        /// Buildings accepted by any pass of GetLevelInTolerance; its count against buildingLevels
        /// gives the ignored count shown to the user.
        /// </summary>
        private HashSet<string> buildingsWithInTolerance = new HashSet<string>();
        /// <summary>
        /// Generated level name to height in meters, with one entry per height band left after
        /// merging; each entry becomes one grid row.
        /// </summary>
        private Dictionary<string, double> mergedLevels = new Dictionary<string, double>();
        /// <summary>
        /// Generated level name to the buildings sharing that level; keys must match grid LevelName
        /// values, because CreatePlanViews and RefreshGridData look them up by those names.
        /// </summary>
        private Dictionary<string, HashSet<string>> LevelBuildingsMap = new Dictionary<string, HashSet<string>>();
        /// <summary>
        /// Buildings chosen in the last delete dialog of GetReferences, handed back to the next
        /// one.
        /// </summary>
        private List<string> PreviouslySelectedBuildingsForDelete = new List<string>();
        public CreatePlanViewVM(List<ViewFamilyType> views, UIDocument uiDocument, ZENVELORBase uiBase)
            : base(views, uiDocument, uiBase)
        {
            // Sets the count text on _model before any selection exists.
            _model.SelectedLinkCount = "0 building selected.";
        }


        /// <summary>
        /// Shows the building picker for rooms of the host model only. It then either rebuilds the
        /// per-building data for the chosen buildings or, when the user ticks nothing, clears all
        /// selection state and the grid.
        /// </summary>
        protected override void SelectLinkedModel()
        {
            try
            {
                var allRooms = _uiBase.RoomBll.GetAll();
                if (allRooms.HasNoElement())
                {
                    System.Windows.MessageBox.Show("No rooms found.", messageBoxCaption);
                    return;
                }

                // Sorting by the first vertex's Z before GroupBy keeps every group's rooms in
                // ascending height order, since GroupBy keeps source order inside a group;
                // SelectBuildings relies on this when it takes the first room of a floor.
                var allBuildings = allRooms.
                    Where(x => !x.IsFromLinkedModel).
                    OrderBy(x => x.Face.Vertecies[0].Z).
                    GroupBy(
                    x => x.BuildingName
                    );

                SelectBuilding SbDialog = new SelectBuilding(allBuildings.Select(x => x.Key).ToList(), CurrentlySelectedBuildings);
                if (SbDialog.ShowDialog() == true)
                {

                    var buildings = SbDialog.gd.Where(y => y.IsSelected);
                    var count = buildings.Count();

                    CurrentlySelectedBuildings = buildings.Select(y => y.BuildingName).ToList();

                    // SetSelectedBuildings may remove buildings from CurrentlySelectedBuildings,
                    // so the list is checked again before the data is rebuilt.
                    if (count > 0)
                    {
                        SetSelectedBuildings(CurrentlySelectedBuildings);
                        if (CurrentlySelectedBuildings.HasElement())
                        {
                            SelectBuildings(allBuildings.Where(x => CurrentlySelectedBuildings.Contains(x.Key)));
                        }
                    }
                    else
                    {
                        // An empty selection drops all cached building data, so a later tolerance
                        // refresh produces no rows.
                        CurrentlySelectedBuildings.Clear();
                        buildingLevels.Clear();
                        buildingLowestLevel.Clear();
                        buildingBouding.Clear();
                        GridViewData.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Something went when selecting the building.", messageBoxCaption);
                Helper.Logger.Log(ex.Message);
            }
        }


        /// <summary>
        /// Finds the chosen buildings that already have plan view levels recorded in planViewDal
        /// and, depending on the answer, keeps or removes them from CurrentlySelectedBuildings.
        /// </summary>
        private void SetSelectedBuildings(List<string> buildings, bool supressWarning = false)
        {
            List<string> buildingWithExistingPlanViews = new List<string>();

            foreach (var building in buildings)
            {
                var planViewLevelIds = planViewDal.GetLevelIdsForInstance(building);
                if (planViewLevelIds.HasElement())
                {
                    buildingWithExistingPlanViews.Add(building);
                }
            }

            if (buildingWithExistingPlanViews.Count > 0)
            {
                // Starts as No, so with supressWarning set, buildings with existing plan views are
                // always removed; when asked, only a No answer removes them, while Yes or Cancel
                // keeps them.
                var result = MessageBoxResult.No;
                if (!supressWarning)
                {
                    result = System.Windows.MessageBox.Show($"{buildingWithExistingPlanViews.Count} of the link instances already has the Plan View.\nDo you wish to override these plan view?", messageBoxCaption, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
                }

                if (result == MessageBoxResult.No)
                {
                    removeBuildingWithExistingPlanViews(buildingWithExistingPlanViews);
                }
            }
        }

        private void removeBuildingWithExistingPlanViews(List<string> buildingsWithExistingPlanViews)
        {
            foreach (var building in buildingsWithExistingPlanViews)
            {
                CurrentlySelectedBuildings.Remove(building);
            }
        }

        /// <summary>
        /// Rebuilds buildingLevels, buildingLowestLevel and buildingBouding from scratch for the
        /// given room groups, then regenerates the grid. The button stays disabled during the
        /// rebuild and is enabled again on both success and failure.
        /// </summary>
        private void SelectBuildings(IEnumerable<IGrouping<string, Room>> buildings)
        {
            try
            {
                buildingLevels.Clear();
                buildingLowestLevel.Clear();
                buildingBouding.Clear();
                IsButtonEnabled = false;

                EntityBll entityBll = new EntityBll(true);

                foreach (var building in buildings)
                {
                    buildingBouding.Add(building.Key, GetBuildingBoundingBox(building));
                    foreach (var floor in building.GroupBy(x => x.FloorName))
                    {
                        // Because of the earlier sort, this is the room with the lowest
                        // first-vertex Z on the floor, and its height stands for the whole floor.
                        var attachedRoom = floor.First();
                        var entityPt = new Point3D(0, 0, attachedRoom.Face.Vertecies[0].Z);
                        // Only Z matters here; it is taken to local coordinates and converted from
                        // feet to meters, so 32.8084 ft gives about 10 m.
                        var h = Helper.FootToMeter.Invoke(entityPt.ToLocal().Z);

                        if (buildingLevels.ContainsKey(building.Key))
                        {
                            // Floor names are unique within a building because of the GroupBy, so
                            // Add does not meet a duplicate key here.
                            buildingLevels[building.Key].Add(floor.Key, h);

                            // Keeps the lowest floor together with that floor room's
                            // CeilingHeight; a later floor with a smaller height replaces the
                            // pair.
                            if (buildingLowestLevel[building.Key].Item1 > h)
                                buildingLowestLevel[building.Key] = Tuple.Create(h, attachedRoom.CeilingHeight);
                        }
                        else
                        {
                            buildingLevels[building.Key] = new Dictionary<string, double>()
                            {
                                {floor.Key,h }
                                    };
                            buildingLowestLevel[building.Key] = Tuple.Create(h, attachedRoom.CeilingHeight);
                        }
                    }
                }
                // Rebuilds grid rows from the new data; this also sets IsButtonEnabled in its
                // finally block.
                RefreshGridForTolerance();
                IsButtonEnabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Something went when selecting the building.", messageBoxCaption);
                IsButtonEnabled = true;
                Helper.Logger.Log(ex);
            }
        }

        /// <summary>
        /// Runs the tolerance passes over the cached data, renames levels when only one building
        /// was accepted, and fills GridViewData with one selected row per merged level. It expects
        /// mergedLevels and LevelBuildingsMap to be empty on entry, which RefreshGridForTolerance
        /// ensures.
        /// </summary>
        private void CreateLinkData(Dictionary<string, Dictionary<string, double>> buildingLevels, Dictionary<string, Tuple<double, double>> buildingLowestLevel)
        {
            if (buildingLevels.HasNoElement())
            {
                SELLARIOMessageBox.ShowError(messageBoxCaption, "No building selected.");
                return;
            }
            buildingsWithInTolerance.Clear();
            GetLevelInTolerance(Prefix, buildingLevels, buildingLowestLevel, Tolerance);
            //if only one building is within tolerance, use its name as the prefix.

            if (buildingsWithInTolerance.Count == 1)
            {
                var buildingName = buildingsWithInTolerance.First();
                // Prefix is matched as plain text and only its first match in each key is
                // replaced. mergedLevels and LevelBuildingsMap must be rekeyed together, because
                // later lookups take grid level names as keys of LevelBuildingsMap.
                mergedLevels = mergedLevels.Select(kvp=> new KeyValuePair<string,double>(new Regex(Regex.Escape(Prefix)).Replace(kvp.Key, buildingName, 1), kvp.Value)).ToDictionary(kvp=>kvp.Key, kvp=>kvp.Value);
                LevelBuildingsMap =LevelBuildingsMap.Select(kvp=> new KeyValuePair<string, HashSet<string>>(new Regex(Regex.Escape(Prefix)).Replace(kvp.Key, buildingName, 1), kvp.Value)).ToDictionary(kvp=>kvp.Key, kvp=>kvp.Value);
                // From here on the building name acts as the prefix, so usedPrefix below records
                // it and RefreshGridData treats it as the text to replace.
                Prefix = buildingName;
            }

            var count = "";
            foreach (var level in mergedLevels)
            {
                // ViewName is the sorted, comma-joined list of buildings sharing the level, for
                // example "A,B"; CreatePlanViews groups rows by this text.
                count = string.Join(",", LevelBuildingsMap[level.Key].Select(x=>x).OrderBy(x=>x));
                double levelHeight = level.Value;
                GridViewData.Add(
                new GridData()
                {
                    ViewName = count, //add all building names at this level
                    LevelName = level.Key,
                    Elevation = Helper.Round(levelHeight, 3).ToString(),
                    ElevitionInFeet = Helper.MeterToFoot(levelHeight),
                    IsSelected = true
                });
            }

            // For example, four buildings with three accepted give "3 buildings selected. 1
            // ignored due to tolerance."
            var totalCount = buildingLevels?.Count;
            var tolCount = buildingsWithInTolerance?.Count;
            var diff = totalCount.GetValueOrDefault(0) - tolCount.GetValueOrDefault(0);
            SelectedLinkCount = diff == 0 ? $"{tolCount} buildings selected." : $"{tolCount} buildings selected. {diff} ignored due to tolerance.";
            // Remembers which prefix is baked into the current level names so RefreshGridData
            // knows what to replace.
            usedPrefix = Prefix;
        }

        /// <summary>
        /// Accepts every building whose lowest floor is within Tolerance of the lowest building's,
        /// and merges their floors into mergedLevels. Buildings that sit at least one floor higher
        /// are retried in a recursive pass with the lowest of them as the new reference; the others
        /// are dropped. Example with tolerance 0.5: lowest floors A 0.0 (ceiling 3.0), B 0.3, C 1.5
        /// and D 4.0. A and B are accepted, C is dropped because 1.5 - 3.0 = -1.5 is not above
        /// -0.1, and D goes to a second pass where it is accepted.
        /// </summary>
        private void GetLevelInTolerance(string Prefix, Dictionary<string,
            Dictionary<string,double>> buildingLevels, Dictionary<string, Tuple<double, double>>
            buildingsTolerance, double tolerance)
        {
            // Tuples compare by Item1 and then Item2, so the first entry is the building with the
            // lowest floor, ties broken by ceiling height.
            buildingsTolerance = buildingsTolerance.OrderBy(x=>x.Value).ToDictionary(x=>x.Key, x=>x.Value);

            var a = buildingsTolerance.First();
            var c = a.Value.Item1;
            var ignoredBuildingsTolerance = new Dictionary<string, Tuple<double, double>>();
            foreach (var building in buildingsTolerance)
            {
                if(Math.Abs(c - building.Value.Item1 )<= Tolerance)
                {
                    buildingsWithInTolerance.Add(building.Key);
                    foreach (var level in buildingLevels[building.Key])
                    {
                        //PrefixName_LevelNumber_LevelHeightInMeter
                        string levelName = $"{Prefix}_{level.Key}_{Helper.Round(level.Value, 1)}m"; 
                        if(mergedLevels.HasNoElement())
                        {
                            mergedLevels.Add(levelName, level.Value);
                            AddLevelBuildingMap(levelName, building.Key);
                        }
                        else
                        {
                            // A floor joins the first merged level within Tolerance and keeps that
                            // level's name and height. With tolerance 0.5, B's floor at 3.2 m
                            // joins A's "P_L1_3m" at 3.0 m, and LevelBuildingsMap then holds {A,
                            // B} for that key.
                            var inTolerance = false;
                            foreach (var item in mergedLevels)
                            {
                                inTolerance = Math.Abs(level.Value - item.Value) <= Tolerance;
                                if(inTolerance)
                                {
                                    AddLevelBuildingMap(item.Key, building.Key);
                                   break;
                                }
                            }
                            if(!inTolerance)
                            {
                                // The indexer overwrites the height if the generated name already
                                // exists.
                                mergedLevels[levelName] = level.Value;
                                AddLevelBuildingMap(levelName, building.Key);
                            }
                        }
                    }
                }
                else
                {
                    // Keeps a building for the next pass only if its lowest floor is no more than
                    // 0.1 below the reference building's lowest floor plus that floor's ceiling
                    // height.
                    if (building.Value.Item1 - (c + a.Value.Item2) > -0.1)
                        ignoredBuildingsTolerance.Add(building.Key, building.Value);
                }
            }
            if (ignoredBuildingsTolerance.HasElement())
            {
                // Each pass accepts at least its own reference building whenever Tolerance is
                // non-negative, so the set handed down gets smaller; mergedLevels and
                // buildingsWithInTolerance keep growing across passes.
                GetLevelInTolerance(Prefix, buildingLevels, ignoredBuildingsTolerance, tolerance);
            }
        }

        /// <summary>
        /// Adds the building to the set for the level name, creating the set on first use; the
        /// HashSet ignores a building added twice.
        /// </summary>
        private void AddLevelBuildingMap(string levelName, string buildingName)
        {
            if(LevelBuildingsMap.ContainsKey(levelName))
            {
                LevelBuildingsMap[levelName].Add(buildingName);
            }
            else
            {
                LevelBuildingsMap[levelName] = new HashSet<string>() { buildingName };
            }
        }

        /// <summary>
        /// Creates one Revit level and one floor plan view per selected grid row, cropped to the
        /// union of the buildings sharing it, and records the level ids against those buildings. It
        /// refuses to run if any selected level name already exists in the document.
        /// </summary>
        protected override void CreatePlanViews()
        {
            try
            {
                if (GridViewData.HasNoElement()) return;

                var allLevels = new FilteredElementCollector(activeDoc).OfClass(typeof(Level)).ToElements();
                var duplicateLevelCount = 0;
                var selectedItems = GridViewData.Where(x => x.IsSelected);
                foreach (var gd in selectedItems)
                {
                    // The duplicate check runs before the transaction starts, so a name clash
                    // aborts without creating anything.
                    var isDuplicate = allLevels.Any(x => x.Name == gd.LevelName);
                    if(isDuplicate)duplicateLevelCount++;
                }

                if(duplicateLevelCount>0)
                {
                    SELLARIOMessageBox.ShowError(messageBoxCaption, $"{duplicateLevelCount} duplicate levels found.\nPlease make sure that the level you are going to create doesnot exist.");
                    return;
                }

                // Every level, view and planViewDal record below belongs to this one transaction,
                // which is committed only after all groups are processed.
                conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                conn.StartTransaction();

                var floorPlanType = _views.FirstOrDefault(x => x.Name == SelectedFloorPlan);
                var countString = "";
                List<string> names = new List<string>();
                // Rows with the same ViewName share the same building set, so each group gets one
                // merged crop box and one planViewDal.Insert call.
                foreach (var group in selectedItems.GroupBy(x => x.ViewName))
                {
                    var references = new List<string>();
                    // The first row's LevelName is enough to look up the building set, since all
                    // rows in the group share it.
                    var name = group?.FirstOrDefault().LevelName;
                    var buildingNames = LevelBuildingsMap[name].ToList();
                    names.AddRange(buildingNames);
                    //Get Bounding Box at level for merged buildings
                    var bb = MergeBoundingBox(buildingBouding.Where(x=> buildingNames.Contains(x.Key)).Select(x=>x.Value).ToList());
                    foreach (var level in group)
                    {
                        // ElevitionInFeet is used because Level.Create takes elevations in Revit's
                        // internal unit, feet.
                        var nLevel = Level.Create(activeDoc, level.ElevitionInFeet);
                        if (null == nLevel)
                        {
                            Helper.Logger.Log("Failed to create new level " + level.LevelName + " at " + level.Elevation + "m");
                            // A failed level is logged and left out of countString and references,
                            // so no view is made for it.
                            continue;
                        }
                        countString += level.LevelName + "\n";
                        nLevel.Name = level.LevelName;

                        var v = ViewPlan.Create(activeDoc, floorPlanType.Id, nLevel.Id);
                        v.Name = level.LevelName;
                        v.CropBoxActive = true;
                        v.CropBoxVisible = true;
                        // The crop box spans every building at this level, padded by
                        // MergeBoundingBox.
                        v.CropBox = bb;
                        // The description holds the building list when prefix and tolerance are
                        // disabled, and the prefix used for the names otherwise.
                        if (!EnablePrefixAndTolerance)
                        {
                            RevitParamHelper.SetBuiltInParameterForElement(v, BuiltInParameter.VIEW_DESCRIPTION, level.ViewName);
                        }
                        else
                        {
                            RevitParamHelper.SetBuiltInParameterForElement(v, BuiltInParameter.VIEW_DESCRIPTION, usedPrefix);
                        }

                        references.Add(nLevel.Id.ToString());
                    }
                    // Links the building names to the string ids of the levels created for this
                    // group.
                    planViewDal.Insert(buildingNames, references);
                }

                conn.CommitTransaction();

                // Clears the user's selection and redraws so the new levels and views show up.
                _uiDocument.Selection.SetElementIds(new List<ElementId>());
                _uiDocument.RefreshActiveView();

                var distinctBuildingNames = $"{string.Join(",", names.Select(x=>x).Distinct())}";
                SELLARIOMessageBox.Show(messageBoxCaption, $"Following Plan View Levels created successfully for {distinctBuildingNames} .\n" + countString);

                // After success the grid and count text are reset, so the same rows cannot be
                // created twice.
                GridViewData.Clear();
                SelectedLinkCount = "";
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, messageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs whether or not the commit was reached; on an exception, the error text is
                // shown and conn is still disposed.
                conn?.Dispose(true);
            }
            return;
        }

        /// <summary>
        /// Lets the user pick buildings whose plan views should be managed. It returns a map from a
        /// reference building to the space-joined names of every selected building whose first
        /// level id is already held by that reference in instanceLevels. Cancelling returns an
        /// empty map, and confirming with nothing ticked also clears the stored selection and
        /// DeleteGridViewData.
        /// </summary>
        protected override Dictionary<string, string> GetReferences(Dictionary<string, List<string>> allInstancesLevels)
        {
            try
            {
                Dictionary<string, string> buildingManageElementPlanView = new Dictionary<string, string>();

                List<string> instanceLevelsForManageDelete = new List<string>();
                SelectBuilding sb = new SelectBuilding(allInstancesLevels.Select(x => x.Key).ToList(), PreviouslySelectedBuildingsForDelete);
                if (sb.ShowDialog() == true)
                {
                    var buildings = sb.gd.Where(y => y.IsSelected);
                    if (buildings.Count() > 0)
                    {
                        var buildingName = "";
                        PreviouslySelectedBuildingsForDelete = buildings.Select(y => y.BuildingName).ToList();
                        foreach (var item in buildings)
                        {
                            if (allInstancesLevels.ContainsKey(item.BuildingName))
                            {
                                var level = allInstancesLevels[item.BuildingName];
                                if (!level.HasNoElement())
                                {
                                    var isReferenceLevel = false;
                                    string buildingNameReference = item.BuildingName;
                                    // A building counts as sharing a reference when an
                                    // instanceLevels entry contains its first level id, which
                                    // happens when one merged plan view was recorded for several
                                    // buildings.
                                    foreach (var v in instanceLevels)
                                    {
                                        if (v.Value.Contains(level.First()))
                                        {
                                            isReferenceLevel = true;
                                            buildingNameReference = v.Key;
                                            break;
                                        }
                                    }
                                    if (!isReferenceLevel)
                                    {
                                        instanceLevelsForManageDelete.AddRange(level);
                                        buildingName = item.BuildingName;
                                    }
                                    else
                                        buildingName = buildingManageElementPlanView[buildingNameReference] + " " + item.BuildingName;
                                    // Recording this building's levels lets later buildings in the
                                    // same loop find it as a reference.
                                    instanceLevels[item.BuildingName] = level;
                                    buildingManageElementPlanView[buildingNameReference] = buildingName;
                                }
                            }
                        }
                    }
                    else
                    {
                        PreviouslySelectedBuildingsForDelete.Clear();
                        DeleteGridViewData.Clear();
                    }
                }
                return buildingManageElementPlanView;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Renames every grid row from usedPrefix to the current Prefix and rekeys
        /// LevelBuildingsMap to match, keeping elevations, building lists and tick state. For
        /// example, with usedPrefix "P" and Prefix "Q", "P_L1_3m" becomes "Q_L1_3m". mergedLevels
        /// is not rekeyed here.
        /// </summary>
        protected override void RefreshGridData()
        {
            try
            {
                var allData = GridViewData.ToList();
                GridViewData.Clear();
                foreach (var oldGD in allData)
                {
                    var oldLevelName = oldGD.LevelName; //Level01_34.5m
                    // Names starting with usedPrefix have only its first occurrence replaced;
                    // other names have the first match of the trimmed ViewName, used as a regular
                    // expression, replaced with Prefix.
                    var newLevelName = oldGD.LevelName.StartsWith(usedPrefix)
                        ? new Regex(Regex.Escape(usedPrefix)).Replace(oldGD.LevelName, Prefix, 1)
                        : new Regex(oldGD.ViewName.Trim()).Replace(oldGD.LevelName, Prefix, 1);
                        var newGD = new GridData()
                    {
                        LevelName = newLevelName,
                        Elevation = oldGD.Elevation,
                        ElevitionInFeet = oldGD.ElevitionInFeet,
                        ViewName = oldGD.ViewName,
                        IsSelected = oldGD.IsSelected
                    };
                    GridViewData.Add(newGD);

                    // Remove comes before Add so that a name left unchanged does not clash with
                    // its own old key.
                    var val  = LevelBuildingsMap[oldLevelName];
                    LevelBuildingsMap.Remove(oldLevelName);
                    LevelBuildingsMap.Add(newLevelName, val);                    
                }

                // From now on, this prefix is the one baked into the names.
                usedPrefix = Prefix;

            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to refresh grid data.", messageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                Helper.Logger.Log(ex);
            }
            finally
            {
                IsButtonEnabled = true;
            }
        }

        /// <summary>
        /// Clears rows, merged levels and level-to-building links, then rebuilds them from the
        /// cached building data with the current Tolerance.
        /// </summary>
        protected override void RefreshGridForTolerance()
        {
            try
            {
                GridViewData.Clear();
                mergedLevels.Clear();
                LevelBuildingsMap.Clear();
                if (buildingLevels.HasElement())
                {
                    CreateLinkData(buildingLevels, buildingLowestLevel);
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Something went wrong while refreshing the grid for tolerance.", messageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            finally
            {
                IsButtonEnabled = true;
            }
        }

        /// <summary>
        /// Collects all vertices of the building's rooms in local coordinates and passes their
        /// smallest and largest X and Y to BoundingBox; Z is left at its default.
        /// </summary>
        private BoundingBox GetBuildingBoundingBox(IEnumerable<Room> building)
        {
            var pts = building.SelectMany(r => r.Face.Vertecies).ToList();
            for (int i = 0; i < pts.Count; i++)
            {
                // Each vertex is replaced in the list, so the Min and Max below work on local
                // coordinates.
                pts[i] = pts[i].ToLocal().ToPoint3D();
            }

            var topLeft = new Point3D();
            topLeft.X = pts.Min(v => v.X);
            topLeft.Y = pts.Min(v => v.Y);

            var bottomRight = new Point3D()
            {
                X = pts.Max(v => v.X),
                Y = pts.Max(v => v.Y),

            };
            return new BoundingBox(topLeft, bottomRight);
        }

        /// <summary>
        /// Returns the union of the given extents as a flat box at Z 0. An empty list makes Min
        /// throw, which the caller's catch handles.
        /// </summary>
        private BoundingBoxXYZ MergeBoundingBox(List<BoundingBox> boundries)
        {
            var minx = boundries.Min(x => x.BottomLeft.X);
            var miny = boundries.Min(x => x.BottomLeft.Y);
            var maxx = boundries.Max(x => x.TopRight.X);
            var maxy = boundries.Max(x => x.TopRight.Y);
            // Pads the box by 3 in X and Y on each side, in Revit's internal unit, so that room
            // edges are not cut by the crop.
            return new BoundingBoxXYZ() { Min = new XYZ(minx-3, miny-3, 0), Max = new XYZ(maxx+3, maxy+3, 0) };
        }
    }
}
