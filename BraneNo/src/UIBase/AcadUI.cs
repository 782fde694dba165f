/*
 * Adapts the shared ZENVELORBase user interface layer to AutoCAD. Initialize sets up a
 * per-regulation table of calculations, but only when the document has a model name, and
 * LoadRenderModel prepares either a Radiance octree or a scene loaded through AccelerateBll.
 * Windows Forms or WPF controls are hosted in AutoCAD palette sets, which are kept for the session
 * in a static dictionary keyed by Guid. Colour handling maps System.Drawing colours to the AutoCAD
 * Color Index (ACI): a nearest-match search over a lazily built static table of ACI colours 1 to
 * 255 supplies the index, and GetColorName turns it into a label. Colour buttons store their ARGB
 * value in ImageKey so GetButtonColor can read it back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Windows.Media;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Windows;
using BridaNex;
using static BridaNex.Helper;
using ZENVELOR.UIBase;
using ZENVELOR.Client;
using DrasaVan.BusinessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;
using System.Linq;
using DravoVan.Integrator.RadianceInterface;
using System.Collections.Concurrent;
using System.Drawing;
using BraneNo.Model;
using System.Windows.Forms.Integration;
using DrasaVan.BusinessLayer.Settings;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using DravoVan.Integrator;
using DrasaVan.Converter;
using Autodesk.AutoCAD.DatabaseServices;
using acadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using DrasaVan.BusinessLayer.Calculation;

namespace BraneNo.UIBase
{
    class AcadUI : ZENVELORBase
    {
        #region Members & Inits
        // Needs to add here only to make it permanent in the session
        public static Dictionary<Guid, PaletteSet> paletteSets;

        /// <summary>
        /// Null until InitilizeCalculationInfos runs, and that happens only from Initialize when a
        /// model name is set, so CalculationInfosByRegulation returns null before then.
        /// </summary>
        private Dictionary<Regulations, RegulationInfo> calculationInfosByRegulation;
        #endregion

        #region Inherited Properties

        public override Product Product => Product.ProductAutoCAD;

        public override Dictionary<Regulations, RegulationInfo> CalculationInfosByRegulation => calculationInfosByRegulation;

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Passes null to the base initializer whatever applicationObject holds. The task manager
        /// is created before the model-name check, so TaskManagerBll exists even for an unnamed
        /// document, while the Rooms folder and the calculation table are set up only when
        /// ModelName is not blank.
        /// </summary>
        public override void Initialize(object applicationObject)
        {
            base.Initialize(null);

            TaskManagerBll = new TaskManager();

            if (string.IsNullOrWhiteSpace(this.EntityBll.ModelName))
            {
                return;
            }

            //Create a dedicated folder for the Rooms
            var roomFolder = Path.Combine(this.EntityBll.DocumentMeshFolder, "Rooms");
            // CreateDirectory does nothing when the Rooms folder already exists, so calling
            // Initialize again does not fail here.
            Directory.CreateDirectory(roomFolder);

            //Initialize Calculation Infos
            InitilizeCalculationInfos();

        }

        /// <summary>
        /// Builds the regulation-to-calculations table once; the null guard makes every later call
        /// keep the first table. Each CalculationInfo carries its own regulation, and in the All
        /// and AllShadow entries that regulation differs from the key, e.g. the All entry's VCP
        /// item names DIN5035_5.
        /// </summary>
        private void InitilizeCalculationInfos()
        {
            if (calculationInfosByRegulation != null)
            {
                return;
            }

            this.calculationInfosByRegulation = new Dictionary<Regulations, RegulationInfo>();
            // Entries are assigned through the indexer, so a repeated key would replace the
            // earlier list rather than throw.
            calculationInfosByRegulation[Regulations.Generic] = new RegulationInfo(Regulations.Generic)
            {
                Calculations = new List<CalculationInfo>()
                {
                    new CalculationInfo(CalculationType.ILLUMINANCE,Regulations.Generic),
                    new CalculationInfo(CalculationType.UGR,Regulations.Generic)
                }
            };
            calculationInfosByRegulation[Regulations.DIN5035_5] = new RegulationInfo(Regulations.DIN5035_5)
            {
                Calculations = new List<CalculationInfo>()
                {
                   new CalculationInfo(CalculationType.VCP,Regulations.DIN5035_5),
                   new CalculationInfo(CalculationType.UlVcpUo,Regulations.DIN5035_5),
                   new CalculationInfo(CalculationType.RNoRGB,Regulations.DIN5035_5),
                   new CalculationInfo(CalculationType.IlluminanceGV,Regulations.DIN5035_5),
                }
            };
            calculationInfosByRegulation[Regulations.ASR_A3] = new RegulationInfo(Regulations.ASR_A3)
            {
                Calculations = new List<CalculationInfo>()
                {
                   new CalculationInfo(CalculationType.IlluminanceMIN,Regulations.ASR_A3),
                   new CalculationInfo(CalculationType.UgrTool,Regulations.ASR_A3),
                   new CalculationInfo(CalculationType.UGRAdvanced,Regulations.ASR_A3),
                }
            };
            // Repeats the three ASR_A3 calculations and adds vertical illuminance and window view;
            // the WindowView item is the only one in this entry built with the extra true, false
            // arguments.
            calculationInfosByRegulation[Regulations.SIA_380_4_Advance] = new RegulationInfo(Regulations.SIA_380_4_Advance)
            {
                Calculations = new List<CalculationInfo>()
                {
                   new CalculationInfo(CalculationType.IlluminanceMIN,Regulations.SIA_380_4_Advance),
                   new CalculationInfo(CalculationType.UgrTool,Regulations.SIA_380_4_Advance),
                   new CalculationInfo(CalculationType.UGRAdvanced,Regulations.SIA_380_4_Advance),
                   new CalculationInfo(CalculationType.VerticalIlluminance,Regulations.SIA_380_4_Advance),
                   new CalculationInfo(CalculationType.WindowView,Regulations.SIA_380_4_Advance, true, false),
                }
            };
            // Lists six calculations and, like the SIA_380_4_Advance entry, ends with a WindowView
            // item built with true, false.
            calculationInfosByRegulation[Regulations.NEN_EN12464_1] = new RegulationInfo(Regulations.NEN_EN12464_1)
            {
                Calculations = new List<CalculationInfo>()
                {
                   new CalculationInfo(CalculationType.VerticalIlluminanceMIN,Regulations.NEN_EN12464_1),
                   new CalculationInfo(CalculationType.UgrTool,Regulations.NEN_EN12464_1),
                   new CalculationInfo(CalculationType.UGRAdvanced,Regulations.NEN_EN12464_1),
                   new CalculationInfo(CalculationType.VerticalIlluminance,Regulations.NEN_EN12464_1),
                   new CalculationInfo(CalculationType.BGF,Regulations.NEN_EN12464_1),
                   new CalculationInfo(CalculationType.WindowView,Regulations.NEN_EN12464_1, true, false),
                }
            };
            calculationInfosByRegulation[Regulations.DIN5035_7] = new RegulationInfo(Regulations.DIN5035_7)
            {
                Calculations = new List<CalculationInfo>()
                {
                   new CalculationInfo(CalculationType.UgrTool,Regulations.DIN5035_7),
                   new CalculationInfo(CalculationType.BGF,Regulations.DIN5035_7),
                }
            };
            calculationInfosByRegulation[Regulations.DIN5035_8] = new RegulationInfo(Regulations.DIN5035_8)
            {
                Calculations = new List<CalculationInfo>()
                {
                   new CalculationInfo(CalculationType.UgrTool,Regulations.DIN5035_8),
                   new CalculationInfo(CalculationType.MaintenancePlanGrid,Regulations.DIN5035_8),
                }
            };

            // Handle "All" combination calculations. Actually, this is a method to mark duplicate entries
            // Because these calculations will still remain in report but will not executed
            calculationInfosByRegulation[Regulations.All] = new RegulationInfo(Regulations.All)
            {
                Calculations = new List<CalculationInfo>()
                {
                    new CalculationInfo(CalculationType.VCP,Regulations.DIN5035_5, true, true, false),
                    new CalculationInfo(CalculationType.UlVcpUo,Regulations.DIN5035_5, true, true, false),
                    new CalculationInfo(CalculationType.UGRAdvanced,Regulations.ASR_A3, true, true, false),
                    new CalculationInfo(CalculationType.IlluminanceGV,Regulations.DIN5035_5, true, true, false),
                    new CalculationInfo(CalculationType.IlluminanceMIN,Regulations.NEN_EN12464_1, true, true, false),
                    new CalculationInfo(CalculationType.AmenityShading,Regulations.AllShadow, true, false, false)
                }
            };

            // The Climatologie key holds a single Climate calculation built with false, false.
            calculationInfosByRegulation[Regulations.Climatologie] = new RegulationInfo(Regulations.AllShadow)
            {
                Calculations = new List<CalculationInfo>()
                {
                   new CalculationInfo(CalculationType.Climate,Regulations.Climatologie, false, false),
                }
            };

            // Handle "AllShadow" combination calculations. Actually, this is a method to mark duplicate entries
            // Because these calculations will still remain in report but will not executed
            calculationInfosByRegulation[Regulations.AllShadow] = new RegulationInfo(Regulations.AllShadow)
            {
                Calculations = new List<CalculationInfo>()
                {
                    new CalculationInfo(CalculationType.IlluminanceMIN,Regulations.NEN_EN12464_1),
                    new CalculationInfo(CalculationType.IlluminanceHa,Regulations.DIN5035_5),
                    new CalculationInfo(CalculationType.Uv_indoor_2,Regulations.DIN5035_5, true, false, false),
                    new CalculationInfo(CalculationType.Uv_outdoor,Regulations.Generic, true, false, false),
                    new CalculationInfo(CalculationType.WindowGlare,Regulations.SIA_380_4_Advance, true, false),
                }
            };

        }

        /// <summary>
        /// Fills the sort-reference and attribute lists of the entity, window, room and amenity
        /// layers from the parameter maps named by ParameterMapName; room types alone come from
        /// GetParameterMap instead of GetParameterList.
        /// </summary>
        public override void LoadParametersList(bool loadWindowNames)
        {
            EntityBll.BuildingIdsSortRef = EntityBll.GetParameterList(ParameterMapName.BuildingName);
            EntityBll.FloorIdsSortRef = EntityBll.GetParameterList(ParameterMapName.FloorName);
            WindowBll.WinIdsSortRef = EntityBll.GetParameterList(ParameterMapName.WindowName);
            WindowBll.WindowAttributes = EntityBll.GetParameterList(ParameterMapName.WindowDescription);
            RoomBll.RoomIdsSortRef = EntityBll.GetParameterList(ParameterMapName.RoomName);
            RoomBll.RoomAttributes = EntityBll.GetParameterList(ParameterMapName.RoomDescription);
            AmenityBll.AmenityIdsSortRef = EntityBll.GetParameterList(ParameterMapName.AmenityName);
            RoomBll.RoomTypeIdsSortRef = EntityBll.GetParameterMap(ParameterMapName.RoomType);
        }

        /// <summary>
        /// Swaps in the AutoCAD-specific settings controls, each receiving this instance as its UI
        /// base.
        /// </summary>
        public override void InitSettingsFormInstance()
        {
            UserSettingsForm = new Controls.AcadSettingsCtrl(this);
            ProjectSettingsForm = new Controls.AcadProjectSettingsCtrl(this);
        }

        #endregion

        /// <summary>
        /// Builds a fresh list on every get from all RenderFunc values in declaration order,
        /// leaving out Luminance_fisheye and Luminance_line, so a caller that changes the returned
        /// list does not affect later reads.
        /// </summary>
        public override List<RenderFunc> SupportedRenderFunctions { get
            {
                var allValues = (RenderFunc[])Enum.GetValues(typeof(RenderFunc));
                List<RenderFunc> funcList = new List<RenderFunc>();
                foreach (var item in allValues)
                {
                    if (item == RenderFunc.Luminance_fisheye || item == RenderFunc.Luminance_line)
                    {
                        continue; // Unsupported features
                    }
                    funcList.Add(item);
                }

                return funcList;
            } }

        /// <summary>
        /// For Radiance, switches md to radAggregate, builds the aggregate octree with oconv only
        /// when its file is missing, checks the octree, and returns a newly constructed Grid. Any
        /// other method loads the scene through AccelerateBll instead.
        /// </summary>
        public override AccelarateIntersect LoadRenderModel(RaytracingMethod method, ModelDetails md)
        {
            AccelarateIntersect renderModel = null;
            ConverterClient renderClient = new ConverterClient(false);
            if (method == RaytracingMethod.Radiance)
            {
                md.AggregateType = AggregateMethod.radAggregate; // Enabling aggregation
                // An existing aggregate file is reused as it is; deleting it makes the oconv step
                // run again on the next load.
                if (!File.Exists(md.AggregateFilePath))
                {
                    // The oconv inputs are relative paths run from BriroliaDir: the asset, the sky
                    // file for md.Skytype (for Skytype X it is SkyRender_X.rad) and the materials,
                    // with an empty string in the window material slot when that file does not
                    // exist.
                    new OconvCommand(
                        md.AssetFilePathRelative,
                        Path.Combine(md.SkyFolderRelative, $@"SkyRender_{md.Skytype}.rad"),
                        new string[]{
                        File.Exists(md.MaterialWindowRadFilepath) ? md.MaterialWindowRadFilepathRelative : string.Empty,
                        md.MaterialRadFilepathRelative
                        },
                        md.AggregateFilePathRelative,
                        false,
                        ""
                        ).Run(md.BriroliaDir);
                }

                // Validity is checked after the optional oconv run, so a failed or skipped build
                // surfaces here as an exception that names md.GroupName.
                if (!Converter.IsValidRadianceOctree(md.AggregateFilePath))
                {
                    throw new System.Exception($"Please convert {md.GroupName} model to Radiance format. The octree file dependencies are not valid.");
                }
                renderModel = new Grid();
            }
            else // SELLARIO
            {
                AccelerateBll acclrate = new AccelerateBll();
                // Falls back to the shared MaterialLibrary section only when md has none, so
                // materials already on md take precedence; this writes into md itself.
                if (md.MaterialsSection == null)
                {
                    md.MaterialsSection = MaterialLibrary.Instance.MaterialSection;
                }

                renderModel = acclrate.LoadScene(md, true);
            }

            return renderModel;
        }

        public override bool RenderBackFace()
        {
            return true;
        }

        public override bool[] GetCameraSettingsVisibility()
        {
            return new bool[] { true, true };
        }

        public override bool IsModelShiftRequired()
        {
            return true;
        }

        #region Color Button Preview

        /// <summary>
        /// Reads back the ARGB value that SetButtonColor stores in ImageKey. When ImageKey is
        /// missing or not an integer, TryParse leaves result at 0, which equals
        /// Color.Empty.ToArgb().
        /// </summary>
        public override int GetButtonColor(Button button)
        {
            int result;
            int.TryParse(button.ImageKey, out result);
            return result;
        }

        /// <summary>
        /// Converts the colour to its nearest ACI index and a display name, then defers to the
        /// tuple overload. For example, a colour with no ACI entry within the distance limit gets
        /// index 0 and an "R,G,B" name.
        /// </summary>
        protected override void SetButtonColor(Button button, System.Drawing.Color buttonColor)
        {
            if (button == null || buttonColor == System.Drawing.Color.Empty)
            {
                return;
            }

            var acadColorIndex = GetACIfromRGB(buttonColor.R, buttonColor.G, buttonColor.B);
            var colorName = GetColorName(acadColorIndex, buttonColor);

            SetButtonColor(button, Tuple.Create(buttonColor, colorName));
        }

        /// <summary>
        /// Draws a 16x16 swatch as the button image and stores the ARGB value in ImageKey for
        /// GetButtonColor. Nothing changes when the button is null, the colour is Empty or the
        /// image cannot be created.
        /// </summary>
        protected override void SetButtonColor(Button button, Tuple<System.Drawing.Color, string> colorTuple)
        {
            var buttonColor = colorTuple.Item1;
            if (button == null || buttonColor == System.Drawing.Color.Empty)
            {
                return;
            }
            var img = ImageHelper.CreateImage(buttonColor, 16, 16);

            if (img == null)
            {
                return;
            }

            // Only buttons wider than 50 pixels show the colour name as text; narrower ones keep
            // their existing text.
            if (button.Width > 50)
            {
                button.Text = colorTuple.Item2;
            }

            button.ImageKey = buttonColor.ToArgb().ToString();
            button.Image = img;
            button.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;

            // Applies whatever the button width: names longer than seven characters are
            // right-aligned, e.g. "255,128,0" (9 characters) is right-aligned while "Magenta" (7)
            // keeps the current alignment.
            if (colorTuple.Item2.Length > 7)
            {
                button.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            }
        }

        /// <summary>
        /// Returns a WPF SolidColorBrush with the same ARGB plus the colour name. An Empty colour
        /// still yields a brush, built from its zero components and therefore fully transparent,
        /// together with an empty name.
        /// </summary>
        protected override Tuple<object, string> SetBrushColor(System.Drawing.Color buttonColor)
        {
            var colorName = "";
            if (buttonColor != System.Drawing.Color.Empty)
            {
                var acadColorIndex = GetACIfromRGB(buttonColor.R, buttonColor.G, buttonColor.B);
                colorName = GetColorName(acadColorIndex, buttonColor);
            }

            return new Tuple<object, string>(new SolidColorBrush(System.Windows.Media.Color.FromArgb(buttonColor.A, buttonColor.R, buttonColor.G, buttonColor.B)), colorName);
        }

        #endregion

        public override bool UseLocalDateTime => true;
        public override bool FacadeVertexCalculation => false; 

        /// <summary>
        /// Creates the palette set for a Guid only on the first call with that Guid and caches it
        /// for the session. Later calls reuse it, re-adding the control only when RemovePaletteSet
        /// has emptied the set, and otherwise just apply the visibility.
        /// </summary>
        public override void AddPaletteSet(System.Windows.Forms.UserControl control, bool visibility, string title, Guid guid, Delegate paletteHiddenMethod)
        {
            // The dictionary is static, so every AcadUI instance sees the same palette sets.
            if (paletteSets == null)
            {
                paletteSets = new Dictionary<Guid, PaletteSet>();
            }

            if (!paletteSets.ContainsKey(guid))
            {
                var paletteSet = new PaletteSet(title, "", guid)
                {
                    Style = PaletteSetStyles.ShowPropertiesMenu | PaletteSetStyles.ShowCloseButton | PaletteSetStyles.NameEditable,
                    Size = new System.Drawing.Size(300, 480)
                };

                control.AutoScroll = true;
                paletteSet.Add(title, control);

                if (paletteHiddenMethod != null)
                {
                    // The handler is attached once, at creation, and passes the palette set as the
                    // single argument; DynamicInvoke throws if the delegate cannot take that one
                    // argument.
                    paletteSet.StateChanged += (sender, e) =>
                    {
                        if (e.NewState == StateEventIndex.Hide) // When returned to visible, the existing parameters will be lost and therefore the control should be manipulated from the buttons
                        {
                            paletteHiddenMethod.DynamicInvoke(sender);
                        }
                    };
                }

                paletteSets[guid] = paletteSet;
            }

            // Always true after the block above. For a set that already existed, the control
            // passed here is ignored unless the set is empty, so the control from the first call
            // stays in place.
            if (paletteSets.ContainsKey(guid))
            {
                var ps = paletteSets[guid];
                if (ps.Count == 0)
                {
                    ps.Add(title, control);
                }

                ps.Visible = visibility;
            }
        }

        /// <summary>
        /// Wraps a WPF element in an ElementHost that fills a new Windows Forms UserControl, then
        /// passes that to the other overload; wpfControl must be a System.Windows.UIElement or the
        /// cast throws.
        /// </summary>
        public override void AddPaletteSet(object wpfControl, bool visibility, string title, Guid guid, Delegate paletteHiddenMethod)
        {
            var host = new ElementHost();
            host.Dock = System.Windows.Forms.DockStyle.Fill;
            host.Child = (System.Windows.UIElement)wpfControl;

            var wfCtrl = new System.Windows.Forms.UserControl();
            wfCtrl.Controls.Add(host);

            AddPaletteSet(wfCtrl, visibility, title, guid, paletteHiddenMethod);
        }

        /// <summary>
        /// Removes the first palette (index 0) and hides the set but keeps it in the dictionary
        /// under its Guid. A later AddPaletteSet with the same Guid then finds Count 0 and adds its
        /// control again; unknown Guids are ignored.
        /// </summary>
        public override void RemovePaletteSet(Guid guid)
        {
            if (paletteSets!= null && paletteSets.ContainsKey(guid))
            {
                var ps = paletteSets[guid];
                if (ps.Count > 0)
                {
                    ps.Remove(0);                
                }

                ps.Visible = false;
            }
        }

        /// <summary>
        /// Opens the AutoCAD colour dialog and returns the chosen colour, or Color.Empty on cancel.
        /// A start value equal to Color.Empty.ToArgb() leaves the dialog without a preset colour.
        /// </summary>
        public override System.Drawing.Color GetColorByDialog(int startColorArgb)
        {
            var autoCadColorIndex = (short)-1;
            var dialog = new Autodesk.AutoCAD.Windows.ColorDialog();
            if (startColorArgb != System.Drawing.Color.Empty.ToArgb())
            {
                var color = System.Drawing.Color.FromArgb(startColorArgb);
                autoCadColorIndex = GetACIfromRGB(color.R, color.G, color.B);
                // GetACIfromRGB returns 0 when no ACI colour is close enough, so such colours are
                // preset as true colours rather than as an index.
                if (autoCadColorIndex > 0 && autoCadColorIndex <= 255)
                {
                    dialog.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, autoCadColorIndex);
                }
                else
                {
                    dialog.Color = Autodesk.AutoCAD.Colors.Color.FromColor(color);
                }
            }

           
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return dialog.Color.ColorValue;
            }
            else
            {
                return System.Drawing.Color.Empty;
            }
        }

        /// <summary>
        /// Follows the same dialog flow as GetColorByDialog but also returns a display name for the
        /// result.
        /// </summary>
        protected override Tuple<System.Drawing.Color, string> GetColorTupleByDialog(int startColorArgb)
        {
            short acadColorIndex = -1;
            var dialog = new Autodesk.AutoCAD.Windows.ColorDialog();

            var buttonColor = System.Drawing.Color.Empty;

            if (startColorArgb != System.Drawing.Color.Empty.ToArgb())
            {
                var color = System.Drawing.Color.FromArgb(startColorArgb);
                acadColorIndex = GetACIfromRGB(color.R, color.G, color.B);
                if (acadColorIndex > 0 && acadColorIndex <= 255)
                {
                    dialog.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, acadColorIndex);
                }
                else
                {
                    dialog.Color = Autodesk.AutoCAD.Colors.Color.FromColor(color);
                }
            }

            // Reset so that the name reflects the dialog's result, not the preset. On cancel the
            // colour is Empty and the index stays -1, giving "0,0,0"; a true colour such as
            // 255,128,0 keeps -1 and is named "255,128,0", while index colour 5 is named Blue.
            acadColorIndex = -1;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                buttonColor = dialog.Color.ColorValue;
                
                // Only keep the colour index when the chosen colour is not a true colour
                if (dialog.Color.ColorMethod != ColorMethod.ByColor)
                {
                    acadColorIndex = dialog.Color.ColorIndex;
                }
            }

            return Tuple.Create(buttonColor, GetColorName(acadColorIndex, buttonColor));
        }

        /// <summary>
        /// Finds the ACI index from 1 to 255 whose RGB has the smallest squared Euclidean distance
        /// to (r,g,b), stopping early on an exact match. Ties keep the lower index, because only a
        /// strictly smaller distance replaces the current best.
        /// </summary>
        public short GetACIfromRGB(short r, short g, short b)
        {
            var ACItoRGBLookup = this.ACItoRGBLookup();
            var dist = double.MaxValue;
            short ACI = 0;
            for (short i = 1; i <= 255; i++)
            {
                List<short> v = ACItoRGBLookup[i];
                double curDist = Math.Pow((r - v[0]), 2) + Math.Pow((g - v[1]), 2) + Math.Pow((b - v[2]), 2);
                if (curDist < dist)
                {
                    dist = curDist;
                    ACI = i;
                    // match equals curDist, so the loop ends as soon as the distance is exactly
                    // zero.
                    double match = Math.Pow(v[0] - r, 2) + Math.Pow(v[1] - g, 2) + Math.Pow(v[2] - b, 2);
                    if (match == 0)
                        break;
                }
            }
            // For example, a colour 9 away in one channel gives 81 and keeps its index, while one
            // 6 away in every channel gives 108 and yields 0.
            if (dist > 81)   // Don't use ACI if very far from match - 9 units for r or g or b
                return 0;
            return ACI;
        }

        /// <summary>
        /// Shared cache mapping each ACI index to {R,G,B}, filled by ACItoRGBLookup and reused
        /// across instances.
        /// </summary>
        static Dictionary<short, List<short>> acadColorIndexes = null;

        /// <summary>
        /// Fills the cache for indexes 1 to 255 from AutoCAD's own index-to-colour conversion, but
        /// only when HasNoElement holds for it. An exception is logged and keeps whatever entries
        /// were added before it.
        /// </summary>
        public Dictionary<short, List<short>> ACItoRGBLookup()
        {
            if (acadColorIndexes.HasNoElement())
            {
                acadColorIndexes = new Dictionary<short, List<short>>();
                try
                {
                    for (short i = 1; i <= 255; i++)
                    {
                        var color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, i).ColorValue;
                        acadColorIndexes[i] = new List<short> { (short)color.R, (short)color.G, (short)color.B };
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.Log(ex, "Error Occurred when creating ACItoRGBLookup dictionary");
                }
            }

            return acadColorIndexes;
        }

        /// <summary>
        /// Maps indexes 1 to 6 to fixed names and 7 to 255 to the index as text (7 gives "7").
        /// Anything else, such as 0 from a failed match or -1 for no index, becomes "R,G,B" from
        /// color, e.g. "10,20,30".
        /// </summary>
        public string GetColorName(int acadColorIndex, System.Drawing.Color color)
        {
            switch (acadColorIndex)
            {
                case 1:
                    return "Red";
                case 2:
                    return "Yellow";
                case 3:
                    return "Green";
                case 4:
                    return "Cyan";
                case 5:
                    return "Blue";
                case 6:
                    return "Magenta";
                default:
                    if (acadColorIndex >= 7 && acadColorIndex <= 255)
                    {
                        return acadColorIndex.ToString();
                    }
                    return string.Format("{0},{1},{2}", color.R, color.G, color.B);
            }
        }
    }
}
