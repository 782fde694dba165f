/*
 * Every member of this IContractCallback implementation throws NotSupportedException, so an
 * instance can be held as a callback object but fails as soon as the service invokes any of its
 * Begin or End methods. Besides the object-typed Begin methods, it has overloads that take a
 * ServiceDetails and an int id.
 */
using System;
using System.ServiceModel;
using DrasaVan.DataAccessLayer.Framework;

namespace ZENVELOR.Client
{
    /// <summary>
    /// UIClient creates one of these for its Callback property, but CreateDuplexProxy builds the
    /// proxy's InstanceContext from its sender argument instead.
    /// </summary>
    public class ClientCallback : IContractCallback
    {
        public IAsyncResult BeginOnTaskCompleted(object input, AsyncCallback callback, object asyncState)
        {
            throw new NotSupportedException();
        }

        public void EndOnTaskCompleted(IAsyncResult result)
        {
            throw new NotSupportedException();
        }

        public IAsyncResult BeginOnTaskRunning(object input, AsyncCallback callback, object asyncState)
        {
            throw new NotSupportedException();
        }

        public void EndOnTaskRunning(IAsyncResult result)
        {
            throw new NotSupportedException();
        }

        public IAsyncResult BeginOnTaskError(object input, AsyncCallback callback, object asyncState)
        {
            throw new NotSupportedException();
        }

        public void EndOnTaskError(IAsyncResult result)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Overload of BeginOnTaskCompleted taking a ServiceDetails; like the object overload, it
        /// rejects the call.
        /// </summary>
        public IAsyncResult BeginOnTaskCompleted(ServiceDetails input, AsyncCallback callback, object asyncState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Overload of BeginOnTaskRunning keyed by an integer id; it throws just as the object
        /// overload does.
        /// </summary>
        public IAsyncResult BeginOnTaskRunning(int id, AsyncCallback callback, object asyncState)
        {
            throw new NotSupportedException();
        }
    }
}
