/*
 * Maps its constructor arguments onto falsecolor2 options, storing each value in a read-only
 * property and its flag text in Parameters. Paths are quoted, and the input, the background image
 * and the output are added only when they are not blank, with the output sent by redirection.
 */
using BridaNex;

namespace DravoVan.Integrator.RadianceInterface
{
    /// <summary>
    /// Renderer command used to analyze an image by rendering a pixel with a luminance scale
    /// <para>Usage: falsecolor2 [options] input.hdr [out.ppm]</para>
    /// </summary>
    public class FalsecolorCommand : RadianceCommand
    {
        public static string Name = "falsecolor2";
        public FalsecolorCommand(string input, string output, double max = -1, bool displayContourBands = false, bool displayContourlines = false, string backgroundImagepath = "", string legendHeader = "lux", int colourBands = 8, double multiplier = 179, int legendWidth = 100, int legendHeight = 200)
        {
            this.DisplayContourlines = displayContourlines;
            this.DisplayContourBands = displayContourBands;
            // Contour bands take precedence: when both flags are true, only -cb is set and contour
            // lines are not requested.
            if (displayContourBands)
                this.Parameters["-cb"] = string.Empty;
            else
                if (displayContourlines)
                this.Parameters["-cl"] = string.Empty;
            this.BackgroundImagepath = backgroundImagepath;
            if (!string.IsNullOrWhiteSpace(backgroundImagepath))
                this.Parameters["-p"] = Helper.WrapPathInQuotation(backgroundImagepath).Replace("\\", "\\\\");
            this.Input = input;
            if (!string.IsNullOrWhiteSpace(input))
                this.Parameters["-i"] = Helper.WrapPathInQuotation(input);
            this.LegendHeader = legendHeader;
            this.Parameters["-l"] = legendHeader;
            this.Parameters["-n"] = colourBands.ToString();
            this.NumberColourBands = colourBands;
            // The multiplier and max are formatted with the current culture's ToString, unlike the
            // invariant formatting used by the sky commands.
            this.Parameters["-m"] = multiplier.ToString();
            this.Multiplier = multiplier;
            // A max of exactly -1 becomes "a" for the -s scale; any other value, such as 500, is
            // written as its number.
            this.Parameters["-s"] = max == -1 ? "a" : max.ToString();
            this.Max = max;
            this.Parameters["-lw"] = legendWidth.ToString();
            this.LegendWidth = legendWidth;
            this.Parameters["-lh"] = legendHeight.ToString();
            this.LegendHeight = legendHeight;
            this.Output = output;
            if (!string.IsNullOrWhiteSpace(output))
                this.Parameters[">"] = Helper.WrapPathInQuotation(output);
        }
        public override string CommandName
        {
            get { return Name; }
        }
        public string BackgroundImagepath { get; private set; }
        public string LegendHeader { get; private set; }
        public bool DisplayContourBands { get; private set; }
        public bool DisplayContourlines { get; private set; }
        public int NumberColourBands { get; private set; }
        public double Multiplier { get; private set; }
        public double Max { get; private set; }
        public int LegendWidth { get; private set; }
        public int LegendHeight { get; private set; }
        public override string Input { get; protected set; }
        public override string Output { get; protected set; }
    }
}
