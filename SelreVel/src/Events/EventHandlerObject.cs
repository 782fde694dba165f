/*
 * Handles queued Revit requests whose argument is a plain object. Both overloads simply run the
 * supplied delegate inside the Revit API context.
 */
using DrasaVan.DataAccessLayer.Framework;
using Autodesk.Revit.UI;

namespace SelreVel.Events
{
    public class EventHandlerObject : RevitEventWrapper<object>
    {
        public override void Execute(UIApplication app, object args, OperationDelegate delegateMethod)
        {
            // A null delegate is skipped, so the request does nothing.
            if (delegateMethod != null)
                delegateMethod(args);
        }

        public override void Execute(UIApplication app, NoParamOperationDelegate noParamDelegateMethod)
        {
            if (noParamDelegateMethod != null)
                noParamDelegateMethod.Invoke();
        }
    }
}
