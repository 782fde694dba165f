/*
 * Queues work from any thread and runs it later inside Revit's external event, where Revit API
 * calls are allowed. Raise adds a RevitEventDetails item to a locked queue and signals the
 * ExternalEvent only when that item is the first one waiting. Revit then calls
 * Execute(UIApplication), which drains the whole queue in order. For each item it can open a
 * database transaction, hands the saved arguments to the derived class's abstract Execute
 * overloads, commits and disposes the connection. Failures are logged per item, so one bad request
 * does not stop the rest.
 */
using DrasaVan.DataAccessLayer;
using Autodesk.Revit.UI;
using BridaNex;
using System;
using System.Collections.Generic;
using DrasaVan.DataAccessLayer.Framework;

namespace SelreVel.Events
{
    public class RevitEventDetails<T>
    {
        /// <summary>
        /// The drain loop resets this to default before the operation runs.
        /// </summary>
        public T savedArgs;

        public bool StartTransaction;
        /// <summary>
        /// Holds either an OperationDelegate or a NoParamOperationDelegate, and the drain loop
        /// tells them apart by casting.
        /// </summary>
        public Delegate _Operation;
    }
    public abstract class RevitEventWrapper<T> : IExternalEventHandler
    {
        private ExternalEvent revitEvent;
        public RevitEventWrapper()
        {
            // Binding the event to this handler means that a later Raise makes Revit call Execute
            // on this instance.
            revitEvent = ExternalEvent.Create(this);
        }

        public delegate void OperationDelegate(T args);

        public delegate void NoParamOperationDelegate();

        private object lockObj = new object();

        private Queue<RevitEventDetails<T>> operationsQueue = new Queue<RevitEventDetails<T>>();

        public abstract void Execute(UIApplication app, T args, OperationDelegate delegateMethod);

        public abstract void Execute(UIApplication app, NoParamOperationDelegate noParamDelegateMethod); 

        public void Execute(UIApplication app)
        {
            IConnectionDal ConnectionDal = null;
            // Items raised while this loop runs are picked up in the same pass, which is why Raise
            // signals the event only for the first queued item.
            while (operationsQueue.Count > 0)
            {
                RevitEventDetails<T> requestDetails = null;
                lock (lockObj)
                {
                    requestDetails = operationsQueue.Dequeue();
                }

                try
                {
                    T savedArgs = requestDetails.savedArgs;

                    //set it to default , in case garbage collector doesn't clean the memory
                    requestDetails.savedArgs = default(T);
                    
                    if (requestDetails.StartTransaction)
                    {
                        ConnectionDal = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
                        // The connection is disposed before the transaction starts, and again in
                        // finally once this request finishes.
                        ConnectionDal.Dispose(true);
                        ConnectionDal.StartTransaction();
                        var sd = savedArgs as ServiceDetails;
                        // Only arguments tagged this way receive the live transaction connection,
                        // so their own code writes within it.
                        if (sd != null && sd.Tag == "PiggyBackConnection")
                            sd.ConnectionDal = ConnectionDal;
                    }
                    //check if there is parameter
                    OperationDelegate del = requestDetails._Operation as OperationDelegate;
                    if (del != null)
                        Execute(app, savedArgs, del);
                    else
                    {
                        NoParamOperationDelegate noParamDel =
                            requestDetails._Operation as NoParamOperationDelegate;
                        if (noParamDel != null)
                            Execute(app, noParamDel);
                    }

                    // The commit is skipped when the operation throws: the catch logs the error
                    // and finally still disposes the connection.
                    if (requestDetails.StartTransaction)
                    {
                        ConnectionDal.CommitTransaction();
                    }
                }
                catch (Exception ex)
                {
                    Helper.Logger.Log(ex, "");
                }
                finally
                {
                    if (requestDetails.StartTransaction && ConnectionDal != null)
                    {
                        ConnectionDal.Dispose(true);
                    }
                }
            }
        }

        public string GetName()
        {
            return GetType().Name;
        }

        public void Raise(T args, OperationDelegate delegateMethod, bool startTransaction = false)
        {
            bool raiseEvent;
            lock (lockObj)
            {
                operationsQueue.Enqueue(new RevitEventDetails<T>()
                {
                    savedArgs = args,
                    StartTransaction = startTransaction,
                    _Operation = delegateMethod
                });
                // A count of one means the queue was empty and no drain is pending, so the event
                // must be raised; otherwise the waiting drain will reach this item.
                raiseEvent = operationsQueue.Count == 1;
            }

            if (raiseEvent)
            {
                revitEvent.Raise();
            }
        }

        /// <summary>
        /// Queues a request with default arguments, which Execute recognises by its delegate type.
        /// </summary>
        public void Raise(NoParamOperationDelegate noParamDelegateMethod, bool startTransaction = false)
        {
            bool raiseEvent;
            lock (lockObj)
            {
                operationsQueue.Enqueue(new RevitEventDetails<T>()
                {
                    savedArgs = default(T),
                    StartTransaction = startTransaction,
                    _Operation = noParamDelegateMethod
                });
                raiseEvent = operationsQueue.Count == 1;
            }

            if (raiseEvent)
            {
                revitEvent.Raise();
            }
        }
    }
}
