// Stand-in for System.Windows.Interactivity (Blend SDK, not served): an event trigger that runs
// its actions when the named event of the element it is attached to fires.
using System.Collections.ObjectModel;
using System.Reflection;

namespace System.Windows.Interactivity
{
    public abstract class TriggerAction
    {
        protected internal abstract void Invoke(object parameter);
    }

    public class EventTrigger
    {
        public string EventName { get; set; } = "Loaded";
        public Collection<TriggerAction> Actions { get; } = new Collection<TriggerAction>();

        /// <summary>Hooks the named event of source so that it calls OnEvent.</summary>
        public void Attach(object source)
        {
            var evt = source.GetType().GetEvent(EventName);
            var handler = Delegate.CreateDelegate(evt.EventHandlerType, this,
                typeof(EventTrigger).GetMethod(nameof(Handle), BindingFlags.NonPublic | BindingFlags.Instance));
            evt.AddEventHandler(source, handler);
        }

        void Handle(object sender, EventArgs e) => OnEvent(e);

        protected virtual void OnEvent(EventArgs eventArgs)
        {
            foreach (var action in Actions)
                action.Invoke(eventArgs);
        }
    }
}
