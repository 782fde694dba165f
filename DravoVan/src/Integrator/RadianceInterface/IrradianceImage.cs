using DrasaVan.DataAccessLayer.Framework;

namespace DravoVan.Integrator.RadianceInterface
{
    class IrradianceImage : RadianceImage
    {
        protected override void Render(RpictCommand opts)
        {
            FalsecolorCommand falsecolorOpts = (FalsecolorCommand)this.CommandsOptions[FalsecolorCommand.Name];

            // perform parent class render and post-render methods
            base.Render(opts);

            // get data from parent class
            string hdrFileLastCommand = GetLastHDROutputFilename();

            // get data from current class
            string luminanceFile = string.Empty;
            string filenameData = GetOutputFilepathNoExt(opts);

            // A luminance image for the contour lines is needed only when contour lines are shown.
            if (falsecolorOpts.DisplayContourlines)
            {
                // In daylight-coefficient mode the main image is irradiance, so a second luminance
                // render without -i provides the contour background.
                if (opts._i) // daylight coefficient
                {
                    // compute incident luminance
                    RpictCommand options = new RpictCommand(camera: this.Scene.Camera, width: this.ImageFilm.Width, height: this.ImageFilm.Height, output: filenameData + "-r.hdr", octreepath: this.ModelInfo.AggregateFilePathRelative, af: opts._af, ad: opts._ad, ab: opts._ab, ass: opts._as, aa: opts._aa, ar: opts._ar, lw: opts._lw, pj: opts._pj, pt: opts._pt, ps: opts._ps, dj: opts._dj, ds: opts._ds, dt: opts._dt, dc: opts._dc, dr: opts._dr, dp: opts._dp, st: opts._st);
                    base.Render(options);

                    // pcond to condition the filtered image
                    PcondCommand pcon = new PcondCommand(filenameData + "-r-f.hdr", filenameData + "-rfp.hdr");
                    Run(pcon);
                    luminanceFile = pcon.Output;
                }
                else
                    luminanceFile = hdrFileLastCommand;
            }

            // All intermediate outputs are marked for deletion, and only the falsecolor result is
            // kept.
            CommandsToRun.ForEach(c => c.DeleteOutput = true);
            FalsecolorCommand falsecolor = new FalsecolorCommand(hdrFileLastCommand, filenameData + "-false.hdr", falsecolorOpts.Max, falsecolorOpts.DisplayContourBands, falsecolorOpts.DisplayContourlines, luminanceFile, falsecolorOpts.LegendHeader, falsecolorOpts.NumberColourBands, falsecolorOpts.Multiplier, falsecolorOpts.LegendWidth, falsecolorOpts.LegendHeight);
            falsecolor.DeleteOutput = false;
            Run(falsecolor);
        }

        /// <summary>
        /// Computes the image maximum value.
        /// </summary>
        /// <param name="imagepath">The fullpath of an image.</param>
        /// <returns>the maximum value</returns>
        private double ImageMaxValue(string imagepath)
        {
            // Returns -1 when pvalue or the file read fails. A line that cannot be parsed counts
            // as 0.
            double maxVal = double.MinValue;
            try
            {
                // using pvalue to check if stated max value has exceeded otherwise ignore command
                string filename = CommandsOptions["rpict"].Output + "-fc.txt";
                string outputPath = System.IO.Path.Combine(this.ModelInfo.BriroliaDir, filename);
                PvalueCommand pval = new PvalueCommand(imagepath, filename, true, true, true, true);
                pval.Run(this.ModelInfo.BriroliaDir, logCommandTexts);

                // get max value
                string[] lines = System.IO.File.ReadAllLines(outputPath);
                if (lines != null && lines.Length > 0)
                {
                    for (int i = 0; i < lines.Length; i++)
                    {
                        double.TryParse(lines[i], out var newMax);
                        maxVal = System.Math.Max(maxVal, newMax);
                    }
                }

                // finally, remove file path
                System.IO.File.Delete(outputPath);
            }
            catch
            {
                return -1; // image is not readable therefore not potential to have any max value.
            }
            return maxVal;
        }
    }
}
