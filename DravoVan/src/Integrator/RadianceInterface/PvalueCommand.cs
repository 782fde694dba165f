/*
 * Turns four switches into pvalue flags and records them as properties, then adds the quoted input
 * as a positional argument and redirects the output to a file. With all four set, as the
 * irradiance image code uses it, each output line holds a single brightness value.
 */
using BridaNex;
using System;

namespace DravoVan.Integrator.RadianceInterface
{
    /// <summary>
    /// Image pixel value generator
    /// <para>Ouput brightness values in the given image, ordered bottom to top, right to left</para>
    /// <para>Usage: pvalue [options] [input.hdr [output]]</para>
    /// </summary>
    class PvalueCommand : RadianceCommand
    {
        public static string Name = "pvalue";

        public PvalueCommand(string input, string output, bool suppressHeader, bool suppressResolutionString, bool brightnessValueOnly, bool suppressXYlocation)
        {
            this.SuppressHeader = suppressHeader;
            this.SuppressResolutionString = suppressResolutionString;
            this.BrightnessValueOnly = brightnessValueOnly;
            this.SuppressXYlocation = suppressXYlocation;
            // Each flag is added with an empty value and only when its switch is true, so a false
            // switch leaves pvalue's default for that option.
            if (suppressHeader)
                this.Parameters["-h"] = string.Empty;
            if (suppressResolutionString)
                this.Parameters["-H"] = string.Empty;
            if (brightnessValueOnly)
                this.Parameters["-b"] = string.Empty;
            if (suppressXYlocation)
                this.Parameters["-d"] = string.Empty;

            // A blank input or output path is still stored in its property but is not added to
            // Parameters.
            this.Input = input;
            if (!String.IsNullOrWhiteSpace(input))
                this.Parameters["nokey#input"] = Helper.WrapPathInQuotation(input);
            this.Output = output;
            if (!String.IsNullOrWhiteSpace(output))
                this.Parameters[">"] = Helper.WrapPathInQuotation(output);
        }
        public override string CommandName
        {
            get { return Name; }
        }
        public override string Input { get; protected set; }
        public override string Output { get; protected set; }
        public bool SuppressHeader { get; private set; }
        public bool SuppressResolutionString { get; private set; }
        public bool BrightnessValueOnly { get; private set; }
        public bool SuppressXYlocation { get; private set; }

    }
}
