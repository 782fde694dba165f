/*
 * Mirrors a window's VSC, APSH, SE and ADF offsets, its calculation height and two centre options
 * as bindable properties over a WindowOffsets model, each setter raising Changed. The constructor,
 * or SetDetail with a null reference, copies one window in. Calls with a reference window replace
 * differing numbers with "*VARIES*" and append " *VARIES*" to a centre option's label when its
 * flag differs. GetDetail writes the values back, skipping any centre flag whose label carries
 * that suffix.
 */
using BridaNex;
using System.Windows;
using ZENVELORHelper.WPFCustomControls.Model;
using static BridaNex.Helper;
using ZENVELOR.WPFControls.Model;

using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using ZENVELORHelper;

namespace ZENVELOR.WPFControls.ViewModel.WindowProperties
{
    public class WindowOffsetsVM : ViewModelBase
    {
        /// <summary>
        /// Backing store for every bound property except OffsetGroupBoxVisibility, which has its
        /// own field and is not set anywhere in this class.
        /// </summary>
        WindowOffsets windowOffset;
        public bool IsVscApshCentre
        {
            get
            {
                return windowOffset.IsVscApshCentre;
            }
            set
            {
                windowOffset.IsVscApshCentre = value;
                Changed("IsVscApshCentre");
            }
        }

        public string VscApshCentreName
        {
            get
            {
                return windowOffset.VscApshCentreName;
            }
            set
            {
                windowOffset.VscApshCentreName = value;
                Changed("VscApshCentreName");
            }
        }
        public bool IsSeCentre
        {
            get
            {
                return windowOffset.IsSeCentre;
            }
            set
            {
                windowOffset.IsSeCentre = value;
                Changed("IsSeCentre");
            }
        }

        public string SeCentreName
        {
            get
            {
                return windowOffset.SeCentreName;
            }
            set
            {
                windowOffset.SeCentreName = value;
                Changed("SeCentreName");
            }
        }


        public string CalculationHeight
        {
            get
            {
                return windowOffset.CalculationHeight;
            }
            set
            {
                windowOffset.CalculationHeight = value;
                Changed("CalculationHeight");
            }
        }

        public string VSCOffset
        {
            get
            {
                return windowOffset.VSCOffset;
            }
            set
            {
                windowOffset.VSCOffset = value;
                Changed("VSCOffset");
            }
        }
        public string APSHOffset
        {
            get
            {
                return windowOffset.APSHOffset;
            }
            set
            {
                windowOffset.APSHOffset = value;
                Changed("APSHOffset");
            }
        }
        public string SEOffset
        {
            get
            {
                return windowOffset.SEOffset;
            }
            set
            {
                windowOffset.SEOffset = value;
                Changed("SEOffset");
            }
        }
        public string ADFOffset
        {
            get
            {
                return windowOffset.ADFOffset;
            }
            set
            {
                windowOffset.ADFOffset = value;
                Changed("ADFOffset");
            }
        }
        /// <summary>
        /// SetDetail never reads this, so it keeps whatever the view last set; GetDetail copies it
        /// to Window.RecalculateOffsets.
        /// </summary>
        public bool ReCalculateOffsets
        {
            get
            {
                return windowOffset.ReCalculateOffsets;
            }
            set
            {
                windowOffset.ReCalculateOffsets = value;
                Changed("ReCalculateOffsets");
            }
        }


        Visibility offsetGroupBoxVisibility; 
        public Visibility OffsetGroupBoxVisibility
        {
            get
            {
                return offsetGroupBoxVisibility;
            }
            set
            {
                offsetGroupBoxVisibility = value;
                Changed("OffsetGroupBoxVisibility");
            }
        }

        /// <summary>
        /// The label text doubles as state: while it equals this default, the checkbox holds one
        /// real value, and once " *VARIES*" is appended, GetDetail leaves the window's flag alone.
        /// </summary>
        public string VscApshCentreDefaultName = "VSC APSH Centre";
        public string SeCentreDefaultName = "SE Centre";

        public WindowOffsetsVM(DrasaVan.DataAccessLayer.Framework.Window win)
        {
            windowOffset = new WindowOffsets();
            SetDetail(win);
        }

        void SetDetail(DrasaVan.DataAccessLayer.Framework.Window win)
        {
            // Names are reset first so a " *VARIES*" suffix from an earlier comparison is cleared
            // before a fresh load.
            VscApshCentreName = VscApshCentreDefaultName;
            IsVscApshCentre = win.VSCDaylightHeightCenterOption;            
            // Height is formatted with a second argument of 2 and the offsets with 3; APSHOffset
            // is filled from the window's SunOffset.
            CalculationHeight = UIHelper.WrapNumberToText(win.VSCHeightAboveFL, 2);

            SeCentreName = SeCentreDefaultName;
            IsSeCentre = win.IsSeWindowCentre;
            
            VSCOffset = UIHelper.WrapNumberToText(win.VSCOffset, 3);
            APSHOffset = UIHelper.WrapNumberToText(win.SunOffset, 3);
            SEOffset = UIHelper.WrapNumberToText(win.SEOffset, 3);
            ADFOffset = UIHelper.WrapNumberToText(win.ADFOffset, 3);
        }

        public void SetDetail(DrasaVan.DataAccessLayer.Framework.Window currentWindow, DrasaVan.DataAccessLayer.Framework.Window referenceWindow)
        {

            if (referenceWindow == null)
            {
                SetDetail(currentWindow);
                return;
            }

            // The default-name check means the suffix is appended only once, however many windows
            // differ.
            if (VscApshCentreName == VscApshCentreDefaultName && referenceWindow.VSCDaylightHeightCenterOption != currentWindow.VSCDaylightHeightCenterOption)
            {
                VscApshCentreName = VscApshCentreDefaultName + " *VARIES*";
            }
            if (SeCentreName == SeCentreDefaultName && referenceWindow.IsSeWindowCentre != currentWindow.IsSeWindowCentre)
            {
                SeCentreName = SeCentreDefaultName + " *VARIES*";
            }
            // Numeric fields compared with IsEqual show "*VARIES*" when they differ; matching
            // fields keep what was loaded before.
            if (!currentWindow.VSCHeightAboveFL.IsEqual(referenceWindow.VSCHeightAboveFL))
            {
                CalculationHeight = "*VARIES*";
            }
            if (!currentWindow.VSCOffset.IsEqual(referenceWindow.VSCOffset))
            {
                VSCOffset = "*VARIES*";
            }
            if (!currentWindow.SunOffset.IsEqual(referenceWindow.SunOffset))
            {
                APSHOffset = "*VARIES*";
            }
            if (!currentWindow.SEOffset.IsEqual(referenceWindow.SEOffset))
            {
                SEOffset = "*VARIES*";
            }
            if (!currentWindow.ADFOffset.IsEqual(referenceWindow.ADFOffset))
            {
                ADFOffset = "*VARIES*";
            }

        }
        public void GetDetail(DrasaVan.DataAccessLayer.Framework.Window win)
        {
            // A flag is written back only while its label is still the default, so with a varying
            // option the window's own flag is kept.
            if (VscApshCentreName == VscApshCentreDefaultName)
            {
                win.VSCDaylightHeightCenterOption = IsVscApshCentre;
                // The typed height is applied only when the centre option is off, and only inside
                // the default-name branch; a varying centre option therefore also leaves
                // VSCHeightAboveFL untouched.
                if (!win.VSCDaylightHeightCenterOption)
                {
                    win.VSCHeightAboveFL = UIHelper.Parse(CalculationHeight, win.VSCHeightAboveFL);
                }
            }
            if (SeCentreName == SeCentreDefaultName)
            {
                win.IsSeWindowCentre = IsSeCentre;
            }
            // Each offset is parsed from its text with the window's current value as the second
            // argument; the APSHOffset text feeds SunOffset.
            win.VSCOffset = UIHelper.Parse(VSCOffset, win.VSCOffset);
            win.SunOffset = UIHelper.Parse(APSHOffset, win.SunOffset);
            win.SEOffset = UIHelper.Parse(SEOffset, win.SEOffset);
            win.ADFOffset = UIHelper.Parse(ADFOffset, win.ADFOffset);
            win.RecalculateOffsets = ReCalculateOffsets;
        }

    }
}
