using System;
using System.Windows;

namespace ZENVELOR
{
    /// <summary>
    /// Loads the XAML of a view base class (RegisterDialogBase, ModifyDialogBase) into an
    /// instance, which may be of a product's derived view in another assembly.
    /// </summary>
    public static class ViewExtensions
    {
        public static void LoadViewFromUri(this FrameworkElement view, string baseUri)
        {
            Application.LoadComponent(view, new Uri(baseUri, UriKind.Relative));
        }
    }
}
