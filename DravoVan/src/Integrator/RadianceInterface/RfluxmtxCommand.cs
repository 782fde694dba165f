/*
 * Holds the arguments of one rfluxmtx run; the constructor keeps each setting in a property and
 * writes it into the inherited Parameters map under its option key. -w, -h, -I+ and -u depend on
 * their arguments. The reflection limit, bounces, diffuse rays, weight limit, input, sender, sky
 * file, octree and output are always added.
 */
using BridaNex;

namespace DravoVan.Integrator.RadianceInterface
{
    public class RfluxmtxCommand : RadianceCommand
    {
        public static string Name = "rfluxmtx";
        public override string CommandName { get { return Name; } }

        public override string Input { get; protected set; }

        public override string Output { get; protected set; }

        #region fields

        public bool SuppressHeader { get; private set; }

        public bool SuppressWarninga { get; private set; }

        public string Skyfilename { get; private set; }
        public string Sender { get; private set; }
        public bool IsIrradiance { get; private set; }

        public int MaxPathLength { get; private set; }
        public int PathLength { get; private set; }
        public int Iterations { get; private set; }
        public double WeightLimit { get; private set; }
        public string Octreename { get; private set; }
        #endregion

        /// <summary>
        /// maxPathLength goes to -lr, pathLength to -ab and iterations to -ad. u is written only
        /// when it is not -1, its default. sender defaults to an empty string, which is still
        /// stored under the "-" key.
        /// </summary>
        public RfluxmtxCommand(string input, string output, int iterations, int maxPathLength, int pathLength, double lw,
            string skyfilename, string octreename,
            string sender = "",
            bool isIrradiance = true, bool suppressWarning = true, bool suppressHeader = true,
            int u = -1)
        {
            SuppressWarninga = suppressWarning;
            if (suppressWarning)
                Parameters["-w"] = string.Empty;

            SuppressHeader = suppressHeader;
            if (suppressHeader)
                Parameters["-h"] = string.Empty;

            IsIrradiance = isIrradiance;
            if (isIrradiance)
                Parameters["-I+"] = string.Empty;

            if (u != -1)
                Parameters["nospace#-u"] = u.ToString();

            //Maximum number of reflections for ray type
            Parameters["-lr"] = maxPathLength.ToString();
            MaxPathLength = maxPathLength;

            //path length
            Parameters["-ab"] = pathLength.ToString();
            PathLength = pathLength;

            //-ad  Number of indirect diffuse rays
            Parameters["-ad"] = iterations.ToString();
            Iterations = iterations;

            //-lw  minimum lower weight limit
            Parameters["-lw"] = lw.ToString();
            WeightLimit = lw;

            // The input, sky file, octree and output paths are quoted; the sender is stored as
            // given. The sky file sits under a "nokey#" key and the octree under -i.
            Parameters["<"] = Helper.WrapPathInQuotation(input);
            Input = input;
            Parameters["-"] = sender;
            Sender = sender;
            Parameters["nokey#sky"] = Helper.WrapPathInQuotation(skyfilename);
            Skyfilename = skyfilename;
            Parameters["-i"] = Helper.WrapPathInQuotation(octreename);
            Octreename = octreename;
            Parameters[">"] = Helper.WrapPathInQuotation(output);
            Output = output;
        }

    }
}
