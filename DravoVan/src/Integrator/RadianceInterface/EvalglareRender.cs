/*
 * Runs the inherited render chain with evalglare options, then writes glare figures onto the
 * resulting PNG and turns the text report into a CSV file. Render clears old outputs and marks
 * which command outputs are kept. PostRender starts a new evalglare run on the pfilt image with
 * the vwrays view file, lets the base post-render run, and only then reads the report.
 */
using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;


namespace DravoVan.Integrator.RadianceInterface
{
    class EvalglareRender : RadianceImage
    {
        protected override void Render(RpictCommand options)
        {
            EvalglareCommand evalglareOpt = (EvalglareCommand)this.CommandsOptions[EvalglareCommand.Name];
            string filenameData = GetOutputFilepathNoExt(options);

            // Old copies of the glare image and the report are deleted from BriroliaDir before
            // rendering starts.
            List<string> oldfile = new List<string>();
            oldfile.Add(Path.Combine(this.ModelInfo.BriroliaDir, filenameData + "-eg.hdr"));
            oldfile.Add(Path.Combine(this.ModelInfo.BriroliaDir, evalglareOpt.OutputReport));
            foreach (var file in oldfile)
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }

            base.Render(options);
            // The names are compared case-insensitively; every other queued command has its output
            // flagged for deletion.
            var nameToKeep = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "pcond",
                "evalglare",
                "pfilt"
            };

            CommandsToRun.ForEach(c => c.DeleteOutput = !nameToKeep.Contains(c.CommandName));
        }

        protected override void PostRender(RadianceCommand opt)
        {
            EvalglareCommand evalglareOpt = (EvalglareCommand)this.CommandsOptions[EvalglareCommand.Name];
            // PostRender needs both a pfilt and a vwrays command in CommandsToRun, because Find
            // returns null otherwise and reading Output or Input then throws.
            string input = CommandsToRun.Find(c => c.CommandName == PfiltCommand.Name).Output;
            string filenameData = GetOutputFilepathNoExt(opt) + "-eg.hdr";
            string viewfile = CommandsToRun.Find(c => c.CommandName == VwraysCommand.Name).Input;
            // The glare-source colour is fixed at (1,1,0), and a vertical illuminance of -1 leaves
            // -i out; detailed output keeps its default of true, so -d is passed.
            EvalglareCommand eval = new EvalglareCommand(input, evalglareOpt.OutputReport, new LightVector(1, 1, 0), evalglareOpt.GlareDate, filenameData, -1, evalglareOpt.SourceDetectionThreshold, viewfile);
            eval.DeleteOutput = false;
            Run(eval);
            base.PostRender(opt);

            // If HDR file has been converted to PNG then we can go one step further for adding the result of dgp to the result of evalglare
            var fileImg = GetOutputFilepathNoExt(opt);
            var fullPath = Path.Combine(this.ModelInfo.BriroliaDir, fileImg + ".png");
            if (!File.Exists(fullPath)) return;

            Bitmap bitmap = null;
            try
            {
                // The file is copied into a new Bitmap and the original is disposed, so the PNG on
                // disk is not locked when it is later deleted and saved again.
                using (var imageTmp = new Bitmap(fullPath))
                {
                    bitmap = new Bitmap(imageTmp);
                }

                var textFormat = new TextFormats();
                textFormat.Initialize();
                textFormat.FontSize = 12;
                textFormat.ColorCode = Color.White.ToArgb();

                using (bitmap)
                {
                    var outputReport = Path.Combine(this.ModelInfo.BriroliaDir, evalglareOpt.OutputReport);
                    var resultEvalF = File.ReadAllLines(outputReport);
                    if (resultEvalF.HasElement())
                    {
                        for (int i = 0; i < resultEvalF.Length; i++)
                        {
                            // On the first line, "No pixels" is joined with an underscore so that
                            // the later space-to-comma swap keeps it as one CSV column.
                            if (i == 0)
                                resultEvalF[i] = resultEvalF[i].Replace("No pixels", "No_pixels");

                            if (i == resultEvalF.Length - 1)
                            {
                                var parts = resultEvalF[i].Split(' ');

                                // evalglare output: where Lv_cie == parts[1], Avg_Lum = parts[2]
                                double lvcie, avgLum;
                                // The last line is split on single spaces and needs at least 14
                                // fields with numbers at indexes 1, 2 and 13; if any check fails,
                                // the image and DgpResults stay unchanged but the line is still
                                // converted.
                                if (parts.HasElement() && parts.Length >= 14 && double.TryParse(parts[1], out lvcie) && double.TryParse(parts[2], out avgLum) && double.TryParse(parts[13], out var dgp))
                                {
                                    var imgHelper = new ImageHelper(this.ImageFilm.Width, this.ImageFilm.Height);
                                    var name = $"{evalglareOpt.GlareDate:dd-MMM_HH:mm}";
                                    var txt = $"Lveil_cie:{dgp:F2}{Environment.NewLine}Avg_Lum:{avgLum:F2} cd/m2{Environment.NewLine}DGP:{lvcie:F2}({EvalglareCommand.GetResultString(lvcie)}){Environment.NewLine}{name}{Environment.NewLine}";
                                    imgHelper.DrawText(bitmap, 10, 10, txt, textFormat, true);

                                    // The annotated bitmap replaces the PNG under the same path,
                                    // and the date label with the value from index 13 is appended
                                    // to the shared static DgpResults list.
                                    File.Delete(fullPath);
                                    bitmap.Save(fullPath);
                                    var date = $"{name}, {dgp:F2}";
                                    EvalglareCommand.DgpResults.Add(date);
                                }

                                // wrap the other results in the next line
                                resultEvalF[i] = resultEvalF[i].Replace("med_lum_pos2: ", "med_lum_pos2:" + Environment.NewLine);
                            }

                            resultEvalF[i] = resultEvalF[i].Replace(" ", ","); // convert to CSV file
                        }

                        string outputFile = outputReport.Replace(".txt", ".csv");
                        File.WriteAllLines(outputFile, resultEvalF);
                        File.Delete(outputReport);
                    }
                }
            }
            catch { }
        }
    }
}
