/*
 * Lets the user pick Revit link instances and turns their levels into new levels and floor plan
 * views in the host document, and also finds and deletes the levels made earlier. The create path
 * runs in order: SelectLinkedModel fills documentsByLinks, CreateLinkData turns it into
 * GridViewData, selectedLinkInstanceIds, boundries and marks, and CreatePlanViews uses all of
 * these and saves the instance-to-level link through planViewDal. The delete path needs QueryLevel
 * to run first, because it fills instanceLevels and firstLevelIdInstances, and DeletePlanViews
 * then works through them. Grid row names depend on Prefix and usedPrefix, and RefreshGridData
 * keeps these two in step.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using BridaNex;
using ZallaRia.DataAccessLayer;
using SelreVel.Model;
using static SelreVel.UIBase.RevitUI;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.View;
using ZENVELOR.WPFControls.ViewModel;
using DrasaVan.DataAccessLayer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace SelreVel.ViewModel
{
    /// <summary>
    /// View model that holds the state shared by the create and delete dialogs, so one instance
    /// must stay alive from link selection until creation or deletion.
    /// </summary>
    public class CreateLinkedPlanViewVM : ViewModelBase
    {

        #region readonly members 
        protected readonly CreatePlaneViewModel _model;
        protected readonly UIDocument _uiDocument;
        protected readonly Document activeDoc;
        protected readonly ZENVELORBase _uiBase;
        /// <summary>
        /// View family types offered in the dialog; CreatePlanViews finds the chosen one by
        /// matching SelectedFloorPlan to its Name.
        /// </summary>
        protected readonly List<ViewFamilyType> _views;
        /// <summary>
        /// Blocks SelectLinkedModel from running again while a pick is in progress; IsButtonEnabled
        /// is always its inverse.
        /// </summary>
        private bool isOnSelectionMode = false;
        #endregion

        #region private members
        protected IPlanViewDal planViewDal;
        protected IConnectionDal conn;
        /// <summary>
        /// The prefix currently written into the grid LevelName values, so RefreshGridData knows
        /// which text to replace when Prefix changes.
        /// </summary>
        protected string usedPrefix = "";
        protected readonly string messageBoxCaption = "Manage Plan View";
        /// <summary>
        /// One tuple per picked, loaded link: the instance, its linked document, and the Z in feet
        /// of the host's lowest level after passing through the instance transform, which
        /// CreateLinkData sorts and groups by.
        /// </summary>
        private List<Tuple<RevitLinkInstance, Document, double>> documentsByLinks = new List<Tuple<RevitLinkInstance, Document, double>>();
        /// <summary>
        /// Ids of the link instances kept after the tolerance check and the override question;
        /// CreatePlanViews saves them together with the new level ids.
        /// </summary>
        private List<ElementId> selectedLinkInstanceIds = new List<ElementId>();
        /// <summary>
        /// Instance id to stored level ids, filled by GetReferences only for the links picked
        /// during QueryLevel; DeletePlanViews goes through exactly these entries.
        /// </summary>
        protected Dictionary<string, List<string>> instanceLevels = new Dictionary<string, List<string>>();
        /// <summary>
        /// First stored level id to every stored instance id that begins with it, so
        /// DeletePlanViews can tell when all instances sharing a set of levels are being deleted.
        /// </summary>
        protected Dictionary<string, List<string>> firstLevelIdInstances = new Dictionary<string, List<string>>();
        /// <summary>
        /// Mark values of the kept instances, each with a space in front, shown as ViewName in the
        /// grid and in the success message.
        /// </summary>
        private string marks = "";
        /// <summary>
        /// Count of picked links that had a loaded document and a transform;
        /// RefreshGridForTolerance uses it again when it rebuilds the grid.
        /// </summary>
        private int userSelectionCount = 0;
        /// <summary>
        /// Bounding boxes of the kept instances in the active view, later merged into the crop box
        /// for every new plan.
        /// </summary>
        private List<BoundingBoxXYZ> boundries = new List<BoundingBoxXYZ>();
        #endregion

        #region Constructor
        /// <summary>
        /// Builds the DAL and the model defaults: the first view type is selected, the prefix is
        /// "Plan", and the tolerance is 0.1, read as meters because CreateLinkData converts it with
        /// MeterToFoot.
        /// </summary>
        public CreateLinkedPlanViewVM(List<ViewFamilyType> views, UIDocument uiDocument, ZENVELORBase uiBase)
        {
            _uiDocument = uiDocument;
            activeDoc = uiDocument.Document;
            _uiBase = uiBase;
            _views = views;
            // The cast uses as, so planViewDal is null if the factory returns something that is
            // not an IPlanViewDal.
            planViewDal = DataLayerFactory.CreateDalInstance("PlanView") as IPlanViewDal;
            var ViewNames = views.Select(x => x.Name).ToList();
            _model = new CreatePlaneViewModel()
            {
                FloorPlans = ViewNames,
                SelectedFloorPlan = ViewNames.FirstOrDefault(),
                Tolerance = 0.1,
                Prefix = "Plan",
                SelectedLinkCount = "0 Revit Links selected.",
                GridViewData = new ObservableCollection<GridData>(),
                EnablePrefixAndTolerance = true

            };
        }
        #endregion

        #region UI Properties

        /// <summary>
        /// Each get returns a new CommandHandler; create and delete go through wrappers that call
        /// RevitContextHandler.Raise instead of running the method directly.
        /// </summary>
        public CommandHandler SelectCommand => new CommandHandler(SelectLinkedModel);

        public CommandHandler SelectForQueryComand => new CommandHandler(QueryLevel);

        public CommandHandler CreateCommand => new CommandHandler(CreatePlanViewWrapper);

        public CommandHandler DeleteCommand => new CommandHandler(DeletePlanViewWrapper);

        public virtual string SelectButtonText
        {
            get { return "Select revit links"; }
        }

        public List<string> FloorPlans
        {
            get
            {
                return _model.FloorPlans;
            }
            set
            {
                _model.FloorPlans = value;
                Changed("FloorPlans");
            }
        }

        public string SelectedFloorPlan
        {
            get { return _model.SelectedFloorPlan; }
            set
            {
                _model.SelectedFloorPlan = value;
                Changed("SelectedFloorPlan");
            }
        }

        /// <summary>
        /// Setting the tolerance runs CreateLinkData again, so the grid is rebuilt and the override
        /// question can appear again.
        /// </summary>
        public double Tolerance
        {
            get
            {
                return _model.Tolerance;
            }
            set
            {
                _model.Tolerance = value;
                RefreshGridForTolerance();
                Changed("Tolerance");
            }
        }

        public bool EnablePrefixAndTolerance
        {
            get
            {
                return _model.EnablePrefixAndTolerance;
            }
            set
            {
                _model.EnablePrefixAndTolerance = value;
                Changed("EnablePrefixAndTolerance");
            }

        }

        /// <summary>
        /// Setting the prefix renames the existing grid rows through RefreshGridData before the
        /// change is raised.
        /// </summary>
        public string Prefix
        {
            get
            {
                return _model.Prefix;
            }
            set
            {
                _model.Prefix = value;
                RefreshGridData();
                Changed("Prefix");
            }
        }

        public string SelectedLinkCount
        {
            get
            {
                return _model.SelectedLinkCount;
            }
            set
            {
                _model.SelectedLinkCount = value;
                Changed("SelectedLinkCount");
            }
        }

        public virtual string DialogTitle
        {
            get
            {
                return "Manage Linked Model Plan Views";
            }
        }

        public ObservableCollection<GridData> DeleteGridViewData
        {
            get { return _model.DeleteGridViewData; }
            set
            {
                _model.DeleteGridViewData = value;
                Changed("DeleteGridViewData");
            }
        }

        public ObservableCollection<GridData> GridViewData
        {
            get { return _model.GridViewData; }
            set
            {
                _model.GridViewData = value;
                Changed("GridViewData");
            }
        }

        /// <summary>
        /// Set to false while PickObjects is waiting, and set back to true once picking ends or
        /// fails.
        /// </summary>
        public bool IsButtonEnabled
        {
            get { return !isOnSelectionMode; }
            set
            {
                isOnSelectionMode = !value;
                Changed("IsButtonEnabled");
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Raised after links are picked, both in SelectLinkedModel and in GetReferences.
        /// </summary>
        public event EventHandler<EventArgs> DisplayOptionsNotice;

        #endregion

        #region private advance methods

        /// <summary>
        /// Entry point for the Create tab: picks links, records each one's reference elevation,
        /// then builds the grid. Any exception, including the one PickObjects throws when the user
        /// cancels, ends in the catch, which turns the button back on.
        /// </summary>
        protected virtual void SelectLinkedModel()
        {
            try
            {
                if (isOnSelectionMode)
                {
                    return;
                }

                userSelectionCount = 0;
                IsButtonEnabled = false;
                // Earlier picks are cleared so documentsByLinks only holds this selection.
                documentsByLinks.Clear();
#pragma warning disable CS0618 // Type or member is obsolete
                var entityBll = new DrasaVan.BusinessLayer.EntityBll(true);
#pragma warning restore CS0618 // Type or member is obsolete
                string pickMessage = "Please select Revit Links to create Plan Views";
                ISelectionFilter selectionFilter = new RevitLinkSelectionFilter();
                IList<Reference> selectedLinkRefs = _uiDocument.Selection.PickObjects(ObjectType.Element, selectionFilter, pickMessage);
                IsButtonEnabled = true;
                // An empty pick only shows a message and does not return; the loop then adds
                // nothing and CreateLinkData(0) clears the grid.
                if (selectedLinkRefs == null || selectedLinkRefs.Count == 0)
                {
                    entityBll.DisplayMessage("Please select revit links");
                }

                var sortedLevels = new FilteredElementCollector(activeDoc).OfClass(typeof(Level)).Cast<Level>()
                    .OrderBy(l => l.ProjectElevation).ToList();

                // If the host has no levels, the method returns before the grid is rebuilt, so the
                // old grid stays.
                if (sortedLevels.HasNoElement())
                {
                    return;
                }
                var sortedLevel = sortedLevels.First();
                // The lowest host level's elevation is the reference point. For example, a lowest
                // level at 3 ft and an instance moved up by 12 ft give a target Z of 15, so Item3
                // shows each link's vertical offset.
                XYZ sourcePoint = new XYZ(0, 0, sortedLevel.ProjectElevation);
                foreach (Reference reference in selectedLinkRefs)
                {
                    RevitLinkInstance instance = activeDoc.GetElement(reference.ElementId) as RevitLinkInstance;
                    // An unloaded link has no document; it is skipped and not counted.
                    Document document = instance.GetLinkDocument();
                    if (document == null)
                    {
                        continue;
                    }
                    string docName = document.Title;
                    if ((docName.ToLower()).EndsWith(".rvt"))
                    {
                        docName = Path.GetFileNameWithoutExtension(docName);
                    }
                    var instanceTransform = instance.GetTransform();
                    if (instanceTransform == null)
                    {
                        continue;
                    }
                    // The link transform maps the reference point into host space; only its Z is
                    // kept.
                    var targetPoint = instanceTransform.OfPoint(sourcePoint);
                    documentsByLinks.Add(Tuple.Create(instance, document, targetPoint.Z));
                    userSelectionCount++;
                }
                CreateLinkData(userSelectionCount);
                DisplayOptionsNotice?.Invoke(this, new EventArgs());

            }
            catch (Exception ex)
            {
                MessageBox.Show("Something went when selecting the links.", messageBoxCaption);
                IsButtonEnabled = true;
            }
        }

        /// <summary>
        /// Rebuilds the proposed levels from documentsByLinks: it keeps the links within tolerance
        /// of the lowest one, optionally drops links that already have plan views, and builds one
        /// row per level position. Exceptions are rethrown to the caller.
        /// </summary>
        private void CreateLinkData(int userSelectionCount)
        {
            try
            {
                GridViewData.Clear();
                selectedLinkInstanceIds.Clear();
                boundries.Clear();
                // With nothing picked, the grid, ids and boxes are cleared, but marks and
                // SelectedLinkCount keep their old values.
                if (userSelectionCount == 0)
                {
                    return;
                }
                marks = "";
                // The tolerance is converted to feet so it can be compared directly with Item3.
                double toleranceValue = Helper.MeterToFoot(Tolerance);
                List<ElementId> alreadyCreatedInstances = new List<ElementId>();
                List<Tuple<RevitLinkInstance, Document>> suitableDocuments = new List<Tuple<RevitLinkInstance, Document>>();
                // Sorting by offset makes the first entry the lowest, and every other link is
                // measured against it. For example, offsets 0, 0.2 and 0.5 ft with 0.1 m (about
                // 0.33 ft) keep the first two and drop the third.
                documentsByLinks = documentsByLinks.OrderBy(x => x.Item3).ToList();
                double minValue = documentsByLinks.First().Item3;
                foreach (var doc in documentsByLinks)
                {

                    bool toUse = true;
                    if (suitableDocuments.HasElement())
                    {
                        toUse = Math.Abs(minValue - doc.Item3) <= toleranceValue;
                    }
                    if (toUse)
                    {
                        // The box may be null in the active view; such links are still kept but
                        // add nothing to the crop box.
                        var linkBox = doc.Item1.get_BoundingBox(_uiDocument.ActiveView);
                        if (linkBox != null)
                        {
                            boundries.Add(linkBox);
                        }

                        suitableDocuments.Add(Tuple.Create(doc.Item1, doc.Item2));
                        selectedLinkInstanceIds.Add(doc.Item1.Id);
                        var strId = doc.Item1.Id.ToString();
                        // Any level ids already stored for this instance mean it was processed
                        // before.
                        if (planViewDal.GetLevelIdsForInstance(strId).HasElement())
                        {
                            alreadyCreatedInstances.Add(doc.Item1.Id);
                        }
                    }
                }
                if (alreadyCreatedInstances.Count > 0)
                {
                    // Only No removes those instances; Yes and Cancel both leave them in the
                    // selection.
                    var result = MessageBox.Show($"{alreadyCreatedInstances.Count} of the link instances already has the Plan View.\nDo you wish to override these plan view?", messageBoxCaption, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
                    if (result == MessageBoxResult.No)
                    {
                        foreach (var instanceId in alreadyCreatedInstances)
                        {
                            selectedLinkInstanceIds.Remove(instanceId);
                            suitableDocuments.RemoveAll(tuple => instanceId == tuple.Item1.Id);
                        }
                        // The boxes are rebuilt so the crop box covers only the instances that
                        // remain.
                        boundries = suitableDocuments.Select(x => x.Item1.get_BoundingBox(_uiDocument.ActiveView)).Where(x => x != null).ToList();
                    }
                }


                // With exactly one link left, its Mark becomes the prefix. The setter runs
                // RefreshGridData on the grid, which is empty at this point, so it only updates
                // usedPrefix.
                if (suitableDocuments.Count == 1)
                {
                    Prefix = suitableDocuments.First().Item1.GetBuiltInParameterValue<string>(BuiltInParameter.ALL_MODEL_MARK);
                }

                // Keyed by a level's position in each link's elevation-sorted list, with its name,
                // meter elevation and foot elevation. For each position the lowest elevation wins,
                // so links with levels at 0 m and 0.1 m give one row for position 0, named after
                // the 0 m level.
                Dictionary<int, Tuple<string, double, double>> valueByIndex = new Dictionary<int, Tuple<string, double, double>>();
                if (suitableDocuments.HasElement())
                {
                    foreach (var documentTuple in suitableDocuments)
                    {
                        marks += " " + documentTuple.Item1.GetBuiltInParameterValue<string>(BuiltInParameter.ALL_MODEL_MARK);
                        activeDoc.GetElement(documentTuple.Item1.Id);
                        var instanceTransform = documentTuple.Item1.GetTransform();
                        var rVTLevelList = new FilteredElementCollector(documentTuple.Item2).OfClass(typeof(Level)).Cast<Level>().OrderBy(l => l.ProjectElevation).ToList();
                        for (int i = 0; i < rVTLevelList.Count; i++)
                        {

                            var rvtLevel = rVTLevelList[i];
                            var sourcePoint = new XYZ(0, 0, rvtLevel.ProjectElevation);
                            // Without a transform, the level's own elevation is used unchanged.
                            if (instanceTransform != null)
                            {
                                sourcePoint = instanceTransform.OfPoint(sourcePoint);
                            }
                            var currentMterElevation = Helper.FootToMeter(sourcePoint.Z);
                            // The name is made from the prefix, the link's level name and the
                            // meter elevation passed through Round(1), for example "Plan_Level
                            // 2_3.5m".
                            var levelName = $"{Prefix}_{rvtLevel.Name}_{(currentMterElevation).Round(1)}m";
                            if (valueByIndex.ContainsKey(i))
                            {
                                if (valueByIndex[i].Item2 > currentMterElevation)
                                {
                                    valueByIndex[i] = Tuple.Create(levelName, currentMterElevation, sourcePoint.Z);
                                }
                            }
                            else
                            {
                                valueByIndex[i] = Tuple.Create(levelName, currentMterElevation, sourcePoint.Z);
                            }

                        }
                    }
                }

                // One pre-selected row per position. The displayed Elevation is in meters, while
                // ElevitionInFeet is the exact value that Level.Create uses later.
                foreach (var item in valueByIndex)
                {
                    var itemValue = item.Value;
                    GridViewData.Add(new GridData()
                    {
                        ViewName = marks,
                        LevelName = itemValue.Item1,
                        Elevation = itemValue.Item2.Round(3).ToString(),
                        ElevitionInFeet = itemValue.Item3,
                        IsSelected = true
                    });
                }
                // Saves the prefix now used in the names so a later Prefix edit can swap it out.
                usedPrefix = Prefix;

                if (selectedLinkInstanceIds.Count > 0)
                {
                    _uiDocument.Selection.SetElementIds(new List<ElementId>());
                }
                // Highlights the kept link instances in Revit; the list may be empty.
                _uiDocument.Selection.SetElementIds(selectedLinkInstanceIds);
                _uiDocument.RefreshActiveView();
                // Shows, for example, "2 Revit Links selected out of 3." when the tolerance or the
                // override answer dropped one.
                SelectedLinkCount = $"{selectedLinkInstanceIds.Count} Revit Links selected out of {userSelectionCount}.";

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Creates a level and a plan view for each selected row inside one DAL transaction, then
        /// saves the kept instance ids with the new level ids. Errors are shown in a message box,
        /// and the connection is disposed in finally.
        /// </summary>
        protected virtual void CreatePlanViews()
        {
            try
            {
                if (GridViewData.HasNoElement())
                {
                    return;
                }
                //Check for duplicate names
                var currentLevels = new FilteredElementCollector(activeDoc)
                   .OfClass(typeof(Level)).ToElements();
                // If any selected row's name matches an existing host level, nothing is created;
                // the user has to pick another prefix.
                int duplicate = 0;
                // A deferred query, so it is evaluated again for the duplicate check and for the
                // creation loop and always reflects the current IsSelected values.
                var selectedGridData = GridViewData.Where(x => x.IsSelected);
                foreach (var gridData in selectedGridData)
                {
                    if (currentLevels.Any(x => x.Name == gridData.LevelName))
                    {
                        duplicate++;
                    }
                }
                if (duplicate > 0)
                {
                    System.Windows.MessageBox.Show($"{duplicate} duplicate levels found."
                    + "\nPlease rename the levels by using a different Prefix.", messageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                conn.StartTransaction();
                var elementIds = new List<string>();
                // The first view type whose name matches SelectedFloorPlan is used for every plan.
                var selectedView = _views.FirstOrDefault(x => x.Name == SelectedFloorPlan);
                string createdLevels = "";
                // One crop box built from all kept instance boxes is shared by every new plan.
                var mergedBoundingBox = MergedBoundingBox(boundries);
                foreach (var gridData in selectedGridData)
                {
                    var newLevel = Level.Create(activeDoc, gridData.ElevitionInFeet);
                    // A level that fails to be created is logged and skipped, so it appears in
                    // neither the success text nor the saved ids.
                    if (newLevel == null)
                    {
                        Helper.Logger.Log($"Failed to create new level {gridData.LevelName} at {gridData.Elevation}m");
                        continue;
                    }
                    createdLevels += gridData.LevelName + "\n";
                    // The level and its plan view both take the row's LevelName, which is why the
                    // duplicate check above compares against level names.
                    newLevel.Name = gridData.LevelName;
                    var plan = ViewPlan.Create(activeDoc, selectedView.Id, newLevel.Id);
                    plan.Name = gridData.LevelName;
                    plan.CropBoxActive = true;
                    plan.CropBoxVisible = true;
                    plan.CropBox = mergedBoundingBox;
#pragma warning disable CS0618 // Type or member is obsolete
                    // The view description is set to the prefix that was in use when the grid was
                    // built.
                    RevitParamHelper.SetBuiltInParameterForElement(plan, BuiltInParameter.VIEW_DESCRIPTION, usedPrefix);
#pragma warning restore CS0618 // Type or member is obsolete
                    elementIds.Add(newLevel.Id.ToString());
                }

                // Saves every kept instance id together with every level created in this run;
                // QueryLevel reads this back as a list of level ids per instance.
                planViewDal.Insert(selectedLinkInstanceIds.Select(x => x.ToString()).ToList(), elementIds);

                // Commit only happens after the whole loop and the insert; any exception before it
                // jumps to the catch without committing.
                conn.CommitTransaction();
                var elementIdString = string.Join(",", selectedLinkInstanceIds.Select(x => x.ToString()));
                _uiDocument.Selection.SetElementIds(new List<ElementId>());
                _uiDocument.RefreshActiveView();
                SELLARIOMessageBox.Show(messageBoxCaption, $"Following Plan View Levels created successfully for {marks}.\n" + createdLevels);
                // Clears the dialog so the same rows cannot be created twice.
                SelectedLinkCount = "";
                GridViewData.Clear();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, messageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                conn?.Dispose(true);
            }
        }

        private void CreatePlanViewWrapper()
        {
            RevitContextHandler.Raise(CreatePlanViews, false);
        }

        /// <summary>
        /// Delete tab query: loads all stored instance-to-level records, builds the
        /// shared-first-level lookup, lets the user pick links, and fills DeleteGridViewData with
        /// the host levels that still exist for them.
        /// </summary>
        private void QueryLevel()
        {

            try
            {
                var instancesLevels = planViewDal.GetAllPlanViewInstances();
                // Built before the empty check; with no records it is just an empty lookup.
                CreateCommonPlanViewLookup(instancesLevels);
                if (instancesLevels.HasNoElement())
                {
                    SELLARIOMessageBox.ShowError(messageBoxCaption, "There are no saved plan views.\nPlease create from the Create tab first.");

                    return;
                }
                // Cleared so that only the links picked in this query are deleted later.
                instanceLevels.Clear();
                var refOrders = GetReferences(instancesLevels);
                ObservableCollection<GridData> gridViewData = new ObservableCollection<GridData>();

                if (refOrders.HasNoElement())
                {
                    return;
                }
                // Host level id to name; stored ids that no longer match a level are skipped in
                // the loop below.
                var dicLevelIdByLevelName = new FilteredElementCollector(activeDoc)
                   .OfClass(typeof(Level)).Cast<Level>().OrderBy(l => l.ProjectElevation).ToDictionary(x => x.Id.ToString(), x => x.Name);

               
                // Each key is a group's representative instance id, which GetReferences always
                // adds to instanceLevels, so the lookup on it cannot miss.
                foreach (var refOrder in refOrders)
                {
                    var instanceLevel = refOrder.Key;
                    foreach (var item in instanceLevels[instanceLevel])
                    {
                        if (!dicLevelIdByLevelName.ContainsKey(item))
                        {
                            continue;
                        }
                        gridViewData.Add(new GridData()
                        {
                            LevelName = dicLevelIdByLevelName[item],
                            ViewName = refOrder.Value
                        });
                    }
                }

                DeleteGridViewData = gridViewData;

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, messageBoxCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }


        }

        /// <summary>
        /// Asks the user to pick links and adds each picked instance that has stored levels to
        /// instanceLevels. Instances whose first stored level already belongs to an earlier pick
        /// are merged into that earlier instance's entry, and the method returns representative id
        /// to combined Mark text.
        /// </summary>
        protected virtual Dictionary<string, string> GetReferences(Dictionary<string, List<string>> allInstancesLevels)
        {
            try
            {
                List<string> levelIds = new List<string>();
                var nameByInstance = new Dictionary<string, string>();
                string pickMessage = "Please select Revit Links to create Plan Views";
                ISelectionFilter selectionFilter = new RevitLinkSelectionFilter();
                var selectedLinkRefs = _uiDocument.Selection.PickObjects(ObjectType.Element, selectionFilter, pickMessage);
                DisplayOptionsNotice?.Invoke(this, new EventArgs());
                string instanceRef = "";
                foreach (Reference reference in selectedLinkRefs)
                {
                    RevitLinkInstance instance = activeDoc.GetElement(reference.ElementId) as RevitLinkInstance;
                    var instanceId = instance.Id.ToString();

                    // Picked links with no stored record, or with an empty level list, are
                    // ignored.
                    if (allInstancesLevels.ContainsKey(instanceId))
                    {
                        var levels = allInstancesLevels[instanceId];
                        if (levels.HasNoElement())
                        {
                            continue;
                        }
                        var isAlreadySelected = false;
                        var caughtInsntance = instanceId;
                        foreach (var item in instanceLevels)
                        {
                            // Grouping looks only at the first level id. For example, instances
                            // 101 and 102 both stored with [501, 502] give {"101": "A B"}, where A
                            // and B are their marks.
                            if (item.Value.Contains(levels.First()))
                            {
                                isAlreadySelected = true;
                                caughtInsntance = item.Key;
                                break;
                            }
                        }
                        if (!isAlreadySelected)
                        {
                            levelIds.AddRange(levels);
                            instanceRef = instance.GetBuiltInParameterValue<string>(BuiltInParameter.ALL_MODEL_MARK);
                        }
                        else
                        {
                            instanceRef = nameByInstance[caughtInsntance] + " " + instance.GetBuiltInParameterValue<string>(BuiltInParameter.ALL_MODEL_MARK);
                        }
                        // Every counted instance is added, including merged ones, so
                        // DeletePlanViews deletes each one's record.
                        instanceLevels.Add(instanceId, levels);
                        nameByInstance[caughtInsntance] = instanceRef;
                    }
                }
                return nameByInstance;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Inverts the stored records by first level id, so {101:[501,502], 102:[501,502],
        /// 103:[601]} becomes {501:[101,102], 601:[103]}. Each stored list must be non-empty,
        /// because First throws on an empty one and the error is rethrown to QueryLevel.
        /// </summary>
        private void CreateCommonPlanViewLookup(Dictionary<string, List<string>> instancesLevels)
        {
            try
            {
                firstLevelIdInstances = new Dictionary<string, List<string>>();
                foreach (var item in instancesLevels)
                {
                    var instanceId = item.Key;
                    var levels = item.Value.First();
                    if (firstLevelIdInstances.ContainsKey(levels))
                    {
                        firstLevelIdInstances[levels].Add(instanceId);
                    }
                    else
                    {
                        firstLevelIdInstances[levels] = new List<string> { instanceId };
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        private void DeletePlanViewWrapper()
        {
            RevitContextHandler.Raise(DeletePlanViews, false);
        }

        /// <summary>
        /// Deletes the records of the links picked in QueryLevel, and deletes the related host
        /// levels once every instance sharing them is in the set. Everything runs in one DAL
        /// transaction, and errors are shown in a message box.
        /// </summary>
        private void DeletePlanViews()
        {
            try
            {
                conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;

                Dictionary<string, int> levelCount = new Dictionary<string, int>();
                // Changes to a 3D view before the transaction starts.
                _uiBase.EntityBll.Changeto3DView();
                conn.StartTransaction();
                foreach (var item in instanceLevels)
                {
                    // Counts the picked instances per shared first level. If 101 and 102 share
                    // 501, picking only 101 gives 1 of 2 and keeps the levels; picking both
                    // reaches 2 on the second entry and deletes them.
                    string firstLevel = item.Value.First();
                    int instancesCount = firstLevelIdInstances[firstLevel].Count;
                    if (!levelCount.ContainsKey(firstLevel))
                    {
                        levelCount[firstLevel] = 0;
                    }
                    levelCount[firstLevel]++;
                    if (levelCount[firstLevel] == instancesCount)
                    {
                        foreach (var id in item.Value)
                        {
                            // Stored ids are parsed as Int32, and only elements that are still
                            // Levels are deleted.
                            var elementId = new ElementId(Convert.ToInt32(id));
                            if (activeDoc.GetElement(elementId) is Level)
                            {
                                activeDoc.Delete(elementId);
                            }
                        }
                    }
                    // The record is removed for every picked instance, even when its levels stay.
                    planViewDal.Delete(item.Key);
                }

                conn.CommitTransaction();
                RevitHelper.ResetCachedValues();
                DeleteGridViewData.Clear();
                _uiDocument.Selection.SetElementIds(new List<ElementId>());
                _uiDocument.RefreshActiveView();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, messageBoxCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                conn?.Dispose(true);
            }
        }

        /// <summary>
        /// Rebuilds each row with the new Prefix. It replaces only the first match of usedPrefix
        /// when the name starts with it, otherwise the first match of the trimmed marks text. For
        /// example, usedPrefix "Plan" and Prefix "B" turn "Plan_L1_3.5m" into "B_L1_3.5m".
        /// </summary>
        protected virtual void RefreshGridData()
        {
            try
            {
                var allItems = GridViewData.ToList();
                GridViewData.Clear();
                foreach (var item in allItems)
                {
                    GridViewData.Add(new GridData()
                    {

                        LevelName = item.LevelName.StartsWith(usedPrefix) ? new Regex(Regex.Escape(usedPrefix)).Replace(item.LevelName, Prefix, 1)
                        : new Regex(Regex.Escape(item.ViewName.Trim())).Replace(item.LevelName, Prefix, 1),
                        Elevation = item.Elevation,
                        ElevitionInFeet = item.ElevitionInFeet,
                        ViewName = item.ViewName,
                        IsSelected = item.IsSelected
                    });
                }
                // Records the new prefix so the next edit replaces the right text.
                usedPrefix = Prefix;
            }
            catch (Exception e)
            {
                MessageBox.Show("Failed to refresh grid data.", messageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                Helper.Logger.Log(e);
            }
            finally
            {
                // Runs even on failure, so the select button always ends up enabled.
                IsButtonEnabled = true;
            }

        }

        /// <summary>
        /// Rebuilds the grid from the stored documentsByLinks and userSelectionCount; errors
        /// rethrown by CreateLinkData surface here as a message.
        /// </summary>
        protected virtual void RefreshGridForTolerance()
        {
            try
            {
                CreateLinkData(userSelectionCount);
            }
            catch (Exception)
            {
                MessageBox.Show("Failed to refresh grid data.", messageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                IsButtonEnabled = true;
            }
        }

        /// <summary>
        /// Combines the XY extents of all boxes and adds 5 feet on every side, with Z set to 0 for
        /// both corners. For example, X ranges 0 to 10 and 4 to 20 give -5 to 25. An empty list
        /// gives a default BoundingBoxXYZ.
        /// </summary>
        private BoundingBoxXYZ MergedBoundingBox(List<BoundingBoxXYZ> selBoundries)
        {
            if (selBoundries.HasNoElement())
            {
                return new BoundingBoxXYZ();
            }
            var boundingBoxxyS = new BoundingBoxXYZ()
            {
                Min = new XYZ(selBoundries.Min(x => x.Min.X) - 5, selBoundries.Min(x => x.Min.Y) - 5, 0),
                Max = new XYZ(selBoundries.Max(x => x.Max.X) + 5, selBoundries.Max(x => x.Max.Y) + 5, 0)
            };
            return boundingBoxxyS;
        }
        #endregion


    }
}
