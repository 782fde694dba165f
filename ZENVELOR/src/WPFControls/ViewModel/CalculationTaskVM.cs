/*
 * Builds the list of calculation tasks for a run and keeps the regulation tabs, the model group
 * choices and the Run button in step with that list. The constructor reads the project's rendering
 * method and neighbour analysis flag, fills the rendering groups and the group names, and loads
 * the regulations for that method. AddToList turns a ticked calculation into a TaskDetails through
 * CalculationService, on the group chosen for its type. RemoveFromList and RemoveCurrentRow take
 * tasks out and renumber the rest. A listed task's group can be changed through the picker state
 * (GroupsToUpdate, SelectedGroupToUpdate, IsModelOpen): UpdateCurrentRow opens the picker and
 * UpdateModelGroup applies the choice and closes it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using BridaNex;
using ZENVELOR.CommonForms.Service;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.Model;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using static BridaNex.Helper;

namespace ZENVELOR.WPFControls.ViewModel
{
    /// <summary>
    /// The Run tab of the calculation dialog: the calculations picked from the regulation tabs
    /// become tasks (CalculationService.CreateTaskDetails) on the model group chosen for their
    /// entity type (a registered group, or the entities picked with Select), and Run hands the
    /// task list to CalculationService.RunTasks.
    /// </summary>
    public class CalculationTaskVM : ViewModelBase
    {
        /// <summary>
        /// Pseudo group name given to a task when its entities come from Select mode rather than
        /// from a registered group; the group picker also offers it first.
        /// </summary>
        private const string SelectedItems = "Selected Items";
        private readonly ZENVELORBase uiBase;
        private readonly CalculationService calculationService;
        /// <summary>
        /// Backing store for every bound property below; each setter writes here and then raises
        /// Changed.
        /// </summary>
        private readonly CalculationTaskModel model = new CalculationTaskModel();

        public CalculationTaskVM(ZENVELORBase uiBase, CalculationService calculationService)
        {
            this.uiBase = uiBase;
            this.calculationService = calculationService;
            // Both collections must exist before any add, remove or picker call, because those
            // methods use them directly.
            model.TaskList = new ObservableCollection<TaskDetails>();
            model.GroupsToUpdate = new ObservableCollection<string>();
            model.EntityTypeMode = EntityTypeMode.Group;
            // This is set on the model directly, so the property setter's regulation reload does
            // not run here. It must come before LoadRegulations, which reads
            // SelectedRenderingMethod to choose between the GPU and CPU regulations.
            model.SelectedRenderingMethod = ProjectDetails.Instance.RenderingMethod;
            model.RenderingGroups = uiBase.GetRenderingGroups(ProjectDetails.Instance.NeighbourAnalysis);
            // This is null when there are no rendering groups, and that null is then passed as is
            // to CreateTaskDetails.
            model.SelectedRenderingGroup = model.RenderingGroups.FirstOrDefault();
            LoadGroups();
            LoadRegulations(ProjectDetails.Instance.NeighbourAnalysis);
        }

        #region Properties
        public ObservableCollection<RegulationInfo> RegulationsCalculations { get { return model.RegulationsCalculations; } set { model.RegulationsCalculations = value; Changed(); } }
        public int SelectedRegulationIndex { get { return model.SelectedRegulationIndex; } set { model.SelectedRegulationIndex = value; Changed(); } }
        public RenderingMethod SelectedRenderingMethod
        {
            get { return model.SelectedRenderingMethod; }
            set
            {
                model.SelectedRenderingMethod = value;
                Changed();
                // Changing the method rebuilds the tabs from the GPU or CPU list, always with the
                // project's own neighbour analysis flag rather than the last flag passed to
                // ShowHideROLRegulationInfo.
                LoadRegulations(ProjectDetails.Instance.NeighbourAnalysis);
            }
        }
        public List<GROUPS> RenderingGroups { get { return model.RenderingGroups; } set { model.RenderingGroups = value; Changed(); } }
        public GROUPS SelectedRenderingGroup { get { return model.SelectedRenderingGroup; } set { model.SelectedRenderingGroup = value; Changed(); } }
        public EntityTypeMode EntityTypeMode { get { return model.EntityTypeMode; } set { model.EntityTypeMode = value; Changed(); } }
        public List<string> RoomGroup { get { return model.RoomGroup; } set { model.RoomGroup = value; Changed(); } }
        public string SelectedRoomGroup { get { return model.SelectedRoomGroup; } set { model.SelectedRoomGroup = value; Changed(); } }
        public List<string> VSCAPSHGroup { get { return model.VSCAPSHGroup; } set { model.VSCAPSHGroup = value; Changed(); } }
        public string SelectedVSCAPSHGroup { get { return model.SelectedVSCAPSHGroup; } set { model.SelectedVSCAPSHGroup = value; Changed(); } }
        public List<string> AmenityGroup { get { return model.AmenityGroup; } set { model.AmenityGroup = value; Changed(); } }
        public string SelectedAmenityGroup { get { return model.SelectedAmenityGroup; } set { model.SelectedAmenityGroup = value; Changed(); } }
        public List<string> FacadeGroups { get { return model.FacadeGroups; } set { model.FacadeGroups = value; Changed(); } }
        public string SelectedFacadeGroup { get { return model.SelectedFacadeGroup; } set { model.SelectedFacadeGroup = value; Changed(); } }
        public ObservableCollection<TaskDetails> TaskList { get { return model.TaskList; } set { model.TaskList = value; Changed(); } }
        public TaskDetails SelectedTask { get { return model.SelectedTask; } set { model.SelectedTask = value; Changed(); } }
        public CalculationInfo SelectedCalc { get { return model.SelectedCalc; } set { model.SelectedCalc = value; Changed(); } }
        public ObservableCollection<string> GroupsToUpdate { get { return model.GroupsToUpdate; } set { model.GroupsToUpdate = value; Changed(); } }
        public string SelectedGroupToUpdate { get { return model.SelectedGroupToUpdate; } set { model.SelectedGroupToUpdate = value; Changed(); } }
        public bool IsModelOpen { get { return model.IsModelOpen; } set { model.IsModelOpen = value; Changed(); } }
        public bool IsRunButtonEnabled { get { return model.IsRunButtonEnabled; } set { model.IsRunButtonEnabled = value; Changed(); } }
        #endregion

        private void LoadGroups()
        {
            // Group names are found by the prefixes RG_, WG_ and AG_ for RoomGroup, VSCAPSHGroup
            // and AmenityGroup; facade group names come from uiBase.
            RoomGroup = uiBase.GroupBll.GetNamesContain("RG_");
            VSCAPSHGroup = uiBase.GroupBll.GetNamesContain("WG_");
            AmenityGroup = uiBase.GroupBll.GetNamesContain("AG_");
            FacadeGroups = uiBase.GetFacadeGroupNames();
            // Each selection resets to the first name, or to null when its list is empty. A null
            // selection later makes AddToList show the register-first message in Group mode.
            SelectedRoomGroup = RoomGroup.FirstOrDefault();
            SelectedVSCAPSHGroup = VSCAPSHGroup.FirstOrDefault();
            SelectedAmenityGroup = AmenityGroup.FirstOrDefault();
            SelectedFacadeGroup = FacadeGroups.FirstOrDefault();
        }

        /// <summary>
        /// The regulations the rendering method supports; ROL (right of light) needs neighbour
        /// analysis, so its regulation is left out of a self test.
        /// </summary>
        private void LoadRegulations(bool neighbourAnalysis)
        {
            // For example, GPU picks SupportedGPURegulationInfos; any other method falls back to
            // the CPU list.
            var infos = SelectedRenderingMethod == RenderingMethod.GPU
                ? uiBase.SupportedGPURegulationInfos()
                : uiBase.SupportedCPURegulationInfos();
            if (!neighbourAnalysis)
                infos = infos.Where(r => r.Calculations == null || !r.Calculations.Any(c => c.CalculationType == CalculationType.ROL)).ToList();
            RegulationsCalculations = new ObservableCollection<RegulationInfo>(infos);
            // Keeps the tab index inside the new list: with index 4 and three regulations left
            // after filtering, the index resets to 0.
            if (SelectedRegulationIndex >= infos.Count)
                SelectedRegulationIndex = 0;
        }

        public void ShowHideROLRegulationInfo(bool neighbourAnalysis)
        {
            LoadRegulations(neighbourAnalysis);
        }

        /// <summary>
        /// The model groups a calculation type can run on.
        /// </summary>
        private List<string> GroupsFor(CalculationInfo calc)
        {
            // The amenity check comes first, then the window check, and room groups are the
            // fallback, so a type that the service accepts for both gets amenity groups.
            // SelectedGroupFor must keep the same order.
            if (calculationService.SupportsAmenityGroup(calc.CalculationType))
                return AmenityGroup;
            if (calculationService.SupportsWindowGroup(calc.CalculationType))
                return VSCAPSHGroup;
            return RoomGroup;
        }

        private string SelectedGroupFor(CalculationInfo calc)
        {
            // In Select mode every calculation type maps to the SelectedItems name, so the
            // empty-group message in AddToList can only appear in Group mode.
            if (EntityTypeMode == EntityTypeMode.Select)
                return SelectedItems;
            if (calculationService.SupportsAmenityGroup(calc.CalculationType))
                return SelectedAmenityGroup;
            if (calculationService.SupportsWindowGroup(calc.CalculationType))
                return SelectedVSCAPSHGroup;
            return SelectedRoomGroup;
        }

        /// <summary>
        /// Adds a task for the calculation on the current model group; the same calculation,
        /// regulation and group are listed once.
        /// </summary>
        public void AddToList(CalculationInfo calc)
        {
            if (calc == null)
                return;
            var group = SelectedGroupFor(calc);
            if (string.IsNullOrEmpty(group))
            {
                MessageBox.Show("Please register the entities of a group for this calculation first.", "Run Calculation", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // The duplicate test matches the type, the calculation's own regulation and the group.
            // A repeat is ignored silently and leaves the tab tick unchanged.
            if (TaskList.Any(t => t.CalculationType == calc.CalculationType && t.Regulation == calc.Regulation && t.ModelGroup == group))
                return;
            // The task's regulation is the one of the currently selected tab; it falls back to
            // calc.Regulation when the index is outside the list.
            var task = calculationService.CreateTaskDetails(calc.CalculationType, SelectedRenderingGroup, group, false, calc,
                SelectedRenderingMethod, false, RegulationsCalculations.ElementAtOrDefault(SelectedRegulationIndex)?.Regulation ?? calc.Regulation);
            // A null task leaves the list, the tab tick and the Run button unchanged.
            if (task == null)
                return;
            // Ids are list positions: with three tasks listed, the new task gets Id 3.
            // RemoveCurrentRow renumbers the tasks to keep the Ids at 0 to Count-1.
            task.Id = (short)TaskList.Count;
            TaskList.Add(task);
            calc.IsSelected = true;
            IsRunButtonEnabled = true;
        }

        /// <summary>
        /// Removes every task of the calculation.
        /// </summary>
        public void RemoveFromList(CalculationInfo calc)
        {
            if (calc == null)
                return;
            // Matching ignores the model group, so the tasks for this calculation are removed from
            // every group. ToList takes a snapshot first because RemoveCurrentRow changes
            // TaskList, and a collection cannot be changed while it is being enumerated.
            foreach (var task in TaskList.Where(t => t.CalculationType == calc.CalculationType && t.Regulation == calc.Regulation).ToList())
                RemoveCurrentRow(task);
            calc.IsSelected = false;
        }

        public void RemoveCurrentRow(TaskDetails task)
        {
            TaskList.Remove(task);
            // Renumbers from zero: removing Id 1 from Ids 0, 1 and 2 leaves 0 and 1.
            for (short i = 0; i < TaskList.Count; i++)
                TaskList[i].Id = i;
            // Run is disabled once the last task is gone.
            IsRunButtonEnabled = TaskList.Count > 0;
        }

        /// <summary>
        /// Opens the group picker for a listed task.
        /// </summary>
        public void UpdateCurrentRow(TaskDetails task)
        {
            SelectedTask = task;
            // This temporary CalculationInfo only serves to pick the group list for the task's
            // type.
            var calc = new CalculationInfo(task.CalculationType, task.Regulation);
            // SelectedItems is always listed first, followed by the groups that are valid for the
            // type.
            GroupsToUpdate = new ObservableCollection<string>(new[] { SelectedItems }.Concat(GroupsFor(calc)));
            SelectedGroupToUpdate = task.ModelGroup;
            IsModelOpen = true;
        }

        public void UpdateModelGroup()
        {
            // An empty or null choice leaves the task's group as it was, but the picker still
            // closes.
            if (SelectedTask != null && !string.IsNullOrEmpty(SelectedGroupToUpdate))
                SelectedTask.ModelGroup = SelectedGroupToUpdate;
            IsModelOpen = false;
        }

        public void TaskSelectionChanged()
        {
            // Builds a new CalculationInfo from the task rather than using the tab's own instance;
            // the value is null when no task is selected.
            SelectedCalc = SelectedTask == null ? null : new CalculationInfo(SelectedTask.CalculationType, SelectedTask.Regulation);
        }

        /// <summary>
        /// Marks, in the regulation tabs, the calculations that the loaded tasks run.
        /// </summary>
        public void CheckCalculation(List<TaskDetails> tasks)
        {
            // Every calculation in every tab is set, so earlier ticks are cleared wherever no task
            // matches; regulations without a calculation list are skipped. TaskList itself is not
            // changed here.
            foreach (var calc in RegulationsCalculations.Where(r => r.Calculations != null).SelectMany(r => r.Calculations))
                calc.IsSelected = tasks.Any(t => t.CalculationType == calc.CalculationType && t.Regulation == calc.Regulation);
            // Run is enabled from the tasks passed in, not from TaskList.
            IsRunButtonEnabled = tasks.Count > 0;
        }

        /// <summary>
        /// Sunlight runs on rooms or on windows depending on the report settings, so the group
        /// lists are read again.
        /// </summary>
        public void OnUpdateCalcRoomSunlights()
        {
            // Reloading also resets each selected group to the first name in its refreshed list.
            LoadGroups();
        }
    }
}
