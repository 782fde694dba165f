namespace ZENVELOR.CommonForms.ViewModel
{
    /// <summary>
    /// Sort orders for RoomBll.Sort (its sortByAttributeOrderIndex): ID orders rooms by building,
    /// floor and room name, without the room attribute.
    /// </summary>
    public static class ModifyRoomViewModelSort
    {
        public const int ID = 0;
    }
}
