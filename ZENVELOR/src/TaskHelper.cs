/*
 * Base class for dispatching client jobs to render service nodes. The factory returns a LocalTask
 * that shares the caller's dispatch-time map and task list. RunServices records which rendering
 * methods a batch uses and stores the async callback. ConnectToService opens a duplex proxy and
 * sends the model data. GetAsyncResult finishes each entity calculation and raises job events, so
 * Events must be assigned before any result or error arrives.
 */
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.ServiceModel;
using ServiceNode = BridaNex.Helper.ServiceNode;


namespace ZENVELOR
{
    namespace Client
    {

        public abstract class TaskHelper
        {
            /// <summary>
            /// Receives OnJobDone, OnReportProgress and OnNotify from GetAsyncResult.
            /// </summary>
            public Events Events;
            protected UIClient clientRayGpu;
            protected UIClient clientRay;
            /// <summary>
            /// Set by RunServices from the rendering methods in the current batch.
            /// </summary>
            protected bool hasRay = false;
            protected bool hasGPU = false;
            protected AsyncCallback asyncCallBack;
            protected ConcurrentStack<ServiceDetails> serviceDetailStack = new ConcurrentStack<ServiceDetails>();
            protected int currentServiceDetailId = -1;
            public ConcurrentDictionary<int, DateTime> serviceDispatchTimeList;
            public List<TaskDetails> tasksDetailsList;

            /// <summary>
            /// servicenodeType and taskform are ignored. Every call returns a new LocalTask that
            /// holds references to the caller's dictionary and list.
            /// </summary>
            public static TaskHelper GetInstance(ServiceNode servicenodeType, System.Windows.Forms.Form taskform, ConcurrentDictionary<int, DateTime> serviceDispatchTimeList, List<TaskDetails> tasksDetailsList)
            {
                return new LocalTask{ tasksDetailsList = tasksDetailsList, serviceDispatchTimeList = serviceDispatchTimeList };
            }

            /// <summary>
            /// Does nothing here; this is an overridable hook.
            /// </summary>
            public virtual void PrepareServices(TaskDetails tskRow, string dwgName)
            {
            }

            public virtual void PrepareModelData(List<ServiceDetails> serviceDetailsList, Dictionary<GROUPS, ModelDetails> modelDetails)
            {
            }

            /// <summary>
            /// Both flags are reset first so the previous batch cannot leak through. For example, a
            /// list with one Ray entry and one GPU entry sets both flags, and an empty list leaves
            /// both false.
            /// </summary>
            public virtual void RunServices(List<ServiceDetails> serviceDetailsList, Dictionary<GROUPS, ModelDetails> modelDetails)
            {
                hasRay = false;
                hasGPU = false;
                foreach (var sd in serviceDetailsList)
                {
                    if (sd.RenderingMethod == RenderingMethod.Ray)
                        hasRay = true;
                    else if (sd.RenderingMethod == RenderingMethod.GPU)
                        hasGPU = true;
                }

                // Stores GetAsyncResult as the AsyncCallback to hand to later Begin calls.
                asyncCallBack = GetAsyncResult;
            }

            protected bool ConnectToService(UIClient clientBriroliaService, IContractCallback converterCallback,
    string ip, Dictionary<GROUPS, ModelDetails> modelDetails, ProjectDetails projSettings,
    Settings userSettings, MaterialLibrary materialLib)
            {
                // If the license check fails, this returns false before any proxy is created.
                if (!LicenseValidationClient.ValidateLicense(null))
                    return false;

                clientBriroliaService.CreateDuplexProxy(converterCallback, "RasterizeService", ip.Split(':').First(),
                    ip.Split(':').Last(), 0);

                bool status;

                try
                {
                    // BeginModelCalc returns an object. Any exception, including a failed cast of
                    // a null or non-bool reply, is logged and treated as false.
                    status = (bool)clientBriroliaService.Proxy.BeginModelCalc(modelDetails, projSettings, userSettings, materialLib);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex);
                    status = false;
                }

                if (status)
                {
                    Logger.Log("Sent model detail to the service node at " + ip);
                }
                else
                    Logger.Log("Could not send model detail to the service node at " + ip);

                return status;
            }

            /// <summary>
            /// AsyncState must be the RasterizeServiceClient that began the call, because it is
            /// cast back to run EndEntityCalc. A null result raises no event at all.
            /// </summary>
            protected void GetAsyncResult(IAsyncResult result)
            {
                string retval = string.Empty;
                try
                {
                    var client = (RasterizeServiceClient)result.AsyncState;
                    var serviceDetails = client.EndEntityCalc(result);

                    if (serviceDetails != null)
                    {
                        #region =============Return View Result Code==========
                        var args = new JobArgs { Data = serviceDetails };
                        Events.OnJobDone(client, args);
                        #endregion
                    }
                }
                catch (CommunicationException ex)
                {
                    retval = "Communication Exception while receving result from the service";
                    Logger.Log(ex, retval);
                }
                catch (Exception ex)
                {
                    retval = "Error while receving async result";
                    Logger.Log(ex, retval);
                }

                // Only a caught failure fills retval. In that case its message is reported with
                // CurrentJob 0, then OnNotify is raised with Data true.
                if (retval != string.Empty)
                {
                    var args = new ReportArgs();
                    args.CurrentJob = 0;
                    args.Message = retval;
                    Events.OnReportProgress("wrong", args);

                    var jobArgs = new JobArgs { Data = true };
                    Events.OnNotify(null, jobArgs);
                }
            }

            /// <summary>
            /// Adds a continuation that runs only when the task faults. It flattens nested
            /// AggregateExceptions and logs each inner message; a successful task is left
            /// untouched.
            /// </summary>
            protected void LogExceptions(Task task)
            {
                string msg = "";
                task.ContinueWith(t =>
                {
                    foreach (var ex in t.Exception.Flatten().InnerExceptions)
                    {
                        msg = ex.Message;
                        Logger.Log(msg);
                    }
                }, TaskContinuationOptions.OnlyOnFaulted);
            }

            /// <summary>
            /// The base version does nothing and returns true.
            /// </summary>
            public virtual bool UpdateTaskFormDataGrid(int rowsCount, ServiceDetails serviceDetails)
            { return true; }


        }
    }

}
