using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;

namespace DravoVan.Integrator.RadianceInterface
{
    /// <summary>
    /// <para>Usage: evalglare [options] octree view.hdr</para>
    /// <para>Sample options: -vf 2p.vf -J 0.3 -P 0.2 -o southFacing.jpg</para>
    /// <para>Comment: the timestamp embedded in the HDR image sets the time of day.</para>
    /// <para>The output of evalglare has the following computed index values related to glare:</para>
    /// <para>- Daylight Glare Probability (DGP)
    /// <para>- Unified Glare Rating (UGR) index</para>
    /// <para>- Visual Comfort Probability (VCP)</para>
    /// <para>- CIE Glare Index (CGI)</para>
    /// <para>- Background Luminance (LB)</para>
    /// <para>- Vertical Illuminance (EV)</para>
    /// <para>- Average Luminance of Glare Sources (Lavg)</para>
    /// <para>- Exterior or Daylight Window Luminance (LS)</para>
    /// <para>- The Guth Position Index (PGuth)</para>
    /// <para>- Solid angle of glare source (ωs), steradians</para>
    /// <para>- Equivalent source solid angle (ωs,eqv), steradians</para>
    /// <para>- Number of light sources contributing to glare (Nsource)</para>
    /// <para>- Number of light sources lifting perceived brightness (Ngs)</para>
    /// <para>- Luminance contribution due to direct skylight (LDSK), cd/m²</para>
    /// <para>- Skylight luminance contribution through a window (Lsky), cd/m²`</para>
    /// <para>- Luminance position index (Lpos)</para>
    /// <para>- CIE Luminance contrast (Lv_CIE), cd/m²</para>
    /// <para>- Unified glare position index (Lpos2)</para>
    /// <para>- Median luminance of the 95 brightest pixels (Lm95)</para>
    /// <para>- Average luminance of the 10 brightest pixels (Lavg10)</para>
    /// <para>
    /// All of the above are output in the same order listed here, with spaces to separate each one.
    /// In addition, Evalglare lists daylight glare probability according to the DGP categories described in the paper "Predicting subjective response<para></para>
    /// to daylight glare" and is implemented in the "Daylight Glare Evaluation" RADIANCE-based daylight coefficient<para></para>
    /// approach developed by the Fraunhofer Institute for Solar Energy Systems ISE. When there is no direct sun in the picture, the accompanying EXCEL spread sheet<para></para>
    /// for the paper  "Simulating dynamic Daylight with HDR-images" can be used to compute all of the glare indices from the data<para></para>
    /// output by evalglare.
    /// </para>
    /// </summary>
    public class EvalglareCommand : RadianceCommand
    {
        /// <summary>
        /// This list is shared by all instances and is never locked. ResetDgpResults replaces it
        /// with a list holding only the header row.
        /// </summary>
        public static List<string> DgpResults = new List<string>();
        public static string Name = "evalglare";

        public EvalglareCommand(string input, string outputReport, LightVector glareSourceColor, DateTime glareDate, string outputImage = "", double verticalIlluminance = -1, double sourceDetectionThreshold = 5, string viewfile = "", bool detailedOutput = true)
        {
            this.GlareDate = glareDate;
            this.VerticalIlluminance = verticalIlluminance;
            // -i is added only for a positive illuminance, so the default of -1 leaves it out.
            if (verticalIlluminance > 0)
                this.Parameters["-i"] = verticalIlluminance.ToString();
            this.SourceDetectionThreshold = sourceDetectionThreshold;
            this.Parameters["-b"] = sourceDetectionThreshold.ToString();
            this.ViewFile = viewfile;
            if (!String.IsNullOrWhiteSpace(viewfile))
                this.Parameters["-vf"] = Helper.WrapPathInQuotation(viewfile);
            this.DetailOutput = detailedOutput;
            // The -d flag takes no value, so it is stored as an empty string.
            if (detailedOutput)
                this.Parameters["-d"] = string.Empty;
            this.Output = outputImage;
            if (!String.IsNullOrWhiteSpace(outputImage))
                this.Parameters["-c"] = Helper.WrapPathInQuotation(outputImage);
            this.GlareSourceColor = glareSourceColor;
            // The colour is written to one decimal and space-separated; e.g. (1,1,0) gives "1.0
            // 1.0 0.0" in the LightVector.ToString format.
            this.Parameters["-u"] = glareSourceColor.ToString(1, ' ');
            this.Input = input;
            if (!String.IsNullOrWhiteSpace(input))
                this.Parameters["nokey#input"] = Helper.WrapPathInQuotation(input);
            this.OutputReport = outputReport;
            if (!String.IsNullOrWhiteSpace(outputReport))
                this.Parameters[">"] = Helper.WrapPathInQuotation(outputReport);
        }

        public static void ResetDgpResults()
        {
            DgpResults = new List<string> { "Glare Date, Lveil_cie" };
        }

        /// <summary>
        /// The bands overlap by Entity.Tolerance at each boundary, and the earlier branch wins. For
        /// example, 0.40 returns "perceived but mostly not disturbing". Values above 0.45 +
        /// tolerance reach the last branch, and NaN falls through to the exception.
        /// </summary>
        public static string GetResultString(double dgp)
        {
            if (dgp <= 0.35 + Entity.Tolerance)
            {
                return "Glare is mostly not-perceived";
            }
            else if (0.35 - Entity.Tolerance < dgp && dgp <= 0.40 + Entity.Tolerance)
            {
                return "Glare is perceived but mostly not disturbing";
            }
            else if (0.40 - Entity.Tolerance < dgp && dgp <= 0.45 + Entity.Tolerance)
            {
                return "Glare is perceived and often disturbing";
            }
            else if (dgp >= 0.45 - Entity.Tolerance)
            {
                return "Glare is perceived and mostly intolerable";
            }

            throw new Exception("cannot recognize dgp range criteria.");
        }
        public override string CommandName
        {
            get { return Name; }
        }
        public override string Output { get; protected set; }
        public override string Input { get; protected set; }
        public LightVector GlareSourceColor { get; private set; }
        public double VerticalIlluminance { get; private set; }
        public double SourceDetectionThreshold { get; private set; }
        public string ViewFile { get; private set; }
        public bool DetailOutput { get; private set; }

        public string OutputReport { get; set; }
        public DateTime GlareDate { get; set; }
    }
}
