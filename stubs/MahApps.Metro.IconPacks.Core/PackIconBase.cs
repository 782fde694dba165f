// Stand-in for the MahApps.Metro.IconPacks.Core icon base (package not served): an icon control
// with a Kind; it draws no glyph (missing art is a blank placeholder).
using System.Windows;
using System.Windows.Controls;

[assembly: System.Windows.Markup.XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/iconpacks", "MahApps.Metro.IconPacks")]

namespace MahApps.Metro.IconPacks
{
    /// <summary>An icon control of a fixed size that draws nothing.</summary>
    public abstract class PackIconControlBase : Control
    {
        protected PackIconControlBase()
        {
            Width = 16;
            Height = 16;
            Focusable = false;
        }
    }

    /// <summary>An icon chosen by Kind.</summary>
    public abstract class PackIconBase<TKind> : PackIconControlBase
    {
        public static readonly DependencyProperty KindProperty =
            DependencyProperty.Register(nameof(Kind), typeof(TKind), typeof(PackIconBase<TKind>), new PropertyMetadata(default(TKind)));

        public TKind Kind
        {
            get { return (TKind)GetValue(KindProperty); }
            set { SetValue(KindProperty, value); }
        }
    }
}
