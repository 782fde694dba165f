/*
 * Declares text and label access. Text objects are read and written by location strings or by ID,
 * and the texts attached to a ComputableEntity are loaded and updated. Window, room or amenity
 * details are added to a reference Text from LabelDetails. The contract also exposes a newline
 * string and a colour helper for building label content, plus the calculation types each label
 * kind supports.
 */
using System.Collections.Generic;
using static BridaNex.Helper;
using DrasaVan.DataAccessLayer.Framework;

namespace DrasaVan.DataAccessLayer
{
    public interface ITextDal : IDALBase
    {
        string NewLine { get; }

        string ColourText(string text, int colorCodeIndex);

        List<CalculationType> SupportedResultTextCalcTypes { get; }

        List<CalculationType> SupportedWindowLabelCalcTypes { get; }

        List<CalculationType> SupportedRoomLabelCalcTypes { get; }

        List<Text> SelectAll();

        List<Text> SelectBy(string buildingId, string floorId, string id);

        Text SelectBy(ID id, IConnectionDal conn);

        bool Insert(Text text, IConnectionDal conn);

        bool Update(Text text, IConnectionDal conn);

        /// <summary>
        /// List overload of Insert; like the single form it returns a bool and uses one connection.
        /// </summary>
        bool Insert(List<Text> texts, IConnectionDal conn);

        void SelectEntityTexts(ComputableEntity entity, IConnectionDal conn = null);

        void UpdateEntityTexts(ComputableEntity entity, IConnectionDal conn);

        /// <summary>
        /// key is passed by ref, so the call can change the caller's string.
        /// </summary>
        object GetViewForLabel(ComputableEntity entity, View view, ref string key);

        bool CombineAnnotativeLabels(EntityType entityType);

        void AddWindowInfo(Text refText, Window window, LabelDetails ld);

        void AddRoomInfo(Text refText, Room room, LabelDetails ld);

        void AddAmenityInfo(Text refText, Amenity amenity, LabelDetails ld);
    }
}
