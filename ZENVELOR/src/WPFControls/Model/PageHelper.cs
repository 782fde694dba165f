/*
 * Adds a Size extension that subtracts per dimension, so 800x600 minus 100x50 gives 700x550.
 */
namespace ZENVELOR.WPFControls.Model
{
    using System.Windows;

    public static class PageHelper
    {
        public static Size Subtract(this Size s1, Size s2)
        {
            // Size rejects negative dimensions, so if s2 is larger than s1 on either axis, this
            // throws ArgumentException.
            return new Size(s1.Width - s2.Width, s1.Height - s2.Height);
        }
    }
}
