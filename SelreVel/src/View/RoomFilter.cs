namespace SelreVel.View
{
    /// <summary>
    /// Index of each room filter category in the register room filter form (numbered as the window filters are).
    /// </summary>
    public enum RoomFilter
    {
        HostModel = 1,
        Floor,
        RoomType,
        DesignOption
    }
}
