using BridaNex;

namespace DravoVan.Integrator.RadianceInterface
{
    /// <summary>
    /// Wraps vwrays.
    /// </summary>
    public class VwraysCommand : RadianceCommand
    {
        private VwraysCommand() { }

        #region fields

        public static string Name = "vwrays";

        public override string CommandName { get { return Name; } }

        public override string Input { get; protected set; }

        public override string Output { get; protected set; }

        public string OutputFormat { get; private set; }

        /// <summary>
        /// if true then it prints the image dimensions in pixels. This can be helpful if resolution options have been given as fractions in the view file
        /// </summary>
        public bool ImageDimension { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }
        #endregion


        /// <summary>
        /// vwrays -vf ../set_points/3181e6835d1fdd08dfe041e55088a50-1.vf -x 5 -y 5 -d
        /// </summary>
        public VwraysCommand(string input, string output, int xRes, int yRes,
            string outputFormat = "", bool imageDimensions = false)
        {
            OutputFormat = outputFormat;
            if (!string.IsNullOrWhiteSpace(outputFormat))
                Parameters["nospace#-f"] = outputFormat;

            ImageDimension = imageDimensions;
            // -d makes vwrays print the image dimensions instead of rays.
            if (imageDimensions)
                Parameters["-d"] = string.Empty;

            Parameters["-x"] = xRes.ToString();
            this.Width = xRes;
            Parameters["-y"] = yRes.ToString();

            this.Height = yRes;

            this.Input = input;
            if (!string.IsNullOrWhiteSpace(input))
                Parameters["-vf"] = Helper.WrapPathInQuotation(input);

            this.Output = output;
            if (!string.IsNullOrWhiteSpace(output))
                Parameters[">"] = Helper.WrapPathInQuotation(output);
        }

    }
}
