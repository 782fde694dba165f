/*
 * Serializable record of one floor-filter selection: layout, building and floor names, a
 * multi-floor flag, a group and a calculation type.
 */
using BridaNex;
using System;
using System.Collections.Generic;

namespace IxdaTia
{
    [Serializable]
    public class FloorFilterData
    {
        public string LayoutName { get; set; }
        public List<string> BuildingsName { get; set; }
        public List<string> FloorsName { get; set; }
        public bool IsMultiFloorSelect { get; set; }
        public string Group { get; set; }
        public Helper.CalculationType Results { get; set; }
    }
}
