/*
 * Builds the arguments for a dcglare run from a view file, a glare threshold, two
 * daylight-coefficient matrices and a sky matrix, with the result redirected to a file. Every path
 * is quoted with Helper.WrapPathInQuotation before it is stored, and the nokey#-prefixed keys hold
 * the matrix and sky files, which the usage line passes without an option flag.
 */
using BridaNex;

namespace DravoVan.Integrator.RadianceInterface
{
    /// <summary>
    /// Analyse glare through false colour graph
    /// <para>Usage: dcglare -vf f.vf [options] dc-file [skyfile]</para>
    /// </summary>
    public class DCGlareCommand : RadianceCommand
    {
        public static string Name = "dcglare";

        public DCGlareCommand(string viewInputfile, string outputfile, double threshold, string dc, string dc_direct, string skymatrix)
        {
            this.Input = viewInputfile;
            this.Parameters["-vf"] = Helper.WrapPathInQuotation(Input);
            // The threshold is written with two decimals in the current culture, so 0.4 becomes
            // "0.40".
            this.Parameters["-l"] = threshold.ToString("F2");
            this.DC_DirectMatrixFile = Helper.WrapPathInQuotation(dc_direct);
            this.Parameters["nokey#ddc"] = DC_DirectMatrixFile;
            this.DCMatrixFile = Helper.WrapPathInQuotation(dc);
            this.Parameters["nokey#dc"] = DCMatrixFile;
            this.SkyMatrixFile = Helper.WrapPathInQuotation(skymatrix);
            this.Parameters["nokey#skymtx"] = SkyMatrixFile;
            this.Output = outputfile;
            this.Parameters[">"] = Helper.WrapPathInQuotation(Output);
        }
        public override string CommandName
        {
            get { return Name; }
        }
        public double Threshold { get; private set; }
        public string DC_DirectMatrixFile { get; private set; }
        public string DCMatrixFile { get; private set; }
        public string SkyMatrixFile { get; private set; }
    }
}
