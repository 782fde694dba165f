/*
 * Gives access to the DataGridViewGrouper that the implementer holds.
 */
using System.Windows.Forms;

namespace ZENVELOR.Controls
{
    public interface IDataGridViewGrouperOwner
    {
        DataGridViewGrouper Grouper { get; }
    }
}
