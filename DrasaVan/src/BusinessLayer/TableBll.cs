/*
 * Passes two-dimensional string tables straight to the data-access object that the data layer
 * factory creates for "Table", with no checks here.
 */
using DrasaVan.DataAccessLayer;

namespace DrasaVan.BusinessLayer
{
    public class TableBll : EntityBll
    {
        private ITableDal tableDal;
        public TableBll() : base(true)
        {
            this.tableDal = DataLayerFactory.CreateDalInstance("Table") as ITableDal;
        }

        public void InsertTable(string[,] data)
        {
            this.tableDal.insertTable(data);
        }

        public void InsertTable1(string[,] data)
        {
            this.tableDal.insertTable1(data);
        }

    }
}
