namespace ZENVELOR.Properties
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ZENVELOR.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static global::System.Drawing.Bitmap SELLARIOLogo {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("SELLARIOLogo", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap PROCESS_RIGHT {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("PROCESS_RIGHT", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap PROCESS_WRONG {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("PROCESS_WRONG", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap PROCESS_PROCESSING {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("PROCESS_PROCESSING", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap Modify {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Modify", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap refresh {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("refresh", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap settings {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("settings", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap play {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("play", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap stop {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("stop", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap NorthSymbol {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("NorthSymbol", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap SelectObj {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("SelectObj", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap no_photo {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("no_photo", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap help {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("help", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap folder {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("folder", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap material {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("material", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap checker {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("checker", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap back_arrow {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("back_arrow", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap dialog_close {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("dialog_close", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap rsz_load_small {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("rsz_load_small", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap button_ok {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("button_ok", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap Calculation {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Calculation", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap Labels {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Labels", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap Register {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Register", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap RenderCpu {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("RenderCpu", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap RenderGpu {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("RenderGpu", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap ReportExport {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ReportExport", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap ReportPreview {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ReportPreview", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap RoomTri {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("RoomTri", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap filter {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("filter", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap floorplan {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("floorplan", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap homeGroup {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("homeGroup", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap layersSeen {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("layersSeen", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap legend {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("legend", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap licenseKey {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("licenseKey", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap logfile {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("logfile", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap materialIcon {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("materialIcon", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap trig {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("trig", resourceCulture))); }
        }

        public static global::System.Drawing.Bitmap windowFace {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("windowFace", resourceCulture))); }
        }

        public static string wallthickness {
            get { return ResourceManager.GetString("wallthickness", resourceCulture); }
        }
    }
}
