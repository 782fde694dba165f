using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ZallaRia.DataAccessLayer
{
    /// <summary>
    /// A linked model as the DALs see it: its file, the link instance in the host, its mark and the
    /// ids of its registered entities.
    /// </summary>
    public class LinkedModelInfo
    {
        public string FileName { get; set; }
        public long ElementId { get; set; }
        public Document Document { get; set; }
        public Element ModelElementInHost { get; set; }
        public string Mark { get; set; }
        public HashSet<long> LinkedEntities { get; set; } = new HashSet<long>();
    }
}
