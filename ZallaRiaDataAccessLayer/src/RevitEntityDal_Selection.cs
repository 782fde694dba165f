/*
 * Defines Revit pick filters. Each one pairs a FilterType tag with the ObjectType a pick should
 * use, exposed as an int through ObjectMode, and decides through AllowElement and AllowReference
 * what the user may pick. Host-model filters accept rooms, floors or masses, link instances, or
 * any element whose picked geometry is a face. The linked-model filters accept only a
 * RevitLinkInstance in AllowElement and keep it in a field. AllowReference then opens that
 * instance's link document and tests the element behind reference.LinkedElementId, so both calls
 * must come in that order for the same pick, and one filter object carries state between them.
 */
using System;
using ZallaRia.DataAccessLayer.Wrapper;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using DrasaVan.DataAccessLayer.Framework;
using Autodesk.Revit.DB.ExtensibleStorage;
using BridaNex;
using DrasaVan.DataAccessLayer;
using Autodesk.Revit.DB.Architecture;
using Face = Autodesk.Revit.DB.Face;

namespace ZallaRia.DataAccessLayer
{
    /// <summary>
    /// Accepts only Room elements, and any non-null reference passes.
    /// </summary>
    public class RoomSelectionFilter : ISelectionFilterDal, ISelectionFilter
    {
        public RoomSelectionFilter()
        {

        }

        /// <summary>
        /// FilterMode tags which kind of pick this is, while ObjectMode gives the Revit ObjectType
        /// cast to int for the pick call.
        /// </summary>
        public FilterType FilterMode => FilterType.Room;

        public int ObjectMode => (int)ObjectType.Element;

        public bool AllowElement(Element element)
        {
            return element is Autodesk.Revit.DB.Architecture.Room;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return reference != null;
        }
    }

    public class AmenitySelectionFilter : ISelectionFilterDal, ISelectionFilter
    {
        private Document document;

        public AmenitySelectionFilter(Document _document)
        {
            document = _document;
        }

        public FilterType FilterMode => FilterType.Amenity;

        public int ObjectMode => (int)ObjectType.Element;

        public bool AllowElement(Element element)
        {
            if (element.Category == null || element.Category.Id == null)
            {
                return false;
            }

            // The category id is read as a long through the version handler so it can be compared
            // with the BuiltInCategory enum value. Only floors and masses pass, and elements with
            // no category were already refused above.
            var catIDValue = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(element.Category.Id);
            if (catIDValue == (int)BuiltInCategory.OST_Floors || catIDValue == (int)BuiltInCategory.OST_Mass)
            {
                return true;
            }

            return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            if (reference != null)
            {
                return true;
            }

            return false;
        }
    }

    public class LinkedModelWindowSelectionFilter : ISelectionFilterDal, ISelectionFilter
    {
        private Document document;
        /// <summary>
        /// Set by AllowElement on every call, so it holds the link instance from the most recent
        /// element test, or null when that element was not a link.
        /// </summary>
        private RevitLinkInstance m_currentInstance;

        public LinkedModelWindowSelectionFilter(Document _document)
        {
            document = _document;
        }

        public FilterType FilterMode => FilterType.Window;

        public int ObjectMode => (int)ObjectType.LinkedElement;

        public bool AllowElement(Element element)
        {
            m_currentInstance = element as RevitLinkInstance;

            bool isLink = m_currentInstance != null;

            return isLink;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            // Without a stored link instance there is no document in which LinkedElementId can be
            // resolved, so the reference is refused.
            if (reference != null && m_currentInstance != null)
            {
                Document linkedDocument = m_currentInstance.GetLinkDocument();
                Element el = linkedDocument.GetElement(reference.LinkedElementId);

                return IsValidWindow(el, linkedDocument);
            }
            return false;
        }

        /// <summary>
        /// Receives the linked document as hostDocument. Categories listed in
        /// CategoriesWithNestedGlazing are searched through nested families for glazing, curtain
        /// wall panels are checked directly, and any other category is refused.
        /// </summary>
        private bool IsValidWindow(Element element, Document hostDocument)
        {
            if (element.Category == null || element.Category.Id == null)
            {
                return false;
            }

            var catIDValue = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(element.Category.Id);
            if (RevitHelper.CategoriesWithNestedGlazing.Contains(catIDValue))
            {
                return RevitHelper.IsGlazingPresentRecursive((element as FamilyInstance), hostDocument);
            }

            return catIDValue == (int)BuiltInCategory.OST_CurtainWallPanels ? RevitHelper.IsGlazingPresent(element, hostDocument) : false;
        }
    }
    /// <summary>
    /// Linked-model counterpart of RoomSelectionFilter: the pick must land on a link instance, and
    /// the element behind the reference inside that link must be a Room.
    /// </summary>
    public class LinkedModelRoomSelectionFilter : ISelectionFilterDal, ISelectionFilter
    {
        private RevitLinkInstance m_currentInstance;

        public LinkedModelRoomSelectionFilter()
        {

        }

        public FilterType FilterMode => FilterType.Room;

        public int ObjectMode => (int)ObjectType.LinkedElement;

        public bool AllowElement(Element element)
        {
            m_currentInstance = element as RevitLinkInstance;

            bool isLink = m_currentInstance != null;

            return isLink;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            if (reference != null && m_currentInstance != null)
            {
                Document linkedDocument = m_currentInstance.GetLinkDocument();
                Element el = linkedDocument.GetElement(reference.LinkedElementId);

                if (el is Autodesk.Revit.DB.Architecture.Room)
                {
                    return true;
                }
            }

            return false;
        }
    }
    /// <summary>
    /// Linked-model counterpart of AmenitySelectionFilter, applying the same floor-or-mass category
    /// test to the element inside the link.
    /// </summary>
    public class LinkedModelAmenitySelectionFilter : ISelectionFilterDal, ISelectionFilter
    {
        private Document document;
        private RevitLinkInstance m_currentInstance;

        public LinkedModelAmenitySelectionFilter(Document _document)
        {
            document = _document;
        }

        public FilterType FilterMode => FilterType.Amenity;

        public int ObjectMode => (int)ObjectType.LinkedElement;

        public bool AllowElement(Element element)
        {
            m_currentInstance = element as RevitLinkInstance;

            bool isLink = m_currentInstance != null;

            return isLink;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            if (reference != null && m_currentInstance != null)
            {
                Document linkedDocument = m_currentInstance.GetLinkDocument();
                Element el = linkedDocument.GetElement(reference.LinkedElementId);

                return IsValidAmenity(el, linkedDocument);
            }
            return false;
        }

        private bool IsValidAmenity(Element element, Document hostDocument)
        {
            if (element.Category == null || element.Category.Id == null)
            {
                return false;
            }

            var catIDValue = RevitBaseDal.RevitVersionHandler.GetElementIdAsLongValue(element.Category.Id);
            if (catIDValue == (int)BuiltInCategory.OST_Floors || catIDValue == (int)BuiltInCategory.OST_Mass)
            {
                return true;
            }

            return false;
        }
    }

    public class FaceSelectionFilter : ISelectionFilterDal, ISelectionFilter
    {
        private Document document;

        public FaceSelectionFilter(Document _document)
        {
            document = _document;
        }

        public FilterType FilterMode => FilterType.Face;

        public int ObjectMode => (int)ObjectType.Face;

        /// <summary>
        /// Every non-null element passes here, so the face test in AllowReference decides the pick.
        /// </summary>
        public bool AllowElement(Element element)
        {
            if (element != null)
            {
                return true;
            }

            return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {

            // The reference is resolved against the document given to the constructor, and the
            // geometry object it points at is tested for being a Face.
            var geomObject = document.GetElement(reference)
                          .GetGeometryObjectFromReference(reference);

            if (geomObject is Face)
            {
                // The user clicked on a Model Face!
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Accepts the link instance itself rather than anything inside it, so it uses
    /// ObjectType.Element and needs no stored state.
    /// </summary>
    public class RevitLinkSelectionFilter : ISelectionFilterDal, ISelectionFilter
    {
        private RevitLinkInstance m_currentInstance;

        public RevitLinkSelectionFilter()
        {

        }

        public FilterType FilterMode => FilterType.Links;

        public int ObjectMode => (int)ObjectType.Element;

        public bool AllowElement(Element element)
        {
            return element is RevitLinkInstance;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return reference != null;
        }
    }
}
