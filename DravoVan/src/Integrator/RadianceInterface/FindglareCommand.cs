using BridaNex;

namespace DravoVan.Integrator.RadianceInterface
{
    /// <summary>
    /// The findglare identifies and reports of potential glare source in a view
    /// </summary>
    /// <remarks>Usage: findglare [ -u lim ][ -s dim ][ -t dtol ][ -c min ][ -n num ] [ -d cone ] [ -g y|n ][ -p picture ][ rtrace_options ][ octree ]</remarks>
    public class FindglareCommand : RadianceCommand
    {
        public static string Name = "findglare";

        /// <summary>
        /// rtraceOpt and octname are accepted but never added to the parameters.
        /// </summary>
        public FindglareCommand(string inputImage, string outputPath, double threshold = 7, string rtraceOpt = "", string octname = "")
        {
            this.Input = inputImage;
            if (!string.IsNullOrWhiteSpace(inputImage))
                this.Parameters["-p"] = Helper.WrapPathInQuotation(inputImage);
            this.Threshold = threshold;
            // -t is added only when the threshold differs from 7.
            if (threshold != 7)
                this.Parameters["-t"] = threshold.ToString(System.Globalization.CultureInfo.InvariantCulture);
            this.Output = outputPath;
            if (!string.IsNullOrWhiteSpace(outputPath))
                this.Parameters[">"] = Helper.WrapPathInQuotation(outputPath);
        }
        public override string CommandName
        {
            get
            {
                return Name;
            }
        }
        public override string Output { get; protected set; }
        public override string Input { get; protected set; }
        public double Threshold { get; set; }
    }
}
