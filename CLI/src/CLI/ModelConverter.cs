namespace CLI
{
    /// <summary>
    /// Converts a model to the GPU format (its BVH) for the GPU renderer and calculations. The
    /// conversion runs in the native CUDA library, which is not part of this build, so it reports
    /// failure in the CUDA log.
    /// </summary>
    public class ModelConverter
    {
        internal const string ConversionMissing = "The GPU model conversion runs in the native CUDA library, which is not part of this build.";

        /// <summary>
        /// Set by the caller to stop a running conversion.
        /// </summary>
        public bool Abort { get; set; }

        public bool ConvertToBVH(DrasaVan.DataAccessLayer.Framework.ModelDetails md, int nextTriSetStartIndx)
        {
            Helper.Log(ConversionMissing);
            return false;
        }

        public bool ConvertToBVH(DrasaVan.DataAccessLayer.Framework.ModelDetails md, int set2StartIndx, int set3StartIndx)
        {
            Helper.Log(ConversionMissing);
            return false;
        }
    }
}
