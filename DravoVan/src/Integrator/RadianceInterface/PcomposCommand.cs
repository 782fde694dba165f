using BridaNex;
using System;

namespace DravoVan.Integrator.RadianceInterface
{
    /// <summary>
    /// Composite radiance pictures
    /// <para>Usage: pcompos [options] [ xpos ypos rad ..] hdr ..</para>
    /// </summary>
    class PcomposCommand : RadianceCommand
    {
        public static string Name = "pcompos";

        public PcomposCommand(string hdrImages, string output)
        {
            // nokey#input has to wrap in quotation manually otherwise it would fail to accept inconsistent path
            this.Input = hdrImages;
            // Not quoted here; the caller must supply the list of images already quoted.
            this.Parameters["nokey#input"] = this.Input;
            this.Output = output;
            if (!String.IsNullOrWhiteSpace(output))
                this.Parameters[">"] = Helper.WrapPathInQuotation(output);
        }
        public override string CommandName
        {
            get
            {
                return Name;
            }
        }
        public override string Input { get; protected set; }
        public override string Output { get; protected set; }
    }
}
