namespace ZENVELOR.Controls
{
    /// <summary>
    /// The modes of the entity property controls (EntityPropertyCtrl.Mode): registering new
    /// entities or updating registered ones.
    /// </summary>
    public static class PropertyCtrl
    {
        public enum PropertyCtrlMode
        {
            Register,
            Update,
        }
    }
}
