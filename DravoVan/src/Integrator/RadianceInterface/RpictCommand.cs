/*
 * Holds the arguments of one rpict run. The constructor keeps each setting in a property and
 * writes it into the inherited Parameters map: the camera view as one combined entry, the
 * resolution, the ambient, pixel and direct options, and the quoted octree and output. -t, -i,
 * -av, -lw and -af are added only under conditions. StencilImage reads several of these properties
 * back to set up its own rtrace and rvu runs.
 */
using BridaNex;
using DrasaVan.DataAccessLayer.Framework.Cameras;

namespace DravoVan.Integrator.RadianceInterface
{
    public class RpictCommand : RadianceCommand
    {
        #region fields
        public static string Name = "rpict";

        public override string CommandName { get { return Name; } }

        public override string Output { get; protected set; }

        public int Width { get; private set; }
        public int Height { get; private set; }

        public Camera Camera { get; private set; }

        public string QualityParams { get; private set; }

        public string Octreename { get; private set; }

        public int ImageResizeCoeff { get; private set; }

        #region reflexion
        public int _t { get; private set; }

        public bool _i { get; private set; }

        public double _lw { get; private set; }
        public string _af { get; private set; }
        public int _ab { get; private set; }
        public int _ad { get; private set; }
        public int _as { get; private set; }
        public double _aa { get; private set; }
        public double _ar { get; private set; }
        public double _av { get; private set; }
        public double _ps { get; private set; }
        public double _pt { get; private set; }
        public double _pj { get; private set; }
        public double _dj { get; private set; }
        public double _ds { get; private set; }
        public double _dt { get; private set; }
        public double _dc { get; private set; }
        public double _dr { get; private set; }
        public double _dp { get; private set; }
        public double _st { get; private set; }
        #endregion
        #endregion

        /// <summary>
        /// Leaves Parameters without entries and every property at its default.
        /// </summary>
        public RpictCommand() { }

        public RpictCommand(Camera camera, int width, int height, string output, string octreepath,
            string af, int ad, int ab, int ass, double aa, double ar, double lw,
            double pj, double pt, double ps,
            double dj, double ds, double dt, double dc, double dr, double dp,
            double st, bool isIrrad = false, double av = 0,
            int imageResizeCoeff = 2, int reportIntervals=0)
        {
            ImageResizeCoeff = imageResizeCoeff;

            _t = reportIntervals;
            // Only a positive report interval adds -t.
            if (_t>0)
                Parameters["-t"] = _t.ToString();

            _i = isIrrad;
            if (isIrrad)
                Parameters["-i"] = string.Empty;

            // Without a camera no view entry is added. A perspective camera gives -vtv and any
            // other type -vta. The up vector is fixed at 0 0 1, and both fields of view are
            // written with four decimals, e.g. 60 as 60.0000.
            if (camera != null)
            {
                Camera = camera;
                var projStr = camera.CameraType == Helper.CameraType.Perspective ? "v" : "a";
                Parameters["nokey#cam"] = string.Format(
                    "-vt{0} -vp {1} -vd {2} -vu 0 0 1 -vh {3:F4} -vv {4:F4} -vs 0 -vl 0",
                    projStr, camera.Position.ToString(), camera.Forward.ToString(), camera.HorizontalFoV,
                    camera.VerticalFoV);
            }

            // -av is written only above 1E-4, so 0 leaves the tool default. The single value is
            // repeated three times with two decimals, e.g. 0.5 gives 0.50 0.50 0.50.
            if (av > 1E-4)
            {
                _av = av;
                Parameters["-av"] = string.Format("{0:F2} {0:F2} {0:F2}", av);
            }

            Parameters["-x"] = width.ToString();
            Width = width;
            Parameters["-y"] = height.ToString();
            Height = height;

            // The -as value arrives as ass because "as" is a C# keyword.
            Parameters["-ab"] = ab.ToString();
            _ab = ab;
            Parameters["-ad"] = ad.ToString();
            _ad = ad;
            Parameters["-as"] = ass.ToString();
            _as = ass;
            Parameters["-aa"] = aa.ToString();
            _aa = aa;
            // -lw is set only when -aa is 0; otherwise _lw keeps its default of 0.
            if (aa == 0)
            {
                _lw = lw;
                Parameters["-lw"] = lw.ToString();
            }

            Parameters["-ar"] = ar.ToString();
            _ar = ar;
            Parameters["-ps"] = ps.ToString();
            _ps = ps;
            Parameters["-pt"] = pt.ToString();
            _pt = pt;
            Parameters["-pj"] = pj.ToString();
            _pj = pj;
            Parameters["-dj"] = dj.ToString();
            _dj = dj;
            Parameters["-ds"] = ds.ToString();
            _ds = ds;
            Parameters["-dt"] = dt.ToString();
            _dt = dt;
            Parameters["-dc"] = dc.ToString();
            _dc = dc;
            Parameters["-dr"] = dr.ToString();
            _dr = dr;
            Parameters["-dp"] = dp.ToString();
            _dp = dp;
            Parameters["-st"] = st.ToString();
            _st = st;

            // A blank ambient file name adds no -af entry and leaves _af null.
            if (!string.IsNullOrWhiteSpace(af))
            {
                Parameters["-af"] = Helper.WrapPathInQuotation(af);
                _af = af;
            }

            // The octree and output paths are always added, quoted.
            Parameters["nokey#oct"] = Helper.WrapPathInQuotation(octreepath);
            Octreename = octreepath;
            Parameters[">"] = Helper.WrapPathInQuotation(output);
            Output = output;
        }

    }
}
