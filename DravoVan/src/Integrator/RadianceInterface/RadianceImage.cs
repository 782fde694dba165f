using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace DravoVan.Integrator.RadianceInterface
{
    /// <summary>
    /// Renders an image with the lighting toolkit: the view file and vwrays, rpict for the HDR
    /// image, pfilt to filter it down by the rpict resize factor, then ra_bmp to a picture saved
    /// as PNG beside it. Derived classes add steps through Render and PostRender.
    /// </summary>
    public class RadianceImage : Radiance
    {
        protected override void Render(RpictCommand options)
        {
            string noExt = GetOutputFilepathNoExt(options);
            var view = new RvuCommand(options.Camera, "", options._pj, options._pt, options._ps);
            File.WriteAllText(Path.Combine(ModelInfo.BriroliaDir, noExt + ".vf"), view.ToString());
            Run(new VwraysCommand(noExt + ".vf", noExt + "-d.txt", options.Width, options.Height, "", true));
            Run(options);
            var pfilt = new PfiltCommand(options.Output, noExt + "-f.hdr", options.ImageResizeCoeff, options.ImageResizeCoeff, true);
            pfilt.DeleteOutput = false;
            Run(pfilt);
        }

        /// <summary>
        /// Converts the last HDR output to PNG; the filtered image is tone mapped for human vision.
        /// </summary>
        protected override void PostRender(RadianceCommand options)
        {
            string noExt = GetOutputFilepathNoExt(options);
            string hdr = GetLastHDROutputFilename();
            var bmp = new RabmpCommand(hdr, noExt + ".bmp", hdr.EndsWith("-f.hdr") ? "human" : "");
            Run(bmp);
            string bmpPath = Path.Combine(ModelInfo.BriroliaDir, bmp.Output);
            if (!File.Exists(bmpPath)) return;
            using (var image = new Bitmap(bmpPath))
                image.Save(Path.Combine(ModelInfo.BriroliaDir, noExt + ".png"), ImageFormat.Png);
        }

        protected override void DeleteFiles(RadianceCommand options)
        {
            File.Delete(Path.Combine(ModelInfo.BriroliaDir, GetOutputFilepathNoExt(options) + ".vf"));
            foreach (var command in CommandsToRun)
                if (command.DeleteOutput && !string.IsNullOrWhiteSpace(command.Output))
                    File.Delete(Path.Combine(ModelInfo.BriroliaDir, command.Output.Trim('"')));
        }

        /// <summary>The output path of the command without its extension, relative to BriroliaDir.</summary>
        protected string GetOutputFilepathNoExt(RadianceCommand options)
        {
            string output = options.Output.Trim('"');
            return Path.Combine(Path.GetDirectoryName(output), Path.GetFileNameWithoutExtension(output));
        }

        /// <summary>The output of the last command run that wrote an HDR image.</summary>
        protected string GetLastHDROutputFilename()
        {
            var last = CommandsToRun.FindLast(c => c.Output != null && c.Output.Trim('"').EndsWith(".hdr"));
            return last?.Output.Trim('"');
        }
    }
}
