/*
 * Holds the report preview state: paging, zoom, palette display, the chosen calculation and
 * regulation, count fields with their visibility, and a results map.
 */
using BridaNex;
using static BridaNex.Helper;
using ZENVELOR.CommonForms.ViewModel;
using System.Collections.Generic;
using System.Windows;

namespace ZENVELOR.CommonForms.Model
{
    public class ReportPreviewModel
    {
        public int TotalPage { get; set; }

        /// <summary>
        /// Paired with TotalPage for page navigation.
        /// </summary>
        public int CurrentPage { get; set; }

        public int SelectedEntityTypeModeIndex { get; set; }

        public Visibility GroupSectionVisibility { get; set; }

        /// <summary>
        /// Each count has its own Visibility, so the counts for windows, rooms and amenities can be
        /// shown one at a time.
        /// </summary>
        public Visibility WindowCountVisibility { get; set; }

        public Visibility RoomCountVisibility { get; set; }

        public Visibility AmenityCountVisibility { get; set; }

        public int WindowCount { get; set; }

        public int RoomCount { get; set; }

        public int AmenityCount { get; set; }

        public CalculationType SelectedCalculation { get; set; }

        public RegulationInfo SelectedRegulation { get; set; }

        /// <summary>
        /// Holds the group names; SelectedCalculationTypeGroup holds the current choice.
        /// </summary>
        public List<string> CalculationTypeGroup { get; set; }

        public string SelectedCalculationTypeGroup { get; set; }

        public double Zoom { get; set; }

        public bool ShowPalette { get; set; }

        /// <summary>
        /// Results are kept as string pairs, with each key appearing only once.
        /// </summary>
        public Dictionary<string, string> Results { get; set; }
    }
}
