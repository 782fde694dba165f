/*
 * Chooses whether serialization covers fields only, or public fields and properties.
 */
namespace Teldavex.IO
{
    public enum SimpleObjectFieldSerializationMode
    {
        Fields,
        PublicFieldsAndProperties
    }
}
