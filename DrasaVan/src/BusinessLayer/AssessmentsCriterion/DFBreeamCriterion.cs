/*
 * Holds the BREEAM average daylight factor targets as a table keyed by property type and space
 * type, and applies the matching target to a room. LoadDefaults fills the table, and
 * SetRoomCriterion asks GetCriterion for the selected entry matching the room and writes its
 * TargetAdf into the room's DF result array. GetCriteria returns every entry for a pair, selected
 * or not. Several pairs appear twice with different credits, and the IsSelected flag decides which
 * one a room is assessed against.
 */
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using ProtoBuf;
using System.Collections.Generic;
using System.Linq;


namespace DrasaVan.BusinessLayer.AssessmentsCriterion
{
    [ProtoContract(AsReferenceDefault = true)]
    [System.Serializable]
    public class DFBREEAMCriterion : ClimateCriterion
    {
        /// <summary>
        /// A public field whose initializer matches the value LoadDefaults resets it to. The
        /// ProtoMember numbers 1 to 4 identify these members in serialized data, so renumbering
        /// them stops saved data from reading back into the same members.
        /// </summary>
        [ProtoMember(1)]
        public double UniformityFactor = 0.3;
        [ProtoMember(2)]
        public double UniformityFactorRooflight = 0.7;
        [ProtoMember(3)]
        public double TargetAdf { get; set; }
        /// <summary>
        /// Cleared only for the Retail Sales Area and Prison Cells entries in the default table.
        /// </summary>
        [ProtoMember(4)]
        public bool RequiresUniformity = true;

        /// <summary>
        /// Unlike the SDA criteria, this replaces Criteria even when a table already exists, so
        /// calling it discards any edits made to the list.
        /// </summary>
        public override void LoadDefaults()
        {
            UniformityFactor = .3;
            UniformityFactorRooflight = .7;
            TargetAdf = 2;
            PassTolerance = 0.01;
            AreaToComply = 0.8;
            CreditForAreaToComply = 1;
            // Entries that share a property and space type differ in CreditForAreaToComply and
            // sometimes TargetAdf, and GetCriterion returns the first selected match. For example,
            // Healthcare Occupied Patients Area yields TargetAdf 2 with credit 1 while the flag
            // sits on that entry, and TargetAdf 3 with credit 2 if the flags are swapped.
            Criteria = new List<ClimateCriterion>()
            {
                new DFBREEAMCriterion() { PropertyType = "School", SpaceType = DefaultSpaceType, TargetAdf = 2, AreaToComply = 0.8, CreditForAreaToComply = 2,  IsSelected = true },
                new DFBREEAMCriterion() { PropertyType = "Higher Education", SpaceType = DefaultSpaceType, TargetAdf = 2, AreaToComply = 0.6, CreditForAreaToComply = 1, IsSelected = false},
                new DFBREEAMCriterion() { PropertyType = "Higher Education", SpaceType = DefaultSpaceType, TargetAdf = 2, AreaToComply = 0.8, CreditForAreaToComply = 2,  IsSelected = true },
                new DFBREEAMCriterion() { PropertyType = "Healthcare",  SpaceType = "Public Area", TargetAdf= 2, AreaToComply = 0.8, CreditForAreaToComply = 1, IsSelected = true},
                new DFBREEAMCriterion() { PropertyType = "Healthcare",   SpaceType = "Public Area", TargetAdf= 2, AreaToComply = 0.8, CreditForAreaToComply = 2, IsSelected = false},
                new DFBREEAMCriterion() { PropertyType = "Healthcare",   SpaceType = "Staff Area", TargetAdf= 2, AreaToComply = 0.8, CreditForAreaToComply = 1, IsSelected = true},
                new DFBREEAMCriterion() { PropertyType = "Healthcare",   SpaceType = "Staff Area", TargetAdf= 2, AreaToComply = 0.8, CreditForAreaToComply = 2, IsSelected = false},
                new DFBREEAMCriterion() { PropertyType = "Healthcare", SpaceType = "Occupied Patients Area", TargetAdf= 2, AreaToComply = 0.8, CreditForAreaToComply = 1, IsSelected = true},
                new DFBREEAMCriterion() {PropertyType = "Healthcare",  SpaceType = "Occupied Patients Area", TargetAdf= 3, AreaToComply = 0.8, CreditForAreaToComply = 2, IsSelected = false},
                new DFBREEAMCriterion() {PropertyType = "Healthcare",  SpaceType = "Consulting Room", TargetAdf = 2, AreaToComply = 0.8, CreditForAreaToComply = 1,IsSelected = true},
                new DFBREEAMCriterion() { PropertyType = "Healthcare",  SpaceType = "Consulting Room", TargetAdf = 3, AreaToComply = 0.8, CreditForAreaToComply = 2, IsSelected = false},
                new DFBREEAMCriterion() { PropertyType = "Residential",  SpaceType = "Kitchen", TargetAdf = 2, AreaToComply = 0.8, CreditForAreaToComply = 2, IsSelected = true},
                new DFBREEAMCriterion() { PropertyType = "Residential", SpaceType = "Living Room", TargetAdf = 2, AreaToComply = 0.8, CreditForAreaToComply = 2, IsSelected = true},
                new DFBREEAMCriterion() { PropertyType = "Residential",  SpaceType = "Dining Room", TargetAdf = 2, AreaToComply = 0.8, CreditForAreaToComply = 2, IsSelected = true},
                new DFBREEAMCriterion() {PropertyType = "Residential",  SpaceType = "Study", TargetAdf = 2, AreaToComply = 0.8, CreditForAreaToComply = 2, IsSelected = true},
                new DFBREEAMCriterion() {PropertyType = "NonResidential", SpaceType = "Communal Occupied Space", TargetAdf = 2, AreaToComply = 0.8, CreditForAreaToComply = 2, IsSelected = true},
                new DFBREEAMCriterion() {PropertyType = "Retail",  SpaceType = "Sales Area", TargetAdf = 2, AreaToComply = 0.35, CreditForAreaToComply = 1, IsSelected = true,  RequiresUniformity = false },
                new DFBREEAMCriterion() {PropertyType = "Retail", SpaceType = DefaultSpaceType, TargetAdf = 2, AreaToComply = 0.8, CreditForAreaToComply = 1, IsSelected = true},
                new DFBREEAMCriterion() {PropertyType = "Prison",  SpaceType = "Cells", TargetAdf = 1.5, AreaToComply = 0.8, CreditForAreaToComply = 2,RequiresUniformity = false,IsSelected = true},
                new DFBREEAMCriterion() {PropertyType = "Prison",  SpaceType = "Atrium", TargetAdf = 3, AreaToComply = 0.8, CreditForAreaToComply = 2,UniformityFactor=0.7, IsSelected = true},
                new DFBREEAMCriterion() {PropertyType = "Prison",  SpaceType = "Patient Care Space", TargetAdf = 3, AreaToComply = 0.8, CreditForAreaToComply = 2, IsSelected = true},
                new DFBREEAMCriterion() {PropertyType = "Prison",  SpaceType = "Teaching Space", TargetAdf = 2, AreaToComply = 0.8, CreditForAreaToComply = 2, IsSelected = true},
                new DFBREEAMCriterion() {PropertyType = "Commercial",  SpaceType = "Office", TargetAdf = 2, AreaToComply = 0.8, CreditForAreaToComply = 2, IsSelected = true},
                new DFBREEAMCriterion() {PropertyType = "Creche",  SpaceType = DefaultSpaceType, TargetAdf = 2, AreaToComply = 0.8, CreditForAreaToComply = 2,IsSelected = true},
                new DFBREEAMCriterion() {PropertyType = DefaultPropertyType, SpaceType = DefaultSpaceType, TargetAdf= 2, AreaToComply = 0.8, CreditForAreaToComply = 1, IsSelected = true}
            };
        }
        public override void SetRoomCriterion(Room room)
        {
            // The probe sets IsSelected, but GetCriterion reads only its PropertyType and
            // SpaceType. The cast holds as long as every entry in Criteria is a DFBREEAMCriterion,
            // as in the default table.
            var adfTarget = (DFBREEAMCriterion)GetCriterion(
                 new DFBREEAMCriterion() { PropertyType = room.PropertyType, SpaceType = room.RoomType, IsSelected = true });
            // Requires the room's DF lit-area entry to exist with a Result array of at least ten
            // elements; only slot 9 is written here.
            room.LitAreas[Helper.CalculationType.DF].Result[9] = adfTarget.TargetAdf;
        }
        public override ClimateCriterion GetCriterion(ClimateCriterion conditions)
        {
            ClimateCriterion retCriterion = null;
            // Property and space type compare case-insensitively, and unselected entries are
            // skipped. Every entry needs non-null PropertyType and SpaceType, since Equals is
            // called on them.
            retCriterion = Criteria.Where(c => c.PropertyType.Equals(conditions.PropertyType, System.StringComparison.OrdinalIgnoreCase)
                                                    && c.SpaceType.Equals(conditions.SpaceType, System.StringComparison.OrdinalIgnoreCase)
                                                    && c.IsSelected).FirstOrDefault();
            // The fallback takes the first entry whose property type is the default, ignoring
            // space type and selection and comparing case-sensitively. With the default table, a
            // Residential Bathroom room finds no exact match and gets the last entry, TargetAdf 2.
            if (retCriterion == null)
                retCriterion = Criteria.Where(c => c.PropertyType.Equals(DFBREEAMCriterion.DefaultPropertyType)).FirstOrDefault();
            // Reached only when the table has no entry with the default property type.
            if (retCriterion == null)
                throw new System.Exception("Could not find DF Breeam criterion for " + conditions.PropertyType + " " + conditions.SpaceType + " Set the values on Project Settings and Try again");
            return retCriterion;
        }

        /// <summary>
        /// Returns all entries for the exact property and space type pair, whether selected or not,
        /// or null rather than an empty list when there are none.
        /// </summary>
        public override List<ClimateCriterion> GetCriteria(ClimateCriterion conditions)
        {
            try
            {
                var criteria = Criteria.Where(c => c.PropertyType.Equals(conditions.PropertyType, System.StringComparison.OrdinalIgnoreCase)
                                                    && c.SpaceType.Equals(conditions.SpaceType, System.StringComparison.OrdinalIgnoreCase));
                if (criteria != null && criteria.Count() > 0)
                    return criteria.ToList();
            }
            catch { throw; }
            return null;
        }
    }
}
