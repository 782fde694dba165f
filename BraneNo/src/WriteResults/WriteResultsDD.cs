/*
 * Inherits all result writing from WriteResultsROL unchanged and adds only a parameterless
 * constructor.
 */
using DrasaVan.DataAccessLayer.Framework;



namespace BraneNo.WriteResults
{
    class WriteResultsDD : WriteResultsROL
    {
        public WriteResultsDD()
            : base()
        {
        }
    }
}
