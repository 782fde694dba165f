/*
 * Adapts the calculation service to run inside Revit. RunTasks and WriteResult do not do their
 * work directly; they queue the base implementations on the Revit event handlers with a
 * transaction, so the work executes in Revit's API context. WriteResult tags its ServiceDetails so
 * that the handler attaches the transaction connection to it. CheckWindowsGlazingArea gathers the
 * windows of all rooms, logs those whose area exceeds their face's registered area, and lets the
 * user cancel, which it signals by throwing.
 */
using BridaNex;
using ZENVELOR.CommonForms.Service;
using ZENVELOR.WPFControls.View;
using ZENVELOR.UIBase;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Window = DrasaVan.DataAccessLayer.Framework.Window;

namespace SelreVel.Service
{
    public class CalculationServiceRevit : CalculationService
    {
        public CalculationServiceRevit(ZENVELORBase uiBase) : base(uiBase, false)
        {
        }

        protected override void WriteResult(ServiceDetails serviceDetails)
        {
            // The tag must be set before Raise, because the drain loop reads it when it opens the
            // transaction.
            serviceDetails.Tag = "PiggyBackConnection";
            //if Revit API function is used, we must guarantee that we are in REvit Idling stage
            //Change the database connection a bit. It is fine since this service will be done working after this piece of code
            SelreVel.UIBase.RevitUI.RevitContextHandlerSD.Raise(serviceDetails, base.WriteResult, true);
        }

        /// <summary>
        /// Returns as soon as the request is queued, and the tasks run later on the Revit event, so
        /// callers cannot rely on them being finished.
        /// </summary>
        public override void RunTasks(object _taskDetails)
        {
            //since this method has Revit API invocation inside
            SelreVel.UIBase.RevitUI.RevitContextHandler.Raise(_taskDetails, RunTasksWrapper, true);
        }

        private void RunTasksWrapper(object _taskDetails)
        {
            try
            {
                // Exceptions are handled here, so the wrapper's catch is never reached and its
                // commit step still runs.
                base.RunTasks(_taskDetails);
            }
            catch (Exception ex)
            {
                // Passing true re-enables the run button, so the user can start again after a
                // failure.
                RunButtonEnabledChangedEvent?.Invoke(null, true);
                string msg = "Error occurred when Running calculations" + "\n";

                Helper.Logger.Log(ex, msg);
                ShowError(msg + " " + ex.Message);
            }
        }

        // The WPF message box is named only here, so RunTasksWrapper runs (and reports) where WPF is missing (Mono).
        private static void ShowError(string text)
        {
            MessageBox.Show(text, "Calculations", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        protected override void CheckWindowsGlazingArea()
        {
            Dictionary<string, Window> windowDict = new Dictionary<string, Window>();

            //get distinct window id
            foreach (ServiceDetails serviceDetails in serviceDetailsList)
            {
                if (serviceDetails.Rooms == null)
                    continue;

                foreach (Room room in serviceDetails.Rooms)
                {
                    if (room.Windows.HasNoElement())
                        continue;
                    foreach (Window window in room.Windows)
                    {
                        // Keying by UniqueId keeps one entry per window even when several rooms
                        // list it, and a later duplicate overwrites the earlier one.
                        windowDict[window.UniqueId] = window;
                    }
                }
            }

            if (!windowDict.HasElement())
                return;

            int defective_count = 0;
            Dictionary<string, string> winLayerNameDict_UniqueIdList = new Dictionary<string, string>();
            //use distinct window id to filter the windows
            foreach (KeyValuePair<string, Window> kvp in windowDict)
            {
                Window window = kvp.Value;
                // Because of the 0.1 tolerance, an area of 2.25 against a registered 2.1 is
                // flagged (2.25 > 2.2), while 2.15 is not.
                if (window.Area > window.Face.AreaAtReg + 0.1)
                {
                    defective_count++;
                    //get which layer does it belong to
                    string winLayerName;
                    try
                    {
                        winLayerName = uiBase.EntityBll.GetEntityLayername(window.Face.Id);
                    }
                    catch (Exception)
                    {
                        // A failed layer lookup still counts the window, grouping it under
                        // Unknown.
                        winLayerName = "Unknown";
                    }

                    if (!winLayerNameDict_UniqueIdList.ContainsKey(winLayerName))
                        winLayerNameDict_UniqueIdList[winLayerName] = "";
                    // Each id adds one comma, so after the fifth, tenth and later ids in a layer
                    // the comma count is a multiple of five and a line break follows.
                    winLayerNameDict_UniqueIdList[winLayerName] += window.UniqueId + ", ";

                    //add a new line for appropriate text format
                    if (winLayerNameDict_UniqueIdList[winLayerName].Count(n => n == ',') % 5 == 0)
                        winLayerNameDict_UniqueIdList[winLayerName] += "\n";
                }
            }

            if (winLayerNameDict_UniqueIdList.HasElement())
            {
                Helper.Logger.Log("The below windows have bigger glazing area than expected\n");
                foreach (var kvp in winLayerNameDict_UniqueIdList)
                {
                    Helper.Logger.Log("Window Family: " + kvp.Key + "\nWindow Unique Ids: " + kvp.Value);
                }

                //show end user message
                string MessageText = string.Format("{0} Windows have bigger glazing area than expected.\n",
                    defective_count);
                MessageText += "This is usually caused by multiple glazed panel in the window family.\n";

                MessageText += "\nIgnore and Continue if glazing transmittance value is adjusted accordingly.\n";
                MessageText += "\nCancel and fix the issue otherwise.\n";

                // ShowYesNo returning false means Cancel, and the thrown exception aborts the
                // caller, while Ignore and Continue returns normally.
                if (!SELLARIOMessageBox.ShowYesNo("Glazed Area Warning!", MessageText, "Ignore and Continue", "Cancel"))
                {
                    throw new Exception("Check the log for detail about the windows.");
                }
            }
        }
    }
}
