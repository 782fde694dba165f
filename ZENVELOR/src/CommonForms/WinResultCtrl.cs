/*
 * Shows one window's daylight and sunlight results and lets the user browse and preview the
 * diagram images found for it. The list overload of PopulateWindowData binds the windows to
 * comboBox_items and displays the selected one. When the user commits a different window, the
 * handler rebuilds the diagram folder from winBll and calls the single-window overload. Both
 * overloads fill the value and ratio boxes, gather image paths from five subfolders through
 * GetWindowImages, and bind them to cmbImgs through bsImg. Choosing an image loads it into
 * pictureBox1, records its path for the full-preview button and stores its file name in imgSort,
 * which decides the order of the next image list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BridaNex;
using ZENVELOR.Properties;
using DrasaVan.BusinessLayer;
using DrasaVan.DataAccessLayer.Framework;
using CalculationType = BridaNex.Helper.CalculationType;

namespace ZENVELOR.CommonForms
{
    public partial class WinResultCtrl : UserControl
    {
        /// <summary>
        /// File name of the image last shown, starting as "VSC". When the list is rebuilt, an entry
        /// whose key equals this text exactly is moved to the front.
        /// </summary>
        private string imgSort = "VSC";
        /// <summary>
        /// Used only to read DocumentJobFolder when the window selection changes.
        /// </summary>
        private WindowBll winBll = new WindowBll();
        /// <summary>
        /// One binding source reused for every image list; its DataSource is replaced on each
        /// populate rather than creating a new source.
        /// </summary>
        private BindingSource bsImg = new BindingSource();


        public WinResultCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns files under imageFolder\diagramName whose names contain the window id, or null
        /// when that folder does not exist; callers skip null results. The two patterns differ in
        /// where the id must sit: with id "W12", "*-W12.*" matches "Elev-W12.png" but not
        /// "Elev-W12-3.png", while the MaxBeamSunlightHours pattern "*-W12-*" matches
        /// "Elev-W12-3.png" and needs something after the id.
        /// </summary>
        private string[] GetWindowImages(string imageFolder, string diagramName, string id)
        {
            string fldr = Path.Combine(imageFolder, diagramName);
            if (Directory.Exists(fldr))
            {
                if (diagramName != CalculationType.MaxBeamSunlightHours.ToString())
                {
                    return Directory.GetFiles(fldr, string.Format("*-{0}.*", id));
                }
                else
                {
                    return Directory.GetFiles(fldr, string.Format("*-{0}-*", id));
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Treats SkyComponents[0] as the existing value and SkyComponents[1] as the proposed one,
        /// as the layout under the Existing and Proposed headings shows. Any negative value is
        /// shown as "n/a"; other values are shown with two decimals.
        /// </summary>
        public void PopulateWindowData(Window selectedWin, string waldImgsDir)
        {
            txt_RsltWndEx.Text = selectedWin.SkyComponents[0] < 0? "n/a" :
                string.Format("{0:F2}", selectedWin.SkyComponents[0]);

            txt_RsltWndPro.Text = selectedWin.SkyComponents[1] < 0 ? "n/a" :
                string.Format("{0:F2}", selectedWin.SkyComponents[1]);

            float existingSunlight = selectedWin.SunlightAnnualExisting;
            float proposedSunlight = selectedWin.SunlightAnnualProposed;
            txt_RsltAnulExt.Text = existingSunlight < 0 ? "n/a" : string.Format("{0:F2}", (existingSunlight));

            txt_RsltAnulPro.Text = proposedSunlight < 0 ? "n/a" : string.Format("{0:F2}", (proposedSunlight));

            txt_RsltWntrExt.Text = selectedWin.SunlightWinterExisting < 0 ? "n/a" : string.Format("{0:F2}", selectedWin.SunlightWinterExisting);

            txt_RsltWntrPro.Text = selectedWin.SunlightWinterProposed < 0 ? "n/a" : string.Format("{0:F2}", selectedWin.SunlightWinterProposed);

            // The ratio is proposed over existing as a percentage, for example 16 over 20 gives
            // "80.00%". An existing value of zero or less gives "n/a" instead of dividing by it.
            txtVSCRtio.Text = selectedWin.SkyComponents[0] <= 0 || selectedWin.SkyComponents[1] < 0 ? "n/a" :
                string.Format("{0:F2}%", (selectedWin.SkyComponents[1] / selectedWin.SkyComponents[0]) * 100.0);
            // Green when the proposed value reaches 27 or at least 0.8 times the existing value.
            // With existing 30, proposed 22 is red (below 27 and below 24) and proposed 25 is
            // green. The colour is worked out even when the text reads "n/a": existing 0 with
            // proposed 0 gives green.
            txtVSCRtio.BackColor = (selectedWin.SkyComponents[1] >= 27.0 ||
                selectedWin.SkyComponents[1] >= 0.8 * selectedWin.SkyComponents[0])
                ? System.Drawing.Color.LightGreen :
                System.Drawing.Color.IndianRed;

            txtAnlRtio.Text = existingSunlight <= 0 || proposedSunlight < 0 ? "n/a" :
                string.Format("{0:F2}%", (proposedSunlight / existingSunlight) * 100.0);
            // Same rule as the VSC colour, with 25 as the absolute threshold for annual sunlight.
            txtAnlRtio.BackColor = (proposedSunlight >= 25f ||
                proposedSunlight >= 0.8 * existingSunlight) ?
                System.Drawing.Color.LightGreen :
                System.Drawing.Color.IndianRed;

            txtWntrRtio.Text = selectedWin.SunlightWinterExisting <= 0 || selectedWin.SunlightWinterProposed < 0 ? "n/a" :
                string.Format("{0:F2}%", (selectedWin.SunlightWinterProposed / selectedWin.SunlightWinterExisting) * 100.0);
            // Same rule again, with 5 as the absolute threshold for winter sunlight.
            txtWntrRtio.BackColor = (selectedWin.SunlightWinterProposed >= 5f ||
                selectedWin.SunlightWinterProposed >= 0.8 * selectedWin.SunlightWinterExisting) ? System.Drawing.Color.LightGreen :
                System.Drawing.Color.IndianRed;

            // Paths are gathered in the order VSC, HSC, max beam, annual, winter. This is the
            // order the combo shows unless imgSort moves an entry to the front.
            List<string> files = new List<string>();
            string[] filesInSubFolder = GetWindowImages(waldImgsDir, "VSC", selectedWin.UniqueId);
            if (filesInSubFolder != null)
            {
                files.AddRange(filesInSubFolder);
            }

            filesInSubFolder = GetWindowImages(waldImgsDir, "HSC", selectedWin.UniqueId);
            if (filesInSubFolder != null)
            {
                files.AddRange(filesInSubFolder);
            }

            filesInSubFolder = GetWindowImages(waldImgsDir, CalculationType.MaxBeamSunlightHours.ToString(), selectedWin.UniqueId);
            if (filesInSubFolder != null)
            {
                files.AddRange(filesInSubFolder);
            }
            filesInSubFolder = GetWindowImages(waldImgsDir, CalculationType.AnnualSunlightHours.ToString(), selectedWin.UniqueId);
            if (filesInSubFolder != null)
            {
                files.AddRange(filesInSubFolder);
            }
            filesInSubFolder = GetWindowImages(waldImgsDir, CalculationType.WinterSunlightHours.ToString(), selectedWin.UniqueId);
            if (filesInSubFolder != null)
            {
                files.AddRange(filesInSubFolder);
            }

            if (files.HasElement())
            {
                // Each key is the text after the last backslash, which is the bare file name. If
                // two subfolders hold the same file name, Add throws, and the exception reaches
                // the caller.
                Dictionary<string, string> slctdimg = new Dictionary<string, string>();
                for (int i = 0; i < files.Count; i++)
                {
                    string flnme = files[i];
                    int index = flnme.LastIndexOf('\\');
                    slctdimg.Add(flnme.Substring(index + 1, flnme.Length - index - 1), flnme);
                }
                if (!string.IsNullOrWhiteSpace(imgSort))
                {
                    // OrderBy on a bool puts false first, so the entry whose key equals imgSort
                    // leads. OrderBy is stable, so all other entries keep the order in which they
                    // were gathered.
                    slctdimg = slctdimg.OrderBy(kpv => kpv.Key != imgSort).ToDictionary(kpv => kpv.Key, kpv => kpv.Value);
                }

                bsImg.DataSource = slctdimg;
                bsImg.DataMember = null;
                // bsImg is the same object on every call, so DataSource is cleared first to make
                // the combo drop its old binding before binding again.
                cmbImgs.DataSource = null;
                cmbImgs.DataSource = bsImg;
                cmbImgs.DisplayMember = "Key";
                cmbImgs.ValueMember = "Value";
                if (slctdimg.Count == 0)
                {
                    cmbImgs.Text = string.Empty;
                    pictureBox1.Image = Resources.no_photo;
                }
                cmbImgs.Refresh();
            }
            else
            {
                // With no images found, the combo text is blanked and the placeholder picture is
                // restored.
                cmbImgs.Text = string.Empty;
                pictureBox1.Image = Resources.no_photo;
            }
        }

        /// <summary>
        /// Binds the whole list, then shows whichever window the combo selects after binding, using
        /// the same steps as the single-window overload. Any exception is swallowed and only blanks
        /// the image selector and restores the placeholder. An empty list leaves SelectedIndex at
        /// -1, which makes the indexer throw, so result boxes set before the failure keep their old
        /// or partial values.
        /// </summary>
        public void PopulateWindowData(List<Window> wins, string waldImgsDir)
        {
            try
            {
                comboBox_items.DataSource = wins;
                comboBox_items.DisplayMember = "UniqueId";
                // The window is read back through the combo's DataSource and SelectedIndex, so the
                // list passed in must be a List<Window>.
                Window selectedWin = (comboBox_items.DataSource as List<Window>)[comboBox_items.SelectedIndex];
                txt_RsltWndEx.Text = selectedWin.SkyComponents[0] < 0 ? "n/a" :
                    string.Format("{0:F2}", selectedWin.SkyComponents[0]);

                txt_RsltWndPro.Text = selectedWin.SkyComponents[1]<0? "n/a": 
                    string.Format("{0:F2}", selectedWin.SkyComponents[1]);

                float existingSunlight = selectedWin.SunlightAnnualExisting;
                float proposedSunlight = selectedWin.SunlightAnnualProposed;
                txt_RsltAnulExt.Text = existingSunlight<0? "n/a": string.Format("{0:F2}", (existingSunlight));

                txt_RsltAnulPro.Text = proposedSunlight<0? "n/a" : string.Format("{0:F2}", (proposedSunlight));

                txt_RsltWntrExt.Text = selectedWin.SunlightWinterExisting < 0 ? "n/a" : string.Format("{0:F2}", selectedWin.SunlightWinterExisting);

                txt_RsltWntrPro.Text = selectedWin.SunlightWinterProposed < 0 ? "n/a" : string.Format("{0:F2}", selectedWin.SunlightWinterProposed);

                txtVSCRtio.Text = selectedWin.SkyComponents[0] <= 0 || selectedWin.SkyComponents[1] < 0 ? "n/a" :
                    string.Format("{0:F2}%", (selectedWin.SkyComponents[1] / selectedWin.SkyComponents[0]) * 100.0);
                txtVSCRtio.BackColor = (selectedWin.SkyComponents[1] >= 27.0 ||
                    selectedWin.SkyComponents[1] >= 0.8 * selectedWin.SkyComponents[0]) 
                    ? System.Drawing.Color.LightGreen : 
                    System.Drawing.Color.IndianRed;

                txtAnlRtio.Text = existingSunlight <= 0 || proposedSunlight < 0 ? "n/a" :
                    string.Format("{0:F2}%", (proposedSunlight / existingSunlight) * 100.0);
                txtAnlRtio.BackColor = (proposedSunlight >= 25f ||
                    proposedSunlight >= 0.8 * existingSunlight) ?
                    System.Drawing.Color.LightGreen :
                    System.Drawing.Color.IndianRed;

                txtWntrRtio.Text = selectedWin.SunlightWinterExisting <= 0 || selectedWin.SunlightWinterProposed < 0 ? "n/a" : 
                    string.Format("{0:F2}%", (selectedWin.SunlightWinterProposed / selectedWin.SunlightWinterExisting) * 100.0);
                txtWntrRtio.BackColor = (selectedWin.SunlightWinterProposed >= 5f ||
                    selectedWin.SunlightWinterProposed >= 0.8 * selectedWin.SunlightWinterExisting) ? System.Drawing.Color.LightGreen :
                    System.Drawing.Color.IndianRed;

                List<string> files = new List<string>();
                string[] filesInSubFolder = GetWindowImages(waldImgsDir, "VSC", selectedWin.UniqueId);
                if (filesInSubFolder != null)
                {
                    files.AddRange(filesInSubFolder);
                }

                filesInSubFolder = GetWindowImages(waldImgsDir, "HSC", selectedWin.UniqueId);
                if (filesInSubFolder != null)
                {
                    files.AddRange(filesInSubFolder);
                }

                filesInSubFolder = GetWindowImages(waldImgsDir, CalculationType.MaxBeamSunlightHours.ToString(), selectedWin.UniqueId);
                if (filesInSubFolder != null)
                {
                    files.AddRange(filesInSubFolder);
                }
                filesInSubFolder = GetWindowImages(waldImgsDir, CalculationType.AnnualSunlightHours.ToString(), selectedWin.UniqueId);
                if (filesInSubFolder != null)
                {
                    files.AddRange(filesInSubFolder);
                }
                filesInSubFolder = GetWindowImages(waldImgsDir, CalculationType.WinterSunlightHours.ToString(), selectedWin.UniqueId);
                if (filesInSubFolder != null)
                {
                    files.AddRange(filesInSubFolder);
                }

                if (files.HasElement())
                {
                    Dictionary<string, string> slctdimg = new Dictionary<string, string>();
                    for (int i = 0; i < files.Count; i++)
                    {
                        string flnme = files[i];
                        int index = flnme.LastIndexOf('\\');
                        slctdimg.Add(flnme.Substring(index + 1, flnme.Length - index - 1), flnme);
                    }
                    if (!string.IsNullOrWhiteSpace(imgSort))
                    {
                        slctdimg = slctdimg.OrderBy(kpv => kpv.Key != imgSort).ToDictionary(kpv => kpv.Key, kpv => kpv.Value);
                    }

                    bsImg.DataSource = slctdimg;
                    bsImg.DataMember = null;
                    cmbImgs.DataSource = null;
                    cmbImgs.DataSource = bsImg;
                    cmbImgs.DisplayMember = "Key";
                    cmbImgs.ValueMember = "Value";
                    if (slctdimg.Count == 0)
                    {
                        cmbImgs.Text = string.Empty;
                        pictureBox1.Image = Resources.no_photo;
                    }
                    cmbImgs.Refresh();
                }
                else
                {
                    cmbImgs.Text = string.Empty;
                    pictureBox1.Image = Resources.no_photo;
                }
            }
            catch (Exception )
            {
                cmbImgs.Text = string.Empty;
                pictureBox1.Image = Resources.no_photo;
            }
        }

        /// <summary>
        /// Runs only when the user commits a new choice in the window combo. Errors, including a
        /// duplicate image name thrown by the populate step, are shown in a message box.
        /// </summary>
        private void comboBox_items_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {
                // Diagrams are read from the BriroliaDiagrams subfolder of the job folder that
                // WindowBll reports.
                string waldImgsDir = string.Format("{0}\\BriroliaDiagrams", winBll.DocumentJobFolder);
                // SelectedIndex indexes the same list bound in the list overload, so it always
                // points at the window the user picked.
                Window selWin = (comboBox_items.DataSource as List<Window>)[comboBox_items.SelectedIndex];
                PopulateWindowData(selWin, waldImgsDir);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Loads the chosen diagram into the picture box. The guard skips rebinding moments when
        /// the combo has no source or its source is empty, because SelectedItem could not be cast
        /// then.
        /// </summary>
        private void cmbImgs_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbImgs.DataSource == null || (cmbImgs.DataSource as BindingSource).Count == 0)
            {
                return;
            }
            try
            {
                string imgLoc = ((KeyValuePair<string, string>)(cmbImgs.SelectedItem)).Value;
                if (File.Exists(imgLoc))
                {
                    Image newImg;
                    // The image is copied into a new Bitmap so the stream can be closed; an image
                    // made by Image.FromStream needs its stream for its whole lifetime. The copy
                    // leaves the file free to be replaced or deleted.
                    using (FileStream stream = new FileStream(imgLoc, FileMode.Open, FileAccess.Read))
                    using (Image img = Image.FromStream(stream))
                    {
                        newImg = new Bitmap(img);
                    }
                    // The new image is assigned before the old one is disposed, so the picture box
                    // never holds a disposed image.
                    Image oldImg = pictureBox1.Image;
                    pictureBox1.Image = newImg;
                    if (oldImg != null)
                    {
                        oldImg.Dispose();
                    }
                    // Records the path that the full-preview button passes to the viewer.
                    pictureBox1.ImageLocation = imgLoc;
                    // Remembering the file name makes the next rebuilt list start with a file of
                    // the same name, if one exists.
                    imgSort = ((KeyValuePair<string, string>)(cmbImgs.SelectedItem)).Key;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Opens the current image full screen in the Windows photo viewer by starting rundll32,
        /// with ImageLocation appended after the viewer entry point. If no image has been chosen
        /// yet, ImageLocation is unset and nothing follows the entry point.
        /// </summary>
        private void btnFullprviw_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process rundll = new System.Diagnostics.Process();
            rundll.StartInfo.FileName = @"rundll32.exe";
            rundll.StartInfo.Arguments = @"C:\WINDOWS\System32\shimgvw.dll,ImageView_Fullscreen " + pictureBox1.ImageLocation;
            rundll.Start();
        }
    }
}
