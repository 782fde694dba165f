/*
 * Collects the calculations to put in a report, each as its own row with a model group and an
 * entity count, and exports them with ReportExportService. The constructor creates a collapsed
 * progress bar view model that it shares with the service. It reads the room, window and amenity
 * group names once, and sets the self test flag and the regulation tabs from the project's
 * neighbour analysis. Rows come from ticks in the tabs through AddToList, or from a finished run
 * through ImportDataFromCalculation. UpdateCurrentRow and UpdateModelGroup change a row's group
 * and recount its entities, and Export hands a copy of the row list to the service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using BridaNex;
using ZENVELOR.CommonForms.Data;
using ZENVELOR.CommonForms.Service;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.Model;
using DrasaVan.BusinessLayer.Settings;
using static BridaNex.Helper;

namespace ZENVELOR.WPFControls.ViewModel
{
    /// <summary>
    /// The report export dialog: the calculations picked from the regulation tabs, each on a model
    /// group (or the entities picked with Select), are exported by ReportExportService with the
    /// current report provider.
    /// </summary>
    public class ReportExportVM : ViewModelBase
    {
        /// <summary>Raised when a Part O report needs the Part O project settings filled first.</summary>
        public static EventHandler OpenPartOSettingsEvent;

        private readonly ZENVELORBase uiBase;
        private readonly ReportExportService service;
        private readonly ExportReportModel model = new ExportReportModel();

        public ReportExportVM(ZENVELORBase uiBase)
        {
            this.uiBase = uiBase;
            // The same progress instance is stored on the model and passed to the service, so the
            // view and the service share it.
            model.Progress = new SELLARIOProgressBarViewModel(Visibility.Collapsed);
            service = new ReportExportService(uiBase, model.Progress);
            model.SelectedCalculations = new ObservableCollection<CalculationInfo>();
            model.GroupsToUpdate = new ObservableCollection<string>();
            model.EntityTypeMode = EntityTypeMode.Group;
            // Group names are read only here; no method in this class reloads them while the
            // dialog is open.
            model.RoomGroup = uiBase.GroupBll.GetNamesContain("RG_");
            model.VSCAPSHGroup = uiBase.GroupBll.GetNamesContain("WG_");
            model.AmenityGroup = uiBase.GroupBll.GetNamesContain("AG_");
            model.SelectedRoomGroup = model.RoomGroup.FirstOrDefault();
            model.SelectedVSCAPSHGroup = model.VSCAPSHGroup.FirstOrDefault();
            model.SelectedAmenityGroup = model.AmenityGroup.FirstOrDefault();
            // A self test is the default exactly when the project has no neighbour analysis.
            model.IsSelfTest = !ProjectDetails.Instance.NeighbourAnalysis;
            ShowHideROLRegulationInfo(ProjectDetails.Instance.NeighbourAnalysis);
            SetTitle();
        }

        #region Properties
        public ObservableCollection<RegulationInfo> RegulationsCalculations { get { return model.RegulationsCalculations; } set { model.RegulationsCalculations = value; Changed(); } }
        public int SelectedRegulationIndex { get { return model.SelectedRegulationIndex; } set { model.SelectedRegulationIndex = value; Changed(); } }
        public ObservableCollection<CalculationInfo> SelectedCalculations { get { return model.SelectedCalculations; } set { model.SelectedCalculations = value; Changed(); } }
        public EntityTypeMode EntityTypeMode { get { return model.EntityTypeMode; } set { model.EntityTypeMode = value; Changed(); } }
        public string SelectedRoomGroup { get { return model.SelectedRoomGroup; } set { model.SelectedRoomGroup = value; Changed(); } }
        public string SelectedVSCAPSHGroup { get { return model.SelectedVSCAPSHGroup; } set { model.SelectedVSCAPSHGroup = value; Changed(); } }
        public string SelectedAmenityGroup { get { return model.SelectedAmenityGroup; } set { model.SelectedAmenityGroup = value; Changed(); } }
        public bool IsCSV { get { return model.IsCSV; } set { model.IsCSV = value; Changed(); } }
        public bool IsSelfTest { get { return model.IsSelfTest; } set { model.IsSelfTest = value; Changed(); } }
        public bool IsPartOFutureHomes { get { return model.IsPartOFutureHomes; } set { model.IsPartOFutureHomes = value; Changed(); } }
        public Visibility PartOReportTypeVisibility { get { return model.PartOReportTypeVisibility; } set { model.PartOReportTypeVisibility = value; Changed(); } }
        public string FormTitle { get { return model.FormTitle; } set { model.FormTitle = value; Changed(); } }
        public ObservableCollection<string> GroupsToUpdate { get { return model.GroupsToUpdate; } set { model.GroupsToUpdate = value; Changed(); } }
        public string SelectedGroupToUpdate { get { return model.SelectedGroupToUpdate; } set { model.SelectedGroupToUpdate = value; Changed(); } }
        public CalculationInfo SelectedCalc { get { return model.SelectedCalc; } set { model.SelectedCalc = value; Changed(); } }
        public bool IsModelOpen { get { return model.IsModelOpen; } set { model.IsModelOpen = value; Changed(); } }

        /// <summary>
        /// The expression body builds a new CommandHandler on every read.
        /// </summary>
        public CommandHandler ExportCommand => new CommandHandler(Export);
        #endregion

        public void SetCurrentReportProvider(string providerName)
        {
            // The provider name is stored in lower case, so the service gets the same value
            // whatever casing is passed.
            service.CurrentReportProvider = providerName.ToLower();
        }

        public void SetTitle()
        {
            // The title comes from the provider in ReportSettings, not from the name last passed
            // to SetCurrentReportProvider, so the two are set separately.
            FormTitle = $"Export Report ({ReportSettings.Instance.CurrentReportProvider.Name})";
        }

        /// <summary>
        /// The reportable regulations; ROL (right of light) needs neighbour analysis, so its
        /// regulation is left out of a self test.
        /// </summary>
        public void ShowHideROLRegulationInfo(bool neighbourAnalysis)
        {
            var infos = uiBase.SupportedReportRegulationInfos();
            if (!neighbourAnalysis)
                infos = infos.Where(r => r.Calculations == null || !r.Calculations.Any(c => c.CalculationType == CalculationType.ROL)).ToList();
            // The tab list is replaced as a whole, and SelectedRegulationIndex is left as it is.
            RegulationsCalculations = new ObservableCollection<RegulationInfo>(infos);
        }

        public void RemoveHighlight()
        {
            uiBase.EntityBll.UnHighLight();
        }

        private List<string> GroupsFor(CalculationType calcType)
        {
            // The amenity check comes first. Sunlight uses the window groups unless the report
            // settings ask for room sunlights, and the setting is read on each call.
            // SelectedGroupFor applies the same rules.
            if (calcType == CalculationType.AMENITY)
                return model.AmenityGroup;
            if (calcType == CalculationType.Window || (calcType == CalculationType.Sunlight && !ReportSettings.Instance.CalcRoomSunlights))
                return model.VSCAPSHGroup;
            return model.RoomGroup;
        }

        private string SelectedGroupFor(CalculationType calcType)
        {
            // In Select mode the service's SelectedItem name stands in for the group, whatever the
            // type.
            if (EntityTypeMode == EntityTypeMode.Select)
                return service.SelectedItem;
            if (calcType == CalculationType.AMENITY)
                return SelectedAmenityGroup;
            if (calcType == CalculationType.Window || (calcType == CalculationType.Sunlight && !ReportSettings.Instance.CalcRoomSunlights))
                return SelectedVSCAPSHGroup;
            return SelectedRoomGroup;
        }

        /// <summary>
        /// Lists the calculation on the current model group, with its entity count; the same
        /// calculation, regulation and group are listed once.
        /// </summary>
        public void AddToList(CalculationInfo calc)
        {
            if (calc == null)
                return;
            var group = SelectedGroupFor(calc.CalculationType);
            // No message is shown here: an empty group, or a duplicate of type, regulation and
            // group, leaves both the list and the tab tick unchanged.
            if (string.IsNullOrEmpty(group) || SelectedCalculations.Any(c => c.CalculationType == calc.CalculationType && c.Regulation == calc.Regulation && c.GroupName == group))
                return;
            // The row is a separate CalculationInfo that copies the tab calculation's support
            // flags, so later group and count changes on the row leave the tab's instance alone.
            var row = new CalculationInfo(calc.CalculationType, calc.Regulation, calc.IsSupportedForCPUCalculation, calc.IsSupportedForGPUCalculation, calc.IsSupportedForReport, true)
            {
                GroupName = group,
                EntitiesCount = service.GetEntitiesCount(calc.CalculationType, calc.Regulation, group),
            };
            SelectedCalculations.Add(row);
            calc.IsSelected = true;
        }

        public void RemoveFromList(CalculationInfo calc)
        {
            if (calc == null)
                return;
            // All rows of the calculation are removed, whatever their group. ToList takes a
            // snapshot because the collection cannot change while it is being enumerated.
            foreach (var row in SelectedCalculations.Where(c => c.CalculationType == calc.CalculationType && c.Regulation == calc.Regulation).ToList())
                SelectedCalculations.Remove(row);
            calc.IsSelected = false;
        }

        public void RemoveCurrentRow(CalculationInfo row)
        {
            // Only the row is removed; the tab tick stays set even when no row for that
            // calculation remains.
            SelectedCalculations.Remove(row);
        }

        /// <summary>
        /// Opens the group picker for a listed calculation.
        /// </summary>
        public void UpdateCurrentRow(CalculationInfo row)
        {
            SelectedCalc = row;
            // The service's SelectedItem name is offered first, then the groups that are valid for
            // the row's type.
            GroupsToUpdate = new ObservableCollection<string>(new[] { service.SelectedItem }.Concat(GroupsFor(row.CalculationType)));
            SelectedGroupToUpdate = row.GroupName;
            IsModelOpen = true;
        }

        public void UpdateModelGroup()
        {
            if (SelectedCalc != null && !string.IsNullOrEmpty(SelectedGroupToUpdate))
            {
                SelectedCalc.GroupName = SelectedGroupToUpdate;
                // The count is fetched again because it depends on the group chosen.
                SelectedCalc.EntitiesCount = service.GetEntitiesCount(SelectedCalc.CalculationType, SelectedCalc.Regulation, SelectedGroupToUpdate);
                // The row is put back so the list shows the new group and count.
                var index = SelectedCalculations.IndexOf(SelectedCalc);
                // An index of -1 means the row is no longer listed; in that case only the object
                // itself is updated.
                if (index >= 0)
                    SelectedCalculations[index] = SelectedCalc;
            }
            IsModelOpen = false;
        }

        /// <summary>
        /// Lists the reportable calculations of the last calculation run, with their entities.
        /// </summary>
        public void ImportDataFromCalculation(List<TaskData> tasks)
        {
            // Only tasks flagged as supported for a report reach the service, which turns them
            // into rows with their entities.
            foreach (var calc in service.SetEntitiesFromScript(tasks.Where(t => t.IsSupportedForReport).ToList()))
            {
                // A row already listed for the same type, regulation and group is kept, and the
                // imported one is dropped. Tab ticks are not updated here.
                if (!SelectedCalculations.Any(c => c.CalculationType == calc.CalculationType && c.Regulation == calc.Regulation && c.GroupName == calc.GroupName))
                    SelectedCalculations.Add(calc);
            }
        }

        private void Export()
        {
            // With no rows, the export is not started at all.
            if (SelectedCalculations.Count == 0)
            {
                MessageBox.Show("Add the calculations to report first.", "Report Export", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // ToList passes a new list, so adding or removing rows afterwards does not change the
            // list the service holds; the row objects themselves are shared.
            service.ExportReport(false, IsCSV, IsSelfTest, SelectedCalculations.ToList());
        }
    }
}
