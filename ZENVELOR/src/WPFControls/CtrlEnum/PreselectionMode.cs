/*
 * Selects registered items, unregistered items or both for preselection.
 */
namespace ZENVELOR.WPFControls.CtrlEnum
{
    public enum PreselectionMode
    {
        Registered,
        Unregistered,
        Both
    }
}
