/*
 * Carries the state of a calculation task panel as plain auto-properties with no change
 * notification. It holds an entity type mode and the visibility of the group, selection, hint and
 * count sections, plus entity counts held as text. It also holds lists of calculations,
 * regulations, rendering methods and groups with their current selections, and a task list with
 * the selected task and calculation. Nothing is computed here, so whatever fills and reads the
 * model decides how the lists and their selections relate.
 */
namespace ZENVELOR.WPFControls.Model
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using BridaNex;
    using static BridaNex.Helper;
    using ZENVELOR.WPFControls.ViewModel;
    using DrasaVan.DataAccessLayer.Framework;

    public class CalculationTaskModel
    {
        public EntityTypeMode EntityTypeMode { get; set; }

        public Visibility GroupSectionVisibility { get; set; }

        public Visibility RoomGroupVisibility { get; set; }

        public Visibility WindowGroupVisibility { get; set; }

        public Visibility AmenityGroupVisibility { get; set; }

        public Visibility FacadeVisibility { get; set; }

        public Visibility SelectSectionVisibility { get; set; }

        public Visibility SelectHintVisibility { get; set; }

        public Visibility ROLSpotCountVisibility { get; set; }

        public Visibility WindowCountVisibility { get; set; }

        public Visibility RoomCountVisibility { get; set; }

        public Visibility AmenityCountVisibility { get; set; }

        /// <summary>
        /// Counts are kept as strings, so any number formatting is done before they are assigned,
        /// unlike the integer counts on the export report model.
        /// </summary>
        public string ROLSpotCount { get; set; }
        public string WindowCount { get; set; }
        public string RoomCount { get; set; }
        public string AmenityCount { get; set; }

        public string[] Entities { get; set; }
        public int SelectedEntity { get; set; }

        public string SelectedEntityMsg { get; set; }

        public bool IsSelectionTabEnabled { get; set; }

        public bool IsRunButtonEnabled { get; set; }

        public bool IsRoomGroupEnabled { get; set; }

        public ObservableCollection<RegulationInfo> RegulationsCalculations { get; set; }
        public ObservableCollection<CalculationType> Calculations { get; set; }
       /// <summary>
       /// Maps each rendering method to a string, with one entry per method since dictionary keys
       /// are unique. The selected method below is a separate value and is not checked against
       /// these keys here.
       /// </summary>
       public Dictionary<RenderingMethod, string> RenderingMethods { get; set; }
        public RenderingMethod SelectedRenderingMethod { get; set; }
        public List<GROUPS> RenderingGroups { get; set; }
        public GROUPS SelectedRenderingGroup { get; set; }
        public List<string> RoomGroup { get; set; }
        public string SelectedRoomGroup { get; set; }
        public List<string> VSCAPSHGroup { get; set; }
        public string SelectedVSCAPSHGroup { get; set; }

        public List<string> AmenityGroup { get; set; }
        public string SelectedAmenityGroup { get; set; }
        public List<string> FacadeGroups { get; set; }

        public string SelectedFacadeGroup { get; set; }

        /// <summary>
        /// Plain integers that default to 0. Nothing here ties them to the regulation or entity
        /// mode collections or keeps them in range.
        /// </summary>
        public int SelectedRegulationIndex { get; set; }
        public int SelectedEntityTypeModeIndex { get; set; }

        public ObservableCollection<TaskDetails> TaskList { get; set; }
        public TaskDetails SelectedTask { get; set; }
        public CalculationInfo SelectedCalc { get; set; }
        public ObservableCollection<string> GroupsToUpdate { get; set; }
        public string SelectedGroupToUpdate { get; set; }
        public bool IsModelOpen { get; set; }
    }
}
