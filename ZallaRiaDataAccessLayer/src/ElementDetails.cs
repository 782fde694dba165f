using Autodesk.Revit.DB;

namespace ZallaRia.DataAccessLayer
{
    /// <summary>
    /// A window element with its level and the centre and facing found for it while looking for
    /// its room.
    /// </summary>
    public class ElementDetails
    {
        public ElementDetails(Element element, XYZ centre, XYZ orientation, Level level)
        {
            Element = element;
            Centre = centre;
            Orientation = orientation;
            Level = level;
        }

        public Element Element { get; }
        public XYZ Centre { get; set; }
        public XYZ Orientation { get; set; }
        public Level Level { get; }
    }
}
