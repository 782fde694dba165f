/*
 * A view model that keeps every field in one RoomADFTaldetec model, with each property setter
 * writing that model and then raising Changed for the dialog. The constructor loads a single room.
 * The public SetDetail then compares further rooms against a reference and overwrites differing
 * fields with "*VARIES*". GetDetail parses the text fields back into a room. Two tick boxes drive
 * dependent fields: UseFloorReflectance feeds BelowWPFactor and its enabled state, and
 * CalculateUsingArea rewrites AverageReflectance. The label texts also act as flags, which later
 * calls compare verbatim.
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
    /// Edits a room's target ADF, ceiling height and surface reflectances, and how the average and
    /// below-working-plane factors are chosen.
    /// </summary>
    public class RoomADFTaldetecVM : ViewModelBase
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so every property reads and writes
        /// this same instance.
        /// </summary>
        RoomADFTaldetec roomADFTaldetec;

        /// <summary>
        /// Restored into BelowWPFactor whenever the floor tick box is cleared. It is formatted with
        /// ToString rather than WrapNumberToText, so it is not rounded to three places.
        /// </summary>
        double defaultBelowWPFactor;

        public string TargetADF
        {
            get => roomADFTaldetec.TargetADF;
            set
            {
                roomADFTaldetec.TargetADF = value;
                Changed("TargetADF");
            }
        }

        public string CeilingHeight
        {
            get => roomADFTaldetec.CeilingHeight;
            set
            {
                roomADFTaldetec.CeilingHeight = value;
                Changed("CeilingHeight");
            }
        }
        public string FloorReflectance
        {
            get => roomADFTaldetec.FloorReflectance;
            set
            {
                roomADFTaldetec.FloorReflectance = value;
                Changed("FloorReflectance");
                // While the box is ticked, each floor edit is mirrored into BelowWPFactor at once,
                // including text that does not parse.
                if (UseFloorReflectance)
                {
                    BelowWPFactor = value;
                }
            }
        }
        /// <summary>
        /// Unlike FloorReflectance, no dependent field follows this one. AverageReflectance is
        /// recomputed only when CalculateUsingArea is set.
        /// </summary>
        public string WallReflectance
        {
            get => roomADFTaldetec.WallReflectance;
            set
            {
                roomADFTaldetec.WallReflectance = value;
                Changed("WallReflectance");
            }
        }
        public string CeilingReflectance
        {
            get => roomADFTaldetec.CeilingReflectance;
            set
            {
                roomADFTaldetec.CeilingReflectance = value;
                Changed("CeilingReflectance");
            }
        }
        public string AverageReflectance
        {
            get => roomADFTaldetec.AverageReflectance;
            set
            {
                roomADFTaldetec.AverageReflectance = value;
                Changed("AverageReflectance");
            }
        }

        public string BelowWPFactor
        {
            get => roomADFTaldetec.BelowWPFactor;
            set
            {
                roomADFTaldetec.BelowWPFactor = value;
                Changed("BelowWPFactor");
            }
        }

        /// <summary>
        /// Set only from UseFloorReflectanceChanged as the inverse of that tick box, and never
        /// written back to the room.
        /// </summary>
        public bool IsBelowFactorEnabled
        {
            get => roomADFTaldetec.IsBelowFactorEnabled;
            set
            {
                roomADFTaldetec.IsBelowFactorEnabled = value;
                Changed("IsBelowFactorEnabled");
            }
        }


        public bool CalculateUsingArea
        {
            get => roomADFTaldetec.CalculateUsingArea;
            set
            {
                roomADFTaldetec.CalculateUsingArea = value;
                Changed("CalculateUsingArea");
                // The handler runs on every assignment, even when the value is unchanged, so
                // reassigning the flag still rewrites AverageReflectance.
                CalculateUsingAreaChanged();
            }
        }
        /// <summary>
        /// SetDetail and GetDetail compare this label against exact strings, so changing the
        /// wording in one place but not the others changes what gets saved.
        /// </summary>
        public string CalculateUsingAreaName
        {
            get => roomADFTaldetec.CalculateUsingAreaName;
            set
            {
                roomADFTaldetec.CalculateUsingAreaName = value;
                Changed("CalculateUsingAreaName");
            }
        }

        public bool UseFloorReflectance
        {
            get => roomADFTaldetec.UseFloorReflectance;
            set
            {
                roomADFTaldetec.UseFloorReflectance = value;
                Changed("UseFloorReflectance");
                // Runs on every assignment, so setting the box again resets BelowWPFactor to the
                // floor text or to the room default.
                UseFloorReflectanceChanged();
            }

        }
        /// <summary>
        /// Only a display label here, since GetDetail never inspects it.
        /// </summary>
        public string UseFloorReflectanceName
        {
            get => roomADFTaldetec.UseFloorReflectanceName;
            set
            {
                roomADFTaldetec.UseFloorReflectanceName = value;
                Changed("UseFloorReflectanceName");
            }
        }

        /// <summary>
        /// The model must exist before SetDetail, because each property setter writes into it.
        /// </summary>
        public RoomADFTaldetecVM(DrasaVan.DataAccessLayer.Framework.Room room)
        {
            roomADFTaldetec = new RoomADFTaldetec();
            // Captured before SetDetail runs, because setting UseFloorReflectance there may
            // already read it.
            defaultBelowWPFactor = room.DefaultBelowWPFactor;
            SetDetail(room);
        }

        /// <summary>
        /// Target ADF and ceiling height are shown to two decimals and reflectances to three.
        /// </summary>
        void SetDetail(DrasaVan.DataAccessLayer.Framework.Room room)
        {
            TargetADF = UIHelper.WrapNumberToText(room.RequiredADF, 2);
            CeilingHeight = UIHelper.WrapNumberToText(room.CeilingHeight, 2);

            // Order matters: these setters fire handlers that overwrite AverageReflectance and
            // BelowWPFactor, so the stored values are assigned afterwards and take precedence.
            CalculateUsingArea = room.AreaWeightedAvgReflectance;
            // Exact equality is used, so the box is ticked only when the below-working-plane
            // factor equals the floor reflectance exactly.
            UseFloorReflectance = room.BelowWPFactor == room.FloorReflectance;
            // While the floor box is ticked, this also copies the floor text into BelowWPFactor.
            // The BelowWPFactor assignment below then replaces it with the stored, equal value.
            FloorReflectance = UIHelper.WrapNumberToText(room.FloorReflectance, 3);
            WallReflectance = UIHelper.WrapNumberToText(room.WallReflectance, 3);
            CeilingReflectance = UIHelper.WrapNumberToText(room.CeilingReflectance , 3);
            AverageReflectance = UIHelper.WrapNumberToText(room.AvgSurfaceReflectance , 3);
            BelowWPFactor = UIHelper.WrapNumberToText(room.BelowWPFactor, 3);
            // Reassigning the plain labels clears any "*VARIES*" label left by an earlier
            // comparison, which lets GetDetail write the area-weighting flag again.
            UseFloorReflectanceName = "Use Floor Reflectance for Below WP factor";
            CalculateUsingAreaName = "Calculate Avg Reflectance Using Area";
        }

        /// <summary>
        /// With a reference room, fields that match keep whatever they already show. Differing
        /// fields become "*VARIES*". The tick boxes keep their current state, and only their labels
        /// record a difference.
        /// </summary>
        public void SetDetail(DrasaVan.DataAccessLayer.Framework.Room currentRoom, DrasaVan.DataAccessLayer.Framework.Room referenceRoom)
        {

            if (referenceRoom == null)
            {
                SetDetail(currentRoom);
                return;
            }

            if (!currentRoom.RequiredADF.IsEqual(referenceRoom.RequiredADF))
            {
                TargetADF = "*VARIES*";
            }
            if (!currentRoom.CeilingHeight.IsEqual(referenceRoom.CeilingHeight))
            {
                CeilingHeight = "*VARIES*";
            }
            // If the floor tick box is on, this assignment also pushes "*VARIES*" into
            // BelowWPFactor through the FloorReflectance setter.
            if (!currentRoom.FloorReflectance.IsEqual(referenceRoom.FloorReflectance))
            {
                FloorReflectance = "*VARIES*";
            }
            if (!currentRoom.WallReflectance.IsEqual(referenceRoom.WallReflectance))
            {
                WallReflectance = "*VARIES*";
            }
            if (!currentRoom.CeilingReflectance.IsEqual(referenceRoom.CeilingReflectance))
            {
                CeilingReflectance = "*VARIES*";
            }
            if (!currentRoom.AvgSurfaceReflectance.IsEqual(referenceRoom.AvgSurfaceReflectance))
            {
                AverageReflectance = "*VARIES*";
            }
            if (!currentRoom.BelowWPFactor.IsEqual(referenceRoom.BelowWPFactor))
            {
                BelowWPFactor = "*VARIES*";
            }
            // The name check prevents appending the suffix twice. GetDetail never reads this name
            // back.
            if (UseFloorReflectanceName == "Use Floor Reflectance for Below WP factor" && currentRoom.BelowWPFactor != referenceRoom.BelowWPFactor)
            {
                UseFloorReflectanceName = "Use Floor Refl... Below WP factor *VARIES*";
            }
            // While the name carries " *VARIES*", GetDetail leaves each room's own area-weighting
            // flag unchanged.
            if(CalculateUsingAreaName == "Calculate Avg Reflectance Using Area" && currentRoom.AreaWeightedAvgReflectance != referenceRoom.AreaWeightedAvgReflectance)
            {
                CalculateUsingAreaName = "Calculate Avg Refl... Using Area *VARIES*";
            }
        }

        void UseFloorReflectanceChanged()
        {
            // The below-factor box is editable only while it does not mirror the floor value.
            IsBelowFactorEnabled = !UseFloorReflectance;
            // Copies the floor text verbatim, so a floor value of "*VARIES*" carries over too.
            BelowWPFactor = UseFloorReflectance ? FloorReflectance : defaultBelowWPFactor.ToString();
        }

        void CalculateUsingAreaChanged()
        {
            if(CalculateUsingArea)
            {
                // Placeholder text. The area-weighted average is not worked out in this view
                // model.
                AverageReflectance = "TBC";
            }
            else
            {
                // This is the plain mean, with 0.3, 0.7 and 0.5 used for unparsable fields. For
                // example, floor 0.2, ceiling 0.8 and wall 0.5 give 0.5.
                var floor = UIHelper.Parse(FloorReflectance, 0.3);
                var ceiling = UIHelper.Parse(CeilingReflectance, 0.7);
                var wall = UIHelper.Parse(WallReflectance, 0.5);
                var average = (floor + ceiling + wall) / 3d;
                // Shown to four decimals, while loaded reflectances use three. For example, 0.2,
                // 0.8 and 0.6 give 0.5333.
                AverageReflectance = UIHelper.WrapNumberToText(average, 4);
            }
        }

        /// <summary>
        /// Each parse falls back to the room's current value. Fields showing "*VARIES*" therefore
        /// leave each room's own number in place when one dialog is applied to several rooms.
        /// </summary>
        public void GetDetail(DrasaVan.DataAccessLayer.Framework.Room room)
        {
            room.RequiredADF = UIHelper.Parse(TargetADF, room.RequiredADF);
            room.CeilingHeight = UIHelper.Parse(CeilingHeight, room.CeilingHeight);
            // Only the unmodified label allows the tick-box state to overwrite the room's flag.
            if(CalculateUsingAreaName == "Calculate Avg Reflectance Using Area")
            {
                room.AreaWeightedAvgReflectance = CalculateUsingArea;
            }
            
            room.FloorReflectance = UIHelper.Parse(FloorReflectance, room.FloorReflectance);
            room.WallReflectance = UIHelper.Parse(WallReflectance, room.WallReflectance);
            room.CeilingReflectance = UIHelper.Parse(CeilingReflectance, room.CeilingReflectance);
            // The displayed average is not written back. The room recomputes it from the
            // reflectances just set, so those must be assigned first.
            room.AvgSurfaceReflectance = room.CalculateAvgSurfReflectance();
            // The text saved here is whatever BelowWPFactor holds, including mirrored floor text
            // while the floor box is ticked. IsBelowFactorEnabled itself is not saved.
            room.BelowWPFactor = UIHelper.Parse(BelowWPFactor, room.BelowWPFactor);
        }
    }
}
