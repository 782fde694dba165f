namespace ZENVELOR.GetEntity
{
    /// <summary>
    /// How PrepareEntity picks its entities. GetSelectionMode gives SelectedObjects for the group
    /// name "select" (the rooms, windows and amenities the caller preloaded into ServiceDetails) and
    /// AllObjects for any other group name (every entity of that group). The calculation classes
    /// read the same two values under the names Selected/All and ALL/Grouped.
    /// </summary>
    public enum SelectionMode
    {
        None,
        SelectedObjects,
        AllObjects,
        Selected = SelectedObjects,
        All = SelectedObjects,
        ALL = AllObjects,
        Grouped = AllObjects,
    }
}
