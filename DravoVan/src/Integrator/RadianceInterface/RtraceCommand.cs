/*
 * Holds the arguments of one rtrace run; the constructor keeps every setting in a property and
 * fills the inherited Parameters map. The switched-on flags, -lr, -ab, -ad, -as, -aa, -ar and the
 * octree are always written. The other numeric options are written only when above their sentinel
 * defaults. The format, output fields, ambient file, input and output are written only when not
 * blank. StencilImage builds two of these: one to sample hit positions and one to write a picture.
 */
using BridaNex;

namespace DravoVan.Integrator.RadianceInterface
{
    public class RtraceCommand : RadianceCommand
    {
        #region fields
        public static string Name = "rtrace";

        public override string CommandName { get { return Name; } }

        public override string Input { get; protected set; }

        public override string Output { get; protected set; }

        public string OutputFields { get; private set; }

        public string Format { get; private set; }

        public string Octreename { get; private set; }

        public bool SuppressWarnings { get; private set; }

        public bool SuppressHeader { get; private set; }

        #region reflexion

        public int _x { get; private set; }

        public int _y { get; private set; }

        public bool _I { get; private set; }

        public bool _i { get; private set; }

        public int _as { get; private set; }

        public double _aa { get; private set; }

        public double _ar { get; private set; }

        public int _ab { get; private set; }

        public int _ad { get; private set; }

        public string _af { get; private set; }

        public double _dj { get; private set; }

        public double _ds { get; private set; }

        public double _dt { get; private set; }

        public double _dc { get; private set; }

        public double _dr { get; private set; }

        public double _dp { get; private set; }

        public double _st { get; private set; }

        public double _lw { get; private set; }

        public int _lr { get; private set; }
        #endregion
        #endregion

        /// <summary>
        /// Several defaults are -1, meaning "leave out", so a caller omits an option by passing -1.
        /// ass, aa and ar have real defaults (60, 0, 0) and are always written, and u is written
        /// only when it is not -1.
        /// </summary>
        public RtraceCommand(string input, string output, string octreename, string af, int ad, int lr, int ab, double lw,
            string format="", string outputFields="",
            int ass=60, double aa = 0,
            double ar = 0, double dj = -1, double ds = -1, double dt = -1, double dc = -1, double dr = -1,
            double dp = -1, double st = -1, int width = -1, int height = -1,
            bool suppressWarnings = true, bool suppressHeader = true, bool isIrradiance = true,
            bool i = false,
            int u = -1)
        {
            SuppressWarnings = suppressWarnings;
            if (suppressWarnings)
                Parameters["-w"] = string.Empty;

            SuppressHeader = suppressHeader;
            if (suppressHeader)
                Parameters["-h"] = string.Empty;
            
            // i adds -i and isIrradiance adds -I; they are separate switches, kept in _i and _I.
            this._i = i;
            if (i)
                Parameters["-i"] = string.Empty;

            this._I = isIrradiance;
            if (isIrradiance)
                Parameters["-I"] = string.Empty;


            //Maximum number of reflections for ray type
            Parameters["-lr"] = lr.ToString();
            this._lr = lr;

            //path length
            Parameters["-ab"] = ab.ToString();
            this._ab = ab;

            //-ad  Number of indirect diffuse rays
            Parameters["-ad"] = ad.ToString();
            this._ad = ad;
            
            Parameters["-as"] = ass.ToString();
            this._as = ass;

            Parameters["-aa"] = aa.ToString();
            this._aa = aa;
            
            Parameters["-ar"] = ar.ToString();
            this._ar = ar;

            // Width and height are written only when positive, so the default -1 or a 0 adds
            // nothing.
            this._x = width;
            if (this._x > 0)
                Parameters["-x"] = this._x.ToString();
            this._y = height;
            if (this._y > 0)
                Parameters["-y"] = this._y.ToString();

            // The test is against -1, so 0 is written and any value at or below -1 is left out;
            // StencilImage passes -1 when -aa is not 0.
            this._lw = lw;
            if (lw > -1)
                Parameters["-lw"] = lw.ToString();

            // The same rule holds for each of -dj to -st. StencilImage passes 0 for -dj and -ds
            // with a Direct sky, which writes them, and -1 otherwise, which leaves them out.
            this._dj = dj;
            if (dj > -1)
                Parameters["-dj"] = dj.ToString();
            this._ds = ds;
            if (ds > -1)
                Parameters["-ds"] = ds.ToString();
            this._dt = dt;
            if (dt > -1)
                Parameters["-dt"] = dt.ToString();
            this._dc = dc;
            if (dc > -1)
                Parameters["-dc"] = dc.ToString();
            this._dr = dr;
            if (dr > -1)
                Parameters["-dr"] = dr.ToString();
            this._dp = dp;
            if (dp > -1)
                Parameters["-dp"] = dp.ToString();
            this._st = st;
            if (st > -1)
                Parameters["-st"] = st.ToString();

            if (u != -1)
                Parameters["nospace#-u"] = u.ToString();

            // The format and output fields go under "nospace#" keys, e.g. "d" with "pv" for
            // positions and values as doubles, or "dc" followed by the image dimensions.
            this.Format = format;
            if (!string.IsNullOrWhiteSpace(format))
                Parameters["nospace#-f"] = format;

            this.OutputFields = outputFields;
            if (!string.IsNullOrWhiteSpace(outputFields))
                Parameters["nospace#-o"] = outputFields;

            // _af is stored even when blank, but only a non-blank name adds -af.
            if (!string.IsNullOrWhiteSpace(af))
                Parameters["-af"] = Helper.WrapPathInQuotation(af);
            this._af = af;

            Parameters["nokey#oct"] = Helper.WrapPathInQuotation(octreename);
            this.Octreename = octreename;

            // The input and output are optional; a blank path adds no entry.
            this.Input = input;
            if (!string.IsNullOrWhiteSpace(input))
                Parameters["<"] = Helper.WrapPathInQuotation(input);

            this.Output = output;
            if (!string.IsNullOrWhiteSpace(output))
                Parameters[">"] = Helper.WrapPathInQuotation(output);
        }

    }
}
