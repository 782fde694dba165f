/*
 * Holds the state of an export report form as plain auto-properties. These cover output choices
 * such as the CSV, all-entities, sorting and self-test flags, and the visibility of the group,
 * hint, count and report-type sections. They also hold entity and group lists with their
 * selections, the chosen calculations and regulations, the form title, and references to a toolbar
 * and a progress bar view model. The class computes nothing and raises no change notification.
 */
using System;
using System.Collections.ObjectModel;

namespace ZENVELOR.WPFControls.Model
{
    using System.Collections.Generic;
    using System.Windows;
    using BridaNex;
    using ZENVELOR.WPFControls.ViewModel;

    public class ExportReportModel
    {
        /// <summary>
        /// This is the only property with an initializer, so it starts true while every other flag
        /// starts false and every reference starts null.
        /// </summary>
        public bool EntityTypeMode1 { get; set; } = true;

        public EntityTypeMode EntityTypeMode { get; set; }

        public bool IsCSV { get; set; }
        public bool IsAll { get; set; }
        public bool IsSortByAttribute { get; set; }
        public string SelectedEntityMsg { get; set; }

        public bool IsSelfTest { get; set; }

        public Visibility WindowGroupVisibility { get; set; }

        public Visibility AmenityGroupVisibility { get; set; }

        public Visibility GroupSectionVisibility { get; set; }

        public Visibility HintSectionVisibility { get; set; }

        public Visibility CheckAllVisibility { get; set; }

        public Visibility WindowCountVisibility { get; set; }

        public Visibility RoomCountVisibility { get; set; }

        public Visibility AmenityCountVisibility { get; set; }

        public Visibility PartOReportTypeVisibility { get; set; }

        public bool IsPartOFutureHomes { get; set; }

        public string[] Entities { get; set; }
        public int SelectedEntity { get; set; }
        public List<string> RoomGroup { get; set; }
        public string SelectedRoomGroup { get; set; }
        public List<string> VSCAPSHGroup { get; set; }
        public string SelectedVSCAPSHGroup { get; set; }

        public List<string> AmenityGroup { get; set; }
        public string SelectedAmenityGroup { get; set; }
        /// <summary>
        /// Counts are held as integers and stay 0 until assigned.
        /// </summary>
        public int WindowCount { get; set; }
        public int RoomCount { get; set; }
        public int AmenityCount { get; set; }
        /// <summary>
        /// Holds several calculations, while the singular property below and SelectedCalc hold one
        /// each; nothing here keeps them in step.
        /// </summary>
        public ObservableCollection<CalculationInfo> SelectedCalculations { get; set; }

        public CalculationInfo SelectedCalulation { get; set; }

        public ObservableCollection<RegulationInfo> RegulationsCalculations { get; set; }

        public ToolBarVM Menus { get; set; }

        public SELLARIOProgressBarViewModel Progress { get; set; }

        public int SelectedRegulationIndex { get; set; }
        public int SelectedEntityTypeModeIndex { get; set; }
        public string FormTitle { get; set; }
        public CalculationInfo SelectedCalc { get; set; }
        public ObservableCollection<string> GroupsToUpdate { get; set; }
        public string SelectedGroupToUpdate { get; set; }

        public bool IsModelOpen { get; set; }
    }
}
