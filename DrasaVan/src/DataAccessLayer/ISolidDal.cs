/*
 * Declares solid handling for computable entities. It lists the calculation types that window and
 * room solids support, offsets an entity's face, and updates a solid or its colour, with the
 * connection defaulting to null.
 */
using System.Collections.Generic;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;

namespace DrasaVan.DataAccessLayer
{
    public interface ISolidDal
    {
        List<CalculationType> SupportedWinSolidCalcTypes { get; }

        List<CalculationType> SupportedRoomSolidCalcTypes { get; }

        Face OffsetFace(ComputableEntity entity);

        void UpdateSolid(ComputableEntity entity, IConnectionDal conn = null);

        void UpdateSolidColor(ID solidId, SolidColour solidColour, IConnectionDal conn = null);
    }
}
