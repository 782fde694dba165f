/*
 * A plain WPF window base class with no added behaviour.
 */
namespace ZENVELOR.CommonForms
{
    using System.Windows;

    public class BaseWindow : Window
    {
        public BaseWindow()
        {
        }
    }
}
