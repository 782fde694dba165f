namespace ZENVELOR.WriteResults
{
    /// <summary>
    /// The rights-of-light DF post-process also leaves the grid results as fractions; its legend is
    /// in percent.
    /// </summary>
    public class WriteResultsStateROLDF : WriteResultsStateDF
    {
    }
}
