/*
 * Holds one window's already formatted result texts, in groups of existing, proposed, ratio and
 * ratio BG values for VSC, annual and winter, plus the window and image lists to pick from.
 */
using System.Collections.Generic;
using DrasaVan.DataAccessLayer.Framework;

namespace ZENVELOR.WPFControls.Model
{
    /// <summary>
    /// Values shown for one window in the window results view; WinResultViewModel reads and
    /// writes them.
    /// </summary>
    public class WinResultModel
    {
        public string VSCExisting { get; set; }
        public string VSCProposed { get; set; }
        public string VSCRatio { get; set; }
        public string VSCRatioBG { get; set; }
        public string AnnualExisting { get; set; }
        public string AnnualProposed { get; set; }
        public string AnnualRatio { get; set; }
        public string AnnualRatioBG { get; set; }
        public string WinterExisting { get; set; }
        public string WinterProposed { get; set; }
        public string WinterRatio { get; set; }
        public string WinterRatioBG { get; set; }
        /// <summary>
        /// Windows and SelectedWindow are set independently; nothing here requires the selection to
        /// be in the list.
        /// </summary>
        public List<Window> Windows { get; set; }
        public Window SelectedWindow { get; set; }
        public string ImagePath { get; set; }
        public Dictionary<string, string> Images { get; set; }
        /// <summary>
        /// Unset, this is a pair with a null key and a null value.
        /// </summary>
        public KeyValuePair<string, string> SelectedImage { get; set; }
    }
}
