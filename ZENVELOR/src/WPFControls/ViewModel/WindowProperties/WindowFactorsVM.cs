/*
 * Shows a window's exposure type, inclination, daylight loss, special factor and maintenance
 * factor as combo-box indices and text for a WPF dialog, backed by a WindowFactor model. The
 * constructor, or SetDetail with a null reference, loads one window. Calls with a reference window
 * mark differing fields with "*VARIES*", or with index -1 for inclination. Changing inclination,
 * exposure or daylight loss recomputes the maintenance factor on a scratch Window and raises
 * MaintenanceFactorChangeEvent. GetDetail writes exposure, daylight loss and special factor back
 * into a Window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ZENVELORHelper.WPFCustomControls.Model;
using static BridaNex.Helper;
using ZENVELOR.WPFControls.Model;

using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using ZENVELORHelper;
using BridaNex;

namespace ZENVELOR.WPFControls.ViewModel.WindowProperties
{
    public class WindowFactorsVM : ViewModelBase
    {

        /// <summary>
        /// Raised with the maintenance-factor text when it is recomputed or marked "*VARIES*";
        /// nothing can subscribe before the constructor's own load runs, so that load raises
        /// nothing.
        /// </summary>
        public EventHandler<string> MaintenanceFactorChangeEvent;
        private WindowFactor windowFactor;
        int _currentExposureIndex;
        int _currentInclinationIndex;
        public ObservableCollection<ComboBoxEntry> ExposureTypeEntries  { get; set; }
        public ObservableCollection<WindowInclination> WindowInclinationEntries { get; set; }

        public int CurrentExposureIndex
        {
            get => _currentExposureIndex;
            set
            {
                if(_currentExposureIndex == value )
                {
                    return;
                }
                _currentExposureIndex = value;
                Changed("CurrentExposureIndex");
                // Only the three real exposure types lead to a recompute; the "*VARIES*" entry
                // added by the two-window SetDetail sits at index 3 and is skipped.
                if(CurrentExposureIndex < exposureTypes.Count)
                {
                    UpdateMaintenanceFactor();
                }
            }
        }
        public int CurrentInclinationIndex
        { 
            get => _currentInclinationIndex;
            set
            {
                if (_currentInclinationIndex == value)
                    return;
                _currentInclinationIndex = value;
                Changed("CurrentInclinationIndex");
                // -1 means the inclinations differ across the selection, so no single maintenance
                // factor can be derived; the same holds while the exposure shows "*VARIES*".
                if (_currentInclinationIndex >= 0 && _currentExposureIndex < exposureTypes.Count)
                {
                    UpdateMaintenanceFactor();
                }
            }
        }

        public string DayLightLoss
        {
            get => windowFactor.DayLightLoss;
            set
            {
                windowFactor.DayLightLoss = value;
                // Recomputes only when inclination is not -1 and exposure is a real type. The
                // model is updated first because UpdateMaintenanceFactor reads DayLightLoss back
                // through GetDetail.
                if (_currentInclinationIndex >= 0 && _currentExposureIndex >= 0 && _currentExposureIndex < exposureTypes.Count)
                {
                    UpdateMaintenanceFactor();
                }
                Changed("DayLightLoss");
            }
        }
        public string SpecialFactor
        {
            get => windowFactor.SpecialFactor;
            set
            {
                windowFactor.SpecialFactor = value;
                Changed("SpecialFactor");
            }
        }
        public string MaintenanceFactor
        {
            get => windowFactor.MaintenanceFactor;
            set
            {
                windowFactor.MaintenanceFactor = value;
                Changed("MaintenanceFactor");
            }
        }


        /// <summary>
        /// Maps exposure names to the integer stored in Window.ExposureMultiplierType; its Count of
        /// 3 is the boundary between real exposure indices and the "*VARIES*" entry.
        /// </summary>
        Dictionary<string, int> exposureTypes = new Dictionary<string, int>() 
        { 
            { "Normal", 0},
            { "Rain", 1},
            { "Snow", 2 }
        };

        public WindowFactorsVM(DrasaVan.DataAccessLayer.Framework.Window win)
        {
            windowFactor = new WindowFactor();
            ExposureTypeEntries = new ObservableCollection<ComboBoxEntry>();
            foreach (var item in exposureTypes )
            {
                ExposureTypeEntries.Add(new ComboBoxEntry(item.Value, item.Key));
            }
            WindowInclinationEntries = new ObservableCollection<BridaNex.Helper.WindowInclination>
            {
                BridaNex.Helper.WindowInclination.Vertical,
                BridaNex.Helper.WindowInclination.MoreVert,
                 BridaNex.Helper.WindowInclination.MoreHoriz,
            };
            SetDetail(win);
        }
        void SetDetail( DrasaVan.DataAccessLayer.Framework.Window win)
        {
            // Drops a "*VARIES*" entry left by an earlier comparison, so a fresh load offers only
            // the real exposure types.
            var item = ExposureTypeEntries.Where(x => x.Item == "*VARIES*").FirstOrDefault();
            if (item != null)
            {
                ExposureTypeEntries.Remove(item);
            }
            

            CurrentInclinationIndex = Convert.ToInt32( win.WindowInclination);
            int index = win.ExposureMultiplierType < exposureTypes.Count ?  win.ExposureMultiplierType : 0;
            CurrentExposureIndex = index;
            // Daylight loss is a fraction on the window and a percentage in the dialog, e.g. 0.05
            // shows as 5.
            DayLightLoss = UIHelper.WrapNumberToText(win.DaylightLoss * 100d, 3);
            SpecialFactor = UIHelper.WrapNumberToText(win.SpecialExposureMultiplier, 3);
            // Set last on purpose: the setters above may each recompute MaintenanceFactor, and
            // this line replaces that result with the window's stored value.
            MaintenanceFactor = UIHelper.WrapNumberToText(win.MaintenanceFactor, 3);
        }

        public void SetDetail(DrasaVan.DataAccessLayer.Framework.Window currentWindow, DrasaVan.DataAccessLayer.Framework.Window referenceWindow)
        {

            if(referenceWindow == null)
            {
                SetDetail(currentWindow);
                return;
            }

            if(!currentWindow.DaylightLoss.IsEqual(referenceWindow.DaylightLoss))
            {
                DayLightLoss = "*VARIES*";
            }
            if(currentWindow.WindowInclination != referenceWindow.WindowInclination)
            {
                CurrentInclinationIndex = -1;
            }
            // Exposure types are compared as doubles. On a difference, a "*VARIES*" entry is added
            // once, with value and index equal to the count at that time (3 after a fresh load),
            // and selected; that index is not below exposureTypes.Count, so no recompute follows.
            if(!((double)currentWindow.ExposureMultiplierType).IsEqual(referenceWindow.ExposureMultiplierType))
            {
                var item = ExposureTypeEntries.Where(x => x.Item == "*VARIES*").FirstOrDefault();
                if (item == null)
                {
                    ExposureTypeEntries.Add(new ComboBoxEntry(ExposureTypeEntries.Count, "*VARIES*"));
                }
                CurrentExposureIndex = ExposureTypeEntries.Count - 1;
            }
            if(!currentWindow.SpecialExposureMultiplier.IsEqual(referenceWindow.SpecialExposureMultiplier))
            {
                SpecialFactor = "*VARIES*";
            }
            // Checked last, so "*VARIES*" overrides any factor the DayLightLoss setter recomputed
            // above, and listeners learn the factor is mixed.
            if (!currentWindow.MaintenanceFactor.IsEqual(referenceWindow.MaintenanceFactor))
            {
                MaintenanceFactor = "*VARIES*";
                MaintenanceFactorChangeEvent?.Invoke(this, MaintenanceFactor);
            }

        }

        public void GetDetail(DrasaVan.DataAccessLayer.Framework.Window win)
        {
            // The "*VARIES*" index 3 leaves the window's exposure type unchanged; inclination and
            // maintenance factor are never written here.
            if(CurrentExposureIndex < 3)
            {
                win.ExposureMultiplierType = CurrentExposureIndex;
            }

            // The text is in percent, so the window's current fraction is scaled by 100 to the
            // same unit for the call, and the parsed result is divided back: "5" gives 0.05.
            win.DaylightLoss = UIHelper.Parse(DayLightLoss, win.DaylightLoss * 100d) / 100d;
            win.SpecialExposureMultiplier = UIHelper.Parse(SpecialFactor, win.SpecialExposureMultiplier);
        }
        void UpdateMaintenanceFactor()
        {
            // A scratch Window gets the dialog's exposure, daylight loss and special factor
            // through GetDetail plus a face normal chosen from the inclination; its
            // MaintenanceFactor is then read back as text, and the edited window is not touched.
            DrasaVan.DataAccessLayer.Framework.Window windowToUpdate = new DrasaVan.DataAccessLayer.Framework.Window();
            windowToUpdate.FileVersion = "1.5.0.0";
            GetDetail(windowToUpdate);
            windowToUpdate.Face = new DrasaVan.DataAccessLayer.Framework.Face();

            
            // MoreHoriz gets the straight-up normal (0,0,1), MoreVert the tilted (0.5,0.5,1), and
            // every other index, including Vertical and -1, the level (0.5,0.5,0) with no upward
            // part.
            if(CurrentInclinationIndex == (int)WindowInclination.MoreHoriz)
            {
                windowToUpdate.Face.Normal = new DrasaVan.DataAccessLayer.Framework.Vector(0, 0, 1);
            }
            else
            {
                if(CurrentInclinationIndex == (int)WindowInclination.MoreVert)
                {
                    windowToUpdate.Face.Normal = new DrasaVan.DataAccessLayer.Framework.Vector(0.5, 0.5, 1);
                }
                else
                {
                    windowToUpdate.Face.Normal = new DrasaVan.DataAccessLayer.Framework.Vector(0.5, 0.5, 0);
                }              
            }
            MaintenanceFactor = UIHelper.WrapNumberToText(windowToUpdate.MaintenanceFactor, 3);
            MaintenanceFactorChangeEvent?.Invoke(this, MaintenanceFactor);
        }

    }
}
