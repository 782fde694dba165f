/*
 * Builds key/value entries from a dictionary, each value scaled by a multiplier, and tracks one
 * selected entry that a view binds through CurrentItem or CurrentIndex. The constructor picks the
 * starting selection by key, ignoring case. Setting either property raises PropertyChanged for
 * both and then CurrentItemChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace ZENVELORHelper.WPFCustomControls.Model
{
    /// <summary>
    /// The entries of a key/value combo box and its selection. Each value is shown multiplied by
    /// valueMultiplier (1000 shows 2.5 as 2500); CurrentItemChanged is raised when the selection
    /// changes.
    /// </summary>
    public class ComboBoxKVPViewModel : INotifyPropertyChanged
    {
        ObservableCollection<ComboBoxKVP> _comboBoxKVPs;
        ComboBoxKVP _currentItem;

        public ComboBoxKVPViewModel(Dictionary<string, double> dictionary, int valueMultiplier, string selectedKey, bool showValueWithKey)
        {
            // A null dictionary gives an empty list, and entries keep the dictionary's order. For
            // example, value 0.25 with multiplier 1000 is stored as 250.
            _comboBoxKVPs = new ObservableCollection<ComboBoxKVP>(
                (dictionary ?? new Dictionary<string, double>()).Select(kv => new ComboBoxKVP(kv.Key, kv.Value * valueMultiplier, showValueWithKey)));
            // When no key matches, the selection stays null and CurrentIndex reads -1. Setting the
            // field directly here raises no events.
            _currentItem = _comboBoxKVPs.FirstOrDefault(x => string.Equals(x.Key, selectedKey, StringComparison.OrdinalIgnoreCase));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler CurrentItemChanged;

        public ObservableCollection<ComboBoxKVP> ComboBoxKVPs
        {
            get { return _comboBoxKVPs; }
            set
            {
                // The selection is not checked against the new list, so CurrentIndex reads -1
                // while the old entry is not in it.
                _comboBoxKVPs = value;
                OnPropertyChanged(nameof(ComboBoxKVPs));
            }
        }

        public ComboBoxKVP CurrentItem
        {
            get { return _currentItem; }
            set
            {
                // Only the same instance counts as unchanged. A different entry with an equal key
                // still raises every event.
                if (ReferenceEquals(_currentItem, value))
                    return;
                _currentItem = value;
                OnPropertyChanged(nameof(CurrentItem));
                OnPropertyChanged(nameof(CurrentIndex));
                CurrentItemChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The position of the selection, -1 when nothing is selected.</summary>
        public int CurrentIndex
        {
            get { return _currentItem == null ? -1 : _comboBoxKVPs.IndexOf(_currentItem); }
            // An index outside the list, such as -1 or Count, clears the selection instead of
            // throwing.
            set { CurrentItem = value >= 0 && value < _comboBoxKVPs.Count ? _comboBoxKVPs[value] : null; }
        }

        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
