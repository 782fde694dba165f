/*
 * Exposes the current selection filter as a read-only int object mode and a FilterType.
 */
namespace DrasaVan.DataAccessLayer
{
    public interface ISelectionFilterDal
    {
        int ObjectMode { get; }

        FilterType FilterMode { get; }
    }
}
