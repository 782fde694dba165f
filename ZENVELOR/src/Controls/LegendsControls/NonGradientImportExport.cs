/*
 * Lets the user choose calculation types and then export their band legends to a protobuf file,
 * export their colours to CSV, or apply legends already held in the passed list, rescaling values
 * when they are treated as Version 6 legends. Load builds a group box with one check box per
 * legend, each tagged with its CalculationType. Both click handlers read the ticked tags back
 * through GetAllCheckBoxes and act only on legends whose type was ticked. The action string set in
 * the constructor decides both the layout and what the main button does. After a successful export
 * or import, the host form is closed.
 */
using BridaNex;
using ZENVELOR.WPFControls.View;
using DrasaVan.BusinessLayer.Settings;
using SerializationHelper;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ZENVELOR.Controls.LegendsControls
{
    public partial class NonGradientImportExport : UserControl
    {
        /// <summary>
        /// Only the exact strings "Import" and "Export" are recognised; any other value hides both
        /// the Version 6 box and the RGB button, and the main button then does nothing.
        /// </summary>
        private readonly string action;
        private readonly Form importExportFrm;
        /// <summary>
        /// On import, the BandLegendColors.Values of these entries are replaced in place, so the
        /// caller's objects change.
        /// </summary>
        private readonly List<CalculationTypeLegend> calculationTypeLegends;

        public NonGradientImportExport(string action, List<CalculationTypeLegend> calculationTypeLegends, Form importExportFrm)
        {
            this.InitializeComponent();
            this.action = action;
            this.importExportFrm = importExportFrm;
            this.calculationTypeLegends = calculationTypeLegends;
        }

        /// <summary>
        /// Only the first GroupBox among the direct children is searched, which is the one Load
        /// adds; before Load runs this returns an empty list, and checkBox_All is never included
        /// because it sits outside the group box.
        /// </summary>
        private List<CheckBox> GetAllCheckBoxes()
        {
            var checkBoxes = new List<CheckBox>();

            var groupBox = this.Controls.OfType<GroupBox>().Cast<GroupBox>().FirstOrDefault();
            if (groupBox != null)
            {
                foreach (var control in groupBox.Controls)
                {
                    if (control is CheckBox cb)
                    {
                        checkBoxes.Add(cb);
                    }
                }
            }

            return checkBoxes;
        }

        /// <summary>
        /// Sets every per-type box to match All; ticking or clearing a single box does not update
        /// All.
        /// </summary>
        private void checkBox_All_CheckedChanged(object sender, EventArgs e)
        {
            var selected = this.checkBox_All.Checked;

            foreach (var cb in GetAllCheckBoxes())
            {
                cb.Checked = selected;
            }
        }

        /// <summary>
        /// Stacks the controls vertically below a group box at y = 40, with y tracking the offset
        /// inside it. For three legends the boxes sit at 10, 35 and 60, y ends at 85, the group box
        /// is 95 high, and the next control starts at 40 + 105 = 145.
        /// </summary>
        private void NonGradientImportExport_Load(object sender, EventArgs e)
        {
            var groupBox = new GroupBox();
            groupBox.Location = new Point(30, 40);
            groupBox.Text = "";

            var x = 10;
            var y = 10;

            // With no legends, a message is shown but the empty group box is still added, 20
            // pixels high.
            if (this.calculationTypeLegends.HasNoElement())
            {
                MessageBox.Show("No legend band values found.");
            }
            else
            {
                foreach (var legend in this.calculationTypeLegends)
                {
                    var type = legend.CalculationType;
                    var box = new CheckBox();
                    // Name and Text come from the enum's ToString; Tag keeps the enum value
                    // itself, which the click handlers compare against.
                    box.Name = type.ToString();
                    box.Text = type.ToString();
                    box.Checked = true;
                    box.Location = new Point(x, y);
                    y += 25;
                    // The click handlers skip any check box whose Tag is not a CalculationType.
                    box.Tag = type;
                    groupBox.Controls.Add(box);
                }
            }

            y += 10;
            groupBox.Size = new Size(160, y);
            this.Controls.Add(groupBox);
            y += 10;

            this.checkBox_Version6.Visible = this.action == "Import";
            if (this.action == "Import")
            {
                // Placed below the group box, and y is pushed down past it so the main button does
                // not overlap.
                this.checkBox_Version6.Location = new Point(30, groupBox.Location.Y + y);
                y += (checkBox_Version6.Height + 10);
            }

            this.button_ExportLegendValues.Location = new Point(30, groupBox.Location.Y + y);
            this.button_ExportLegendValues.Text = this.action + " Legend Values";
            y += this.button_ExportLegendValues.Height + 10;

            // The RGB button is still positioned and space is reserved for it even when it is
            // hidden.
            this.button_ExportRGBValues.Visible = (this.action == "Export");
            this.button_ExportRGBValues.Location = new Point(30, groupBox.Location.Y + y);
            y += 30;

            // Grows the control from its designer size by the group box offset plus everything
            // stacked below it.
            this.Size = new Size(this.Width, this.Height + groupBox.Location.Y + y);
        }

        private void button_ExportLegendValues_Click(object sender, EventArgs e)
        {
            bool close = false;
            List<CheckBox> list = GetAllCheckBoxes();


            // A set gives fast lookups for the membership tests below; a type ticked twice is
            // stored once.
            var calcTypes = new HashSet<Helper.CalculationType>();
            foreach (var cb in list)
            {
                if (cb.Tag is Helper.CalculationType ct && cb.Checked)
                {
                    calcTypes.Add(ct);
                }
            }

            if (this.action == "Export")
            {
                var listExport = new List<LegendInfo>();
                foreach (var legend in this.calculationTypeLegends)
                {
                    if (calcTypes.Contains(legend.CalculationType))
                    {
                        // Only BandLegendColors is written to the file; the calculation type
                        // itself is not stored alongside it.
                        listExport.Add(legend.BandLegendColors);
                    }
                }

                var folderDialog = new FolderBrowserDialog();
                // Cancelling or picking a blank path shows a message and leaves the form open so
                // the user can try again.
                if (folderDialog.ShowDialog() == DialogResult.OK && !string.IsNullOrWhiteSpace(folderDialog.SelectedPath))
                {
                    var path = Path.Combine(folderDialog.SelectedPath, "sellarioBandLegendInfo.UIN");
                    ProtoBufHelper.SerializeX(listExport, path);
                    MessageBox.Show("Legend Band settings exported successfully to\n " + path + "X");
                    close = true;
                }
                else
                {
                    MessageBox.Show("Please select a valid folder");
                }
            }
            else if (this.action == "Import")
            {
                // Scans every legend, not only the ticked ones, for any entry with Mode -1. The
                // break leaves only the inner loop, but once the flag is set it stays true.
                bool doConversion = false;
                foreach (var legend in this.calculationTypeLegends)
                {
                    foreach (var legends in legend.BandLegendColors.Values)
                    {
                        if (legends.Mode == -1)
                        {
                            doConversion = true;
                            break;
                        }
                    }
                }

                // The prompt appears only when a -1 mode was found and the box is unticked; a Yes
                // answer sets doConversion. When the box is ticked, conversion runs even if no -1
                // mode exists.
                if (doConversion && this.checkBox_Version6.Checked == false)
                {
                    string remark = "Press Yes If the legends were exported from Version 6\n";
                    remark += "No for Version 7 and newer";
                    doConversion = SELLARIOMessageBox.ShowYesNo("Version 6 Legends?", remark);
                }

                if (this.checkBox_Version6.Checked || doConversion)
                {
                    // ExPrValue is multiplied by the factor for its type; types missing from this
                    // table use 1.
                    var conversionFactors = new Dictionary<Helper.CalculationType, double>()
                    {
                        { Helper.CalculationType.Global_MRT_C, 100 },
                        { Helper.CalculationType.Global_MRT_F, 100 },
                        { Helper.CalculationType.Local_MRT_C , 100 },
                        { Helper.CalculationType.Local_MRT_F , 100 },
                        { Helper.CalculationType.PMV,100 },
                        { Helper.CalculationType.Adaptive_Temperature , 100 },
                        { Helper.CalculationType.SolarPotential_Global,100 },
                        { Helper.CalculationType.Radiation_Day, 100 },
                        { Helper.CalculationType.Air_Speed, 100 },
                        { Helper.CalculationType.Sol_Abs, 1 },
                        { Helper.CalculationType.Vertical_EDLR, 1 },
                        { Helper.CalculationType.EDLR, 1 } ,
                        { Helper.CalculationType.LVEC, 1 },
                        { Helper.CalculationType.RelativeHumidity, 1 },
                        { Helper.CalculationType.AirTemperature, 1 },
                        { Helper.CalculationType.Solar_Direct, 1 }
                    };

                    foreach (var legend in this.calculationTypeLegends)
                    {
                        if (calcTypes.Contains(legend.CalculationType))
                        {
                            var listLegendColors = new List<LegendColors>();

                            double conversionFactor = 1;
                            // RatioValue is always multiplied by 100 during conversion, whatever
                            // the type.
                            double conversionFactorRatio = 100;
                            if (conversionFactors.ContainsKey(legend.CalculationType))
                            {
                                conversionFactor = conversionFactors[legend.CalculationType];
                            }

                            foreach (var legendValue in legend.BandLegendColors.Values)
                            {
                                // A mode of -1 is treated as mode 0 from here on.
                                int mode = legendValue.Mode == -1 ? 0 : legendValue.Mode;
                                double exPrFactor = conversionFactor;

                                // For SolarPotential_Global, mode 2 becomes mode 0 with factor
                                // 100, so an ExPrValue of 0.5 becomes 50. Mode 1 keeps its value
                                // unscaled. Mode 0 entries, including former -1 entries, are
                                // dropped. Any other mode is kept and scaled by 100.
                                if (legend.CalculationType == Helper.CalculationType.SolarPotential_Global)
                                {
                                    if (mode == 2)
                                    {
                                        mode = 0;
                                    }
                                    else if (mode == 1)
                                    {
                                        exPrFactor = 1;
                                    }
                                    else
                                    {
                                        if (mode == 0)
                                        {
                                            continue;
                                        }
                                    }
                                }
                                else if (legend.CalculationType == Helper.CalculationType.LVEC)
                                {
                                    // For LVEC, modes 2, 3 and 4 move down by one and mode 5
                                    // becomes 0, so former modes 1 and 2 both end up as mode 1.
                                    // Values are left unscaled because the factor is 1.
                                    if (mode == 5)
                                    {
                                        mode = 0;
                                    }
                                    else if (mode == 4)
                                    {
                                        mode = 3;
                                    }
                                    else if (mode == 3)
                                    {
                                        mode = 2;
                                    }
                                    else if (mode == 2)
                                    {
                                        mode = 1;
                                    }
                                }

                                var exPrValue = legendValue.ExPrValue * exPrFactor;
                                // A null ratio stays null; 0.25 becomes 25.
                                double? ratioValue = legendValue.RatioValue.HasValue ? (legendValue.RatioValue * conversionFactorRatio) : legendValue.RatioValue;


                                var calc = new LegendColors(legendValue.ExPrColor, exPrValue, legendValue.RatioColor, ratioValue, mode);
                                listLegendColors.Add(calc);
                            }

                            // Entries skipped above are gone for good, because the list that
                            // replaces Values holds only the kept entries.
                            legend.BandLegendColors.Values = listLegendColors;
                        }
                    }
                }

                // Every ticked legend is passed to LegendSettings.Instance, whether or not it was
                // converted. As the message says, the change still needs Apply on the Legends
                // dialog.
                foreach (var legend in this.calculationTypeLegends)
                {
                    if (calcTypes.Contains(legend.CalculationType))
                    {
                        LegendSettings.Instance.SetCalcTypeBandLegendColors(legend);
                    }
                }

                MessageBox.Show("Legend Band settings imported successfully.\n\n" + "Press Apply on the Legends dialog to save the changes.");
                close = true;
            }

            // The form closes only after a successful export or an import; a folder-selection
            // failure keeps it open.
            if (close)
            {
                this.importExportFrm.Close();
            }
        }

        /// <summary>
        /// Writes a CSV file. It has a creation-time line and a spacer, then for each ticked legend
        /// a key line, a column header, and one R, G, B, value row for each entry whose Mode equals
        /// that legend's LegendValues.ModeBand.
        /// </summary>
        private void button_ExportRGBValues_Click(object sender, EventArgs e)
        {
            if (this.action != "Export")
            {
                return;
            }

            var list = GetAllCheckBoxes();


            var calcTypes = new HashSet<Helper.CalculationType>();
            foreach (var cb in list)
            {
                if (cb.Tag is Helper.CalculationType ct && cb.Checked)
                {
                    calcTypes.Add(ct);
                }
            }

            var listExport = new List<Tuple<LegendInfo, int>>();
            foreach (var legend in this.calculationTypeLegends)
            {
                if (calcTypes.Contains(legend.CalculationType))
                {
                    // The mode is taken from each legend's current ModeBand, so entries saved
                    // under other modes are left out of the file.
                    listExport.Add(Tuple.Create(legend.BandLegendColors, legend.LegendValues.ModeBand));
                }
            }

            var folderDialog = new FolderBrowserDialog();
            if (folderDialog.ShowDialog() == DialogResult.OK && !string.IsNullOrWhiteSpace(folderDialog.SelectedPath))
            {
                var path = Path.Combine(folderDialog.SelectedPath,"sellarioBandLegendRGB.csv");
                var listLines = new List<string>()
                {
                    $"Date Created: {DateTime.Now}", " , "
                };
                foreach (var (legendInfo, mode) in listExport)
                {
                    listLines.Add($" {legendInfo.Key}, ");
                    listLines.Add("R, G, B, Legend Value");
                    foreach (var legendValue in legendInfo.Values)
                    {
                        if (legendValue.Mode == mode)
                        {
                            // Unpacks the stored ARGB integer; only the red, green and blue parts
                            // are written, so alpha is dropped.
                            var color = Color.FromArgb(legendValue.ExPrColor);
                            listLines.Add($"{color.R}, {color.G}, {color.B}, {legendValue.ExPrValue}");
                        }
                    }
                }

       
                // A file of the same name already in the folder is overwritten.
                File.WriteAllLines(path, listLines.ToArray());

                MessageBox.Show("RGB colour and values exported successfully to\n " + path);
            }
            else
            {
                MessageBox.Show("Please select a valid folder");
            }
        }
    }
}
