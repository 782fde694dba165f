namespace ZENVELOR.Controls
{
    /// <summary>
    /// Options to control the behavior of the grouper
    /// </summary>
    public enum GroupingOption
    {
        StartCollapsed,
        GroupSortOrder,
        AlwaysGroupOnText,
        ShowCount,
        ShowGroupName,
        SelectRowsOnDoubleClick
    }
}
