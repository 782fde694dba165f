/*
 * Text styling for captions and time labels. Everything except FontStyle is stored by
 * protobuf-net; FontStyle has no ProtoMember and is lost on a protobuf round trip.
 */
using System;
using System.Drawing;
using BridaNex;
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework
{
    [ProtoContract]
    [Serializable]
    public struct TextFormats
    {
        [ProtoMember(1)] public float FontSize;
        [ProtoMember(2)] public string FontName;
        
        [ProtoMember(3)] public bool Bold;
        [ProtoMember(4)] public string TimeFormat;
        [ProtoMember(5)] public int ColorCode;
        public FontStyle FontStyle;

        /// <summary>
        /// Returns a modified copy and leaves this value unchanged. A blank font name becomes
        /// "Arial" and a blank time format becomes "HH:mm".
        /// </summary>
        public TextFormats SetFontSize(float size)
        {
            var retVal = new TextFormats
            {
                FontSize = size,
                Bold = Bold,
                ColorCode = ColorCode,
                FontName = string.IsNullOrWhiteSpace(FontName) ? "Arial" : FontName,
                FontStyle = FontStyle,
                TimeFormat = string.IsNullOrWhiteSpace(TimeFormat) ? "HH:mm" : TimeFormat
            };
            return retVal;
        }

        /// <summary>
        /// Resets to defaults but leaves FontStyle as it was.
        /// </summary>
        public void Initialize()
        {
            FontSize = 10;
            FontName = "Arial";
            Bold = false;
            TimeFormat = "HH:mm";
            ColorCode = Color.Black.ToArgb();
        }
    }
}
