namespace ZENVELORHelper.WPFCustomControls.Model
{
    /// <summary>A combo box entry: the text shown (Item) and the number it stands for (Value).</summary>
    public class ComboBoxEntry
    {
        public ComboBoxEntry(int value, string item)
        {
            Value = value;
            Item = item;
        }

        public int Value { get; set; }

        public string Item { get; set; }

        public override string ToString() => Item;
    }
}
