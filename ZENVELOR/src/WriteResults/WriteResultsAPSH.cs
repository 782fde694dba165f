/*
 * Writes, clears and refreshes sunlight results (APSH) for facade meshes, windows and rooms, on
 * top of the room writer. WriteResults picks its path from the entity kind that GetEntityType
 * finds. Facade meshes are scaled once and then written in two passes through the shared facade
 * writer. Windows and rooms each get both room and window results, and room output for a window
 * request depends on the CalcRoomSunlights report setting. The clear methods treat a room list as
 * the main input and fall back to a bare window list only when no rooms are given. Room solids and
 * room contours do nothing in this writer.
 */
using BridaNex;
using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using System.Collections.Generic;
using System.Linq;

namespace ZENVELOR.WriteResults
{
    class WriteResultsAPSH : WriteResultsRoomBase
    {
        #region public methods

        /// <summary>
        /// Rooms take precedence: when Rooms is set, the windows are cleared through each room's
        /// own Windows list and the return skips the Windows branch, so no window is cleared twice.
        /// A bare window list is cleared with its progress shown.
        /// </summary>
        public override void ClearResults(ServiceDetails serviceDetails)
        {
            if(serviceDetails == null)
            {
                return;
            }

            if(serviceDetails.Rooms != null)
            {
                // This overload collects the windows of all rooms and reports progress under a
                // single report, then the rooms themselves are cleared.
                ClearResultsWindow(serviceDetails.Rooms, serviceDetails.Calc_Type, serviceDetails.Regulation, serviceDetails.RenderingGroups);
                ClearResultsRoom(serviceDetails.Rooms, serviceDetails.Calc_Type, serviceDetails.Regulation, serviceDetails.RenderingGroups);
                return;
            }

            if(serviceDetails.Windows != null)
            {
                ClearResultsWindow(serviceDetails.Windows, serviceDetails.Calc_Type, serviceDetails.Regulation, serviceDetails.RenderingGroups, true);
            }
        }

        /// <summary>
        /// When rooms are present, window labels are still cleared from serviceDetails.Windows and
        /// not from the rooms' window lists.
        /// </summary>
        public override void ClearLabels(ServiceDetails serviceDetails)
        {
            if(serviceDetails == null)
            {
                return;
            }

            if(serviceDetails.Rooms != null)
            {
                base.ClearLabels(serviceDetails);
                ClearWindowResultLabels(serviceDetails.Windows, serviceDetails.Calc_Type);
                return;
            }

            if(serviceDetails.Windows != null)
            {                       
                ClearWindowResultLabels(serviceDetails.Windows, serviceDetails.Calc_Type);
            }
        }

        public override void ClearSolids(ServiceDetails serviceDetails)
        {
            if(serviceDetails == null)
            {
                return;
            }

            if(serviceDetails.Rooms != null)
            {
                base.ClearSolids(serviceDetails);
                ClearWindowResultSolids (serviceDetails.Windows, serviceDetails.Calc_Type);
                return;
            }

            if(serviceDetails.Windows != null)
            {
                ClearWindowResultSolids(serviceDetails.Windows, serviceDetails.Calc_Type);
            }
        }

        /// <summary>
        /// There is no null check here, so serviceDetails must not be null. Window labels are
        /// always updated, and room labels only when the CalcRoomSunlights setting is on.
        /// </summary>
        public override void UpdateLabels(ServiceDetails serviceDetails)
        {
            UpdateWindowResultLabels(serviceDetails.Windows, serviceDetails.Calc_Type);

            if (DrasaVan.BusinessLayer.Settings.ReportSettings.Instance.CalcRoomSunlights)
            {
                base.UpdateLabels(serviceDetails);
            }
        }

        /// <summary>
        /// Same order as UpdateLabels: window solids first, then room solids only under the
        /// CalcRoomSunlights setting.
        /// </summary>
        public override void UpdateSolids(ServiceDetails serviceDetails)
        {
            UpdateWindowResultSolids(serviceDetails.Windows, serviceDetails.Calc_Type);

            if (DrasaVan.BusinessLayer.Settings.ReportSettings.Instance.CalcRoomSunlights)
            {
                base.UpdateSolids(serviceDetails);
            }
        }

        /// <summary>
        /// GetEntityType checks Meshes, then Windows, then Rooms, so a request carrying both
        /// windows and rooms takes the Window branch. An Amenity request matches no branch and
        /// writes nothing.
        /// </summary>
        public override void WriteResults(ServiceDetails serviceDetails)
        {
            var entityType = GetEntityType(serviceDetails);
            if (entityType == Helper.EntityType.FACADELAYER)
            {
                // Result slots 0, 1, 3 and 4 of the meshes are scaled by 100.0 once, before both
                // passes, so every mean below is computed from the scaled values.
                this.writeFacade.ScaleResults(serviceDetails.Meshes, new List<int>() { 0, 1, 3, 4 }, 100.0);

                // First pass: with index 3, the Ex mean comes from slot 3 and the Pr mean from
                // slot 4. Calc_Type is changed on the caller's object and stays SUNLIGHTHOUR after
                // the second pass.
                serviceDetails.Calc_Type = Helper.CalculationType.FACADEVOPPARAMETERSSG;
                WriteFacadeResult(serviceDetails, 3);
                // Cleared between passes so that the second pass does not see the model as moved.
                // The second pass reads slots 0 and 1.
                serviceDetails.IsModelMoved = false;
                serviceDetails.Calc_Type = Helper.CalculationType.SUNLIGHTHOUR;
                WriteFacadeResult(serviceDetails, 0);
                return;
            }
            else if (entityType == Helper.EntityType.Window)
            {
                // Room results are written before the window results, and only when the setting
                // asks for room sunlight.
                if (DrasaVan.BusinessLayer.Settings.ReportSettings.Instance.CalcRoomSunlights)
                {
                    base.WriteResults(serviceDetails);
                }

                WriteResultsWindow(serviceDetails);
            }
            else if (entityType == Helper.EntityType.Room)
            {
                // GetAPSH sends rooms (with their windows) only when CalcRoomSunlights is on; the
                // engine sets the windows' results too, which ClearResults cleared through the rooms.
                base.WriteResults(serviceDetails);
                // The rooms' write has moved their windows back by the model offset already.
                serviceDetails.IsModelMoved = false;
                // An existing Windows list is kept. Otherwise the rooms' windows are flattened
                // into one list, so two rooms with 2 and 3 windows give a list of 5.
                serviceDetails.Windows = serviceDetails.Windows ?? serviceDetails.Rooms.SelectMany(r => r.Windows).ToList();
                WriteResultsWindow(serviceDetails);
            }
        }

        #endregion



        #region private methods

        /// <summary>
        /// Initialises and clears the facade output, then writes up to three groups. The Ex group
        /// is labelled with the mean of resultIndex, the Pr group with the mean of resultIndex + 1,
        /// and the combined Pr/Ex group carries no mean. With index 0 and an Ex mean of 12.345, the
        /// Ex label is " Values, Ex Mean :12.35".
        /// </summary>
        private void WriteFacadeResult(ServiceDetails serviceDetails, int resultIndex)
        {
            string renderingMode = " Values";
            this.writeFacade.InitialiseFacadeResult(serviceDetails, 1.0, ResultsState.CreateResultText);
            this.writeFacade.ClearResults(serviceDetails);

            if (this.writeFacade.HasExGroup)
            {
                var surroundText = $"{", Ex Mean :"}{this.writeFacade.GetAverage(serviceDetails.Meshes, resultIndex):F2}";
                this.writeFacade.WriteResults(serviceDetails.Meshes, Helper.GROUPS.EX, renderingMode + surroundText);

            }

            if (this.writeFacade.HasPrGroup)
            {
                var surroundText = $"{", Pr Mean :"}{this.writeFacade.GetAverage(serviceDetails.Meshes, resultIndex + 1):F2}";
                this.writeFacade.WriteResults(serviceDetails.Meshes, Helper.GROUPS.PR, renderingMode + surroundText);
            }

            if (this.writeFacade.HasBothGroups)
            {
                // renderingMode is replaced rather than extended, so the combined group shows only
                // " Pass Fail" in PassFail legend mode and the ratio caption otherwise.
                renderingMode = this.writeFacade.LegendMode == Helper.LegendMode.PassFail ? " Pass Fail" : " Ratio ( Pr / Ex)";
                this.writeFacade.WriteResults(serviceDetails.Meshes, Helper.GROUPS.PR_EX, renderingMode);
            }
        }


      

        /// <summary>
        /// The room-solid, room-solid-clearing and room-contour hooks are emptied here, so for APSH
        /// only windows get solids and rooms get no contours.
        /// </summary>
        protected override void UpdateRoomResultSolids(List<Room> rooms, Helper.CalculationType calcType)
        {
            //do nothing
        }

        protected override void ClearRoomResultSolids(List<Room> rooms, Helper.CalculationType calcType)
        {
            //do nothing
        }

        public override void CleanContoursRoom(List<Room> rooms, Helper.CalculationType calcType, Helper.GROUPS group)
        {
            // do nothing
        }
        #endregion
    }
}
