/*
 * Lists the dictionary keys an Amenity uses at three levels: every key, the keys tied to results,
 * and a lighter subset.
 */
using System.Collections.Generic;

namespace BrameRo.DataAccessLayer
{
    internal class AmenityDictionaryKeys : RoomDictionaryKeys
    {
        public AmenityDictionaryKeys() { }

        public static readonly List<string> AllAmenityKeys = new List<string>()
        {
            RoomDictionaryKeys.AreaValues,
            RoomDictionaryKeys.PolyGridValues,
            RoomDictionaryKeys.PolyValues,
            RoomDictionaryKeys.TrigValues,
            RoomDictionaryKeys.UCSVectors,
            RoomDictionaryKeys.ROLContourEx,
            RoomDictionaryKeys.ROLContourPr,
            RoomDictionaryKeys.ROLHatch,
            TextsHandle,
            SolidHandle,
            CalcValues
        };

        /// <summary>
        /// This is AllAmenityKeys without the PolyGridValues, PolyValues and TrigValues geometry
        /// keys. Because it is declared new, it hides the base member, so code that reads
        /// RoomDictionaryKeys.ResultKeys gets the base list, not this one.
        /// </summary>
        public new static readonly List<string> ResultKeys = new List<string>()
        {
            RoomDictionaryKeys.AreaValues,
            RoomDictionaryKeys.UCSVectors,
            RoomDictionaryKeys.ROLContourEx,
            RoomDictionaryKeys.ROLContourPr,
            RoomDictionaryKeys.ROLHatch,
            TextsHandle,
            SolidHandle,
            CalcValues
        };

        /// <summary>
        /// This is ResultKeys without the ROL contour and hatch keys, and it hides the base list of
        /// the same name.
        /// </summary>
        public new static readonly List<string> LightWeightKeys = new List<string>()
        {
            RoomDictionaryKeys.AreaValues,
            RoomDictionaryKeys.UCSVectors,
            TextsHandle,
            SolidHandle,
            CalcValues
        };
    }
}
