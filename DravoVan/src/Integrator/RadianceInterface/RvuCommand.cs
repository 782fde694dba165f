/*
 * Holds the view and pixel-sampling settings of one rvu run; StencilImage writes its text form to
 * a view file for vwrays to read.
 */
using System.Globalization;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework.Cameras;

namespace DravoVan.Integrator.RadianceInterface
{
    public class RvuCommand : RadianceCommand
    {
        public static string Name = "rvu";
        public override string CommandName { get { return Name; } }

        public override string Output { get; protected set; }

        public Camera Camera { get; private set; }

        public double _ps { get; private set; }

        public double _pt { get; private set; }

        public double _pj { get; private set; }

        public RvuCommand(Camera camera, string output, double pj, double pt,
            double ps)
        {
            // Without a camera no view entry is added. The entry has the same layout as
            // RpictCommand's, but is formatted with the invariant culture so decimals always use a
            // point, e.g. 45 gives 45.0000.
            if (camera != null)
            {
                this.Camera = camera;
                var projStr = camera.CameraType == Helper.CameraType.Perspective ? "v" : "a";
                Parameters["nokey#cam"] =
                                    string.Format(CultureInfo.InvariantCulture, "-vt{0} -vp {1} -vd {2} -vu 0 0 1 -vh {3:F4} -vv {4:F4} -vs 0 -vl 0",
                                    projStr,
                                    camera.Position.ToString(),
                                    camera.Forward.ToString(),
                                    camera.HorizontalFoV,
                                    camera.VerticalFoV);
            }

            Parameters["-ps"] = ps.ToString(CultureInfo.InvariantCulture);
            this._ps = ps;
            Parameters["-pt"] = pt.ToString(CultureInfo.InvariantCulture);
            this._pt = pt;
            Parameters["-pj"] = pj.ToString(CultureInfo.InvariantCulture);
            this._pj = pj;

            // A blank output adds no ">" entry, as when StencilImage passes "".
            this.Output = output;
            if (!string.IsNullOrWhiteSpace(output))
                Parameters[">"] = Helper.WrapPathInQuotation(output);
        }

    }
}
