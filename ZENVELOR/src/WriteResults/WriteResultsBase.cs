/*
 * Contract for every result writer: six operations, each taking one ServiceDetails, that write or
 * clear results, labels and solids. It also holds the shared flags, the event source, the results
 * state and the facade writer that subclasses drive.
 */
namespace ZENVELOR.WriteResults
{
    public abstract class WriteResultsBase
    {
        public bool RetainOldResults;
        public bool PurgeResultLayers;
        public DrasaVan.Notification.Events Events { get; set; }
        public IWriteResultsState ResultsState { get; set; }

        public WriteResultsFacadeBase writeFacade;
        

        public abstract void WriteResults(DrasaVan.DataAccessLayer.Framework.ServiceDetails serviceDetails);
        public abstract void ClearResults(DrasaVan.DataAccessLayer.Framework.ServiceDetails serviceDetails);       
        public abstract void UpdateLabels(DrasaVan.DataAccessLayer.Framework.ServiceDetails serviceDetails);
        public abstract void ClearLabels(DrasaVan.DataAccessLayer.Framework.ServiceDetails serviceDetails);
        public abstract void UpdateSolids(DrasaVan.DataAccessLayer.Framework.ServiceDetails serviceDetails);
        public abstract void ClearSolids(DrasaVan.DataAccessLayer.Framework.ServiceDetails serviceDetails);
    }
}
