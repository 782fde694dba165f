/*
 * A WPF user control that shows a labelled combo box of string-to-number pairs held in a
 * ComboBoxKVPViewModel, which is also its data context. Callers select, append or replace entries
 * through the view model's ComboBoxKVPs collection and CurrentItem. The edit button copies the
 * entries into a case-insensitive dictionary and opens a WinForms dialog on it. It divides the
 * returned values by valueMultiplier, rebuilds the entries, hands the map to uiBase and then
 * raises the static change event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Forms;
using static BridaNex.Helper;
using ZENVELOR.CommonForms;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.ViewModel;
using ZENVELORHelper.WPFCustomControls.Model;

namespace ZENVELOR.WPFControls.View
{
    public partial class SelectKVPsControl : System.Windows.Controls.UserControl
    {
        #region Variables
        private ZENVELORBase uiBase;
        public ComboBoxKVPViewModel KvpViewModel { get; private set; }
        private bool showValueWithKey;
        private bool showRecreateFromModel;
        private ParameterMapName parameterName;
        private string column1Text = "";
        private string column2Text = "";
        private int valueMultiplier = 1;
        /// <summary>
        /// Static, so one handler list is shared by every instance. The sender argument carries an
        /// EntityType rather than the control itself.
        /// </summary>
        public static EventHandler<ParameterMapName> ParameterKVPChangedEvent;
        #endregion Variables

        #region Constructors
        public SelectKVPsControl(ParameterMapName parameterName, Dictionary<string, double> dictionary, string displayLabel,
                                 string column1Text, string column2Text, ZENVELORBase uiBase, string selectedKey = "",
                                 bool showValueWithKey = false, bool showRecreateFromModel = false, int valueMultiplier = 1)
        {
            InitializeComponent();

            this.uiBase = uiBase;
            this.parameterName = parameterName;
            this.column1Text = column1Text;
            this.column2Text = column2Text;
            this.valueMultiplier = valueMultiplier;
            this.showValueWithKey = showValueWithKey;
            this.showRecreateFromModel = showRecreateFromModel;

            displayLabelControl.Content = displayLabel + ":";

            //Load the current selected key of null or missing is provided
            if ((string.IsNullOrWhiteSpace(selectedKey) ||
                !dictionary.Keys.Contains(selectedKey, StringComparer.OrdinalIgnoreCase)))
            {
                // Used when no key was given or the key is absent, matching case-insensitively. On
                // an empty dictionary this yields null.
                selectedKey = dictionary.Keys.FirstOrDefault();
            }

            KvpViewModel = new ComboBoxKVPViewModel(dictionary, valueMultiplier, selectedKey, showValueWithKey);
            DataContext = KvpViewModel;
        }
        #endregion Constructors


        #region Functions
        public void AppendEntry(string key, double value)
        {
            //Prevent duplicate entries
            if (KvpViewModel.ComboBoxKVPs.Where(x => x.Key == key).FirstOrDefault() != null)
            {
                return;
            }

            // Appended entries always pass false for the third flag, whatever showValueWithKey is.
            KvpViewModel.ComboBoxKVPs.Add(new ComboBoxKVP(key, value, false));
        }
        public void SetCurrentItem(string key, bool appendIfMissing = false, double newValue = double.MinValue)
        {
            // When the key is absent and appendIfMissing is false, item stays null and CurrentItem
            // is cleared. CurrentKey then returns "" and CurrentValue returns -1.
            var item = KvpViewModel.ComboBoxKVPs.Where(x => x.Key == key).FirstOrDefault();

            //Add item if missing
            if (item == null &&
                appendIfMissing)
            {
                // If the caller passes no newValue, the entry is added with double.MinValue.
                KvpViewModel.ComboBoxKVPs.Add(new ComboBoxKVP(key, newValue, showValueWithKey));
                item = KvpViewModel.ComboBoxKVPs.Where(x => x.Key == key).FirstOrDefault();
            }

            KvpViewModel.CurrentItem = item;
        }

        public void SetCurrentItem(double value, bool appendIfMissing = false, string newKey = "")
        {
            // Uses exact double equality, so the first entry with that value wins, and a value
            // that differs only by rounding will not match.
            var item = KvpViewModel.ComboBoxKVPs.Where(x => x.Value == value).FirstOrDefault();

            //Add item if missing
            if (item == null &&
                appendIfMissing)
            {
                KvpViewModel.ComboBoxKVPs.Add(new ComboBoxKVP(newKey, value, showValueWithKey));
                item = KvpViewModel.ComboBoxKVPs.Where(x => x.Value == value).FirstOrDefault();
            }

            KvpViewModel.CurrentItem = item;
        }

        public void ToggleVariesEntry(bool showVaries)
        {
            // "*VARIES*" is a marker entry with value -1, used when no single value applies; the
            // edit button leaves it out of the dialog.
            var variesItem = KvpViewModel.ComboBoxKVPs.Where(x => x.Key == "*VARIES*").FirstOrDefault();

            if (showVaries)
            {
                if (variesItem == null)
                {
                    KvpViewModel.ComboBoxKVPs.Add(new ComboBoxKVP("*VARIES*", -1d, false));
                }

                // Showing the marker always selects it, whether it was just added or already
                // present.
                KvpViewModel.CurrentItem = KvpViewModel.ComboBoxKVPs.Where(x => x.Key == "*VARIES*").FirstOrDefault();
            }
            else
            {
                if (variesItem != null)
                {
                    // Hiding only removes the entry; CurrentItem is not set to anything else here.
                    KvpViewModel.ComboBoxKVPs.Remove(variesItem);
                }
            }
        }

        public int CurrentIndex
        {
            get { return KvpViewModel.CurrentIndex; }
        }


        public string CurrentKey
        {
            // The key is trimmed, so callers never see leading or trailing spaces.
            get { return KvpViewModel.CurrentItem != null ? KvpViewModel.CurrentItem.Key.Trim() : ""; }
        }

        public double CurrentValue
        {
            // Returns -1 when nothing is selected, the same value the *VARIES* entry holds.
            get { return KvpViewModel.CurrentItem != null ? KvpViewModel.CurrentItem.Value : -1d;}
        }


        public void SetDisplayLabelWidth(int width)
        {
            displayLabelControl.Width = width;
        }
        public void SubscribeToCurrentItemChanged(EventHandler CurrentItemChangedEventHandler)
        {
            KvpViewModel.CurrentItemChanged += CurrentItemChangedEventHandler;
        }
        public void UnSubscribeToCurrentItemChanged(EventHandler CurrentItemChangedEventHandler)
        {
            KvpViewModel.CurrentItemChanged -= CurrentItemChangedEventHandler;
        }

        public void UpdateEntries(Dictionary<string, double> dictionary)
        {
            // Keeps the current selection when its key, compared case-insensitively, still exists;
            // otherwise it falls back to the first new key.
            var currentKey = CurrentKey;

            if ((string.IsNullOrWhiteSpace(currentKey) ||
                !dictionary.Keys.Contains(currentKey, StringComparer.OrdinalIgnoreCase)))
            {
                currentKey = dictionary.Keys.FirstOrDefault();
            }

             // A temporary view model does the construction. Its collection and selection are then
             // copied into the existing KvpViewModel, so the data context and CurrentItemChanged
             // subscribers stay attached.
             var tempKvpViewModel = new ComboBoxKVPViewModel(dictionary, valueMultiplier, currentKey, showValueWithKey);
             KvpViewModel.ComboBoxKVPs = tempKvpViewModel.ComboBoxKVPs;

             if (tempKvpViewModel.CurrentItem != null)
             {
                 KvpViewModel.CurrentItem = tempKvpViewModel.CurrentItem;
             }
             else
             {
                 // Reached when the new dictionary gives no current item, for example when it is
                 // empty.
                 KvpViewModel.CurrentIndex = 0;
             }
        }
        #endregion Functions

        #region WPF
        private void button_EditKvps_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Case-insensitive, so keys that differ only by case collapse into one, and the later
            // value wins.
            var dictionary = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);

            //Prepopulated dict to pass to edit dlg
            foreach (var item in KvpViewModel.ComboBoxKVPs)
            {
                //Skip *Varies entry, entities don't have this entry
                if (item.Key != "*VARIES*")
                {
                    dictionary[item.Key] = item.Value;
                }
            }

            dictionary = OpenEditParameterDialog(dictionary);

            //Return if nothing provided
            if (dictionary == null)
            {
                return;
            }

            foreach(var key in dictionary.Keys.ToList())
            {
                // For example, with a multiplier of 100, a value of 50 returned by the dialog is
                // stored as 0.5.
                dictionary[key] = dictionary[key] / valueMultiplier;
            }

            UpdateEntries(dictionary);
            // The parameter map receives the same divided values that the combo box now shows.
            uiBase.UpdateParameterMap(parameterName, dictionary);

            //Let the UI know
            var entityType = parameterName == ParameterMapName.ITEM_FUNCTION_MAP ? EntityType.ITEM : EntityType.PROCESS;
            // ITEM_FUNCTION_MAP reports EntityType.ITEM; every other map name reports PROCESS.
            ParameterKVPChangedEvent?.Invoke(entityType, parameterName);
        }

        private Dictionary<string, double> OpenEditParameterDialog(Dictionary<string, double> entityNameMap)
        {
            var dlg = new EditParametersFrm(parameterName, entityNameMap, column1Text, column2Text, uiBase, showRecreateFromModel);
            var openResult = DialogResult.Retry;
            // The same dialog instance is shown again for as long as it returns Retry.
            while (openResult == DialogResult.Retry)
            {
                openResult = dlg.ShowDialog();
            }

            // Only OK returns the edited map; any other result yields null, which the caller
            // treats as a cancel.
            var changesMade = openResult == DialogResult.OK ? dlg.GetParametersMap() : null;
            // The map is read before disposal, because the form cannot be used afterwards.
            dlg.Dispose();

            return changesMade;
        }

        #endregion WPF
    }
}
