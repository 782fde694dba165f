/*
 * Shows a room's ROL, DD and View working-plane heights and its grid spacing as text, and writes
 * the edited text back into a room. SetDetail with one room fills the fields from that room. With
 * a reference room, it overwrites each field that differs with *VARIES*, so one set of fields can
 * stand for several rooms. GetDetail parses the text back into the room's height dictionary and
 * grid spacing. All the text lives in one RoomWorkingPlane object that the bound properties read
 * and write.
 */
using System.Windows;
using ZENVELORHelper.WPFCustomControls.Model;
using static BridaNex.Helper;
using ZENVELOR.WPFControls.Model;

using DrasaVan.DataAccessLayer;
using DrasaVan.DataAccessLayer.Framework;
using ZENVELORHelper;
using BridaNex;

namespace ZENVELOR.WPFControls.ViewModel.RoomProperties
{
    /// <summary>
    /// Edits a room's working-plane heights per calculation type, plus its grid spacing.
    /// </summary>
    public class RoomWorkingPlaneVM : ViewModelBase
    {
        /// <summary>
        /// Holds the text of all four fields; each property below wraps one field and raises
        /// Changed with its own name.
        /// </summary>
        RoomWorkingPlane roomWorkingPlane;

        double defaultBelowWPFactor;

        public string ROLWPH
        {
            get => roomWorkingPlane.ROLWPH;
            set
            {
                roomWorkingPlane.ROLWPH = value;
                Changed("ROLWPH");
            }
        }
        public string DDWPH
        {
            get => roomWorkingPlane.DDWPH;
            set
            {
                roomWorkingPlane.DDWPH = value;
                Changed("DDWPH");
            }
        }
        public string ViewWPH
        {
            get => roomWorkingPlane.ViewWPH;
            set
            {
                roomWorkingPlane.ViewWPH = value;
                Changed("ViewWPH");
            }
        }

        public string GridSpacing
        {
            get => roomWorkingPlane.GridSpacing;
            set
            {
                roomWorkingPlane.GridSpacing = value;
                Changed("GridSpacing");
            }
        }

        /// <summary>
        /// The fields start from this room's values, so a later SetDetail call with a reference
        /// room only overwrites the fields that differ.
        /// </summary>
        public RoomWorkingPlaneVM(DrasaVan.DataAccessLayer.Framework.Room room)
        {
            roomWorkingPlane = new RoomWorkingPlane();
            SetDetail(room);
        }

        void SetDetail(DrasaVan.DataAccessLayer.Framework.Room room)
        {
            // Heights missing from the dictionary fall back to these defaults. GetDetail uses the
            // same values, so they must match.
            var rol = room.WorkingPlaneHeights.ContainsKey(CalculationType.ROL) ?
                room.WorkingPlaneHeights[CalculationType.ROL] : 0.8382;
            var view = room.WorkingPlaneHeights.ContainsKey(CalculationType.View) ?
                room.WorkingPlaneHeights[CalculationType.View] : 1.2;
            var dd = room.WorkingPlaneHeights.ContainsKey(CalculationType.DD) ?
                room.WorkingPlaneHeights[CalculationType.DD] : 0.85;
            // Each property setter raises Changed, so the bound view refreshes as the fields are
            // filled.
            ROLWPH = UIHelper.WrapNumberToText(rol, 4);
            DDWPH = UIHelper.WrapNumberToText(dd, 4);
            ViewWPH = UIHelper.WrapNumberToText(view, 4);
            GridSpacing = UIHelper.WrapNumberToText(room.GridSpacing, 3);
        }

        public void SetDetail(DrasaVan.DataAccessLayer.Framework.Room currentRoom, DrasaVan.DataAccessLayer.Framework.Room referenceRoom)
        {

            // With no reference room, this is the single-room display.
            if (referenceRoom == null)
            {
                SetDetail(currentRoom);
                return;
            }

            // The indexer throws KeyNotFoundException if either room lacks the key. This path
            // assumes the ROL and DD heights are present; a missing View height is taken as 1.2.
            if (!currentRoom.WorkingPlaneHeights[CalculationType.ROL].IsEqual(referenceRoom.WorkingPlaneHeights[CalculationType.ROL]))
            {
                // Only differing fields are overwritten. A matching field keeps the text already
                // shown, which is the earlier room's value when the fields were first filled from
                // it.
                ROLWPH = "*VARIES*";
            }
            if (!currentRoom.WorkingPlaneHeights[CalculationType.DD].IsEqual(referenceRoom.WorkingPlaneHeights[CalculationType.DD]))
            {
                DDWPH = "*VARIES*";
            }
            // A missing View height on either side is read as 1.2 before the comparison, so a room
            // with no View key equals one stored at 1.2.
            if (!(currentRoom.WorkingPlaneHeights.ContainsKey(CalculationType.View) ? currentRoom.WorkingPlaneHeights[CalculationType.View] : 1.2).IsEqual(referenceRoom.WorkingPlaneHeights.ContainsKey(CalculationType.View) ? referenceRoom.WorkingPlaneHeights[CalculationType.View] : 1.2))
            {
                ViewWPH = "*VARIES*";
            }
            // Compared with a 0.0001 tolerance, so differences at or below that still count as
            // equal.
            var diff = currentRoom.GridSpacing - referenceRoom.GridSpacing;
            // For spacings 0.5 and 0.50005 the difference is -0.00005, inside the band, so the
            // field keeps its text; 0.5 and 0.6 give -0.1, so the field shows *VARIES*.
            if(diff < -0.0001 || diff > 0.0001)
            {
                GridSpacing = "*VARIES*";
            }   

        }

        /// <summary>
        /// Writes all three heights and adds any missing keys. Unparsable text keeps the stored
        /// value or the default.
        /// </summary>
        public void GetDetail(DrasaVan.DataAccessLayer.Framework.Room room)
        {
            // Each height reads its stored value or default before assigning, so the fallback for
            // text that cannot be parsed is the room's value from before this call.
            var rol = room.WorkingPlaneHeights.ContainsKey(CalculationType.ROL) ?
                room.WorkingPlaneHeights[CalculationType.ROL] : 0.8382;
            // Assigning through the indexer adds the key when it is missing, so every room written
            // here ends up with all three heights.
            room.WorkingPlaneHeights[CalculationType.ROL] = UIHelper.Parse(ROLWPH, rol);
            var view = room.WorkingPlaneHeights.ContainsKey(CalculationType.View) ?
                room.WorkingPlaneHeights[CalculationType.View] : 1.2;
            room.WorkingPlaneHeights[CalculationType.View] = UIHelper.Parse(ViewWPH, view);
            var dd = room.WorkingPlaneHeights.ContainsKey(CalculationType.DD) ?
                room.WorkingPlaneHeights[CalculationType.DD] : 0.85;
            room.WorkingPlaneHeights[CalculationType.DD] = UIHelper.Parse(DDWPH, dd);
            // Grid spacing is not a dictionary entry, so its fallback is simply the room's current
            // spacing.
            room.GridSpacing = UIHelper.Parse(GridSpacing, room.GridSpacing);
        }

        public void SetDDWph(double ddWph)
        {
            // Refreshes only the DD field from a number, in the same text form that SetDetail uses
            // for heights.
            DDWPH = UIHelper.WrapNumberToText(ddWph, 4);
        }

    }
}
