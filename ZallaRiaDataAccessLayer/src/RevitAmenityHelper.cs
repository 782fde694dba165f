using Autodesk.Revit.DB;

namespace ZallaRia.DataAccessLayer
{
    internal static class RevitAmenityHelper
    {
        // Returns the name of the level that the given amenity belongs to.
        public static string GetAmenityLevelName(this Element element)
        {
            // An element with no assigned level carries InvalidElementId; looking it up would
            // yield null anyway, so the check just skips the document lookup.
            var level = (element.LevelId != ElementId.InvalidElementId)
                ? element.Document.GetElement(element.LevelId) as Level
                : null;
            // The id may point at an element that is not a Level, in which case the cast gives
            // null and the centre point is used.
            if (level != null)
                return level.Name;

            // Amenity has no level, derive the level from the element's centre point.
            var pt = RevitHelper.GetElementCentreLight(element);
            return RevitHelper.GetLevelForPoint(element.Document, pt);
        }

        // Returns the prefix to use when generating a new name for
        // an amenity that has not yet been assigned one.
        public static string GetUnMarkedAmenityNamePrefix(Element element)
        {
            // The element is ignored, so every unmarked amenity gets the same prefix.
            return "A";
        }
    }
}
