/*
 * Chooses between group mode and select mode for entities.
 */
namespace ZENVELOR.WPFControls
{
    public enum EntityTypeMode
    {
        Group,
        Select
    }
}
