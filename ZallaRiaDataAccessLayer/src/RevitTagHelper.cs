/*
 * Places room tags and tags for window-like openings in a view, and moves existing tags. Both
 * create methods first obtain a tag family symbol through LoadTagFamilyToDocument and return null
 * without creating anything when none is available. That method looks for a family named after the
 * tag plus the host application's version number. Otherwise it loads the family from a .rfa file
 * in the global config folder, first copying the unversioned file to the versioned name. Because
 * these methods change the document, they need an open transaction.
 */
using System;
using System.Linq;
using System.IO;

using BridaNex;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace ZallaRia.DataAccessLayer
{
    internal class RevitTagHelper
    {
        /// <summary>
        /// Distance in internal feet from the opening centre, along its orientation, to the tag
        /// head. MoveTagLocation adds the same shift so that moved tags keep this spacing.
        /// </summary>
        public static double offsetFromWindowCentre = 2.5;
        /// <summary>
        /// Makes the loaded symbol the default room-tag type only when no default is set. It then
        /// places the tag in the view at the X and Y of centre, dropping Z, and switches it to that
        /// symbol.
        /// </summary>
        public static ElementId CreateRoomTag(Document document, View view, ElementId roomId, XYZ centre)
        {
            FamilySymbol sellarioRoomTagFamily = LoadTagFamilyToDocument(document, "SELLARIO_RoomTag");
            if (sellarioRoomTagFamily != null)
            {
                ElementId catId = new ElementId(BuiltInCategory.OST_RoomTags);
                if (document.GetDefaultFamilyTypeId(catId) == ElementId.InvalidElementId)
                {
                    document.SetDefaultFamilyTypeId(catId, sellarioRoomTagFamily.Id);
                }
                UV positionUV = new UV(centre.X, centre.Y);
                Element roomTag = document.Create.NewRoomTag(new LinkElementId(roomId), positionUV, view.Id);
                roomTag.ChangeTypeId(sellarioRoomTagFamily.Id);
                return roomTag.Id;
            }
            return null;
        }

        /// <summary>
        /// Picks the tag family name and tag category from the element. A Panel or a category id
        /// value of -2000170 gives the curtain-panel tag, -2000023 the door tag, -2000151 the
        /// generic-model tag, and anything else the window tag.
        /// </summary>
        public static ElementId CreateWindowTag(Document document, Element instance, XYZ centre, XYZ windowOrientation, View view)
        {
            XYZ placeTagPoint = centre + windowOrientation * offsetFromWindowCentre;

            string winTagName = "SELLARIO_WindowTag";
            BuiltInCategory winBIC = BuiltInCategory.OST_WindowTags;
            long eid = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(instance.Category.Id);
            if(instance is Panel || eid == -2000170)
            {
                winTagName = "SELLARIO_CurtainPanelTag";
                winBIC = BuiltInCategory.OST_CurtainWallPanelTags;
            }
            else if (eid == -2000023)
            {
                winTagName = "SELLARIO_DoorTag";
                winBIC = BuiltInCategory.OST_DoorTags;
            }
            else if(eid == -2000151)
            {
                winTagName = "SELLARIO_GenericWindowTag";
                winBIC = BuiltInCategory.OST_GenericModelTags;
            }
            FamilySymbol sellarioWindowTag = LoadTagFamilyToDocument(document, winTagName);
            if (sellarioWindowTag != null)
            {
                ElementId catId = new ElementId(winBIC);
                if (document.GetDefaultFamilyTypeId(catId) == ElementId.InvalidElementId)
                {
                    // The default is set only when the category has none, so an existing default
                    // type is left in place.
                    document.SetDefaultFamilyTypeId(catId, sellarioWindowTag.Id);
                }
                Reference reference = new Reference(instance);
                IndependentTag tag = IndependentTag.Create(document, view.Id,
                    reference, false,
                    TagMode.TM_ADDBY_CATEGORY,
                    TagOrientation.Horizontal, placeTagPoint);
                // The head is set again to the offset point after Create, before the tag's type is
                // changed.
                tag.TagHeadPosition = placeTagPoint;
                tag.ChangeTypeId(sellarioWindowTag.Id);
                return tag.Id;
            }
            return null;
        }

        /// <summary>
        /// Moves a RoomTag by its location point, or an IndependentTag by its head, so that it
        /// lands on newLocation. For independent tags the move also adds normal times
        /// offsetFromWindowCentre. For example, a head at (0,0,0) with newLocation (1,0,0), normal
        /// (0,1,0) and offset 2.5 gives a move of (1,2.5,0). Other element types and any failure
        /// leave the tag where it is, because exceptions are swallowed.
        /// </summary>
        public static void MoveTagLocation(Element tagElement, XYZ newLocation, XYZ normal)
        {
            try
            {
                XYZ tagLocation = null;
                if (tagElement is RoomTag)
                {
                    tagLocation = (tagElement.Location as LocationPoint).Point;
                }
                else if (tagElement is IndependentTag)
                {
                    tagLocation = (tagElement as IndependentTag).TagHeadPosition;
                }
                // The check compares against newLocation alone, so a tag already sitting exactly
                // there is not moved and gets no normal shift.
                if (!tagLocation.IsAlmostEqualTo(newLocation))
                {
                    XYZ delta = newLocation - tagLocation;
                    if (tagElement is IndependentTag)
                    {
                        delta += normal * offsetFromWindowCentre;
                    }
                    ElementTransformUtils.MoveElement(tagElement.Document, tagElement.Id, delta);
                }
            }
            catch { }
        }

        /// <summary>
        /// If the tag family is not already loaded to 'document', load it.
        /// </summary>
        private static FamilySymbol LoadTagFamilyToDocument(Document document, string tagName)
        {
            // Appending the version number gives each host version its own family name and its own
            // copied file.
            string tagNameYear = tagName + document.Application.VersionNumber;
            //check if already loaded
            FamilySymbol fSym = new FilteredElementCollector(document).OfClass(typeof(FamilySymbol))
                .Cast<FamilySymbol>().FirstOrDefault(e => e.FamilyName.Equals(tagNameYear));
            //load family
            if (fSym == null)
            {
                string defaultTagFile = Path.Combine(Helper.GetConfigGlobalFolder(), "References", "Parameters", $"{tagName}.rfa");
                string newTagFile = Path.Combine(Helper.GetConfigGlobalFolder(), "References", "Parameters", $"{tagNameYear}.rfa");
                if (File.Exists(defaultTagFile))
                {
                    if (!File.Exists(newTagFile))
                    {
                        File.Copy(defaultTagFile, newTagFile);
                    }
                    // Loads the symbol named tagName from the versioned file. fSym stays null when
                    // the unversioned source file does not exist.
                    document.LoadFamilySymbol(newTagFile, tagName, out fSym);
                }
            }
            return fSym;
        }

    }
}
