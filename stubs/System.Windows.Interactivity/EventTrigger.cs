// Stand-in for System.Windows.Interactivity (Blend SDK, not served): the event trigger base that
// ZENVELOR's combo box trigger derives from; OnEvent runs its actions.
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    public abstract class TriggerAction
    {
        protected internal abstract void Invoke(object parameter);
    }

    public class EventTrigger
    {
        public Collection<TriggerAction> Actions { get; } = new Collection<TriggerAction>();

        protected virtual void OnEvent(EventArgs eventArgs)
        {
            foreach (var action in Actions)
                action.Invoke(eventArgs);
        }
    }
}
