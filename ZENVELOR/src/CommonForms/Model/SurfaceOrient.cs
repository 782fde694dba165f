// Missing from the shipped files: the entries of RegisterFacadeModel.SurfaceOrientType, written from
// the facade settings they stand for (FacadeSection.IgnoreFaces, a list of FaceType).
using static BridaNex.Helper;

namespace ZENVELOR.CommonForms.Model
{
    /// <summary>
    /// One face orientation of the facade register form; ticked orientations are left out of the
    /// facade meshes (FacadeSection.IgnoreFaces).
    /// </summary>
    public class SurfaceOrient
    {
        public FaceType Orientation { get; set; }

        public string Name => Orientation.ToString();

        public bool IsIgnored { get; set; }
    }
}
