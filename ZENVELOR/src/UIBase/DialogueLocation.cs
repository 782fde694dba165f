/*
 * Record of a dialog's maximized flag and bounds, serializable by protobuf and .NET; bounds
 * default to -1.
 */
using DrasaVan.DataAccessLayer.Framework;
using ProtoBuf;

namespace ZENVELOR.UIBase
{
    [System.Serializable]
    [ProtoContract]
    public class DialogueLocation
    {
        [ProtoMember(1)]
        public bool IsMaximized;

        [ProtoMember(2)]
        public LightVector4 RectBounds = new LightVector4(-1, -1, -1, -1);
    }
}
