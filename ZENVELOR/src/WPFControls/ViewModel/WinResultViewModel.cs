/*
 * Shows daylight and sunlight results for one chosen window at a time, together with the diagram
 * images saved for that window. Assigning a window list selects its first entry, and the
 * SelectedWindow setter then calls BindWindowData. BindWindowData formats the three value groups
 * as text with a pass or fail colour, then gathers image files from per-type subfolders of the
 * job's diagram folder. Setting Images selects the first image and copies its path to ImagePath,
 * which Preview opens in a full-screen viewer. All values live in one WinResultModel, which
 * InitializeData must create before any window list is assigned.
 */
using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using static BridaNex.Helper;

namespace ZENVELOR.WPFControls.ViewModel
{
    public class WinResultViewModel : ViewModelBase
    {
        private Model.WinResultModel _winResultModel;
        /// <summary>
        /// Built once, when the view model is constructed. BindWindowData looks beneath it for
        /// subfolders named VSC and HSC, and for subfolders named after the ADF, Winter and APSH
        /// calculation types.
        /// </summary>
        private readonly string _waldImgsDir = $"{new WindowBll().DocumentJobFolder}\\BriroliaDiagrams";
        private readonly string _imgSort = "VSC";

        public WinResultViewModel()
        {
            // With no argument this only creates the empty model that every property reads and
            // writes. Without it, the first property access would throw on a null model.
            InitializeData();
        }

        #region Attributes

        public RelayCommand PreviewCommand
        {
            get
            {
                // A new command is built on each read, and each one calls Preview.
                return new RelayCommand(param => Preview());
            }
        }

        public string VSCExisting
        {
            get { return _winResultModel.VSCExisting; }
            set
            {
                _winResultModel.VSCExisting = value;
                Changed(nameof(VSCExisting));
            }
        }

        public string VSCProposed
        {
            get { return _winResultModel.VSCProposed; }
            set
            {
                _winResultModel.VSCProposed = value;
                Changed(nameof(VSCProposed));
            }
        }

        public string VSCRatio
        {
            get { return _winResultModel.VSCRatio; }
            set
            {
                _winResultModel.VSCRatio = value;
                Changed(nameof(VSCRatio));
            }
        }

        public string VSCRatioBG
        {
            // Holds a colour name, either LightGreen or IndianRed, which BindWindowData chooses
            // from the VSC values; the Annual and Winter BG properties work the same way.
            get { return _winResultModel.VSCRatioBG; }
            set
            {
                _winResultModel.VSCRatioBG = value;
                Changed(nameof(VSCRatioBG));
            }
        }

        public string AnnualExisting
        {
            get { return _winResultModel.AnnualExisting; }
            set
            {
                _winResultModel.AnnualExisting = value;
                Changed(nameof(AnnualExisting));
            }
        }

        public string AnnualProposed
        {
            get { return _winResultModel.AnnualProposed; }
            set
            {
                _winResultModel.AnnualProposed = value;
                Changed(nameof(AnnualProposed));
            }
        }

        public string AnnualRatio
        {
            get { return _winResultModel.AnnualRatio; }
            set
            {
                _winResultModel.AnnualRatio = value;
                Changed(nameof(AnnualRatio));
            }
        }

        public string AnnualRatioBG
        {
            get { return _winResultModel.AnnualRatioBG; }
            set
            {
                _winResultModel.AnnualRatioBG = value;
                Changed(nameof(AnnualRatioBG));
            }
        }

        public string WinterExisting
        {
            get { return _winResultModel.WinterExisting; }
            set
            {
                _winResultModel.WinterExisting = value;
                Changed(nameof(WinterExisting));
            }
        }

        public string WinterProposed
        {
            get { return _winResultModel.WinterProposed; }
            set
            {
                _winResultModel.WinterProposed = value;
                Changed(nameof(WinterProposed));
            }
        }

        public string WinterRatio
        {
            get { return _winResultModel.WinterRatio; }
            set
            {
                _winResultModel.WinterRatio = value;
                Changed(nameof(WinterRatio));
            }
        }

        public string WinterRatioBG
        {
            get { return _winResultModel.WinterRatioBG; }
            set
            {
                _winResultModel.WinterRatioBG = value;
                Changed(nameof(WinterRatioBG));
            }
        }

        public List<Window> Windows
        {
            get { return _winResultModel.Windows; }
            set
            {
                _winResultModel.Windows = value;
                // SelectedWindow is set before Windows is announced, so BindWindowData has already
                // refreshed every text field. An empty list selects null, and BindWindowData then
                // returns at once, leaving the previous window's values and images on show.
                SelectedWindow = value.FirstOrDefault();
                Changed(nameof(Windows));
            }
        }

        public Window SelectedWindow
        {
            get { return _winResultModel.SelectedWindow; }
            set
            {
                _winResultModel.SelectedWindow = value;
                Changed(nameof(SelectedWindow));
                // Rebinding runs on every assignment, even of the same window, and rescans the
                // image folders each time.
                BindWindowData();
            }
        }

        public Dictionary<string, string> Images
        {
            get { return _winResultModel.Images; }
            set
            {
                _winResultModel.Images = value;
                Changed(nameof(Images));
                // An empty dictionary yields the default pair, whose Value is null, so ImagePath
                // becomes null.
                SelectedImage = value.FirstOrDefault();
            }
        }

        public KeyValuePair<string, string> SelectedImage
        {
            get { return _winResultModel.SelectedImage; }
            set
            {
                _winResultModel.SelectedImage = value;
                Changed(nameof(SelectedImage));
                ImagePath = value.Value;
                Changed(nameof(ImagePath));
            }
        }

        public string ImagePath
        {
            get { return _winResultModel.ImagePath; }
            set
            {
                _winResultModel.ImagePath = value;
                Changed(nameof(ImagePath));
            }
        }
        #endregion

        #region Methods
        private void Preview()
        {
            try
            {
                Process windowsPhotoViewerProcess = new Process();
                windowsPhotoViewerProcess.StartInfo.FileName = "rundll32.exe";
                // The viewer runs in its own process through rundll32, with the image path
                // appended after the entry point. The method returns without waiting for the
                // viewer to close, and a failure to start reaches the caller of the command.
                windowsPhotoViewerProcess.StartInfo.Arguments = "C:\\WINDOWS\\System32\\shimgvw.dll,ImageView_Fullscreen " + ImagePath;
                windowsPhotoViewerProcess.Start();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Populate window data
        /// </summary>
        public void InitializeData(List<Window> windows = null)
        {
            // A null list, as passed by the constructor, replaces the whole model and clears every
            // value, list and selection. A non-null list keeps the model and goes through the
            // Windows setter, which selects and binds its first window.
            if (windows == null)
            {
                _winResultModel = new Model.WinResultModel();
                return;
            }
            Windows = windows;
        }

        /// <summary>
        /// Bind data to UI controls
        /// </summary>
        public void BindWindowData()
        {
            // Index 0 of SkyComponents holds the existing figure and index 1 the proposed one. A
            // negative value means it was not calculated and is shown as n/a.
            if (SelectedWindow == null) return;
            VSCExisting = SelectedWindow.SkyComponents[0] < 0 ? "n/a" : $"{SelectedWindow.SkyComponents[0]:F2}";
            VSCProposed = SelectedWindow.SkyComponents[1] < 0 ? "n/a" : $"{SelectedWindow.SkyComponents[1]:F2}";
            // The ratio needs a positive existing value, so it never divides by zero. For existing
            // 40 and proposed 30 it reads 75.00%.
            VSCRatio = SelectedWindow.SkyComponents[0] <= 0 || SelectedWindow.SkyComponents[1] < 0 ? "n/a" : $"{SelectedWindow.SkyComponents[1] / SelectedWindow.SkyComponents[0] * 100:F2}%";
            // Green when the proposed value is at least 27, or when it keeps at least 80% of the
            // existing value. For example, existing 30 and proposed 24 passes, while 30 and 23
            // fails. An existing value never calculated (-1, as in every self test) keeps nothing.
            VSCRatioBG = SelectedWindow.SkyComponents[1] >= 27 || SelectedWindow.SkyComponents[0] >= 0 && SelectedWindow.SkyComponents[1] >= 0.8 * SelectedWindow.SkyComponents[0] ? "LightGreen" :
          "IndianRed";
            AnnualExisting = SelectedWindow.SunlightAnnualExisting < 0 ? "n/a" : $"{SelectedWindow.SunlightAnnualExisting:F2}";
            AnnualProposed = SelectedWindow.SunlightAnnualProposed < 0 ? "n/a" : $"{SelectedWindow.SunlightAnnualProposed:F2}";
            AnnualRatio = SelectedWindow.SunlightAnnualExisting <= 0 || SelectedWindow.SunlightAnnualProposed < 0 ? "n/a" : $"{SelectedWindow.SunlightAnnualProposed / SelectedWindow.SunlightAnnualExisting * 100:F2}%";
            // Because && binds tighter than ||, a proposed value of at least 25 passes on its own.
            // For existing 40 and proposed 30 the result is green by that threshold alone.
            AnnualRatioBG = SelectedWindow.SunlightAnnualProposed >= 25 || SelectedWindow.SunlightAnnualExisting >= 0 && SelectedWindow.SunlightAnnualProposed >= 0.8 * SelectedWindow.SunlightAnnualExisting ? "LightGreen" :
          "IndianRed";
            WinterExisting = SelectedWindow.SunlightWinterExisting < 0 ? "n/a" : $"{SelectedWindow.SunlightWinterExisting:F2}";
            WinterProposed = SelectedWindow.SunlightWinterProposed < 0 ? "n/a" : $"{SelectedWindow.SunlightWinterProposed:F2}";
            WinterRatio = SelectedWindow.SunlightWinterExisting <= 0 || SelectedWindow.SunlightWinterProposed < 0 ? "n/a" : $"{SelectedWindow.SunlightWinterProposed / SelectedWindow.SunlightWinterExisting * 100:F2}%";
            // The winter test uses a threshold of 5. For existing 6 and proposed 4, 4 is below 5
            // and below 4.8, so the result is IndianRed.
            WinterRatioBG = SelectedWindow.SunlightWinterProposed >= 5 || SelectedWindow.SunlightWinterExisting >= 0 && SelectedWindow.SunlightWinterProposed >= 0.8 * SelectedWindow.SunlightWinterExisting ? "LightGreen" :
          "IndianRed";

            //Images
            var imgs = new List<string>();
            // Images are collected in this fixed folder order. A missing folder returns null and
            // is skipped, so a window with no diagrams ends up with an empty dictionary.
            var winDiagrams = GetWindowImages(_waldImgsDir, "VSC", SelectedWindow.UniqueId);
            if (winDiagrams != null) imgs.AddRange(winDiagrams);
            winDiagrams = GetWindowImages(_waldImgsDir, "HSC", SelectedWindow.UniqueId);
            if (winDiagrams != null) imgs.AddRange(winDiagrams);
            winDiagrams = GetWindowImages(_waldImgsDir, CalculationType.ADF.ToString(), SelectedWindow.UniqueId);
            if (winDiagrams != null) imgs.AddRange(winDiagrams);
            winDiagrams = GetWindowImages(_waldImgsDir, CalculationType.Winter.ToString(), SelectedWindow.UniqueId);
            if (winDiagrams != null) imgs.AddRange(winDiagrams);
            winDiagrams = GetWindowImages(_waldImgsDir, CalculationType.APSH.ToString(), SelectedWindow.UniqueId);
            if (winDiagrams != null) imgs.AddRange(winDiagrams);

            if (imgs.HasElement())
            {
                var imgsDic = new Dictionary<string, string>();
                for (int i = 0; i < imgs.Count; i++)
                {
                    var img = imgs[i];
                    var delimiter = img.LastIndexOf('\\');
                    // The key is the file name after the last backslash; for C:\job\VSC\a-12.png
                    // it is a-12.png. Keys must be unique, so two folders holding files with the
                    // same name make Add throw.
                    imgsDic.Add(img.Substring(delimiter + 1, img.Length - delimiter - 1), img);
                }
                if (!string.IsNullOrWhiteSpace(_imgSort))
                {
                    imgsDic.OrderBy(kpv => kpv.Key == _imgSort);
                }
                // Assigning through the property, rather than the model, selects the first entry
                // and updates ImagePath.
                Images = imgsDic;
            }
            else Images = new Dictionary<string, string>();
        }

        private string[] GetWindowImages(string imageFolder, string diagramName, string id)
        {
            // The folder is the diagram folder joined with the type name, for example
            // BriroliaDiagrams\VSC beneath the job folder.
            var winDiagramFolder = Path.Combine(imageFolder, diagramName);

            if (Directory.Exists(winDiagramFolder))
            {
                // ADF files are matched with "-{id}-" followed by more text. Every other folder
                // takes "-{id}." directly before the extension and, for a roof light's two halves,
                // "-{id}-" too. For id 12, "a-12.png" and "a-12-North.png" match.
                return diagramName != CalculationType.ADF.ToString()
                    ? Directory.GetFiles(winDiagramFolder, $"*-{id}.*").Concat(Directory.GetFiles(winDiagramFolder, $"*-{id}-*")).ToArray()
                    : Directory.GetFiles(winDiagramFolder, $"*-{id}-*");
            }
            // A missing folder is signalled by null rather than an empty array, and BindWindowData
            // checks for it before each AddRange.
            return null;
        }
        #endregion
    }
}
