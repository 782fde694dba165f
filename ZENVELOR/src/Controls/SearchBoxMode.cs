/*
 * Search box behaviours: plain, wildcard or regex lookup, or filtering.
 */
using System.Windows.Forms;

namespace ZENVELOR.Controls
{
    public enum SearchBoxMode
    {
        Lookup,
        Lookup_Wildcards,
        Lookup_Regex,
        Filter,
    }
}
