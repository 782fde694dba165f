/*
 * Holds the arguments of one rcontrib run; each constructor setting is kept in a property and
 * written into the inherited Parameters map under its option key. Every numeric option, the bin
 * option text, the octree, the input and the output are always added. Only -w, -h, -I+, -u, -f and
 * -m depend on their arguments.
 */
using BridaNex;

namespace DravoVan.Integrator.RadianceInterface
{
    internal class RcontribCommand : RadianceCommand
    {
        

        public static string Name = "rcontrib";

        public override string CommandName { get { return Name; } }

        #region reflexion

        public int _ab { get; private set; }

        public int _ad { get; private set; }

        public double _lw { get; private set; }

        public int MF { get; private set; }
        public int _y { get; private set; }
        public int _dc { get; private set; }
        public int _dt { get; private set; }
        public int _dj { get; private set; }
        public bool _m { get; private set; }
        public bool ReinHart { get; private set; }
        public bool IsIrradiance { get; private set; }
        public bool SuppressHeader { get; private set; }
        public bool SuppressWarninga { get; private set; }
        #endregion
        public string Octreename;

        /// <summary>
        /// iterations sets -ad and pathLength sets -ab. The weight limit is formatted with the
        /// invariant culture, so 0.002 is written with a point on any machine. u is written only
        /// when it is not -1, its default.
        /// </summary>
        public RcontribCommand(string input, string output, int iterations, int pathLength, int skySubDiv, double weightLimit, int y,
            int dc, int dt, int dj,
            bool solar, bool reinHart,
            string octreename,
            bool isIrradiance = true, bool suppressWarning=true, bool suppressHeader=true, int u=-1,
            bool macOS=false)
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

            //-ab bounces 
            Parameters["-ab"] = pathLength.ToString();
            _ab = pathLength;

            //-ad  Number of indirect diffuse rays
            Parameters["-ad"] = iterations.ToString();
            _ad = iterations;

            //-lw  minimum lower weight limit
            Parameters["-lw"] = weightLimit.ToString(System.Globalization.CultureInfo.InvariantCulture);
            _lw = weightLimit;

            
            Parameters["-y"] = y.ToString();
            _y = y;
            

            Parameters["-dc"] = dc.ToString();
            _dc = dc;
            Parameters["-dt"] = dt.ToString();
            _dt = dt;
            Parameters["-dj"] = dj.ToString();
            _dj = dj;
            

            // skySubDiv becomes an expression that defines MF, e.g. 4 gives "MF:4".
            Parameters["-e"] = string.Format("MF:{0}",skySubDiv);
            MF = skySubDiv;

            ReinHart = reinHart;
            // macOS selects a full path for reinhart.cal; elsewhere only the file name is given.
            if (reinHart)
                Parameters["-f"] = macOS ? "/usr/local/radiance/lib/reinhart.cal" : "reinhart.cal";

            // The key itself carries the whole option text, and its value is empty.
            Parameters["-b rbin -bn Nrbins"] = string.Empty;

            _m = solar;
            if (solar)
                Parameters["-m"] = "solar";

            // Only the quoted octree path is stored, under a "nokey#" key.
            Parameters["nokey#oct"] = Helper.WrapPathInQuotation(octreename);
            Octreename = octreename;

            // The input and output are added even when blank, unlike in the other commands here.
            Parameters["<"] = Helper.WrapPathInQuotation(input);
            Input = input;
            Parameters[">"] = Helper.WrapPathInQuotation(output);
            Output = output;
        }
    }
}
