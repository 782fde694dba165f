/*
 * Base for writers that handle windows and rooms. The constructor ties each writer to the shared
 * UI base singleton and re-raises that base's window and room updates on the writer's own Events
 * through a weak forwarder. It also creates the business-layer helpers, one transaction connection
 * and the facade writer. GetEntityType decides which entity list a request is about, and
 * WriteResultsWindow checks that the window results are usable before moving and writing them. The
 * solid and label helpers each run a single business call inside a transaction on the shared
 * connection. They log any exception instead of throwing it and always call conn.Dispose(false)
 * afterwards, so every call opens its own transaction on that same connection.
 */
using BridaNex;
using ZENVELOR.UIBase;
using DrasaVan.BusinessLayer;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.Notification;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Drawing;
using System.Security.Policy;
using System.Windows;
using Window = DrasaVan.DataAccessLayer.Framework.Window;
using Vector = DrasaVan.DataAccessLayer.Framework.Vector;

namespace ZENVELOR.WriteResults
{
    public abstract class WriteResultsEntityBase : WriteResultsBase
    {
        protected ZENVELORBase uiBase;
        protected IConnectionDal conn;
        protected RoomBll roomBll;
        protected TextBll txtBll;
        protected FacadeBll facadeBll;
        protected SolidBll solidBll;
        /// <summary>
        /// The same forwarder instance is kept so that the finalizer can unsubscribe exactly the
        /// delegate that was added.
        /// </summary>
        private readonly EntityUpdatedForwarder entityUpdatedForwarder;

        /// <summary>
        /// Forwards entity updates to the writer through a weak reference, so the shared UI base
        /// does not keep the writer reachable.
        /// </summary>
        private sealed class EntityUpdatedForwarder
        {
            private readonly WeakReference<WriteResultsEntityBase> owner;

            public EntityUpdatedForwarder(WriteResultsEntityBase owner)
            {
                this.owner = new WeakReference<WriteResultsEntityBase>(owner);
            }

            public void Forward(object sender, EntityArgs args)
            {
                // If the writer has already been collected, the update is dropped without error.
                if (owner.TryGetTarget(out var target))
                {
                    target.Events_EntityUpdated(sender, args);
                }
            }
        }


        public WriteResultsEntityBase()
        {
            // Events must exist before ToggleReportEvents and the facade GetInstance below,
            // because both receive it.
            this.Events = new Events();
            uiBase = ZENVELORBase.GetInstance();
            // The UI base is shared, so Initialize(null) runs on the same instance each time a
            // writer is constructed.
            uiBase.Initialize(null);
            uiBase.ToggleReportEvents(Events, true);
            entityUpdatedForwarder = new EntityUpdatedForwarder(this);
            uiBase.WindowBll.Events.EntityUpdated += entityUpdatedForwarder.Forward;
            uiBase.RoomBll.Events.EntityUpdated += entityUpdatedForwarder.Forward;

            roomBll = uiBase.RoomBll;
            txtBll = new TextBll();
            facadeBll = new FacadeBll();
            solidBll = new SolidBll();
            // This one connection is reused by every solid and label helper. Each helper starts
            // and commits its own transaction on it and then disposes it with false.
            conn = DataLayerFactory.CreateDalInstance("Transaction") as IConnectionDal;
            this.writeFacade = WriteResultsFacadeBase.GetInstance(uiBase.EntityBll, facadeBll, conn, this.Events);
           
        }

        /// <summary>
        /// Unsubscribes in the finalizer; the shared UI base holds only weak forwarders, so this
        /// writer can be collected.
        /// </summary>
        ~WriteResultsEntityBase()
        {
            // Detaches the report events and both forwarders so the shared UI base stops calling
            // into a writer that is being finalized.
            if (uiBase != null)
            {
                uiBase.ToggleReportEvents(Events, false);
                uiBase.WindowBll.Events.EntityUpdated -= entityUpdatedForwarder.Forward;
                uiBase.RoomBll.Events.EntityUpdated -= entityUpdatedForwarder.Forward;
            }
        }

        private void Events_EntityUpdated(object sender, EntityArgs args)
        {
            Events.OnEntityUpdated(sender, args);
        }

        /// <summary>
        /// The order of the checks is the precedence. Meshes win over everything, then Windows,
        /// then Rooms, then Amenities, so a request with both Windows and Rooms counts as Window. A
        /// null request, or one with none of these lists, throws.
        /// </summary>
        protected Helper.EntityType GetEntityType(ServiceDetails serviceDetails)
        {
            if (serviceDetails == null)
            {
                throw new Exception("Service details cannot be empty!");
            }

            if (serviceDetails.Meshes != null)
            {
                return Helper.EntityType.FACADELAYER;
            }

            if (serviceDetails.Windows != null)
            {
                return Helper.EntityType.Window;
            }

            if (serviceDetails.Rooms != null)
            {
                return Helper.EntityType.Room;
            }

            if (serviceDetails.Amenities != null)
            {
                return Helper.EntityType.Amenity;
            }

            throw new Exception("Unsupported calculation entity");
        }

        #region windows

        /// <summary>
        /// Windows must be non-null because Count is read directly. An empty list writes nothing.
        /// </summary>
        protected void WriteResultsWindow(ServiceDetails serviceDetails)
        {
            if (serviceDetails.Windows.Count == 0)
            {
                return;
            }

            foreach (var group in serviceDetails.RenderingGroups)
            {
                // The validity check is skipped for the NONE group, for FACADE3D rendering, for
                // the "_Cloud_" machine and for SKYLINECOMPONENT. Otherwise it throws only when no
                // window holds a usable value for that group.
                if (group != Helper.GROUPS.NONE && serviceDetails.RenderingMethod != Helper.RenderingMethod.FACADE3D && serviceDetails.MachineName != "_Cloud_"
                    && serviceDetails.Calc_Type != Helper.CalculationType.SKYLINECOMPONENT && this.CheckForInvalidResults(serviceDetails.Windows, serviceDetails.Calc_Type, group))
                {
                    throw new Exception("All windows results are invalid. \nPlease shut the service down and run the window calculation again.");
                }
            }

            // Transfer moves the windows in place, so running this twice with IsModelMoved still
            // true would shift them twice. Callers clear the flag once the offset has been
            // applied.
            if (serviceDetails.IsModelMoved)
            {
                foreach (var window in serviceDetails.Windows)
                {
                    window.Transfer(serviceDetails.MovingOffset.X, serviceDetails.MovingOffset.Y,
                                    serviceDetails.MovingOffset.Z);
                }
            }

            uiBase.WindowBll.WriteResults(serviceDetails.Windows, serviceDetails.Calc_Type, serviceDetails.Regulation, true);
        }

        /// <summary>
        /// The rendering groups are reduced to a single group, each window's result for that group
        /// is cleared, and the whole list is then passed once to WindowBll.WriteResults. Callers
        /// that keep their own report pass showProgress as false.
        /// </summary>
        protected void ClearResultsWindow(List<Window> windows, Helper.CalculationType calcType, Helper.Regulations regulation, List<Helper.GROUPS> renderingGroups, bool showProgress = true)
        {
            if (windows.HasNoElement())
            {
                return;
            }

            var renderingGroup = Helper.GetGroupFromList(renderingGroups);

            foreach (var window in windows)
            {
                uiBase.WindowBll.ClearResult(window, calcType, renderingGroup);
            }

            uiBase.WindowBll.WriteResults(windows, calcType, regulation, showProgress);
        }

        protected void ClearResultsWindow(List<Room> rooms, Helper.CalculationType calcType, Helper.Regulations regulation, List<Helper.GROUPS> renderingGroups)
        {
            if (rooms.HasNoElement())
            {
                return;
            }

            var reportArgs = new ReportArgs { Message = $"Clearing {calcType} results" };

            foreach (var room in rooms)
            {
                // A room with a null Windows list adds 0, so rooms with 3 windows and null windows
                // give TotalJobs 3.
                reportArgs.TotalJobs += room.Windows == null ? 0 : room.Windows.Count;
            }

            Events.OnReportStarted(this, reportArgs);

            var windows = new List<Window>();

            foreach (var room in rooms)
            {
                if (room.Windows.HasNoElement())
                {
                    continue;
                }

                windows.AddRange(room.Windows);
            }

            // Progress is turned off here so that only the report opened above is shown.
            // OnReportCreated closes that report after the clear.
            ClearResultsWindow(windows, calcType, regulation, renderingGroups, false);
            Events.OnReportCreated(this, null);
        }

        /// <summary>
        /// The early return sits inside the try, so the finally still disposes the connection when
        /// there are no windows. Failures are logged and not passed to the caller.
        /// </summary>
        protected void ClearWindowResultSolids(List<Window> windows, Helper.CalculationType calcType)
        {
            try
            {
                if (windows.HasNoElement())
                {
                    return;
                }

                conn.StartTransaction();
                solidBll.ClearWindowSolids(windows, calcType, conn);
                conn.CommitTransaction();
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }
            finally
            {
                conn?.Dispose(false);
            }
        }

        protected void UpdateWindowResultSolids(List<Window> windows, Helper.CalculationType calcType)
        {
            try
            {
                if (windows.HasNoElement())
                {
                    return;
                }

                conn.StartTransaction();
                solidBll.UpdateWindowSolids(windows, calcType, conn);
                conn.CommitTransaction();
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }
            finally
            {
                conn?.Dispose(false);
            }
        }

        /// <summary>
        /// The screen is refreshed before the commit, while the transaction is still open.
        /// </summary>
        protected void ClearWindowResultLabels(List<Window> windows, Helper.CalculationType calcType)
        {
            if (windows.HasNoElement())
            {
                return;
            }

            try
            {
                conn.StartTransaction();
                txtBll.ClearWindowLabel(windows, calcType, conn);
                uiBase.EntityBll.RefreshScreen();
                conn.CommitTransaction();
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }
            finally
            {
                conn?.Dispose(false);
            }
        }

        /// <summary>
        /// Same pattern as the solid helpers, but the empty check comes before the try, so an empty
        /// list returns without touching the connection.
        /// </summary>
        protected void UpdateWindowResultLabels(List<Window> windows, Helper.CalculationType calcType)
        {
            if (windows.HasNoElement())
            {
                return;
            }
            try
            {
                conn.StartTransaction();
                txtBll.UpdateWindowLabel(windows, calcType, null);
                conn.CommitTransaction();
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }
            finally
            {
                conn?.Dispose(false);
            }
        }
        #endregion

        #region room
        /// <summary>
        /// Virtual so that a writer can drop room solids. The APSH writer makes it do nothing.
        /// </summary>
        protected virtual void ClearRoomResultSolids(List<Room> rooms, Helper.CalculationType calcType)
        {
            try
            {
                if (rooms.HasNoElement())
                {
                    return;
                }

                conn.StartTransaction();
                solidBll.ClearRoomSolids(rooms, calcType, conn);
                conn.CommitTransaction();
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }
            finally
            {
                conn?.Dispose(false);
            }
        }

        /// <summary>
        /// Virtual for the same reason as ClearRoomResultSolids. An empty list returns before the
        /// connection is used.
        /// </summary>
        protected virtual void UpdateRoomResultSolids(List<Room> rooms, Helper.CalculationType calcType)
        {
            if (rooms.HasNoElement())
            {
                return;
            }

            try
            {
                conn.StartTransaction();
                solidBll.UpdateRoomSolid(rooms, calcType, conn);
                conn.CommitTransaction();
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }
            finally
            {
                conn?.Dispose(false);
            }
        }

        /// <summary>
        /// Clears the room labels for the given regulation and refreshes the screen before the
        /// commit.
        /// </summary>
        protected void ClearRoomResultLabels(List<Room> rooms, Helper.CalculationType calcType, Helper.Regulations regulation)
        {
            if (rooms.HasNoElement())
            {
                return;
            }

            try
            {
                conn.StartTransaction();
                txtBll.ClearRoomLabel(rooms, calcType, regulation, conn);
                uiBase.EntityBll.RefreshScreen();
                conn.CommitTransaction();
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }
            finally
            {
                conn?.Dispose(false);
            }
        }

        /// <summary>
        /// The empty check is inside the try, so the connection is still disposed when there are no
        /// rooms.
        /// </summary>
        protected void UpdateRoomResultLabels(List<Room> rooms, Helper.CalculationType calcType, Helper.Regulations regulation)
        {

            try
            {
                if (rooms.HasNoElement())
                {
                    return;
                }

                conn.StartTransaction();
                txtBll.UpdateRoomLabel(rooms, calcType, regulation, conn);
                conn.CommitTransaction();
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex);
            }
            finally
            {
                conn?.Dispose(false);
            }
        }

        #endregion

        #region create text

        /// <summary>
        /// The text's Z is set to the work-plane height plus 0.001 whatever the location's Z was,
        /// so wpZ 10.0 gives 10.001. The text is centred and not rotated.
        /// </summary>
        protected Text CreateText(string content, Point3D location, Vector up, double wpZ, string textLayerName, double fontSize, Color color)
        {
            var text = new Text(content, location, up);
            text.Location.Z = wpZ + 0.001;
            text.Color = color;
            text.Allignment = ContentAlignment.MiddleCenter;
            text.Height = fontSize;
            text.LayerName = textLayerName;
            text.Rotation = 0.0;

            return text;
        }
        #endregion

        #region Check results Invalid

        /// <summary>
        /// Returns true only when no window has a value above -1.0 in the slot chosen by calcType
        /// and group. Index 0 is used for EXISTING and 1 for every other group. VSC reads
        /// SkyComponents 0/1, AnnualSunlightHours reads 2/3, ADF and DaylightFactor read 6/7, SE
        /// reads SunlightExposure 0/1, and APSH reads the summer or winter value. For VSC EXISTING,
        /// windows with SkyComponents[0] of -1.0 and 25.3 return false at the second window.
        /// </summary>
        private bool CheckForInvalidResults(List<Window> windows, Helper.CalculationType calcType, Helper.GROUPS group)
        {
            var baseIndex = group == Helper.GROUPS.EXISTING ? 0 : 1;

            foreach (var window in windows)
            {
                switch (calcType)
                {
                    // FACADELAYER is never treated as invalid: the first window returns false. A
                    // calc type with no case here leaves the loop and returns true.
                    case Helper.CalculationType.FACADELAYER:
                        return false;
                    case Helper.CalculationType.VSC:
                        if (window.SkyComponents[baseIndex] > -1.0)
                        {
                            return false;
                        }
                        break;
                    case Helper.CalculationType.AnnualSunlightHours:
                        if (window.SkyComponents[2 + baseIndex] > -1.0)
                        {
                            return false;
                        }
                        break;
                    case Helper.CalculationType.ADF:
                    case Helper.CalculationType.DaylightFactor:
                        if (window.SkyComponents[6 + baseIndex] > -1.0)
                        {
                            return false;
                        }
                        break;
                    case Helper.CalculationType.SE:
                        if (window.SunlightExposure[baseIndex] > -1.0)
                        {
                            return false;
                        }
                        break;
                    case Helper.CalculationType.APSH:
                        if (baseIndex == 0)
                        {
                            if (window.SunlightSummerExisting > -1 || window.SunlightWinterExisting > -1)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (window.SunlightSummerProposed > -1 || window.SunlightWinterProposed > -1)
                            {
                                return false;
                            }
                        }
                        break;
                }
            }

            return true;
        }
        #endregion
    }
}
