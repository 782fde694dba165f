/*
 * Lets a type take over its own initialization, writing and reading with the simple object
 * serializers.
 */
namespace Teldavex.IO
{
    public interface ICustomSerializer
    {
        bool Initialize(SimpleObjectSerializer serializer);
        bool Serialize(SimpleObjectSerializer serializer);
        bool Deserialize(SimpleObjectDeserializer deserializer);
    }
}
