/*
 * Declares a single import step that adjusts windows for a list of entity IDs.
 */
using System.Collections.Generic;
using DrasaVan.DataAccessLayer.Framework;

namespace DrasaVan.DataAccessLayer
{
    public interface IImportEntity : IDALBase
    {
        void AdjustWindows(List<ID> entitiesID);
    }
}
