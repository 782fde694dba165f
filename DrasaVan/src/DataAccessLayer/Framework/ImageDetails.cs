/*
 * Holds the settings for one rendering or analysis image: output location and name, camera and
 * view, Radiance ambient parameters, and false-colour, glare, degree-line and shadow-test options.
 * Members marked ProtoMember are what protobuf-net stores. The rest, including Folder, the camera
 * and the view vectors, keep their initial values after a load. Name and Folder are not read back
 * as set: both getters derive their result from Imagemode, so Imagemode should be assigned before
 * ImagePath is read. SetFalsecolorFactors is the only writer of Factor and Maxlux, which FactorLux
 * and Unit then interpret.
 */
using System;
using System.Drawing;
using System.IO;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework.Cameras;
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework
{
    [ProtoContract]
    [Serializable]
    public class ImageDetails
    {
        /// <summary>
        /// Base directory that Folder builds on. The setter replaces a blank value with "Images",
        /// so the field stays non-blank.
        /// </summary>
        private string folder = "Images";
        private string name;
        /// <summary>
        /// This field is NonSerialized for binary serialization and is not a protobuf member, so
        /// neither keeps the selected camera, and callers must set it again after loading.
        /// </summary>
        [NonSerialized] private Camera selectedCamera;
        /// <summary>
        /// Public fields without ProtoMember, so protobuf-net does not store them.
        /// </summary>
        public LightVector LookAt;
        public Point3D TranslationPoint;

        public ImageDetails()
        {
        }

        /// <summary>
        /// Name goes straight into the field, while folder passes through the Folder setter, so a
        /// blank folder becomes "Images". The Name prefix and the Folder subfolder are applied
        /// later, on read, from whatever Imagemode holds then.
        /// </summary>
        public ImageDetails(string folder, string name, string extension, Helper.ImageMode imagemode, bool tonemaping,
            bool savehdr, double exp, bool rndrGlareDirSun, double shadowMulti, bool combinedShadows)
        {
            this.name = name;
            Folder = folder;
            Extension = extension;
            Imagemode = imagemode;
            Tonemapping = tonemaping;
            Savehdr = savehdr;
            Exposure = exp;
            GlareDirSun = rndrGlareDirSun;
            ShadowMultiplier = shadowMulti;
            CombinedShadows = combinedShadows;
        }

        /// <summary>
        /// ProtoMember numbers are the stored keys and must stay stable for existing data; their
        /// order in the source does not matter. Protobuf-net writes Name through the getter, so the
        /// prefixed form is what gets stored. On load the setter keeps that form, and the
        /// StartsWith check stops a second prefix.
        /// </summary>
        [ProtoMember(1)]
        public string Name
        {
            get
            {
                // Example: in FALSECOLOR mode, name "view1" reads as "sc-view1", while "scene"
                // already starts with "sc" and comes back unchanged. The getter does not change
                // the stored field.
                if (Imagemode == Helper.ImageMode.FALSECOLOR) return name == null || name.StartsWith("sc") ? name : "sc-" + name;
                // CONTOUR follows the same rule with "illum": "view1" reads as "illum-view1", and
                // a null name stays null.
                if (Imagemode == Helper.ImageMode.CONTOUR) return name == null || name.StartsWith("illum") ? name : "illum-" + name;
                return name;
            }
            set => name = value;
        }

        [ProtoMember(2)] public string Extension { get; set; } = ".png";
        /// <summary>
        /// Returns a mode-dependent subfolder of the base directory, not the value that was set.
        /// Writing the read value back makes it the new base, so each such round trip adds another
        /// level.
        /// </summary>
        public string Folder
        {
            get
            {
                string imagePath;

                // DGP and Potential_Glare are compared by equality and tested first. Their output
                // goes beside the base directory, under a GlareTest folder in its parent.
                if (Imagemode == Helper.ImageMode.DGP)
                {
                    if (DgpRenderMultiple)
                    {
                        // Start and end are formatted as day, abbreviated month name, underscore,
                        // hours and minutes, with the current culture supplying the month name.
                        // Each multi-time range therefore gets its own folder.
                        var startname = DgpStartLocalDatetime.ToString("ddMMM_HHmm");
                        var endname = DgpEndLocalDatetime.ToString("ddMMM_HHmm");
                        // FullName gives an absolute path even when the base directory is
                        // relative.
                        imagePath = System.IO.Path.Combine(Directory.GetParent(folder).FullName, "GlareTest", "DGP_" + startname + "_" + endname);
                    }
                    else
                    {
                        imagePath = System.IO.Path.Combine(Directory.GetParent(folder).FullName, "GlareTest", "DGP");
                    }
                }
                else if (Imagemode == Helper.ImageMode.Potential_Glare)
                    imagePath = System.IO.Path.Combine(Directory.GetParent(folder).FullName, "GlareTest", "Potential");
                else if (Imagemode.HasFlag(Helper.ImageMode.SHADOW) || Imagemode.HasFlag(Helper.ImageMode.SUNSHINE) ||
                         Imagemode.HasFlag(Helper.ImageMode.INSOLATION))
                    imagePath = System.IO.Path.Combine(folder, "ShadowTest");
                else if (Imagemode == Helper.ImageMode.STENCILDF)
                    imagePath = System.IO.Path.Combine(folder, "StencilDF");
                else imagePath = System.IO.Path.Combine(folder, "Image");
                // Shadow, sunshine and insolation are matched with HasFlag, so any mode value
                // containing one of those flags lands in ShadowTest under the base directory.
                // STENCILDF gets StencilDF, and every remaining mode gets Image.
                return imagePath;
            }
            // Null, empty or whitespace resets the base to "Images".
            set => folder = string.IsNullOrWhiteSpace(value) ? "Images" : value;
        }

        /// <summary>
        /// Extension includes its dot (default ".png") and is appended directly, so Name "view1"
        /// gives Folder combined with "view1.png". Both parts follow Imagemode at the moment of
        /// reading.
        /// </summary>
        public string ImagePath => System.IO.Path.Combine(Folder, Name + Extension);
        public string ImagePathNoExtension => System.IO.Path.Combine(Folder, Name);
        /// <summary>
        /// Legend unit text for false-colour and contour images; every other mode gets an empty
        /// string.
        /// </summary>
        public string Unit
        {
            get
            {
                if (Imagemode == Helper.ImageMode.FALSECOLOR) return "SC %";

                if (Imagemode == Helper.ImageMode.CONTOUR)
                {
                    // Uses the same 0–100 test as FactorLux: a factor in that range is a
                    // percentage, anything else an absolute lux value. Factor is 0 until
                    // SetFalsecolorFactors runs, so CONTOUR shows "DF %" by default.
                    if (Factor >= 0 && Factor <= 100) return "DF %";
                    return "lux";
                }

                return string.Empty;
            }
        }

        public string Shadowdate { get; set; }
        [ProtoMember(3)] public Helper.GROUPS RenderingGroup { get; set; }

        /// <summary>
        /// Only SetFalsecolorFactors writes these. Neither is a protobuf member, so a
        /// protobuf-loaded object has them at 0.
        /// </summary>
        public double Factor { get; private set; }
        public double Maxlux { get; private set; }

        [ProtoMember(4)] public int FalsecolorNoOfContours { get; set; }
        [ProtoMember(5)] public double FalsecolorMax { get; set; }

        public bool Savehdr { get; set; }

        [ProtoMember(6)] public double Exposure { get; set; } = 1;

        [ProtoMember(7)] public bool Tonemapping { get; set; } = true;

        [ProtoMember(8)] public Helper.ImageMode Imagemode { get; set; } = Helper.ImageMode.RADIANCE;

        [ProtoMember(9)] public int Iterations { get; set; } = 1;
        [ProtoMember(10)] public Helper.CameraType Cameratype { get; set; }

        public LightVector Viewpoint { get; set; }

        public Point3D Viewpoint_P3d { get; set; }
        public Point3D LookAt_P3d { get; set; }

        [ProtoMember(11)] public double FOV { get; set; } = 40;
        [ProtoMember(12)] public int Width { get; set; }
        [ProtoMember(13)] public int Height { get; set; }
        [ProtoMember(14)] public string CurrentCamName { get; set; }
        public bool RenderAllCameras { get; set; }

        public Camera SelectedCamera
        {
            get => selectedCamera;
            set => selectedCamera = value;
        }

        /// <summary>
        ///     Defines the radiance lens aperture (similar to the aperture of a camera lens, is a predefined value determined by
        ///     the user if Depth Of Field is chosen to be rendered.
        /// </summary>
        public double LensApertureRadius { get; set; } = -1;
        public double FocalLength { get; set; } = -1;

        public bool PickCameraFromModelView { get; set; } = true;
        [ProtoMember(15)] public bool OpenRadViewer { get; set; }

        public int AmbientDivision { get; set; } = 1024;
        public int AmbientBounces { get; set; } = 2;
        public double AmbientAccuracy { get; set; } = 0.25;
        public int AmbientResolution { get; set; } = 64;
        public int AmbientSS { get; set; } = 128;
        [ProtoMember(16)] public bool AddRadDegreeLines { get; set; }

        public int RadianceQuality { get; set; }
        [ProtoMember(17)] public int FalsecolourMode { get; set; }

        [ProtoMember(18)] public bool FalsecolorAutoScale { get; set; } = true;
        public bool HumanVisResponse { get; set; }
        public int FalsecolorBands { get; set; } = 8;
        [ProtoMember(19)] public int FalsecolorSkySubdiv { get; set; } = 3;
        [ProtoMember(20)] public bool FalsecolorShowLegend { get; set; } = true;


        [ProtoMember(21)] public string Tonemapper { get; set; } = "Linear";
        public TextFormats TextFormat { get; set; }

        /// <summary>
        ///     The time interval (in minutes) for each glare test.
        /// </summary>
        [ProtoMember(24)] public int GlareMinutesInterval { get; set; }
        [ProtoMember(25)] public bool GlareDirSun { get; set; }
        public bool GlareFlasecolor { get; set; }

        /// <summary>
        ///     if set, glare analysis result will be written to a CSV file in Excel style
        /// </summary>
        [ProtoMember(22)] public string GlareReportMode { get; set; } = "Excel";

        [ProtoMember(23)] public double DGPFactor { get; set; } = 7;

        [ProtoMember(26)] public bool GlareTALDETECWeights { get; set; }

        /// <summary>
        /// IsRequired makes protobuf-net write the value even when it is false or zero. Without it,
        /// a stored false would be skipped and the true initializer would return on load; the other
        /// IsRequired members with non-default initializers rely on the same behaviour.
        /// </summary>
        [ProtoMember(27, IsRequired = true)] public bool DisplayGlareHours { get; set; } = true;

        [ProtoMember(28)] public float GlareAge { get; set; } = 65.0f;

        [ProtoMember(29)] public int GlareVeilingThreshold { get; set; }

        [ProtoMember(30)] public bool IncludeDirectGlareFromSun { get; set; }
        [ProtoMember(31)] public bool IgnoreGlareOutSide30Degrees { get; set; }

        /// <summary>
        ///     Whether to or not to draw degree lines
        /// </summary>
        [ProtoMember(32, IsRequired = true)]
        public bool ShowDegreeLines { get; set; } = true;
        [ProtoMember(33, IsRequired = true)] public bool ShowThreeDegreeLine { get; set; } = true;

        /// <summary>
        ///     Whether to or not to display text time along degree lines
        /// </summary>
        [ProtoMember(34, IsRequired = true)]
        public bool ShowDegreeTexts { get; set; } = true;
        /// <summary>
        ///     Where to place degree text: "Up" above the text, "Down" below the text.
        /// </summary>
        [ProtoMember(35)] public string DegreeTextLocation { get; set; } = "Up";

        /// <summary>
        ///     Degree split interval for displaying fractated lines on degree lines
        /// </summary>
        [ProtoMember(36, IsRequired = true)]
        public int DegreeInterval { get; set; } = 30;

        /// <summary>
        ///     If available, uses glare model's recommended Radiance setting
        /// </summary>
        [ProtoMember(37, IsRequired = true)]
        public bool GlareUseRecommendedSettings { get; set; } = true;

        /// <summary>
        ///     Renders just one image ("Month" or "Day") for the offline glare viewer instead of all the ones
        /// </summary>
        [ProtoMember(38)] public string GlareImageToShow { get; set; } = "Month";

        [ProtoMember(39, IsRequired = true)] public bool ShowFiveDegreeVisorLine { get; set; } = true;

        [ProtoMember(40)] public bool ShowVeilingByMinute { get; set; }
        [ProtoMember(41)] public DateTime ShadowTestStartTime { get; set; } = new DateTime(2019, 3, 21, 12, 0, 0);
        [ProtoMember(42)] public DateTime ShadowTestEndTime { get; set; } = new DateTime(2019, 3, 21, 12, 0, 0);
        public DateTime ShadowTestTime { get; set; } = new DateTime(2019, 3, 21, 12, 0, 0);
        [ProtoMember(43)] public int ShadowTestStep { get; set; } = 60;

        [ProtoMember(44)] public int ShadowDefaultDateOption { get; set; }
        [ProtoMember(45)] public double ShadowMultiplier { get; set; } = 1;

        [ProtoMember(46)] public bool NewShadowOnly { get; set; }

        [ProtoMember(47)] public bool CombinedShadows { get; set; }

        /// <summary>
        ///     Runs the test for the entire day (each configured step per shadowtest times from 8am to 17pm)
        /// </summary>
        [ProtoMember(48)] public bool RunAllDates { get; set; }

        /// <summary>
        ///     If true uses the given system colors for proposed project otherwise creates an alpha map based on the translation
        ///     distance
        /// </summary>
        [ProtoMember(49)] public bool UseFixedColorForProposed { get; set; }

        /// <summary>
        /// Colours are kept as ARGB integers from Color.ToArgb and turn back into colours with
        /// Color.FromArgb.
        /// </summary>
        [ProtoMember(50, IsRequired = true)]
        public int ShadowProposedGroupColor { get; set; } = System.Drawing.Color.Blue.ToArgb();

        [ProtoMember(51)] public int ShadowFrames { get; set; } = 200;

        [ProtoMember(52, IsRequired = true)] public bool ShadowAddHeader { get; set; } = true;
        [ProtoMember(53, IsRequired = true)] public bool ShadowSaveToFile { get; set; } = true;

        [ProtoMember(54)] public int ShadowExistingGroupColor { get; set; } = System.Drawing.Color.Red.ToArgb();

        [ProtoMember(55)] public int ShadowSurroundingGroupColor { get; set; } = System.Drawing.Color.Gray.ToArgb();

        [ProtoMember(56)] public bool ShadowCreatePDF { get; set; }

        [ProtoMember(57, IsRequired = true)] public bool AddHeader { get; set; } = true;
        [ProtoMember(58)] public bool Interactive { get; set; }
        public bool AmbientOcclusion { get; set; }
        [ProtoMember(59)] public bool MultiSkcatteringSky { get; set; }

        [ProtoMember(60)] public Helper.SkyType Skytype { get; set; } = Helper.SkyType.MATTSKY;
        [ProtoMember(61)] public Helper.SkyType LastRenderedSky { get; set; } = Helper.SkyType.MATTSKY;
        [ProtoMember(62)] public int Bounces { get; set; } = 5;
        /// <summary>
        /// Defaults to the moment the object is constructed; a loaded value replaces it when
        /// present.
        /// </summary>
        [ProtoMember(63)] public DateTime LocalDatetime { get; set; } = DateTime.Now;
        [ProtoMember(64)] public bool RemoveVirtualGround { get; set; }

        /// <summary>
        ///     https://en.wikipedia.org/wiki/Ray_tracing_(graphics)#Primary_rays
        /// </summary>
        [ProtoMember(65)] public Helper.ShadingMode ShadingMode { get; set; }

        [ProtoMember(66)] public Helper.RaytracingMethod Method { get; set; }
        public bool ShowProgress { get; set; }
        public bool OpenImage { get; set; }
        [ProtoMember(67)] public LightVector SunDir { get; set; }
        public double Overcast_ClearSky { get; set; }

        [ProtoMember(68)] public string SkyTextureImagePath { get; set; }

        [ProtoMember(69)] public bool UseSkyTextureImage { get; set; }

        /// <summary>
        ///     Indicates whether rendering per viewpoint or use walkthrough viewpoints
        /// </summary>
        public bool IsWalkthrough { get; set; }

        [ProtoMember(70)] public bool ShowNorthSymbol { get; set; }

        /// <summary>
        ///     Start date time of the dgp test
        /// </summary>
        [ProtoMember(71)] public DateTime DgpStartLocalDatetime { get; set; } = DateTime.MinValue;

        /// <summary>
        ///     End date time of the dgp test
        /// </summary>
        [ProtoMember(72)] public DateTime DgpEndLocalDatetime { get; set; } = DateTime.MinValue;

        /// <summary>
        /// IsRequired keeps a stored step of 0 from loading as 60.
        /// </summary>
        [ProtoMember(73, IsRequired = true)] public int DgpMinuteStep { get; set; } = 60;

        /// <summary>
        /// Renders the DGP image between given start and end datetimes with the specified minute interval
        /// </summary>
        [ProtoMember(74)] public bool DgpRenderMultiple { get; set; }

        /// <summary>
        /// Returns the actual luminance value calculated using falsecolor factor
        /// </summary>
        public double FactorLux
        {
            get
            {
                // -1 is passed through unchanged. Example: Factor 25 with Maxlux 2000 gives 0.25 ×
                // 2000 = 500, while Factor 350 lies outside 0–100 and is returned as 350 lux.
                if (Factor == -1) return -1;
                if (0 <= Factor && Factor <= 100)
                    return (Factor * 0.01) * Maxlux;
                return Factor;
            }
        }
        /// <summary>
        /// Stores the false-colour factor and maximum. For CONTOUR and FALSECOLOR it also switches
        /// to HDR output without tone mapping, overwriting whatever the caller had set.
        /// </summary>
        public void SetFalsecolorFactors(double factor, double maxlux)
        {
            Factor = factor;
            Maxlux = maxlux;
            // Reads Imagemode at call time, so the mode must be set before this call for the HDR
            // switch to take effect.
            if (Imagemode == Helper.ImageMode.CONTOUR ||
                Imagemode == Helper.ImageMode.FALSECOLOR)
            {
                Tonemapping = false;
                Savehdr = true;
            }
        }
    }
}
