using System.Globalization;

namespace ZENVELORHelper.WPFCustomControls.Model
{
    /// <summary>A key and its number, shown as the key, or as "key (value)" when the value is shown with it.</summary>
    public class ComboBoxKVP
    {
        public ComboBoxKVP(string key, double value, bool showValueWithKey)
        {
            Key = key;
            Value = value;
            ShowValueWithKey = showValueWithKey;
        }

        public string Key { get; set; }

        public double Value { get; set; }

        public bool ShowValueWithKey { get; set; }

        public override string ToString()
        {
            return ShowValueWithKey ? string.Format(CultureInfo.CurrentCulture, "{0} ({1})", Key, Value) : Key;
        }
    }
}
