/*
 * Suppresses the trigger's actions when the event's originating ComboBox has no items; otherwise
 * the base EventTrigger runs them as usual.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace ZENVELOR.WPFControls
{
    public class SELLARIOComboboxEventTrigger : System.Windows.Interactivity.EventTrigger
    {
        protected override void OnEvent(System.EventArgs eventArgs)
        {
            var routedEventArgs = (eventArgs as RoutedEventArgs)?.OriginalSource as ComboBox;
            if (routedEventArgs.Items.Count == 0)
            {
                return;
            }
            base.OnEvent(eventArgs);
        }
    }
}
