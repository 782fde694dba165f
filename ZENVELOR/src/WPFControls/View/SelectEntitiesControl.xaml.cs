using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using static BridaNex.Helper;
using ZENVELOR.UIBase;
using ZENVELOR.WPFControls.ViewModel;
using ZENVELORHelper;

namespace ZENVELOR.WPFControls.View
{
    /// <summary>
    /// Picks a building, floor, entity or attribute name for the register and modify dialogs. The
    /// first entry is the "none" text (for example "All Buildings") when one is given.
    /// </summary>
    public partial class SelectEntitiesControl : UserControl
    {
        private readonly ZENVELORBase uiBase;
        private readonly ParameterMapName parameterName;
        private readonly EntityType entityType;
        private string noneEntryText;

        /// <summary>
        /// Raised (sender: the EntityType) when a name list of the model changed, so the open
        /// dialogs reload that list.
        /// </summary>
        public static EventHandler<ParameterMapName> ParameterListChangedEvent;

        public SelectEntitiesVM EntityInfoViewModel { get; } = new SelectEntitiesVM();

        public SelectEntitiesControl(ParameterMapName parameterName, EntityType entityType, List<string> entries, string column1Text,
                                     string displayLabel, ZENVELORBase uiBase, string selectedEntry = "", string noneEntryText = "", bool isEditable = false, object tag = null)
        {
            InitializeComponent();
            this.uiBase = uiBase;
            this.parameterName = parameterName;
            this.entityType = entityType;
            displayLabelControl.Content = displayLabel + ":";
            // An editable list also takes a name that is not in it yet (a new building, for example).
            comboBox_Entries.IsEditable = isEditable;
            DataContext = EntityInfoViewModel;
            UpdateEntries(entries, null, noneEntryText);
            if (!string.IsNullOrWhiteSpace(selectedEntry))
                SetCurrentEntry(selectedEntry);
        }

        public string CurrentName => EntityInfoViewModel.CurrentName ?? string.Empty;

        /// <summary>
        /// Fills the list: the "none" text, then entries, then the names of otherEntries not yet
        /// listed. The current name stays selected while it is still listed.
        /// </summary>
        public void UpdateEntries(List<string> entries, List<string> otherEntries = null, string noneEntryText = null)
        {
            if (noneEntryText != null)
                this.noneEntryText = noneEntryText;
            var current = CurrentName;
            var list = new List<string>();
            if (!string.IsNullOrEmpty(this.noneEntryText))
                list.Add(this.noneEntryText);
            foreach (var name in (entries ?? new List<string>()).Concat(otherEntries ?? new List<string>()))
            {
                if (!string.IsNullOrEmpty(name) && !list.Contains(name))
                    list.Add(name);
            }
            EntityInfoViewModel.ComboBoxEntries = new ObservableCollection<string>(list);
            var index = list.IndexOf(current);
            EntityInfoViewModel.CurrentIndex = index >= 0 ? index : (list.Count > 0 ? 0 : -1);
        }

        /// <summary>
        /// Selects name, adding it to the list when it is missing.
        /// </summary>
        public void SetCurrentEntry(string name)
        {
            if (name == null)
                return;
            AppendEntry(name);
            EntityInfoViewModel.CurrentIndex = EntityInfoViewModel.ComboBoxEntries.IndexOf(name);
        }

        public void AppendEntry(string name)
        {
            if (!EntityInfoViewModel.ComboBoxEntries.Contains(name))
                EntityInfoViewModel.ComboBoxEntries.Add(name);
        }

        /// <summary>
        /// Selects the entry after the current one (the first after the last).
        /// </summary>
        public void SetNextEntry()
        {
            var count = EntityInfoViewModel.ComboBoxEntries.Count;
            if (count > 0)
                EntityInfoViewModel.CurrentIndex = (EntityInfoViewModel.CurrentIndex + 1) % count;
        }

        /// <summary>
        /// Shows and selects "*VARIES*" (the selected entities hold different names), or removes it.
        /// </summary>
        public void ToggleVariesEntry(bool showVaries)
        {
            if (showVaries)
                SetCurrentEntry(UIHelper.Varies);
            else
                EntityInfoViewModel.ComboBoxEntries.Remove(UIHelper.Varies);
        }

        public void SubscribeToDropDownClosed(EventHandler handler)
        {
            comboBox_Entries.DropDownClosed += handler;
        }

        public void UnSubscribeToDropDownClosed(EventHandler handler)
        {
            comboBox_Entries.DropDownClosed -= handler;
        }
    }

    /// <summary>
    /// The names a SelectEntitiesControl lists and the selected one.
    /// </summary>
    public class SelectEntitiesVM : ViewModelBase
    {
        private ObservableCollection<string> comboBoxEntries = new ObservableCollection<string>();
        private int currentIndex = -1;
        private string currentName;

        public ObservableCollection<string> ComboBoxEntries { get { return comboBoxEntries; } set { comboBoxEntries = value; Changed(); } }

        public int CurrentIndex
        {
            get { return currentIndex; }
            set
            {
                currentIndex = value;
                Changed();
                if (value >= 0 && value < comboBoxEntries.Count)
                    CurrentName = comboBoxEntries[value];
            }
        }

        public string CurrentName { get { return currentName; } set { currentName = value; Changed(); } }
    }
}
