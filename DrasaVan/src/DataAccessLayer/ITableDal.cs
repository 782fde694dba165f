/*
 * Declares table insertion from a two-dimensional string grid, in two variants.
 */
namespace DrasaVan.DataAccessLayer
{
    public interface ITableDal : IDALBase
    {
        void insertTable(string[,] data);
        void insertTable1(string[,] data);
    }
}
