/*
 * Climate criterion for UDI with a lower and an upper lux bound, held as a table keyed by property
 * type and space type. GetCriterion finds a row for given conditions, and SetRoomCriterion uses
 * the room's property and room type to write that row's values into its EFA UDI factors.
 */
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using static BridaNex.Helper;

namespace DrasaVan.BusinessLayer.AssessmentsCriterion
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(AsReferenceDefault = true)]
    public class UDIEFACriterion : ClimateCriterion
    {
        [ProtoBuf.ProtoMember(1)]
        public double TargetLuxMin { get; set; }

        public override void LoadDefaults()
        {
            PropertyType = "School";
            SpaceType = DefaultSpaceType;
            TargetLux = 3000;
            TargetLuxMin = 100;
            TargetHours = 0.80;
            PassTarget = 0.80;
            IsSelected = false;

            // Rows are only built when absent, so a saved table survives LoadDefaults.
            if (Criteria == null)
                LoadListDefaults();
        }

        protected override void LoadListDefaults()
        {
            // The School row and the default-property row carry identical values, so falling back
            // changes no threshold.
            Criteria = new List<ClimateCriterion>() {
                new UDIEFACriterion{PropertyType="School", SpaceType=DefaultSpaceType, TargetHours=0.80, PassTarget=0.80, TargetLuxMin=100, TargetLux=3000, IsSelected=false },
                new UDIEFACriterion{PropertyType=DefaultPropertyType, SpaceType=DefaultSpaceType, TargetHours=0.80, PassTarget=0.80, TargetLuxMin=100, TargetLux=3000, IsSelected=false },
            };
        }

        /// <summary>
        /// The exact lookup ignores case on both keys; the fallback ignores space type and compares
        /// property type case-sensitively, so a property with no exact row takes the
        /// DefaultPropertyType row whatever its space type.
        /// </summary>
        public override ClimateCriterion GetCriterion(ClimateCriterion conditions)
        {
            //exact property type + exact space type
            ClimateCriterion criterion = Criteria.Where(c => c.PropertyType.Equals(conditions.PropertyType, StringComparison.OrdinalIgnoreCase) && c.SpaceType.Equals(conditions.SpaceType, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            //null --> default property type
            if (criterion == null)
                criterion = Criteria.Where(c => c.PropertyType.Equals(DefaultPropertyType)).FirstOrDefault();
            // Only reached when no row has exactly DefaultPropertyType.
            if (criterion == null)
                throw new Exception(string.Format("cannot find EFA UDI Criterion for property {0} room type {1}", conditions.PropertyType, conditions.SpaceType));
            return criterion;
        }

        public override void SetRoomCriterion(Room room)
        {
            // Array order is lower lux, upper lux, hours target, face area; PassTarget is not
            // passed.
            var crit = GetCriterion(new ClimateCriterion { PropertyType = room.PropertyType, SpaceType = room.RoomType }) as UDIEFACriterion;
            //Set UDI calculation on the room
            room.ClimateCalcFactors[Regulations.EFA][CalculationType.UDI] = new DoubleArrayWrapper(new double[] { crit.TargetLuxMin, crit.TargetLux, crit.TargetHours, room.Face.Area });
        }
    }
}
