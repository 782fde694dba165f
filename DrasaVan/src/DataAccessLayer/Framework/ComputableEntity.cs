/*
 * Supplies the common base for entities that carry calculation results (rooms, windows and quads
 * are registered as protobuf subtypes), holding their face geometry, naming and per-calculation
 * result strings. Identity is a composite key built from building, floor, name and design option,
 * compared case-insensitively. Sorting goes through CompareToEntity, which ranks values by looking
 * them up in order dictionaries. The building and floor dictionaries are static and shared by
 * every instance, so they have to be filled before any comparison runs. Subclasses can change the
 * final tie-break by overriding CompareEntityName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using BridaNex;
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework
{
    /// <summary>
    /// Extension methods for computable entities
    /// </summary>
    public static class ComputableEntityExtensions
    {
        public static List<ComputableEntity> ToComputableEntity<T>(this List<T> list)
        {
            // A null list returns null; an element that is not a ComputableEntity makes Cast throw
            // InvalidCastException when ToList enumerates it.
            return list?.Cast<ComputableEntity>().ToList();
        }

    }

    /// <summary>
    /// AsReferenceDefault makes protobuf-net track object identity, so an instance reached twice in
    /// a graph is written once and restored as a single object.
    /// </summary>
    [Serializable, ProtoContract(AsReferenceDefault = true)]
    [ProtoInclude(102, typeof(Room))]
    [ProtoInclude(103, typeof(Window))]
    [ProtoInclude(120, typeof(Quad))]
    public class ComputableEntity : Entity, ISerializable
    {
        [ProtoMember(1)]
        public Helper.CalculationType CalculationType { get; set; } 

        [ProtoMember(2)]
        public string FileVersion { get; set; }

        [ProtoMember(3)]
        public Dictionary<string, ID> TextsId { get; set; }

        /// <summary>
        /// This has no ProtoMember, so protobuf persists only the IDs in TextsId and does not
        /// restore this dictionary.
        /// </summary>
        public Dictionary<string, Text> Texts { get; set; }

        [ProtoMember(4)]
        public Face Face { get; set; }

        [ProtoMember(5)]
        public string BuildingName { get; set; }

        [ProtoMember(6)]
        public string FloorName { get; set; }

        [ProtoMember(7)]
        public string Name { get; set; }

        [ProtoMember(8)]
        public Dictionary<string, ID> SolidId { get; set; }

        [ProtoMember(9)]
        public string Description { get; set; }

        /// <summary>
        /// Keyed by calculation type; each array follows the index layout listed below.
        /// </summary>
        [ProtoMember(10)]
        public Dictionary<Helper.CalculationType, string[]> CalculationsInfo { get; set; }
        //index0  Daylight(lx) or illuminance levelLux Values
        //index1  % Area Lit
        //index2  Daylight Sufficiency
        //index3  Sensor Position
        //index4  Daylight Autonomy
        //index5  Continuous Daylight Autonomy
        //index6  UDI <100
        //index7  UDI = 100
        //index8  UDI < 2000
        //index9  UDI >= 2000
        //index10 Average Daylight Factor

        [ProtoMember(11)]
        public bool IsFromLinkedModel { get; set; }


        [ProtoMember(12)]
        public long LinkedModelId { get; set; }

        [ProtoMember(13)]
        public string LinkedModelName { get; set; }

        [ProtoMember(14)]
        public string DesignOptionName { get; set; }

        [ProtoMember(15)]
        public string FamilyName { get; set; }

        [ProtoMember(16)]
        public bool FamilyWidePaneInfo { get; set; }

        /// <summary>
        /// These members carry no ProtoMember, so they exist only at run time and are not persisted
        /// by protobuf.
        /// </summary>
        public bool OverrideFloorName { get; set; }

        /// <summary>
        /// Static rank tables shared by all instances, where a lower rank sorts first;
        /// CompareToEntity reads them directly, and TryGetValue on a null table throws.
        /// </summary>
        public static Dictionary<string, int> FloorIdsSortRef { get; set; }
        public static Dictionary<string, int> BuildingIdsSortRef { get; set; }
        public bool IsSelected { get; set; }

        public string UniqueId
        {
            get
            {
                // A blank design option or the literal "Main Model" gives the short form: building
                // B1, floor L2 and name R3 give "B1_L2_R3", while option "Opt A" gives "B1_L2_R3
                // Opt A".
                if (String.IsNullOrWhiteSpace(this.DesignOptionName) 
                    || this.DesignOptionName == "Main Model")
                {
                    return String.Format("{0}_{1}_{2}", 
                        this.BuildingName, this.FloorName, this.Name);
                }

                return String.Format("{0}_{1}_{2} {3}", 
                    this.BuildingName, this.FloorName, this.Name, this.DesignOptionName);
            }
        }


        public string LayerId => $"{this.BuildingName}_{this.FloorName}";

        public HashSet<string> LayersToPurge = new HashSet<string>();

        /// <summary>
        /// Compares if current unique id is the same as the specified unique id by @uniqueID
        /// </summary>
        /// <param name="uniqueID">the unique id to compare the current unique id</param>
        /// <returns>True if they are identical otherwise false</returns>
        public bool IsUniqueIdSameAs(string uniqueID)
        {
            // UniqueId is never null because it comes from String.Format; a null argument simply
            // yields false.
            return UniqueId.Equals(uniqueID, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Compares if current unique id is NOT the same as the specified unique id by @uniqueID
        /// </summary>
        /// <param name="uniqueID">the unique id to compare the current unique id</param>
        /// <returns>True if they are different otherwise false</returns>
        public bool IsUniqueIdNotSameAs(string uniqueID)
        {
            return !UniqueId.Equals(uniqueID, StringComparison.OrdinalIgnoreCase);
        }

        #region --Constructors--
        public ComputableEntity()
        {
            // Only CalculationsInfo is created here; Face and the other dictionaries stay null
            // until assigned.
            CalculationsInfo = new Dictionary<Helper.CalculationType, string[]>();
        }

        #endregion

        #region --Methods--

        public virtual void LoadDefaultValues()
        {}

        /// <summary>
        /// Both conversions delegate to the face, so Face has to be set first.
        /// </summary>
        public virtual void ToLocal(CoordinateSystem cs)
        {
            Face.ToLocal(cs);
        }

        public virtual void ToWorld(CoordinateSystem cs)
        {
            Face.ToWorld(cs);
        }


        #endregion

        #region -- virtual methods--
        protected int CompareToEntity(ComputableEntity entity,
            Dictionary<string, int> idsSortRef,
            Dictionary<string, int> attributeSortRef,
            Dictionary<string, int> roomIdSortRef, int sortByAttributeOrderIndex)
        {
            // Building rank always decides first, using the static BuildingIdsSortRef rather than
            // idsSortRef.
            var idOrder = CompareAscending(BuildingName, entity.BuildingName,
              BuildingIdsSortRef);

            if (idOrder == 0)
            {
                // With a non-empty attribute table, an index below 2 sorts by floor, then
                // Description, then name, and any other index puts Description before floor.
                // Without a table the order is floor, then name.
                if (attributeSortRef != null && attributeSortRef.Count > 0)
                {
                    if (sortByAttributeOrderIndex < 2)
                    {
                        var buildingOrder = 0;

                        //by floor
                        buildingOrder = CompareAscending(FloorName, entity.FloorName,
                            FloorIdsSortRef);

                        if (buildingOrder == 0)
                        {
                            //by attribute
                            var attributeOrder = CompareAscending(Description, entity.Description,
                                attributeSortRef);

                            if (attributeOrder == 0)
                            {
                                // idsSortRef and roomIdSortRef are passed on only for the name
                                // tie-break; the base version uses idsSortRef alone.
                                return CompareEntityName(entity, idsSortRef, roomIdSortRef);
                            }
                            else
                            {
                                return attributeOrder;
                            }
                        }
                        else
                        {
                            return buildingOrder;
                        }
                    }
                    else
                    {
                        //by attribute
                        var attributeOrder = CompareAscending(Description, entity.Description,
                             attributeSortRef);

                        if (attributeOrder == 0)
                        {
                            var buildingOrder = 0;

                            //by floor
                            buildingOrder = CompareAscending(FloorName, entity.FloorName,
                                FloorIdsSortRef);

                            if (buildingOrder == 0)
                            {
                                return CompareEntityName(entity, idsSortRef, roomIdSortRef);
                            }
                            else
                            {
                                return buildingOrder;
                            }
                        }
                        else
                        {
                            return attributeOrder;
                        }

                    }
                }

                var floorOrder = CompareAscending(FloorName, entity.FloorName,
                               FloorIdsSortRef);

                if (floorOrder == 0)
                {
                    return CompareEntityName(entity, idsSortRef, roomIdSortRef);
                }
                else
                {
                    return floorOrder;
                }
            }
            else
            {
                return idOrder;
            }
        }

        protected virtual int CompareEntityName(ComputableEntity entity, Dictionary<string, int> idsSortRef,
            Dictionary<string, int> roomIdSortRef)
        {
            return CompareAscending(Name, entity.Name, idsSortRef);
        }

        protected static int CompareAscending(string value1, string value2, Dictionary<string, int> allValues)
        {
            int xid, yid;
            // Values missing from the table rank as int.MaxValue, so they sort after every listed
            // value and tie with each other. Example: with {"A":0,"B":1}, comparing "B" to "Z"
            // compares 1 against int.MaxValue and returns a negative result. A null value makes
            // TryGetValue throw ArgumentNullException.
            if (!allValues.TryGetValue(value1, out xid))
            {
                xid = int.MaxValue;
            }

            if (!allValues.TryGetValue(value2, out yid))
            {
                yid = Int32.MaxValue;
            }

            return xid.CompareTo(yid);
        }
        #endregion


    }
}
