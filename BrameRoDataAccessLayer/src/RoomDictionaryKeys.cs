/*
 * Defines the string keys that name a room's stored records, plus named lists that group those
 * keys so a set of records can be handled in one pass. TextsHandle, SolidHandle and CalcValues are
 * not declared here; they come from the AcadEntityDataKeys base. C# runs static field initializers
 * in textual order, so the string fields must stay above the lists. A list placed above a key it
 * names would capture null for that entry. The lists are readonly only as references, so an Add or
 * Remove on one changes the set seen by every caller, including AmenityDictionaryKeys.
 */
using System.Collections.Generic;

namespace BrameRo.DataAccessLayer
{
    /// <summary>
    /// Key names for room records, plus named groups of them so callers can read or clear a set of
    /// records at once.
    /// </summary>
    internal class RoomDictionaryKeys : AcadEntityDataKeys
    {
        /// <summary>
        /// AmenityDictionaryKeys derives from this class and hides ResultKeys and LightWeightKeys
        /// with its own lists, so which list a caller gets depends on the class it names.
        /// </summary>
        public RoomDictionaryKeys() { }

        /// <summary>
        /// The value of each key is its lookup name, so changing a string changes which record the
        /// key finds. AreaValues is the only key that appears in all three room groups AllRoomKeys,
        /// ResultKeys and LightWeightKeys, and in every amenity list.
        /// </summary>
        public static readonly string AreaValues = "AreaValues";

        /// <summary>
        /// Unlike AreaValues, it is in ResultKeys but not LightWeightKeys, so a reduced load does
        /// not include the earlier area values.
        /// </summary>
        public static readonly string PreAreaValues = "PreAreaValues";

        /// <summary>
        /// The grid, outline and triangle geometry keys appear only in AllRoomKeys, so neither the
        /// result nor the light set touches them.
        /// </summary>
        public static readonly string PolyGridValues = "PolyGridValues";

        public static readonly string PolyValues = "PolyValues";

        public static readonly string TrigValues = "TrigValues";

        /// <summary>
        /// AttachedWindows and AttachedWindowsHandle are always listed together, in AllRoomKeys,
        /// LightWeightKeys and AttachedWindowKeys, and never in ResultKeys.
        /// </summary>
        public static readonly string AttachedWindows = "AttachedWindows";

        public static readonly string AttachedWindowsHandle = "AttachedWindowsHandle";

        /// <summary>
        /// In LightWeightKeys but not in the room ResultKeys, so clearing results leaves the UCS
        /// vectors in place.
        /// </summary>
        public static readonly string UCSVectors = "UCSVectors";

        public static readonly string ROLContourEx = "ROLContourEx";

        public static readonly string ROLContourPr = "ROLContourPr";

        public static readonly string DDContourEx = "DDContourEx";

        public static readonly string DDContourPr = "DDContourPr";

        public static readonly string ROLHatch = "ROLHatch";

        public static readonly string DDHatch = "DDHatch";

        public static readonly string DFContourEx = "DFContourEx";

        public static readonly string DFContourPr = "DFContourPr";

        public static readonly string SDAContourEx = "SDAContourEx";

        public static readonly string SDAContourPr = "SDAContourPr";

        /// <summary>
        /// Has no Ex partner, like PointInTimeContourPr and DIContourPr. These three Pr-only keys
        /// are in ContourKeys and ResultKeys but not in LightWeightKeys.
        /// </summary>
        public static readonly string SGAContourPr = "SGAContourPr";

        public static readonly string ASEContourEx = "ASEContourEx";

        public static readonly string ASEContourPr = "ASEContourPr";

        public static readonly string UDIContourEx = "UDIContourEx";

        public static readonly string UDIContourPr = "UDIContourPr";

        public static readonly string ViewContourEx = "ViewContourEx";

        public static readonly string ViewContourPr = "ViewContourPr";

        public static readonly string PointInTimeContourPr = "PointInTimeContourPr";

        /// <summary>
        /// The Pre-prefixed contour and hatch keys sit in AllRoomKeys, ResultKeys and
        /// PreContourKeys only. ContourKeys and LightWeightKeys never contain them.
        /// </summary>
        public static readonly string PreROLContourEx = "PreROLContourEx";

        public static readonly string PreROLContourPr = "PreROLContourPr";

        public static readonly string PreDDContourEx = "PreDDContourEx";

        public static readonly string PreDDContourPr = "PreDDContourPr";

        public static readonly string PreROLHatch = "PreROLHatch";

        public static readonly string PreDDHatch = "PreDDHatch";

        /// <summary>
        /// Listed only in AllRoomKeys and SurfacesReflKeys, so result or contour groups never
        /// include it.
        /// </summary>
        public static readonly string SurfacesReflectivity = "SurfacesReflectivity";

        public static readonly string DIContourPr = "DIContourPr";

        /// <summary>
        /// Unlike the other Pr and Ex pairs declared after the main contour keys, both ROLDF keys
        /// are also in LightWeightKeys.
        /// </summary>
        public static readonly string ROLDFContourEx = "ROLDFContourEx";

        public static readonly string ROLDFContourPr = "ROLDFContourPr";

        /// <summary>
        /// Every room key; a new room key must be added here as well or code iterating this list
        /// will not see it.
        /// </summary>
        public static readonly List<string> AllRoomKeys = new List<string>()
        {
            AreaValues,
            PreAreaValues,
            PolyGridValues,
            PolyValues,
            TrigValues,
            AttachedWindows,
            AttachedWindowsHandle,
            UCSVectors,
            ROLContourEx,
            ROLContourPr,
            DDContourEx,
            DDContourPr,
            ROLHatch,
            DDHatch,
            DFContourEx,
            DFContourPr,
            SDAContourEx,
            SDAContourPr,
            ASEContourEx,
            ASEContourPr,
            UDIContourEx,
            UDIContourPr,
            ViewContourEx,
            ViewContourPr,
            PreROLContourEx,
            PreROLContourPr,
            PreDDContourEx,
            PreDDContourPr,
            PreROLHatch,
            PreDDHatch,
            SurfacesReflectivity,
            TextsHandle,
            SolidHandle,
            CalcValues,
            PointInTimeContourPr,
            SGAContourPr,
            DIContourPr,
            ROLDFContourEx,
            ROLDFContourPr
        };

        /// <summary>
        /// Keys holding calculation output; unlike AllRoomKeys it leaves out the grid, outline,
        /// triangle, window, UCS, reflectivity and solid keys.
        /// </summary>
        public static readonly List<string> ResultKeys = new List<string>()
        {
            AreaValues,
            PreAreaValues,
            ROLContourEx,
            ROLContourPr,
            DDContourEx,
            DDContourPr,
            ROLHatch,
            DDHatch,
            DFContourEx,
            DFContourPr,
            SDAContourEx,
            SDAContourPr,
            UDIContourEx,
            UDIContourPr,
            ASEContourEx,
            ASEContourPr,
            ViewContourEx,
            ViewContourPr,
            PreROLContourEx,
            PreROLContourPr,
            PreDDContourEx,
            PreDDContourPr,
            PreROLHatch,
            PreDDHatch,
            TextsHandle,
            CalcValues,
            PointInTimeContourPr,
            SGAContourPr,
            DIContourPr,
            ROLDFContourEx,
            ROLDFContourPr
        };

        /// <summary>
        /// Small subset of keys for a reduced load: lit areas, window links, UCS vectors, the ROL
        /// contours that Write stores back, the contours an update moves to the room's new layers,
        /// labels, solids and calculation values, with no geometry.
        /// </summary>
        public static readonly List<string> LightWeightKeys = new List<string>()
        {
            AreaValues,
            AttachedWindows,
            AttachedWindowsHandle,
            UCSVectors,
            ROLContourEx,
            ROLContourPr,
            DDContourEx,
            DDContourPr,
            ROLHatch,
            DDHatch,
            DFContourEx,
            DFContourPr,
            SDAContourEx,
            SDAContourPr,
            ASEContourEx,
            ASEContourPr,
            UDIContourEx,
            UDIContourPr,
            ViewContourEx,
            ViewContourPr,
            ROLDFContourEx,
            ROLDFContourPr,
            TextsHandle,
            SolidHandle,
            CalcValues
        };

        /// <summary>
        /// Current contour and hatch keys; the Pre-prefixed ones are kept apart in PreContourKeys.
        /// </summary>
        public static readonly List<string> ContourKeys = new List<string>()
        {
            ROLContourEx,
            ROLContourPr,
            DDContourEx,
            DDContourPr,
            ROLHatch,
            DDHatch,
            DFContourEx,
            DFContourPr,
            SDAContourEx,
            SDAContourPr,
            ASEContourEx,
            ASEContourPr,
            UDIContourEx,
            UDIContourPr,
            ViewContourEx,
            ViewContourPr,
            PointInTimeContourPr,
            SGAContourPr,
            DIContourPr,
            ROLDFContourEx,
            ROLDFContourPr
        };

        /// <summary>
        /// Pre-prefixed contour and hatch keys, which ContourKeys does not contain.
        /// </summary>
        public static readonly List<string> PreContourKeys = new List<string>()
        {
            PreROLContourEx,
            PreROLContourPr,
            PreDDContourEx,
            PreDDContourPr,
            PreROLHatch,
            PreDDHatch
        };

        /// <summary>
        /// Groups the two window-link keys so they can be handled as one unit. A new window key
        /// must be added here and to AllRoomKeys and LightWeightKeys to stay consistent.
        /// </summary>
        public static readonly List<string> AttachedWindowKeys = new List<string>()
        {
            AttachedWindows,
            AttachedWindowsHandle
        };

        /// <summary>
        /// A single-key list, so the text handle can be passed wherever a group of keys is
        /// expected.
        /// </summary>
        public static readonly List<string> TextKeys = new List<string>()
        {
            TextsHandle
        };

        /// <summary>
        /// A single-key list for the solid handle. The room ResultKeys leaves this key out, while
        /// the amenity ResultKeys includes it.
        /// </summary>
        public static readonly List<string> SolidKeys = new List<string>()
        {
            SolidHandle
        };

        /// <summary>
        /// A single-key list for reflectivity, the one group that reaches this key apart from
        /// AllRoomKeys.
        /// </summary>
        public static readonly List<string> SurfacesReflKeys = new List<string>()
        {
            SurfacesReflectivity
        };
    }
}
