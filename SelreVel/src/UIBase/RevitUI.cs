/*
 * Adapts the shared base UI for a Revit-hosted product. Initialize creates a task manager, makes
 * sure a "Rooms" mesh folder exists, builds a fixed table of calculation descriptors per
 * regulation, and creates two static event handlers on the first call only. Parameter list and map
 * updates are cached in the business-layer objects, and for some kinds they are also raised
 * through RevitContextHandler, so that EntityBll applies them later in a private callback.
 * Palettes open as standalone WPF windows keyed by the guid string. LoadRenderModel either builds
 * and checks a Radiance octree or loads an acceleration structure, and the remaining overrides
 * return fixed capability flags.
 */
using BridaNex;
using static BridaNex.Helper;
using SelreVel.Controls;
using SelreVel.Events;
using ZENVELOR.Client;
using ZENVELOR.UIBase;
using ZENVELORHelper;
using DrasaVan;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.Converter;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using DravoVan.Integrator.RadianceInterface;
using AccelerateDataStructure = DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;
using Button = System.Windows.Forms.Button;
using Color = System.Drawing.Color;
using Window = System.Windows.Window;

namespace SelreVel.UIBase
{
    internal class RevitUI : ZENVELOR.UIBase.ZENVELORBase
    {
        /// <summary>
        /// Static, so every RevitUI instance and RunCalculationRevitVM share the same handler; it
        /// is null until the first Initialize call on any instance.
        /// </summary>
        public static EventHandlerObject RevitContextHandler;
        /// <summary>
        /// Created together with RevitContextHandler and used for calls whose payload is a
        /// ServiceDetails; only RevitContextHandler is null-checked, so the two are always created
        /// as a pair.
        /// </summary>
        public static EventHandlerServiceDetails RevitContextHandlerSD;
        /// <summary>
        /// Null until InitilizeCalculationInfos runs from Initialize; once built it is never
        /// rebuilt for this instance.
        /// </summary>
        private Dictionary<Regulations, RegulationInfo> calculationInfosByRegulation;

        public override Product Product
        {
            get { return Product.SELLARIO_Daylight_for_Revit; }
        }

        /// <summary>
        /// Returns null if read before Initialize, because the table is filled only there.
        /// </summary>
        public override Dictionary<Regulations, RegulationInfo> CalculationInfosByRegulation => calculationInfosByRegulation;

        public override void Initialize(object applicationObject)
        {
            // The base class is initialized first, and the mesh folder path is read from EntityBll
            // afterwards.
            base.Initialize(applicationObject);
            TaskManagerBll = new TaskManager();
            // Directory.CreateDirectory does nothing when the folder already exists, so calling
            // Initialize again does not fail at this step.
            Directory.CreateDirectory(Path.Combine(EntityBll.DocumentMeshFolder, "Rooms"));
            InitilizeCalculationInfos();
            // The check keeps existing handlers when Initialize runs again or on another instance,
            // so callers holding the static references keep the same objects.
            if (RevitContextHandler == null)
            {
                RevitContextHandler = new EventHandlerObject();
                RevitContextHandlerSD = new EventHandlerServiceDetails();
            }
        }

        /// <summary>
        /// Fills a lookup from regulation to the calculations offered under it; each
        /// CalculationInfo repeats its type and regulation, followed by four boolean flags that are
        /// passed through unchanged.
        /// </summary>
        private void InitilizeCalculationInfos()
        {
            // Returns early on a repeat call so the existing table, and any changes made to it,
            // are kept.
            if (calculationInfosByRegulation != null)
                return;
            calculationInfosByRegulation = new Dictionary<Regulations, RegulationInfo>();
            calculationInfosByRegulation[Regulations.BREEAM_UK_Opt_1_1_D] = new RegulationInfo(Regulations.BREEAM_UK_Opt_1_1_D)
            {
                Calculations = new List<CalculationInfo>
                {
                    new CalculationInfo(CalculationType.BF, Regulations.BREEAM_UK_Opt_1_1_D, true, true, true, false),
                    new CalculationInfo(CalculationType.DNSH, Regulations.BREEAM_UK_Opt_1_1_D, true, true, true, false),
                    new CalculationInfo(CalculationType.BollDel, Regulations.BREEAM_UK_Opt_1_1_D, true, true, true, false),
                    new CalculationInfo(CalculationType.Daylight, Regulations.BREEAM_UK_Opt_1_1_D, true, true, true, false)
                }
            };
            calculationInfosByRegulation[Regulations.BREEAM_UK_Hea_74_Opt_2_2_C] = new RegulationInfo(Regulations.BREEAM_UK_Hea_74_Opt_2_2_C)
            {
                Calculations = new List<CalculationInfo>
                {
                    new CalculationInfo(CalculationType.POLL_UK, Regulations.BREEAM_UK_Hea_74_Opt_2_2_C, true, true, true, false),
                    new CalculationInfo(CalculationType.HE74_Daylight_Factor, Regulations.BREEAM_UK_Hea_74_Opt_2_2_C, true, true, true, false),
                    new CalculationInfo(CalculationType.HE74_Mean_Sky_View, Regulations.BREEAM_UK_Hea_74_Opt_2_2_C, true, true, true, false),
                }
            };

            // POLL_UK_NoScat here differs from the other entries only in its second flag, which is
            // false; the same pattern appears in the Hea_01 entry below.
            calculationInfosByRegulation[Regulations.BREEAM_UK_Pol_01_Opt_1_3_D] = new RegulationInfo(Regulations.BREEAM_UK_Pol_01_Opt_1_3_D)
            {
                Calculations = new List<CalculationInfo>
                {
                    new CalculationInfo(CalculationType.POLL_UK, Regulations.BREEAM_UK_Pol_01_Opt_1_3_D, true, true, true, false),
                    new CalculationInfo(CalculationType.HE74_Daylight_Factor, Regulations.BREEAM_UK_Pol_01_Opt_1_3_D, true, true, true, false),
                    new CalculationInfo(CalculationType.HE74_Mean_Sky_View, Regulations.BREEAM_UK_Pol_01_Opt_1_3_D, true, true, true, false),
                    new CalculationInfo(CalculationType.HE74_Daylight_Illuminance, Regulations.BREEAM_UK_Pol_01_Opt_1_3_D, true, true, true, false),
                    new CalculationInfo(CalculationType.POLL_UK_NoScat, Regulations.BREEAM_UK_Pol_01_Opt_1_3_D, true, false, true, false)
                }
            };

            calculationInfosByRegulation[Regulations.BREEAM_UK_Hea_01_Opt_1] = new RegulationInfo(Regulations.BREEAM_UK_Hea_01_Opt_1)
            {
                Calculations = new List<CalculationInfo>
                {
                    new CalculationInfo(CalculationType.Avg_Daylight_Factor, Regulations.BREEAM_UK_Hea_01_Opt_1, true, true, true, false),
                    new CalculationInfo(CalculationType.HE74_Daylight_Factor, Regulations.BREEAM_UK_Hea_01_Opt_1, true, true, true, false),
                    new CalculationInfo(CalculationType.HE74_Mean_Sky_View, Regulations.BREEAM_UK_Hea_01_Opt_1, true, true, true, false),
                    new CalculationInfo(CalculationType.HE74_Daylight_Illuminance, Regulations.BREEAM_UK_Hea_01_Opt_1, true, true, true, false),
                    new CalculationInfo(CalculationType.HE74_Uniformity, Regulations.BREEAM_UK_Hea_01_Opt_1, true, true, true, false),
                    new CalculationInfo(CalculationType.POLL_UK_NoScat, Regulations.BREEAM_UK_Hea_01_Opt_1, true, false, true, false)
                }
            };

            calculationInfosByRegulation[Regulations.BREEAM_UK_2] = new RegulationInfo(Regulations.BREEAM_UK_2)
            {
                Calculations = new List<CalculationInfo>
                {
                    new CalculationInfo(CalculationType.HE74_Daylight_Factor, Regulations.BREEAM_UK_2, true, true, true, false),
                    new CalculationInfo(CalculationType.HE74_Uniformity, Regulations.BREEAM_UK_2, true, true, true, false)
                }
            };

            calculationInfosByRegulation[Regulations.BREEAM_UK_3] = new RegulationInfo(Regulations.BREEAM_UK_3)
            {
                Calculations = new List<CalculationInfo>
                {
                    new CalculationInfo(CalculationType.HE74_Daylight_Factor, Regulations.BREEAM_UK_3, true, true, true, false),
                    new CalculationInfo(CalculationType.Irradiation_270, Regulations.BREEAM_UK_3, true, true, true, false)
                }
            };

            // Entries under All carry the regulation they belong to rather than All itself (for
            // example BF is tagged BREEAM_UK_Opt_1_1_D), and their third flag is false while most
            // single-regulation entries have it true.
            calculationInfosByRegulation[Regulations.All] = new RegulationInfo(Regulations.All)
            {
                Calculations = new List<CalculationInfo>
                {
                    new CalculationInfo(CalculationType.BF, Regulations.BREEAM_UK_Opt_1_1_D, true, true, false, false),
                    new CalculationInfo(CalculationType.DNSH, Regulations.BREEAM_UK_Opt_1_1_D, true, true, false, false),
                    new CalculationInfo(CalculationType.HE74_Mean_Sky_View, Regulations.BREEAM_UK_Hea_74_Opt_2_2_C, true, true, false, false),
                    new CalculationInfo(CalculationType.Daylight, Regulations.BREEAM_UK_Opt_1_1_D, true, true, false, false),
                    new CalculationInfo(CalculationType.POLL_UK, Regulations.BREEAM_UK_Hea_01_Opt_1, true, true, false, false),
                    new CalculationInfo(CalculationType.PE_OUTDOOR, Regulations.UNCALIBRATED, true, false, false, false)
                }
            };

            // This is the only entry whose first two flags are false.
            calculationInfosByRegulation[Regulations.BREEAM_UK_Eco_02_Opt_1_Facades] = new RegulationInfo(Regulations.BREEAM_UK_Eco_02_Opt_1_Facades)
            {
                Calculations = new List<CalculationInfo>
                {
                    new CalculationInfo(CalculationType.F_Irradiation, Regulations.BREEAM_UK_Eco_02_Opt_1_Facades, false, false, true, false),
                }
            };

            // Like All, the UNCALIBRATED entry mixes calculations tagged with other regulations,
            // and the flags vary per calculation.
            calculationInfosByRegulation[Regulations.UNCALIBRATED] = new RegulationInfo(Regulations.UNCALIBRATED)
            {
                Calculations = new List<CalculationInfo>
                {
                    new CalculationInfo(CalculationType.POLL_UK, Regulations.BREEAM_UK_Hea_01_Opt_1, true, true, true, false),
                    new CalculationInfo(CalculationType.Sunlight, Regulations.BREEAM_UK_Opt_1_1_D, true, true, true, false),
                    new CalculationInfo(CalculationType.Overshadowing, Regulations.BREEAM_UK_Opt_1_1_D, true, false, false, false),
                    new CalculationInfo(CalculationType.PE_INDOOR, Regulations.BREEAM_UK_Pol_01_Opt_1_3_D, true, false, true, false),
                }
            };
        }

        /// <summary>
        /// Reads each list from EntityBll into the matching business-layer property. RoomType is
        /// read with GetParameterMap, which is a keyed map rather than a list. Window names are
        /// reloaded only when loadWindowNames is true; otherwise WinIdsSortRef keeps its previous
        /// value.
        /// </summary>
        public override void LoadParametersList(bool loadWindowNames)
        {
            EntityBll.BuildingIdsSortRef = EntityBll.GetParameterList(ParameterMapName.BuildingName);
            EntityBll.FloorIdsSortRef = EntityBll.GetParameterList(ParameterMapName.LevelName);
            RoomBll.RoomIdsSortRef = EntityBll.GetParameterList(ParameterMapName.RoomName);
            RoomBll.RoomAttributes = EntityBll.GetParameterList(ParameterMapName.RoomDescription);
            AmenityBll.AmenityIdsSortRef = EntityBll.GetParameterList(ParameterMapName.AmenityName);
            AmenityBll.AmenityAttributes = EntityBll.GetParameterList(ParameterMapName.AmenityDescription);
            RoomBll.RoomTypeIdsSortRef = EntityBll.GetParameterMap(ParameterMapName.RoomType);
            WindowBll.WindowAttributes = EntityBll.GetParameterList(ParameterMapName.WindowDescription);
            if (loadWindowNames)
            {
                WindowBll.WinIdsSortRef = EntityBll.GetParameterList(ParameterMapName.WindowName);
            }
        }

        /// <summary>
        /// Caches the new names locally, then raises RevitContextHandler so the private
        /// UpdateParameterList overload passes them to EntityBll. For example, ROOMS sets
        /// RoomBll.RoomIdsSortRef and then raises Tuple(ROOMS, names). The explicitly listed kinds
        /// and any other kind return before anything is cached or raised.
        /// </summary>
        public override void UpdateParameterList(ParameterMapName parameterMapName, List<string> updatedNames)
        {
            switch (parameterMapName)
            {
                case ParameterMapName.BuildingName:
                    EntityBll.BuildingIdsSortRef = updatedNames;
                    break;

                case ParameterMapName.FLOORS:
                    EntityBll.FloorIdsSortRef = updatedNames;
                    break;

                case ParameterMapName.ROOMS:
                    RoomBll.RoomIdsSortRef = updatedNames;
                    break;

                case ParameterMapName.ROOM_ATTRIBUTES:
                    RoomBll.RoomAttributes = updatedNames;
                    break;

                case ParameterMapName.WINDOW:
                    WindowBll.WinIdsSortRef = updatedNames;
                    break;

                case ParameterMapName.WINDOW_ATTRIBUTES:
                    WindowBll.WindowAttributes = updatedNames;
                    break;

                case ParameterMapName.AMENITIES_ATTRIBUTES:
                    AmenityBll.AmenityAttributes = updatedNames;
                    break;

                case ParameterMapName.AMENITIES:
                    AmenityBll.AmenityIdsSortRef = updatedNames;
                    break;

                case ParameterMapName.ROOM_TYPES:
                case ParameterMapName.PASSVALUES:
                case ParameterMapName.SURFACE_OFFSET:
                case ParameterMapName.SURFACE_NAMES:
                case ParameterMapName.SURFACE_WINDOW:
                    return;

                default:
                    return;
            }
            // The kind and the names travel together as one tuple because the handler carries a
            // single object payload; the callback below casts it back.
            var parameters = Tuple.Create(parameterMapName, updatedNames);
            RevitContextHandler.Raise(parameters, UpdateParameterList, true);
        }

        /// <summary>
        /// Handler callback: a payload of any other type is ignored silently, so the argument must
        /// be exactly Tuple&lt;ParameterMapName, List&lt;string&gt;&gt; as built above.
        /// </summary>
        private void UpdateParameterList(object parameter)
        {
            var parameters = parameter as Tuple<ParameterMapName, List<string>>;
            if (parameters == null)
            {
                return;
            }
            EntityBll.UpdateParameterList(parameters.Item1, parameters.Item2);
        }

        /// <summary>
        /// Handles three groups of kinds. RoomPropertyType and PropType replace the project pass
        /// values and persist them at once without raising the handler. Attribute kinds are
        /// ignored. RoomType, SURFACE_OFFSET and GlassTransmittance are raised to EntityBll through
        /// the handler. Any other kind leaves the switch and does nothing.
        /// </summary>
        public override void UpdateParameterMap(ParameterMapName parameterMapName, Dictionary<string, double> updatedParametersMap)
        {
            switch (parameterMapName)
            {
                case ParameterMapName.RoomPropertyType:
                case ParameterMapName.PropType:
                    {
                        // Clearing first makes the stored pass values match the new map exactly,
                        // so keys missing from updatedParametersMap do not linger from an earlier
                        // call.
                        ProjectDetails.Instance.ROLPassValues.Clear();
                        foreach (var kvp in updatedParametersMap)
                        {
                            ProjectDetails.Instance.ROLPassValues[kvp.Key] = kvp.Value;
                        }
                        ProjectDetails.Update();
                        return;
                    }
                case ParameterMapName.ROOM_ATTRIBUTES:
                case ParameterMapName.WINDOW_ATTRIBUTES:
                    return;

                case ParameterMapName.RoomType:
                case ParameterMapName.SURFACE_OFFSET:
                case ParameterMapName.GlassTransmittance:
                    // Of the three raised kinds, only RoomType is also cached locally, in
                    // RoomBll.RoomTypeIdsSortRef.
                    if (parameterMapName == ParameterMapName.RoomType)
                    {
                        RoomBll.RoomTypeIdsSortRef = updatedParametersMap;
                    }
                    var parameters = Tuple.Create(parameterMapName, updatedParametersMap);
                    RevitContextHandler.Raise(parameters, UpdateParameterMap, true);
                    return;
            }
        }

        /// <summary>
        /// Counterpart of the list callback: anything other than Tuple&lt;ParameterMapName,
        /// Dictionary&lt;string, double&gt;&gt; is ignored.
        /// </summary>
        private void UpdateParameterMap(object parameter)
        {
            var parameters = parameter as Tuple<ParameterMapName, Dictionary<string, double>>;
            if (parameters == null)
            {
                return;
            }
            EntityBll.UpdateParameterMap(parameters.Item1, parameters.Item2);
        }

        /// <summary>
        /// Any exception from either constructor is discarded. If the second one throws,
        /// UserSettingsForm holds the new control while ProjectSettingsForm keeps whatever value it
        /// had before.
        /// </summary>
        public override void InitSettingsFormInstance()
        {
            try
            {
                UserSettingsForm = new RevitSettingsCtrl(this);
                ProjectSettingsForm = new RevitProjectSettingsCtrl(this);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows the control in a new WPF window rather than a docked palette. control0 must be a
        /// WPF UserControl; otherwise the cast throws and the catch shows a message box. A window
        /// already registered under this guid stops the method early, so repeated calls do not open
        /// duplicates.
        /// </summary>
        public override void AddPaletteSet(object control0, bool visibility, string title,
            Guid guid, Delegate paletteHiddenMethod)
        {
            try
            {
                var control = (System.Windows.Controls.UserControl)control0; string guidStr = guid.ToString();
                if (UIHelper.IsWPFWindowOpen(guidStr, true))
                {
                    return;
                }
                Window wpf = new Window();
                control.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                control.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                wpf.Content = control;
                // Size comes from the control's minimums, with 20 added to the height; for example
                // MinHeight 400 gives a window height of 420. A zero minimum leaves the WPF
                // default for that dimension.
                if (control.MinWidth > 0)
                {
                    wpf.Width = control.MinWidth;
                }

                if (control.MinHeight > 0)
                {
                    wpf.Height = control.MinHeight + 20;
                }

                wpf.Title = title;

                wpf.Show();
                // The window is registered under the guid string after it is shown, which lets the
                // duplicate check above and RemovePaletteSet find it.
                UIHelper.AddWPFWindow(wpf, guidStr);
            }
            catch (Exception exception)
            {
                System.Windows.MessageBox.Show("Error occurred when creating dialog for " + title + " " + exception.Message);
            }
        }

        /// <summary>
        /// Looks the window up by the same guid string used in AddPaletteSet; an unknown guid does
        /// nothing.
        /// </summary>
        public override void RemovePaletteSet(Guid guid)
        {
            var wpfWindow = UIHelper.GetWPFWindow(guid.ToString());
            if (wpfWindow == null)
                return;
            wpfWindow.Close();
        }

        public override bool FacadeVertexCalculation => true;

        public override int GetButtonColor(System.Windows.Forms.Button button)
        {
            // Returns the colour as a packed 32-bit ARGB integer, so alpha is part of the value.
            return button.BackColor.ToArgb();
        }

        protected override void SetButtonColor(System.Windows.Forms.Button button, Color buttonColor)
        {
            // Wraps the colour with an empty legend, because the tuple overload ignores the string
            // anyway.
            SetButtonColor(button, Tuple.Create(buttonColor, string.Empty));
        }

        protected override void SetButtonColor(System.Windows.Forms.Button button, Tuple<Color, string> colorTuple)
        {
            // A null button or Color.Empty leaves the current background unchanged.
            if (button == null || colorTuple.Item1 == Color.Empty)
                return;
            button.BackColor = colorTuple.Item1;
        }

        /// <summary>
        /// Copies the System.Drawing colour into a WPF brush channel by channel, keeping alpha; the
        /// legend returned is always empty.
        /// </summary>
        protected override Tuple<object, string> SetBrushColor(Color buttonColor)
        {
            string legend = string.Empty;
            return new Tuple<object, string>(new SolidColorBrush(System.Windows.Media.Color.FromArgb(buttonColor.A, buttonColor.R, buttonColor.G, buttonColor.B)), legend);
        }

        public override bool IsModelShiftRequired()
        {
            return true;
        }

        public override bool RenderBackFace()
        {
            return true;
        }

        public override bool[] GetCameraSettingsVisibility()
        {
            // Two entries, both true, so every camera setting controlled by this array stays
            // visible.
            return new bool[] { true, true };
        }
        /// <summary>
        /// Builds a new list on each read, holding every RenderFunc value except Render,
        /// FacadeVertex and MaterialJob, in the order Enum.GetValues returns them.
        /// </summary>
        public override List<RenderFunc> SupportedRenderFunctions
        {
            get
            {
                var v1 = Enum.GetValues(typeof(RenderFunc));
                var supportedRenderFunctions = new List<RenderFunc>();
                foreach (RenderFunc func in v1)
                {
                    switch (func)
                    {
                        case RenderFunc.Render:
                        case RenderFunc.FacadeVertex:
                        case RenderFunc.MaterialJob:
                            continue;
                        default:
                            supportedRenderFunctions.Add(func);
                            break;
                    }
                }
                return supportedRenderFunctions;
            }
        }


        public override bool UseLocalDateTime => true;

        /// <summary>
        /// Radiance loads a scene from an octree file, building it first when it is missing; every
        /// other raytracing method loads the scene through AccelerateBll.
        /// </summary>
        public override AccelerateDataStructure.AccelarateIntersect LoadRenderModel(RaytracingMethod method, ModelDetails md)
        {
            AccelerateDataStructure.AccelarateIntersect accelarateIntersect = null;
            //Load the scene
            var converterClient = new ConverterClient(false);
            if (method == RaytracingMethod.Radiance)
            {
                // AggregateType is set before the file check, so it is Octree whether the octree
                // already exists or is built here.
                md.AggregateType = AggregateMethod.Octree;
                //Run only if the Octree does not exists 
                if (!System.IO.File.Exists(md.AggregateFilePath))
                {
                    // The sky file is picked by sky type, so a given Skytype value maps to
                    // SkyRender_<Skytype>.rad in the sky folder. The window material entry becomes
                    // an empty string when its file is absent, which keeps the input array at two
                    // items.
                    var oconv = new OconvCommand(md.AssetFilePathRelative,
                        Path.Combine(md.SkyFolderRelative, $"SkyRender_{md.Skytype}.rad"),
                        new string[]
                        {
                            File.Exists(md.MaterialWindowRadFilepath) ? md.MaterialWindowRadFilepathRelative : string.Empty,
                            md.MaterialRadFilepathRelative
                        },
                        md.AggregateFilePathRelative, false, "");
                    oconv.Run(md.BriroliaDir, false, null);
                }
                // The octree is validated whether it already existed or was just built, and an
                // invalid one stops loading with an exception naming the group.
                if (!Converter.IsValidRadianceOctree(md.AggregateFilePath))
                {
                    throw new Exception($"Please convert {md.GroupName} model to Radiance format. The octree file dependencies are not valid.");
                }
                // For Radiance the returned object is a new, empty Grid rather than a loaded
                // scene.
                accelarateIntersect = new AccelerateDataStructure.Grid();
            }
            else
            {
                // A missing material section is filled from the shared library before the scene is
                // loaded; a section that is already set is left as it is.
                if (md.MaterialsSection is null)
                    md.MaterialsSection = MaterialLibrary.Instance.MaterialSection;
                accelarateIntersect = new AccelerateBll().LoadScene(md, true);
            }
            return accelarateIntersect;
        }

    }
}
