/*
 * Builds command lines for the Radiance programs ra_bmp, oconv, pcomb, pcond and pfilt, and runs
 * them through Helper. Each subclass constructor turns its arguments into entries in the shared
 * Parameters dictionary, with file paths quoted and output sent through a ">" entry. The base
 * ToString joins those entries into one line, reading each key to decide whether to print it. Run
 * passes that line, or the lines of a list of commands, to Helper.RunCommands. So build a command
 * first, set IsInlineCommand if needed, and only then call ToString or Run.
 */
using BridaNex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;


namespace DravoVan.Integrator.RadianceInterface
{
    /// <summary>
    /// Produces "ra_bmp [-e tonemapper] input &gt; output", with the input and output paths quoted
    /// by Helper.WrapPathInQuotation.
    /// </summary>
    public class RabmpCommand : RadianceCommand
    {
        public RabmpCommand(string input, string output, string tonemapper = "human")
        {
            Input = input;
            Output = output;

            Tonemapper = tonemapper;

            // "-e" is added only when the tonemapper starts with a lowercase l, a or h. The
            // default "human" gives "-e human", while "Human" or null gives no "-e". Tonemapper
            // keeps the given value either way.
            if (!string.IsNullOrWhiteSpace(tonemapper))
                if (tonemapper.StartsWith("l") || tonemapper.StartsWith("a") || tonemapper.StartsWith("h"))
                    Parameters["-e"] = tonemapper;

            // Unlike the other commands, the input is added even when it is blank.
            Parameters["nokey#input"] = Helper.WrapPathInQuotation(input);

            Parameters[">"] = Helper.WrapPathInQuotation(output);
        }

        public static string Name = "ra_bmp";

        public override string CommandName { get { return Name; } }

        public string Tonemapper { get; private set; }
        public override string Input { get; protected set; }
        public override string Output { get; protected set; }
    }

    public class OconvCommand : RadianceCommand
    {
        /// <summary>
        /// Entries are added in the order -f, -i, materials, sky, objects and then "&gt; output".
        /// Blank paths are skipped, so an empty output leaves oconv writing to standard output.
        /// </summary>
        public OconvCommand(string objectsfilename, string skyfilename, string[] materialFilenames, string output, bool isFrozeon = false, string inputOct = "")
        {
             IsFrozeon = isFrozeon;
            if (isFrozeon)
                Parameters["-f"] = "";

            Input = inputOct;
            if (!string.IsNullOrWhiteSpace(inputOct))
                Parameters["-i"] = Helper.WrapPathInQuotation(inputOct);

            // The key suffix uses the array index, which keeps keys distinct even when blank
            // entries are skipped. For example, ["m.rad", "", "n.rad"] yields material0 and
            // material2. Materialfilename stays null when HasElement is false.
            if (materialFilenames.HasElement())
            {
                Materialfilename = materialFilenames;
                for (int i = 0; i < materialFilenames.Length; i++)
                    if (!string.IsNullOrWhiteSpace(materialFilenames[i]))
                        Parameters["nokey#material" + i] = Helper.WrapPathInQuotation(materialFilenames[i]);
            }
            Skyfilename = skyfilename;
            if (!string.IsNullOrWhiteSpace(skyfilename))
                Parameters["nokey#sky"] = Helper.WrapPathInQuotation(skyfilename);

            Objectsfilename = objectsfilename;
            if (!string.IsNullOrWhiteSpace(objectsfilename))
                Parameters["nokey#object"] = Helper.WrapPathInQuotation(objectsfilename);

            Output = output;
            if (!string.IsNullOrWhiteSpace(output))
                Parameters[">"] = Helper.WrapPathInQuotation(output);
        }

        public static string Name = "oconv";
        public override string CommandName { get { return Name; } }
        public string Skyfilename { get; private set; }
        public string[] Materialfilename { get; private set; }
        public string Objectsfilename { get; private set; }
        public bool IsFrozeon { get; private set; }
        public override string Input { get; protected set; }
        public override string Output { get; protected set; }
    }

    public class PcombCommand : RadianceCommand
    {
        public PcombCommand(List<string> inputImagesname, string output, bool reduceHeaderSize = true)
        {
            InputImagesname = inputImagesname;

            if (inputImagesname.HasElement())
            {
                // For ["a.hdr", "b.hdr"] this builds ` -o "a.hdr" -o "b.hdr"`, with a leading
                // space. The quotes are added literally rather than through WrapPathInQuotation.
                // Input stays null when there are no images.
                string paras = "";
                foreach (var input in inputImagesname)
                {
                    paras = string.Format("{0} -o \"{1}\"", paras, input);
                }
                Input = paras;
                Parameters["nokey#inputs"] = paras;
            }

            ReduceHeaderSize = reduceHeaderSize;
            // "-h" is added after the inputs, so it prints after them.
            if (reduceHeaderSize)
                Parameters["-h"] = "";

            Output = output;
            if (!string.IsNullOrWhiteSpace(output))
                Parameters[">"] = Helper.WrapPathInQuotation(output);

        }
        public static string Name = "pcomb";
        public override string CommandName { get { return Name; } }
        public override string Output { get; protected set; }
        public override string Input { get; protected set; }
        public bool ReduceHeaderSize { get; private set; }
        public List<string> InputImagesname { get; private set; }

    }

    public class PcondCommand : RadianceCommand
    {
        public PcondCommand(string input, string output, bool humanVisResponse = true, double exposure = 1)
        {

            // Linear is always false, and no linear flag is ever added.
            Linear = false;
            Exposure = exposure;
            // Any non-negative exposure gives "-e", so the default of 1 prints "-e 1". A negative
            // value leaves the flag out while Exposure still records it.
            if (exposure >= 0)
                Parameters["-e"] = exposure.ToString();
            HumanVisualResponse = humanVisResponse;
            if (humanVisResponse)
                Parameters["-h"] = "";

            Input = input;
            if (!string.IsNullOrWhiteSpace(input))
                Parameters["nokey#input"] = Helper.WrapPathInQuotation(input);

            Output = output;
            if (!string.IsNullOrWhiteSpace(output))
                Parameters[">"] = Helper.WrapPathInQuotation(output);
        }
        public static string Name = "pcond";
        public override string CommandName { get { return Name; } }
        public override string Input { get; protected set; }
        public override string Output { get; protected set; }
        public double Exposure { get; private set; }

        public bool Linear { get; private set; }

        public bool HumanVisualResponse { get; private set; }


    }

    public class PfiltCommand : RadianceCommand
    {
        public PfiltCommand(string input, string output, int xRes, int yRes, bool divideOutput, int maxResolution = -1, double gaussianRadius = 0.6)
        {
            GaussianRadius = gaussianRadius;
            // Invariant culture keeps the decimal point, so the default prints "-r 0.6".
            Parameters["-r"] = gaussianRadius.ToString(System.Globalization.CultureInfo.InvariantCulture);

            DivideOutput = divideOutput;
            // OutputWidth and OutputHeight keep the raw xRes and yRes, not the capped values
            // computed below.
            OutputWidth = xRes;
            OutputHeight = yRes;
            double tmxRes = xRes;
            double tmyRes = yRes;
            // The cap keeps the larger side within maxResolution. For 3000x2000 and a cap of 1000
            // the factor is 3000/1000 = 3, giving "-x /3 -y /3" when divideOutput is set and
            // 1000x667 otherwise. When the larger side is within the cap the factor is 1.
            if (maxResolution > 0)
            {
                double max = Math.Max(tmxRes, tmyRes);
                double factor = max > maxResolution ? max / maxResolution : 1;
                if (divideOutput)
                    tmxRes = tmyRes = factor;
                else
                {
                    tmxRes = Math.Round(tmxRes / factor);
                    tmyRes = Math.Round(tmyRes / factor);
                }
            }
            // With divideOutput the numbers are divisors, so 2 and 2 give "-x /2 -y /2". Without
            // it they are pixel sizes, so 800 and 600 give "-x 800 -y 600". A fractional cap
            // factor such as 2.5 prints as "/2.5".
            Parameters["-x"] = divideOutput ? "/" + tmxRes : tmxRes.ToString();
            Parameters["-y"] = divideOutput ? "/" + tmyRes : tmyRes.ToString();

            Input = input;
            if (!string.IsNullOrWhiteSpace(input))
                Parameters["nokey#input"] = Helper.WrapPathInQuotation(input);

            Output = output;
            if (!string.IsNullOrWhiteSpace(output))
                Parameters[">"] = Helper.WrapPathInQuotation(output);
        }
        public static string Name = "pfilt";
        public override string CommandName { get { return Name; } }
        public override string Input { get; protected set; }
        public override string Output { get; protected set; }
        public double GaussianRadius { get; private set; }
        public int OutputWidth { get; private set; }
        public int OutputHeight { get; private set; }
        public bool DivideOutput { get; private set; }
    }

    /// <summary>
    /// Subclasses fill Parameters in their constructors and expose Input and Output. ToString and
    /// Run are the same for all of them.
    /// </summary>
    public abstract class RadianceCommand
    {
        protected RadianceCommand() { }
        /// <summary>
        /// When set, ToString prefixes "!", giving the form Radiance scene files use to read a
        /// command's output inline.
        /// </summary>
        public bool IsInlineCommand = false;
        public abstract string CommandName { get; }
        /// <summary>
        /// The key decides what prints before each value. A plain key such as "-e" prints itself
        /// and a space, "nospace#x" prints "x" directly before the value, and any other
        /// "prefix#name" key such as "nokey#input" prints only the value. Values print in the
        /// dictionary's enumeration order.
        /// </summary>
        protected Dictionary<string, string> Parameters = new Dictionary<string, string>();
        public virtual string Output { get; protected set; }
        public virtual string Input { get; protected set; }
        public bool DeleteOutput { get; set; } = true;
        /// <summary>
        /// This checks the Radiance bin folder under Program Files with ".exe" on Windows, and the
        /// Radiance bin folder the other Radiance commands run from without an extension on macOS.
        /// </summary>
        public static bool CommandFileExists(string name)
        {
            string cmandFile = name + ".exe";
            string folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Radiance", "bin");
            // Any platform id other than MacOSX takes the Program Files path with ".exe".
            if (Helper.PlatFormID == PlatformID.MacOSX)
            {
                cmandFile = name;
                folder = Helper.RadianceBinFolder;
            }
            return System.IO.File.Exists(Path.Combine(folder, cmandFile));
        }

        /// <summary>
        /// This version checks the path for this command's name on the current platform.
        /// </summary>
        public bool CommandFileExists()
        {
            return CommandFileExists(CommandName);
        }
        public override string ToString()
        {
            string space = " ";

            var strBldr = new StringBuilder();

            if (IsInlineCommand)
                strBldr.Append("!");

            strBldr.Append(CommandName);

            // Each entry starts with a space. For "-e" mapped to "human" this appends " -e human",
            // a "nokey#input" entry appends " " plus the quoted path, and ">" appends " > " plus
            // the quoted output. A flag with an empty value, like "-f", leaves two spaces before
            // the next entry.
            foreach (var item in Parameters)
            {
                strBldr.Append(space);
                var keyList = item.Key.Split('#');
                if (keyList.Length == 1)
                    strBldr.Append(keyList[0] + space);
                else if (keyList[0] == "nospace")
                    strBldr.Append(keyList[1]);

                strBldr.Append(item.Value);
            }

            return strBldr.ToString();
        }

        public virtual void Run(string workingdir, bool logCommandsText = false, Action<string> notifier = null)
        {
            // The line is built at call time, so changes to IsInlineCommand take effect up to this
            // point.
            Helper.RunCommands(ToString(), workingdir, logCommandsText, true, notifier, true);
        }

        public static void Run(List<RadianceCommand> commands, string workingdir, bool logCommandsText = false, Action<string> notifier = null)
        {
            List<string> commandsStr = new List<string>();
            // The command strings keep the list's order and are handed over in a single
            // RunCommands call.
            commands.ForEach(cmnd => commandsStr.Add(cmnd.ToString()));
            Helper.RunCommands(commandsStr, workingdir, logCommandsText, true, notifier);
        }
    }

}
