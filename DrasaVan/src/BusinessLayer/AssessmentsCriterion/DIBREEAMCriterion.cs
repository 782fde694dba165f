/*
 * Holds the BREEAM daylight-illuminance criterion: a standalone default row and a table of rows
 * per property and space type. Each row has a target lux, a minimum lux, target hours, a share of
 * area to comply and the credits it gives. LoadDefaults must run before any lookup, because it is
 * what fills Criteria when that is null. GetCriterion picks one row, falling back to the default
 * types, and throws if none fits. GetCriteria returns every row for a pair, or null.
 * SetRoomCriterion looks up the room's property and room type and stores the chosen targets with
 * the room's face area in the room's BREEAM DI factors.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using ProtoBuf;

namespace DrasaVan.BusinessLayer.AssessmentsCriterion
{
    /// <summary>
    /// ProtoMember(1) for TargetLuxMin is numbered within this type's own nested message, so it
    /// does not clash with ClimateCriterion's member 1. The type reaches the base as ProtoInclude
    /// 154 of ClimateCriterion.
    /// </summary>
    [Serializable]
    [ProtoContract(AsReferenceDefault = true)]
    public class DIBREEAMCriterion : ClimateCriterion
    {
        /*************************************
      * Variables
      *************************************/
        [ProtoMember(1)]
        public double TargetLuxMin { get; set; }

        /**************************************************
     * Functions
     *************************************************/
        ///<summary>
        ///Assign default values to variables, just defaults most points can be got, but can not help with properties
        ///</summary>
        public override void LoadDefaults()
        {
            // Fills this instance as a standalone criterion for the default property type with a
            // Bedroom space. Its values equal the table's default Occupied Space row except for
            // the space type and IsSelected.
            PropertyType = DefaultPropertyType;
            SpaceType = "Bedroom";
            
            TargetLux = 300;
            TargetLuxMin = 90;
            TargetHours = 2000;
            AreaToComply = .8;
            CreditForAreaToComply = 1;
            IsSelected = false;
            // The table is built only while Criteria is null, so repeated calls and restored lists
            // are not overwritten. A non-null empty list stays empty, which makes GetCriterion
            // throw and GetCriteria return null.
            if (Criteria == null)
                LoadListDefaults();
        }

        /**************************************************
      * Functions
      *************************************************/
        ///<summary>
        ///Loads a list of BREEAM criteria in to criteria
        ///</summary>
        protected override void LoadListDefaults()
        {
              // Each property/space pair has exactly one row with IsSelected true. The extra,
              // unselected rows for a pair differ in hours, area share or credits. GetCriterion
              // returns them only for an unselected request that carries their exact TargetHours;
              // GetCriteria always includes them. Both Higher Education rows use 2000 hours, so
              // GetCriterion never returns the .6 row.
              Criteria = new List<ClimateCriterion>()
              {
                  //SCHOOLS
                  new DIBREEAMCriterion { PropertyType = "School",                SpaceType = DefaultSpaceType,  TargetLux = 300, TargetLuxMin = 90, TargetHours = 2000, AreaToComply = .8,  CreditForAreaToComply = 2, IsSelected = true },
                  //HIGHER EDUCATION
                  new DIBREEAMCriterion { PropertyType = "Higher Education",      SpaceType = DefaultSpaceType,  TargetLux = 300,		TargetLuxMin = 90, TargetHours = 2000, AreaToComply = .6,  CreditForAreaToComply = 1, IsSelected = false },
                  new DIBREEAMCriterion { PropertyType = "Higher Education",      SpaceType = DefaultSpaceType,  TargetLux = 300,		TargetLuxMin = 90, TargetHours = 2000, AreaToComply = .8,  CreditForAreaToComply = 2, IsSelected = true  },
                  //RESIDENTIAL
                  new DIBREEAMCriterion { PropertyType = "Residential",           SpaceType = "Kitchen",         TargetLux = 100,		TargetLuxMin = 30, TargetHours = 3450, AreaToComply = 1,	CreditForAreaToComply = 1, IsSelected = true  },
                  new DIBREEAMCriterion { PropertyType = "Residential",           SpaceType = "Living Room",     TargetLux = 100,		TargetLuxMin = 30, TargetHours = 3450, AreaToComply = 1,	CreditForAreaToComply = 1, IsSelected = true  },
                  new DIBREEAMCriterion { PropertyType = "Residential",           SpaceType = "Dining Room",     TargetLux = 100,		TargetLuxMin = 30, TargetHours = 3450, AreaToComply = 1,	CreditForAreaToComply = 1, IsSelected = true  },
       			  new DIBREEAMCriterion { PropertyType = "Residential",           SpaceType = "Study",           TargetLux = 100,		TargetLuxMin = 30, TargetHours = 3450, AreaToComply = 1,	CreditForAreaToComply = 1, IsSelected = true  },
       			  new DIBREEAMCriterion { PropertyType = "Residential",           SpaceType = "Communal Occupied Space", TargetLux = 200, TargetLuxMin = 60, TargetHours = 2650, AreaToComply = .8,  CreditForAreaToComply = 1, IsSelected = true  },

                  //RETAIL
                  new DIBREEAMCriterion { PropertyType = "Retail",                SpaceType = "Sales Area",      TargetLux = 200, TargetLuxMin =  0, TargetHours = 2650, AreaToComply = .35, CreditForAreaToComply = 1, IsSelected = true  },
                  new DIBREEAMCriterion { PropertyType = "Retail",                SpaceType = DefaultSpaceType,  TargetLux = 200, TargetLuxMin = 60, TargetHours = 2650, AreaToComply = .8,  CreditForAreaToComply = 1, IsSelected = true  },

                  //COMMERCIAL
                  new DIBREEAMCriterion { PropertyType = "Commercial",            SpaceType = "Office",          TargetLux = 300, TargetLuxMin = 90, TargetHours = 2000, AreaToComply = .8,  CreditForAreaToComply = 2, IsSelected = true  },

                  //HEALTH
                  new DIBREEAMCriterion { PropertyType = "Healthcare",            SpaceType = "Public Area",      TargetLux = 300, TargetLuxMin = 90, TargetHours = 2000, AreaToComply = .8,  CreditForAreaToComply = 1, IsSelected = true  },
                  new DIBREEAMCriterion { PropertyType = "Healthcare",            SpaceType = "Public Area",      TargetLux = 300, TargetLuxMin = 90, TargetHours = 2650, AreaToComply = .8,  CreditForAreaToComply = 2, IsSelected = false },
                  new DIBREEAMCriterion { PropertyType = "Healthcare",            SpaceType = "Staff Area",      TargetLux = 300, TargetLuxMin = 90, TargetHours = 2000, AreaToComply = .8,  CreditForAreaToComply = 1, IsSelected = true  },
                  new DIBREEAMCriterion { PropertyType = "Healthcare",            SpaceType = "Staff Area",      TargetLux = 300, TargetLuxMin = 90, TargetHours = 2650, AreaToComply = .8,  CreditForAreaToComply = 2, IsSelected = false },
                  new DIBREEAMCriterion { PropertyType = "Healthcare",            SpaceType = "Occupied Patients Area",TargetLux = 300, TargetLuxMin = 90, TargetHours = 2000, AreaToComply = .8,  CreditForAreaToComply = 1, IsSelected = true  },
                  new DIBREEAMCriterion { PropertyType = "Healthcare",            SpaceType = "Occupied Patients Area",TargetLux = 300, TargetLuxMin = 90, TargetHours = 2650, AreaToComply = .8,  CreditForAreaToComply = 2, IsSelected = false },
                  new DIBREEAMCriterion { PropertyType = "Healthcare",            SpaceType = "Consulting Room",TargetLux = 300, TargetLuxMin = 90, TargetHours = 2000, AreaToComply = .8,  CreditForAreaToComply = 1, IsSelected = true  },
                  new DIBREEAMCriterion { PropertyType = "Healthcare",            SpaceType = "Consulting Room",TargetLux = 300, TargetLuxMin = 90, TargetHours = 2650, AreaToComply = .8,  CreditForAreaToComply = 2, IsSelected = false },

                  //PRISON
                  new DIBREEAMCriterion { PropertyType = "Prison",                SpaceType = "Cells",           TargetLux = 100, TargetLuxMin =  0, TargetHours = 3150, AreaToComply = .8,  CreditForAreaToComply = 2, IsSelected = true  },
                  new DIBREEAMCriterion { PropertyType = "Prison",                SpaceType = "Atrium",          TargetLux = 300, TargetLuxMin = 210,TargetHours = 2650, AreaToComply = .8,  CreditForAreaToComply = 2, IsSelected = true  },
                  new DIBREEAMCriterion { PropertyType = "Prison",                SpaceType = "Patient Care Space",TargetLux = 300, TargetLuxMin = 210, TargetHours = 2650, AreaToComply = .8,  CreditForAreaToComply = 2, IsSelected = true  },
                  new DIBREEAMCriterion { PropertyType = "Prison",                SpaceType = "Teaching Space",  TargetLux = 300, TargetLuxMin = 90, TargetHours = 2000, AreaToComply = .8,  CreditForAreaToComply = 2, IsSelected = true  },

                  //OTHER BUILDING TYPES
                  new DIBREEAMCriterion { PropertyType = DefaultPropertyType,        SpaceType = "Atrium",          TargetLux = 300, TargetLuxMin = 210,TargetHours = 2650, AreaToComply = .8,  CreditForAreaToComply = 1, IsSelected = true  },
                  new DIBREEAMCriterion { PropertyType = DefaultPropertyType,        SpaceType = DefaultSpaceType,  TargetLux = 300, TargetLuxMin = 90, TargetHours = 2000, AreaToComply = .8,  CreditForAreaToComply = 1, IsSelected = true  },
                  new DIBREEAMCriterion { PropertyType = "Multi-Storey",          SpaceType = DefaultSpaceType,  TargetLux = 300, TargetLuxMin = 90, TargetHours = 2650, AreaToComply = .8,  CreditForAreaToComply = 3, IsSelected = true  },
                  new DIBREEAMCriterion { PropertyType = "Single-Storey",         SpaceType = DefaultSpaceType,  TargetLux = 300, TargetLuxMin = 120,TargetHours = 3000, AreaToComply = .8,  CreditForAreaToComply = 3, IsSelected = true  },

				//2018 Criterion
                  new DIBREEAMCriterion { PropertyType = "Prison",                SpaceType = "Cells",           TargetLux = 100, TargetLuxMin =  0, TargetHours = 3450, AreaToComply = .8,  CreditForAreaToComply = 3, IsSelected = false },
                  new DIBREEAMCriterion { PropertyType = "Prison",                SpaceType = "Atrium",          TargetLux = 300, TargetLuxMin = 210,TargetHours = 3250, AreaToComply = .8,  CreditForAreaToComply = 3, IsSelected = false },
				  new DIBREEAMCriterion { PropertyType = "Retail",                SpaceType = "Sales Area",      TargetLux = 300, TargetLuxMin =  0, TargetHours = 2000, AreaToComply = .5,  CreditForAreaToComply = 3, IsSelected = false },
              };
        }

        /**************************************************
      * Functions
      *************************************************/
        ///<summary>
        ///Obtain the required BREEAM DI criterion from the list
        ///<para name="conditions">A combination of property type and space, used tp select crietria</para>
        ///</summary>
        public override ClimateCriterion GetCriterion(ClimateCriterion conditions)
        {
            // Selected requests match the flagged row. Unselected requests match the row with the
            // exact TargetHours (the selected one first where rows share them), and both pair
            // comparisons ignore case.
            ClimateCriterion criterion = null;
            if (conditions.IsSelected)
            {
                // Example: Healthcare/Public Area with IsSelected true returns the 2000-hour,
                // 1-credit row, whatever TargetHours the request carries.
                criterion = Criteria.Where(
                    c =>
                        c.PropertyType.Equals(conditions.PropertyType, StringComparison.OrdinalIgnoreCase)
                        && c.SpaceType.Equals(conditions.SpaceType, StringComparison.OrdinalIgnoreCase)
                        && c.IsSelected
                    ).FirstOrDefault();
            }
            else
            {
                // Example: Healthcare/Public Area, unselected, with 2650 hours returns the
                // 2-credit row. With 3000 hours nothing matches and the fallbacks run. Hours are
                // compared exactly, so the request must carry the table's value.
                criterion = Criteria.Where(
                    c =>
                        c.PropertyType.Equals(conditions.PropertyType, StringComparison.OrdinalIgnoreCase)
                        && c.SpaceType.Equals(conditions.SpaceType, StringComparison.OrdinalIgnoreCase)
                        && c.TargetHours == conditions.TargetHours
                    ).OrderByDescending(c => c.IsSelected).FirstOrDefault();

            }

            // The fallbacks use case-sensitive Equals. They try the same property with the default
            // space (its selected row first), then the default pair, then any default-property row.
            if (criterion == null)
            {
                // Example: Residential/Bedroom matches no pair row, and Residential has no
                // Occupied Space row, so the next step returns the default pair: 300 lux, 90
                // minimum, 2000 hours, .8, 1 credit. A case difference in the property type also
                // makes this step miss.
                criterion = Criteria.Where(
                    c =>
                        c.PropertyType.Equals(conditions.PropertyType) && c.SpaceType.Equals(DefaultSpaceType)
                    ).OrderByDescending(c => c.IsSelected).FirstOrDefault();

                if (criterion == null)
                {
                    criterion = Criteria.Where(
                        c =>
                        c.PropertyType.Equals(DefaultPropertyType) && c.SpaceType.Equals(DefaultSpaceType)
                    ).FirstOrDefault();

                }

                // With the table built by LoadListDefaults, the previous step always finds the
                // default pair. This step only matters for a list without that row, and it takes
                // the first default-property row, whatever its space.
                if (criterion == null)
                {
                     criterion = Criteria.Where(
                       c =>
                       c.PropertyType.Equals(DefaultPropertyType)
                   ).FirstOrDefault();
                }
            }

            // Reached only when nothing above matched, which means no row carries the default
            // property type. A null Criteria makes Where throw earlier, and a row with a null
            // PropertyType or SpaceType makes Equals throw earlier.
            if (criterion == null)
                throw new Exception("Could not find SDA Breeam criterion for " + conditions.PropertyType + " " + conditions.SpaceType + " Set the values on Project Settings and Try again");

            return criterion;
        }

        /**************************************************
      * Functions
      *************************************************/
        ///<summary>
        ///Obtain the required BREEAM DI criterion from the list, selects all possible options
        ///<para name="conditions">A combination of property type and space, used tp select crietria</para>
        ///</summary>
        public override List<ClimateCriterion> GetCriteria(ClimateCriterion conditions)
        {
            // Any exception in the query, such as a null Criteria or a row with a null type, gives
            // null, which is also the result for no match. Callers never receive an empty list.
            try
            {
                // Example: Healthcare/Staff Area gives two rows in table order: the selected
                // 2000-hour row, then the 2650-hour row. Case is ignored, and neither TargetHours
                // nor IsSelected plays a part.
                var criteria = Criteria.Where(
                                    c =>
                                        c.PropertyType.Equals(conditions.PropertyType,StringComparison.OrdinalIgnoreCase) &&
                                        c.SpaceType.Equals(conditions.SpaceType, StringComparison.OrdinalIgnoreCase)
                                    );
                
                if (criteria != null && criteria.Count() > 0)
                {
                    return criteria.ToList();
                }
            }
            catch
            {
                return null;
            }

            return null;
        }

        public override void SetRoomCriterion(Room room)
        {
            // IsSelected true takes the selected-row branch, and neither that branch nor the
            // fallbacks read TargetHours, so the 0 has no effect. The cast needs every row to be a
            // DIBREEAMCriterion, which holds for the built table. A failed lookup throws and does
            // not return null.
            var gtr = (DIBREEAMCriterion)GetCriterion(new DIBREEAMCriterion()
            {
                PropertyType = room.PropertyType,
                SpaceType = room.RoomType,
                IsSelected = true,
                TargetHours = 0
            });

            // Stores four values in a fixed order: target lux, minimum lux, target hours, then the
            // room face's area. Readers of this slot depend on that position.
            room.ClimateCalcFactors[Helper.Regulations.BREEAM][Helper.CalculationType.DI] = new DoubleArrayWrapper(new []{ gtr.TargetLux, gtr.TargetLuxMin, gtr.TargetHours, room.Face.Area});

        }
    }
}
