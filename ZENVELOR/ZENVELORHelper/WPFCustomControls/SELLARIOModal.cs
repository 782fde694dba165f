using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZENVELORHelper.WPFCustomControls
{
    /// <summary>
    /// An in-window modal: it covers its area with a dimmed layer and shows its content in a
    /// framed box in the middle. Its Visibility opens and closes it.
    /// </summary>
    public class SELLARIOModal : ContentControl
    {
        public SELLARIOModal()
        {
            Panel.SetZIndex(this, 1000);
            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;
            Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0));

            var layer = new FrameworkElementFactory(typeof(Grid));
            layer.SetValue(Panel.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));

            var box = new FrameworkElementFactory(typeof(Border));
            box.SetValue(Border.BackgroundProperty, Brushes.White);
            box.SetValue(Border.BorderBrushProperty, Brushes.Gray);
            box.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            box.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            box.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            box.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));

            layer.AppendChild(box);
            Template = new ControlTemplate(typeof(SELLARIOModal)) { VisualTree = layer };
        }
    }
}
