/*
 * Lists every layer of the first material-library section in a grid, each with a tick box, a
 * colour swatch and an entity count, and recolours the ticked layers' entities in the model or
 * restores them. LoadGrid fills the rows once the control loads. HighlightMaterials then reads the
 * ticked rows, caches the layer-to-entity map on its first call and hands the selection to
 * HighlightSelectedMaterials. That method applies or removes the colours and records which layers
 * are highlighted. Status text and warnings go out through MaterialHighlightEvents, mostly by
 * reusing the shared args object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Materials;
using DrasaVan.Notification;
using ZENVELOR.Client;
using ZENVELOR.UIBase;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Settings;
using Attribute = System.Attribute;
using Exception = System.Exception;
using System.Data;
using ZENVELORHelper;
using static ZENVELOR.UIBase.ZENVELORBase;
using System.Dynamic;

namespace ZENVELOR.Controls
{
    public partial class MaterialHighlightCtrl : UserControl
    {
        /// <summary>
        /// Windows shell routine that turns hue, luminance and saturation into an RGB integer;
        /// LoadGrid uses it to make extra swatch colours beyond the fixed list.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("shlwapi.dll")]
        public static extern int ColorHLSToRGB(int H, int L, int S);

        private ZENVELORBase uiBase;
        /// <summary>
        /// Every status message is raised through OnNotify on this object; an empty Message clears
        /// the status.
        /// </summary>
        public DrasaVan.Notification.Events MaterialHighlightEvents;
        /// <summary>
        /// Reused for all status messages except the one sent while the handle is destroyed.
        /// </summary>
        public JobArgs args;
        /// <summary>
        /// Palette used to colour rows by position: the fixed colours first, then any generated
        /// hues.
        /// </summary>
        List<Color> colors = new List<Color>();
        private readonly List<Color> fixed_colors = new List<Color>()
        {
            Color.Red, Color.Green, Color.Blue, Color.Yellow, Color.Cyan,
            Color.Orange, Color.Purple, Color.Brown, Color.Pink, Color.Magenta,
            Color.Lime, Color.PeachPuff
        };

        /// <summary>
        /// Holds the layer names currently shown in highlight colours, ignoring case;
        /// OnHandleDestroyed checks whether it is empty.
        /// </summary>
        public HashSet<string> currentlyHighlightedLayers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Set from the argument of HighlightMaterials; true applies highlight colours, false
        /// restores the entities.
        /// </summary>
        private bool highlightToggleOn = false;
        private ConverterClient cnvrt;
        /// <summary>
        /// Maps a layer name to its material and entity IDs. It is fetched on the first
        /// HighlightMaterials call and then kept, so HighlightSelectedMaterials needs that call to
        /// have run first.
        /// </summary>
        private Dictionary<string, Tuple<LayerMaterial, List<ID>>> map;
        private TriangulateBll triBll;
        /// <summary>
        /// Maps a swatch colour to the id of a material already made for it, so each colour gets
        /// only one material.
        /// </summary>
        private Dictionary<System.Drawing.Color, long> color_matID;
        /// <summary>
        /// Builds the child controls and the notification objects; the grid rows are added later,
        /// when the control loads.
        /// </summary>
        public MaterialHighlightCtrl(ZENVELORBase _uiBase)
        {
            InitializeComponent();

            this.uiBase = _uiBase;
            this.MaterialHighlightEvents = new Events();
            this.args = new JobArgs();
            this.triBll = new TriangulateBll();
        }

        private void MaterialHighlightCtrl_Load(object sender, EventArgs e)
        {
            LoadGrid();
        }

        /// <summary>
        /// If any layer is still highlighted, sends a UserMessageRequired notification on a fresh
        /// JobArgs so the shared args stay as they are. Errors are swallowed so the base teardown
        /// always runs.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            try
            {
                if (this.currentlyHighlightedLayers.Count > 0)
                {
                    var args = new JobArgs();
                    args.Status = BridaNex.Helper.JobStatus.UserMessageRequired;

                    this.highlightToggleOn = false;
                    this.MaterialHighlightEvents.OnNotify(this, args);
                }
            }
            catch { }

            base.OnHandleDestroyed(e);
        }

        private void LoadGrid()
        {
            this.args.Message = "Loading materials..";
            this.MaterialHighlightEvents.OnNotify(this, this.args);

            // Rebuilt on each load so that the colour-to-material cache matches the materials now
            // in the model.
            color_matID = new Dictionary<System.Drawing.Color, long>();

            
            colors = new List<Color>();
            colors.AddRange(this.fixed_colors);
            // Materials whose names start with "sellario_" in any case are treated as earlier
            // highlight materials. Their colour is rebuilt from reflectance scaled by 255 and
            // truncated, e.g. (1, 0.5, 0) gives (255, 127, 0).
            foreach (MaterialParameters mp in uiBase.EntityBll.GetAllMaterials())
            {
                if (mp.Name.ToLower().StartsWith("sellario_"))
                {
                    Color color = Color.FromArgb(255, (byte)(mp.Reflectance.X * 255), (byte)(mp.Reflectance.Y * 255), (byte)(mp.Reflectance.Z * 255));
                    this.color_matID[color] = long.Parse(mp.id);
                }
            }

            Dictionary<string, Tuple<LayerMaterial, MaterialDetails>> map = MaterialLibrary.Instance.GetMaterialSection(MaterialIdSection.Section0).ToDictionary();

            // A fixed seed makes the generated saturations and luminances the same on every load,
            // so each row keeps its colour.
            Random random = new Random(1);
            
            // Extra hues are made only when there are more layers than the twelve fixed colours.
            if (map.Count > colors.Count)
            {
                int diff = map.Count - colors.Count;
                
                for (int hue = 0; hue < 360;)
                {
                    int s = (int)(90 + (random.NextDouble() * 10));
                    int l = (int)(50 + (random.NextDouble() * 10));

                    int rgb = ColorHLSToRGB(hue, l, s);
                    Color color = Color.FromArgb(255, Color.FromArgb(rgb));
                    colors.Add(color);

                    // The hue step is 360 divided by one more than the shortfall, at least 1. For
                    // example, 20 layers give a shortfall of 8 and a step of 40, so hues 0, 40, …,
                    // 320 add 9 colours, making 21.
                    hue += Math.Max(1, 360 / (diff + 1));
                }
            }

            // Add faces item1
            Dictionary<string, string> keyvalues = new Dictionary<string, string>();
            // The key is the layer name and the value is the text shown in the grid, which starts
            // as the name itself.
            foreach (KeyValuePair<string, Tuple<LayerMaterial, MaterialDetails>> content in map)
            {
                keyvalues.Add(content.Key, content.Key);
            }

            // Add faces item2.1
            if (map.Any(kvp => kvp.Value.Item1.Category == MaterialHelper.FaceOverrideCategoryName))
            {
                // Counts the face overrides seen so far for each element prefix, so their labels
                // are numbered.
                var element_counter = new Dictionary<string, int>();
                foreach (var item in map)
                {
                    var layerMaterial = item.Value.Item1;
                    if (layerMaterial.Category != MaterialHelper.FaceOverrideCategoryName) continue;

                    // The element prefix is the text before the first underscore, e.g. "W12_x"
                    // gives "W12"; a name with no underscore is used whole.
                    var database_name = layerMaterial.Layername.Split('_').First(); // expects all user updates start with element's database_name and followed by _

                    if (!element_counter.ContainsKey(database_name)) element_counter[database_name] = 1;
                    else element_counter[database_name] += 1;

                    // Labels follow the dictionary's enumeration order, e.g. the second override
                    // for "W12" reads "Element W12 Face 2".
                    keyvalues[layerMaterial.Layername] = $"Element {database_name} Face {element_counter[database_name]}";
                }
            }

            // Row colours are picked by position; the modulo wraps back to the start of the
            // palette if rows outnumber colours.
            int i = 0;
            foreach (KeyValuePair<string, string> kvp in keyvalues)
            {
                Bitmap img = ImageHelper.CreateImage(colors[i % colors.Count], 16, 16);
                // Cell order follows the designer columns: unticked box, display text, 16×16
                // swatch, count 0 and the hidden layer-name key.
                gridview.Rows.Add(new object[] { false, kvp.Value, img, 0, kvp.Key});

                i++;
            }

            this.args.Message = "";
            this.MaterialHighlightEvents.OnNotify(this, this.args);
            gridview.Invalidate();
        }

        /// <summary>
        /// The argument must be a boxed bool. Any exception, including a failed cast, is caught
        /// here and shown in a message box.
        /// </summary>
        public void HighlightMaterials(object dummy)
        {
            try
            {
                this.highlightToggleOn = (bool)dummy;

                this.args.Message = "Converting the model..";
                this.MaterialHighlightEvents.OnNotify(this, this.args);

                // A new converter is made on each call, but it is used only while the map is still
                // unset.
                this.cnvrt = new ConverterClient(ProjectDetails.Instance.NeighbourAnalysis);
                
                if (this.map == null)
                {           
                    this.map = this.cnvrt.GetMaterial_EntitiesMap();
                }

                Dictionary<string, Tuple<bool, int, Color>> selectedMaterial = new Dictionary<string, Tuple<bool, int, Color>>();
                foreach (DataGridViewRow row in gridview.Rows)
                {
                    // An empty tick cell converts to false, so rows that were never ticked are
                    // skipped.
                    if (Convert.ToBoolean(row.Cells["highlight"].Value))
                    {
                        string name = row.Cells["layerName"].Value?.ToString();
                        if (string.IsNullOrWhiteSpace(name)) continue;

                        int count = 0;
                        Tuple<LayerMaterial, List<ID>> value;
                        // A layer missing from the map is still sent on with a count of 0;
                        // HighlightSelectedMaterials warns about it only when highlighting.
                        if (map.TryGetValue(name, out value))
                        {
                            count = value.Item2.Count;
                        }

                        // The colour is read back from the swatch's top-left pixel, so the swatch
                        // image is where a row's chosen colour is kept.
                        Bitmap bitmap = ((Bitmap)row.Cells["color"].Value);
                        Color color = bitmap.GetPixel(0, 0);

                        row.Cells["count"].Value = count;
                        selectedMaterial.Add(name, Tuple.Create(true, count, color));
                    }
                }

                // Repaints the grid so the new counts show before the slower recolouring starts.
                gridview.Refresh();

                HighlightSelectedMaterials(selectedMaterial);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Expects the dictionary built by HighlightMaterials; any other argument makes it return
        /// without doing anything.
        /// </summary>
        public void HighlightSelectedMaterials(object dummy)
        {
            var selectedMaterial = dummy as Dictionary<string, Tuple<bool, int, Color>>;
            if (selectedMaterial == null) return;

            List<string> warnings = new List<string>();
            var fail_counter = new Dictionary<string, int>();

            foreach (var entity in selectedMaterial)
            {
                string layerName = entity.Key;
                bool toggleOn = entity.Value.Item1;

                if (string.IsNullOrWhiteSpace(layerName))
                {
                    continue;
                }

                if (toggleOn)
                {
                    Tuple<LayerMaterial, List<ID>> value;

                    if (map.TryGetValue(layerName, out value))
                    {
                        try
                        {
                            Color color = entity.Value.Item3;

                            long colorId = -1;

                            // Only when highlighting is a material looked up or made for the
                            // colour. When restoring, short-circuiting leaves colorId at -1 unless
                            // an entity's HandleId replaces it.
                            if (this.highlightToggleOn && !color_matID.TryGetValue(color, out colorId))
                            {
                                // A new material is named after its RGB values, e.g. (255, 128, 0)
                                // gives "sellario_colors255_128_0", and it is cached at once.
                                ID id = uiBase.EntityBll.AddMaterial(new MaterialParameters()
                                {
                                    Name = $"sellario_colors{color.R}_{color.G}_{color.B}",
                                    Reflectance = new LightVector(color.R, color.G, color.B)
                                });
                                this.color_matID[color] = colorId = id.SerializableId;
                            }

                            this.args.Message = (highlightToggleOn ? "Highlighting " : "UnHighlighting ") + layerName;
                            this.MaterialHighlightEvents.OnNotify(this, this.args);

                            // Records ids already brought back by re-insertion so that repeats of
                            // the same id in the list are skipped.
                            HashSet<long> addedBackCounter = new HashSet<long>();
                            foreach (ID id in value.Item2)
                            {
                                long idValue = id.SerializableId;
                                try
                                {
                                    if (!addedBackCounter.Contains(idValue))
                                    {
                                        // When restoring, the entity's id is parsed from its
                                        // HandleId, falling back to -1 if parsing fails.
                                        if (!this.highlightToggleOn)
                                        {
                                            // Works for LDB but SELLARIO might compute a different id with face overrides then also need to set HandleId when toggle off
                                            if (!string.IsNullOrWhiteSpace(id.HandleId))
                                            {
                                                colorId = UIHelper.Parse(id.HandleId, -1);
                                            }
                                        }

                                        // This changes the ID object held in the cached map, so
                                        // later calls see the new id; idValue keeps the old one
                                        // for the catch below.
                                        id.SerializableId = colorId;
                                        uiBase.EntityBll.ChangeColor(id, color);

                                        if (highlightToggleOn) currentlyHighlightedLayers.Add(layerName);
                                        else currentlyHighlightedLayers.Remove(layerName);
                                    }
                                }
                                catch
                                {
                                    // Failures while restoring are ignored; only failures while
                                    // highlighting are retried.
                                    if (highlightToggleOn == false) continue;

                                    try
                                    {
                                        addedBackCounter.Add(idValue);
                                        // Puts the original id back before the entity is
                                        // triangulated again.
                                        id.SerializableId = idValue;
                                        // Tagging new entity failed, maybe it is deleted. readd entity for now to bring it back to life with new id.
                                        var elements = this.triBll.Triangulate(new[] { id }, null, MaterialLibrary.Instance, this.uiBase.EntityBll.DocumentUserData.LastTranslationPoint, false, true).Cast<LEntity>().ToList();
                                        // Re-inserts the rebuilt triangles on the same layer,
                                        // tagged with the highlight material id.
                                        this.uiBase.EntityBll.InsertTriangles(elements.Cast<LightTriangle>().ToArray(), layerName, new ID()
                                        {
                                            SerializableId = colorId,
                                        });
                                    }
                                    catch
                                    {
                                        // Counts entities per layer that could not be re-inserted
                                        // either; they are reported together at the end.
                                        if (fail_counter.ContainsKey(layerName)) fail_counter[layerName] += 1;
                                        else fail_counter[layerName] = 1;
                                    }
                                }
                            }
                        }
                        catch
                        {
                            // Any other error for the layer becomes one warning, and the remaining
                            // layers still run.
                            warnings.Add($"-Failed to highlight elements for {layerName}");
                        }
                    }
                    else
                    {
                        if (highlightToggleOn) warnings.Add($"-No Face has been found for {layerName}");
                    }
                }
            }

            if (!this.highlightToggleOn)
            {
                // After restoring, entities named after every layer in the map are deleted, with
                // the arguments true and "Generic Models".
                uiBase.EntityBll.DeleteEntitiesByNames(this.map.Keys.ToList(), true, "Generic Models");
            }

            if (warnings.Count > 0 || fail_counter.Count > 0)
            {
                foreach (var item in fail_counter)
                {
                    warnings.Add($"-Failed to highlight {item.Value} elements in {item.Key} layer");
                }

                // Failure counts are added after the other warnings, and entries are separated by
                // a blank line.
                MessageBox.Show(string.Join(Environment.NewLine + Environment.NewLine, warnings.ToArray()));
            }

            this.args.Message = "";
            this.MaterialHighlightEvents.OnNotify(this, this.args);
        }

        /// <summary>
        /// The argument must be a boxed bool; it is written into column 0, the Highlight tick box,
        /// of every row.
        /// </summary>
        public void SelectAll(object dummy)
        {
            var select = (bool)dummy;

            foreach (DataGridViewRow row in gridview.Rows)
            {
                row.Cells[0].Value = select;
            }
            gridview.Invalidate();
        }

        private void gridview_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dataGridView1 = (DataGridView)sender;

            // Only clicks on the swatch column of a data row open the dialog; a header click has a
            // row index of -1.
            if (dataGridView1.Columns[e.ColumnIndex] is DataGridViewImageColumn && e.RowIndex >= 0)
            {
                var color = uiBase.GetColorByDialog(Color.Empty.ToArgb());

                // An empty colour from the dialog leaves the old swatch. A new swatch is what
                // HighlightMaterials reads on its next run.
                if (color != Color.Empty)
                {
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = ImageHelper.CreateImage(color, 16, 16);
                }
            }
        }
    }
}
