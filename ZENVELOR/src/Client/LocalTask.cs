/*
 * Runs calculation jobs on services hosted on this machine. RunServices groups the service details
 * by rendering method and hands each group to RunService. RunService starts or reuses the matching
 * local service process, connects to it on localhost at the port read from network settings, and
 * fires one asynchronous BeginEntityCalc per job. Each job's progress goes out through Events.
 * UpdateTaskFormDataGrid records a finished job's time and logs it. Of the IContractCallback
 * members, only BeginOnTaskError does not throw.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using BridaNex;
using DrasaVan.BusinessLayer;
using Settings = DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;

namespace ZENVELOR.Client
{
    /// <summary>
    /// Passes itself as the second argument to ConnectToService, so the connection is made with
    /// this object in the callback role.
    /// </summary>
    public class LocalTask : TaskHelper, IContractCallback
    {
        /// <summary>
        /// Keeps two separate UIClient instances, one for GPU jobs and one for all others, so each
        /// rendering method keeps its own service process and proxy.
        /// </summary>
        public LocalTask()
        {
            clientRay = new UIClient();
            clientRayGpu = new UIClient();
            Events = new Events();
        }

        public override void RunServices(List<ServiceDetails> serviceDetailsList, Dictionary<BridaNex.Helper.GROUPS, ModelDetails> modelDetails)
        {
            // The base implementation runs first, before any service is started here.
            base.RunServices(serviceDetailsList, modelDetails);

            // If either collection is empty, no service is started and no progress is reported.
            if (serviceDetailsList.Count > 0 && modelDetails.Count > 0)
            {
                // GroupBy keeps the order of first appearance, so the groups come out in
                // descending RenderingMethod order and the services are started in that order.
                var serviceListGrouped = serviceDetailsList.OrderByDescending(sd => sd.RenderingMethod).GroupBy(sd => sd.RenderingMethod);

                foreach (var serviceList in serviceListGrouped)
                {
                    var sdList = serviceList.ToList();

                    if (sdList.HasNoElement())
                        continue;

                    // Only GPU and CPU groups are dispatched. A group with any other rendering
                    // method is passed over silently.
                    if (sdList.First().RenderingMethod == BridaNex.Helper.RenderingMethod.GPU)
                    {
                        RunService(sdList, modelDetails, BridaNex.Helper.RenderingMethod.GPU, Settings.CloudSettings.Instance.Config.Network.LocalPortGPU);
                    }

                    if (sdList.First().RenderingMethod == BridaNex.Helper.RenderingMethod.CPU)
                    {
                        RunService(sdList, modelDetails, BridaNex.Helper.RenderingMethod.CPU, Settings.CloudSettings.Instance.Config.Network.LocalPortRay);
                    }
                }
            }
        }

        private void RunService(List<ServiceDetails> serviceDetailsList, Dictionary<BridaNex.Helper.GROUPS, ModelDetails> modelDetails, BridaNex.Helper.RenderingMethod renderMethod, string port)
        {
            // Any method other than GPU falls through to clientRay. The host is always localhost.
            var uiClient = renderMethod == BridaNex.Helper.RenderingMethod.GPU ? clientRayGpu : clientRay;
            var hostIp = "localhost";
            var servicePath = BridaNex.Helper.GetBriroliaServicePath();

            // StartService also returns true when the process from an earlier call is still
            // running. If it returns false, nothing at all is reported for this group.
            if (uiClient.StartService(port: port, mutexId: BridaNex.Helper.GetMutexId(renderMethod), servicePath: servicePath))
            {
                BridaNex.Helper.BringToFront(servicePath);

                // While connecting, the shared project settings temporarily carry this group's
                // rendering method, because ConnectToService is given ProjectDetails.Instance. The
                // original value is put back right after.
                var originalRenderingMethod = Settings.ProjectDetails.Instance.RenderingMethod;

                if (Settings.ProjectDetails.Instance.RenderingMethod != renderMethod)
                {
                    Settings.ProjectDetails.Instance.RenderingMethod = renderMethod;
                }

                var connected = ConnectToService(uiClient,
                                                   this,
                                                   ip: string.Join(":", new string[] { hostIp, port }),
                                                   modelDetails,
                                                   Settings.ProjectDetails.Instance,
                                                   Settings.Settings.Instance,
                                                   Settings.MaterialLibrary.Instance);

                if (Settings.ProjectDetails.Instance.RenderingMethod != originalRenderingMethod)
                {
                    Settings.ProjectDetails.Instance.RenderingMethod = originalRenderingMethod;
                }

                // The list is a single group, so every entry normally matches renderMethod. The
                // check keeps jobs from going to the wrong client.
                foreach (var serviceDetails in serviceDetailsList)
                {
                    //Rendering method determines which client to raise tasks on
                    if (serviceDetails.RenderingMethod == renderMethod)
                    {
                        if (connected == true)
                        {
                            Events.OnReportProgress("process", new ReportArgs() { CurrentJob = serviceDetails.Id, Message = "BeginOnTaskRunning: " + serviceDetails.Id });
                            // Returns at once. Completion goes to the asyncCallBack delegate, with
                            // the proxy passed as the async state.
                            uiClient.Proxy.BeginEntityCalc(serviceDetails, asyncCallBack, uiClient.Proxy);//asynchronous call
                        }
                        else
                        {
                            Events.OnReportProgress("wrong", new ReportArgs() { CurrentJob = serviceDetails.Id, Message = "Service node is not running or is busy" });
                        }
                    }
                }

                // After a failed connection, each job has already been reported as "wrong", and a
                // notification carrying Data = true follows.
                if (connected == false)
                {
                    Events.OnNotify(null, new JobArgs() { Data = true });
                }
            }
        }

        /// <summary>
        /// Indexes tasksDetailsList by srvcData.Id, so an entry for that id must already exist. It
        /// marks the entry finished, logs model, dates, type, entity count and elapsed time, and
        /// always returns true.
        /// </summary>
        public override bool UpdateTaskFormDataGrid(int rowsCount, ServiceDetails srvcData)
        {
            Events.OnReportProgress("right", new ReportArgs() { CurrentJob = srvcData.Id, Message = "" });

            tasksDetailsList[srvcData.Id].CalcElapsedtime = srvcData.CalcElapsedtime;
            tasksDetailsList[srvcData.Id].IsFinished = true;

            var renderingMethodName = BridaNex.Helper.GetRenderingMethodName(srvcData.RenderingMethod);
            BridaNex.Helper.Logger.Log(string.Format(@"Model: {0}. Added on: {1}. Calc Type: {2}. Rendering: {3}. Entity Count {4} . Calc Time: {5}",                                              
                                             srvcData.AcadModelName, srvcData.AddedDate, srvcData.Calc_Type, renderingMethodName, tasksDetailsList[srvcData.Id].Count, srvcData.CalcElapsedtime));
            return true;
        }

        public IAsyncResult BeginOnTaskCompleted(ServiceDetails serviceDetails, AsyncCallback callback, object asyncState)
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

        /// <summary>
        /// Unlike the other callback members, this one does not throw. It returns null and ignores
        /// the error input.
        /// </summary>
        public IAsyncResult BeginOnTaskError(object input, AsyncCallback callback, object asyncState)
        {
            return null;
        }

        public void EndOnTaskError(IAsyncResult result)
        {
            throw new NotSupportedException();
        }        
    }
}
