using DrasaVan.DataAccessLayer.Framework;
using DrasaVan;

using BridaNex;


namespace SelteVel.Reports
{
    internal partial class DefaultReport : ExcelBase
    {
        /// <summary>
        /// Get the words that accompany the images.
        /// </summary>
        protected virtual string[] GetBriroliaImageNames(Window w, string[] hyperLinks)
        {
            // Returns the same array instance, so a caller changing a caption also changes the
            // matching link.
            return hyperLinks;
        }
    }
}
