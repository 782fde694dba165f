/*
 * Does the same dispatch as the object handler but is typed to ServiceDetails, so the wrapper's
 * transaction step can hand its connection to the arguments.
 */
using DrasaVan.DataAccessLayer.Framework;
using Autodesk.Revit.UI;

namespace SelreVel.Events
{
    class EventHandlerServiceDetails : RevitEventWrapper<ServiceDetails>
    {
        /// <summary>
        /// Runs inside the base drain loop, after any transaction has started and before it is
        /// committed.
        /// </summary>
        public override void Execute(UIApplication app, ServiceDetails args, OperationDelegate delegateMethod)
        {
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
