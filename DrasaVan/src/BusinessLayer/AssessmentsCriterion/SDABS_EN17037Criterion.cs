/*
 * Keeps the BS EN 17037 sDA targets as a table of space types and writes the one matching a room
 * into its BS_EN17037 SDA factors. LoadDefaults must run before the other methods, since they read
 * Criteria without a null check, and it builds the table only when none exists, so a loaded table
 * is kept. UpdateByRoomTypes lets per-room-type limits reset or extend the table. The DF subtype
 * shares this table and lookup.
 */
using BridaNex;
using DrasaVan.BusinessLayer.AssessmentsCriterion;
using DrasaVan.DataAccessLayer.Framework;
using ProtoBuf;
using System.Collections.Generic;
using System.Linq;
using static BridaNex.Helper;


namespace DrasaVan.BusinessLayer.AssessmentsCriterion
{
    [ProtoContract(AsReferenceDefault = true)]
    [System.Serializable]
    [ProtoInclude(10, typeof(DFBS_EN17037Criterion))]
    public class SDABS_EN17037Criterion : ClimateCriterion
    {
        public override void LoadDefaults()
        {
            SpaceType = "Bedroom";
            TargetLux = 100;
            AreaToComply = 0.5;
            TargetHours = 0.5;
            if (Criteria == null)
                LoadListDefaults();
        }
        protected override void LoadListDefaults()
        {
            // IsSelected is set here, but the lookup in this class ignores it, so every space type
            // below is reachable.
            Criteria = new List<ClimateCriterion>()
            {
                new SDABS_EN17037Criterion() { SpaceType = "Bedroom", TargetLux = 100,AreaToComply = 0.5, TargetHours = 0.5, IsSelected = true },
                new SDABS_EN17037Criterion() { SpaceType = "Living Room", TargetLux = 150,AreaToComply = 0.5, TargetHours = 0.5, IsSelected = false },
                new SDABS_EN17037Criterion() { SpaceType = "Kitchen", TargetLux = 200,AreaToComply = 0.5, TargetHours = 0.5, IsSelected = false },
                new SDABS_EN17037Criterion() { SpaceType = "LKD", TargetLux = 200,AreaToComply = 0.5, TargetHours = 0.5, IsSelected = false },
                new SDABS_EN17037Criterion() { SpaceType = ClimateCriterion.DefaultSpaceType, TargetLux = 200,AreaToComply = 0.5, TargetHours = 0.5, IsSelected = false }
            };
        }
        /// <summary>
        /// Each limit is multiplied by 100 to get a lux target, so 1.5 gives 150 lux; limits of
        /// zero or less leave the table alone. Unknown room types are appended unselected with area
        /// and hours at 0.5, and known ones only have TargetLux overwritten.
        /// </summary>
        public void UpdateByRoomTypes(Dictionary<string, double> roomtypes)
        {
            foreach (KeyValuePair<string, double> room in roomtypes)
            {
                var roomType = room.Key;
                var limit = room.Value;
                if (limit > 0)
                {
                    var existingCriterion = Criteria.FirstOrDefault(c => c.SpaceType.Equals(roomType, System.StringComparison.OrdinalIgnoreCase));
                    if (existingCriterion == null)
                    {
                        // No criterion for this room type, so add a new one
                        Criteria.Add(new SDABS_EN17037Criterion() { SpaceType = roomType, TargetLux = (limit * 100), AreaToComply = 0.5, TargetHours = 0.5, IsSelected = false });
                    }
                    else
                        existingCriterion.TargetLux = (limit * 100); // override target with room type limit
                }
            }
        }
        public override ClimateCriterion GetCriterion(ClimateCriterion conditions)
        {
            ClimateCriterion retCriterion = null;
            // Matches only on space type, case-insensitively; for example a room typed kitchen
            // gets the Kitchen entry, 200 lux. An unlisted type falls back to the default space
            // type entry, compared case-sensitively.
            retCriterion = Criteria.Where(c => c.SpaceType.Equals(conditions.SpaceType, System.StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (retCriterion == null)
                retCriterion = Criteria.Where(c => c.SpaceType.Equals(ClimateCriterion.DefaultSpaceType)).FirstOrDefault();
            if (retCriterion == null)
            {
                // The subtype check only picks the label in the message that is logged and then
                // thrown.
                string criterionType = (this is DFBS_EN17037Criterion) ? "DF" : "SDA";
                string LogMessage = ("\nCould not find BS_EN17037 " + criterionType + " criterion for space type " + conditions.SpaceType + ".\nSet the values on Project Settings Climate Daylighting and Try again");
                Helper.Logger.Log(LogMessage);
                throw new System.Exception(LogMessage);
            }
            return retCriterion;
        }
        public override void SetRoomCriterion(Room room)
        {
            // Stores target lux, target hours and face area, in that order, under BS_EN17037 and
            // SDA.
            var target = GetCriterion(new ClimateCriterion() { SpaceType = room.RoomType });
            room.ClimateCalcFactors[Regulations.BS_EN17037][CalculationType.SDA] =
                new DoubleArrayWrapper(new double[] { target.TargetLux, target.TargetHours, room.Face.Area });
        }
    }
}
