/*
 * Grasshopper-specific calculation settings that report their product, force backface rendering
 * and a fixed triangle asset format, and pass a fixed license server endpoint to the shared
 * lookup.
 */
using BridaNex;
using static BridaNex.Helper;
using ProtoBuf;
using System.Collections.Generic;

namespace DrasaVan.BusinessLayer.Settings
{
    [System.Serializable]
    [ProtoContract]
    public class GHCalculationSection : CalculationSection
    {
        #region Properties

        #region Product Name

        public override Product ProductName
        {
            get { return Product.Grasshopper; }
        }

        #endregion

        #endregion

        #region Functions

        #region Public Functions

        /// <summary>
        /// The report provider argument is ignored, so these two values are set the same way for
        /// any provider.
        /// </summary>
        protected override void SetFixedValuesForApp(string currentReportProvider)
        {
            RenderBackface = true;
            AssetsTrianglesFormat = AssetsFormat.TPS;
        }

        /// <summary>
        /// Delegates to the one-argument overload with a hard-coded host and port.
        /// </summary>
        public override List<string> GetLicenseServerAddress()
        {
            return GetLicenseServerAddress("license-server.example:443");
        } 
        #endregion

        #endregion

    }
}
