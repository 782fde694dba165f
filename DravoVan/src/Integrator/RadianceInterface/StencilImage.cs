/*
 * Renders a stencil picture through a chain of Radiance commands. oconv builds the octree, and a
 * view file made from the scene camera feeds vwrays. rtrace samples hit positions, rcalc turns
 * them into measurement points, and a second rtrace computes values at those points into an HDR
 * picture shaped by the image dimensions vwrays reports. A falsecolor picture follows, with a
 * legend header carrying the average from GetADF, and DeleteFiles removes intermediate files.
 * Paths passed to commands are relative to ModelInfo.BriroliaDir, which is joined on wherever
 * files are read or written here.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;

namespace DravoVan.Integrator.RadianceInterface
{
    internal class StencilImage : RadianceImage
    {
        protected override void Render(RpictCommand rpictOpt)
        {
            //init oconv
            var oconv_command = CommandsOptions[OconvCommand.Name] as OconvCommand;
            Run(oconv_command);

            //generate rvu file
            const string filenameVf = "stencil_view.vf";
            var pathvf = Path.Combine(ModelInfo.TaskFolderRelative, filenameVf);
            var rvuCommand = new RvuCommand(Scene.Camera, "", rpictOpt._pj, rpictOpt._pt, rpictOpt._ps);
            // The view file is written under BriroliaDir, while the commands receive paths relative
            // to it.
            File.WriteAllText(Path.Combine(ModelInfo.BriroliaDir, pathvf), rvuCommand.ToString());

            // "d" makes vwrays write rays as doubles, which the next rtrace reads and writes with
            // the same "d" format.
            var vwraysCommand = new VwraysCommand(pathvf, Path.Combine(ModelInfo.TaskFolderRelative, "stencil_rays.dat"), ImageFilm.Width, ImageFilm.Height, "d", false);
            Run(vwraysCommand);

            // Uses one ambient division, no bounces, no reflections and no -I, writing positions
            // and values as doubles.
            var rtraceCommand = new RtraceCommand(vwraysCommand.Output,
                Path.Combine(ModelInfo.TaskFolderRelative, "wp_bbox.dat"),
                oconv_command.Output, "", 1, 0, 0, -1, "d", "pv", isIrradiance: false);
            Run(rtraceCommand);

            // Each record is read as six doubles. The position is kept and the first two direction
            // components become 0. The sixth field becomes 1 where it exceeds 0.5 and 0 otherwise,
            // since rcalc's if returns its second argument when the first is positive, e.g. 0.8
            // gives 1.
            var rcalcCommand = new RcalcCommand(rtraceCommand.Output, Path.Combine(ModelInfo.TaskFolderRelative, "wp_points.dat"),
                "d6", "d", "\"$1=$1;$2=$2;$3=$3;$4=0;$5=0;$6=if($6-0.5,1,0)\"");
            Run(rcalcCommand);

            var pathWithNothingExt = GetOutputFilepathNoExt(rpictOpt);

            var pathView2 = Path.Combine(ModelInfo.TaskFolderRelative, "view2.vf");
            // With -d and no format, vwrays writes the image dimensions into view2.vf instead of
            // rays.
            var vraysCommand2 = new VwraysCommand(pathvf, pathView2, ImageFilm.Width, ImageFilm.Height, "", true);
            Run(vraysCommand2);

            // Without that file, neither the picture nor the false-colour image is produced.
            if ((File.Exists(Path.Combine(ModelInfo.BriroliaDir, pathView2))))
            {
                // Tabs and line breaks are stripped so the dimensions fit on one line inside the
                // "dc ..." format text.
                var pathViewContent = Regex.Replace(File.ReadAllText(Path.Combine(ModelInfo.BriroliaDir, pathView2)), @"\t|\n|\r", ""); ;

                // -ab is passed as both -lr and -ab. -lw is 1/-ad when -aa is 0, e.g. 1/1024, and
                // -1 otherwise to leave it out. Unlike the sampling run, the header is kept.
                var rtraceCommand_df = new RtraceCommand(rcalcCommand.Output, pathWithNothingExt + ".hdr",
               ModelInfo.AggregateFilePathRelative, rpictOpt._af, rpictOpt._ad, rpictOpt._ab, rpictOpt._ab,
               rpictOpt._aa == 0 ? 1d / rpictOpt._ad : -1,
               string.Format("dc {0}", pathViewContent), "",
               rpictOpt._as, rpictOpt._aa, rpictOpt._ar,
               ModelInfo.Skytype == Helper.SkyType.Direct ? 0 : -1, ModelInfo.Skytype == Helper.SkyType.Direct ? 0 : -1, -1, -1, -1, -1, -1, -1, -1, true, false);

                Run(rtraceCommand_df);

                var falsecolorOptions = CommandsOptions[FalsecolorCommand.Name] as FalsecolorCommand;
                var adf = GetADF(rtraceCommand_df, falsecolorOptions.Multiplier);

                Run(new FalsecolorCommand(
                    rtraceCommand_df.Output,
                    pathWithNothingExt + "-fc.hdr", falsecolorOptions.Max,
                    falsecolorOptions.DisplayContourBands,
                    falsecolorOptions.DisplayContourlines,
                    "",
                    string.Format("\"{0} {1:F2}\"", falsecolorOptions.LegendHeader, adf),
                    falsecolorOptions.NumberColourBands,
                    falsecolorOptions.Multiplier,
                    falsecolorOptions.LegendWidth,
                    falsecolorOptions.LegendHeight)
                        );
            }
        }

        /// <summary>
        /// pvalue writes the picture's values to "&lt;rpict output&gt;-df.txt". Values above
        /// Entity.Tolerance are summed, multiplied by dfMultiplier and divided by how many were
        /// summed, e.g. 2 and 4 with multiplier 100 give 600/2 = 300. Unparseable lines read as 0
        /// and are skipped, an empty file gives 0, and any exception gives -1.
        /// </summary>
        private double GetADF(RtraceCommand rtrace, double dfMultiplier)
        {
            double adf = 0;
            try
            {
                var dfFilename = CommandsOptions["rpict"].Output + "-df.txt";
                var dfPath = Path.Combine(ModelInfo.BriroliaDir, dfFilename);
                new PvalueCommand(rtrace.Output, dfFilename, true, true, true, true).Run(ModelInfo.BriroliaDir, logCommandTexts, null);

                var values = File.ReadAllLines(dfPath);
                if (values != null && values.Length != 0)
                {
                    int count = 0;
                    for (int i = 0; i < values.Length; i++)
                    {
                        double value;
                        double.TryParse(values[i], out value);
                        if (value > Entity.Tolerance)
                        {
                            adf += value;
                            count++;
                        }
                    }
                    adf *= dfMultiplier;
                    if (count > 0)
                        adf /= count;
                }
                File.Delete(dfPath);
            }
            catch
            {
                return -1;
            }
            return adf;
        }

        protected override void DeleteFiles(RadianceCommand options)
        {
            File.Delete(Path.Combine(ModelInfo.TaskFolder, "stencil_view.vf"));

            if (CommandsToRun.HasElement())
            {
                // With more than 5 commands the loop stops one before the last RtraceCommand, e.g.
                // 7 commands with the last rtrace at index 5 give count 4, so outputs 0 to 3 are
                // deleted. With 5 or fewer commands, every output but the last is deleted.
                var count = CommandsToRun.Count > 5 ? CommandsToRun.FindLastIndex(rd => { return rd is RtraceCommand; }) - 1 : CommandsToRun.Count - 1;

                for (var i = 0; i < count; i++)
                {
                    File.Delete(Path.Combine(ModelInfo.BriroliaDir, CommandsToRun[i].Output));
                }

                var oconv = (OconvCommand)CommandsOptions["oconv"];
                var assetPath = ModelInfo.AssetFilePath;
                // The last occurrence of the asset extension is replaced by "amb", e.g. scene.rad
                // with extension "rad" becomes scene.amb; with no occurrence, no ambient file is
                // deleted.
                var extIndex = assetPath.LastIndexOf(ModelInfo.AssetExtentsion, StringComparison.Ordinal);
                if (extIndex >= 0)
                    File.Delete(assetPath.Remove(extIndex, ModelInfo.AssetExtentsion.Length).Insert(extIndex, "amb"));
                File.Delete(Path.Combine(ModelInfo.BriroliaDir, oconv.Output));
                File.Delete(Path.Combine(ModelInfo.BriroliaDir, oconv.Objectsfilename));
            }
        }
    }
}
