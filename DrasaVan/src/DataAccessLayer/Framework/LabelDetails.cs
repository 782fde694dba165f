/*
 * Holds label display options: on/off flags, font, text height and offset text, and a set of
 * selected calculation types. It serializes two ways: protobuf-net through the ProtoMember
 * numbers, and the ISerializable pair of GetObjectData and the deserializing constructor, which
 * write and read entries by name. TextHeight and TextOffset parse their string fields on the first
 * read and keep the number in a private field, returning that cached value afterwards. Clone gives
 * an independent copy for editing.
 */
using BridaNex;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

namespace DrasaVan.DataAccessLayer.Framework
{
    [Serializable]
    [ProtoContract]
    public class LabelDetails : ISerializable
    {
        [ProtoMember(1)]
        public bool buildingRef = false;
        [ProtoMember(2)]
        public bool floorRef = false;
        [ProtoMember(3)]
        public bool roomUse = false;
        [ProtoMember(4)]
        public bool flatNo = false;
        /// <summary>
        /// IsRequired makes protobuf-net always write the value; otherwise a false, matching
        /// protobuf-net's implicit default, would be omitted and the initializer's true would come
        /// back on read. The same holds for the other true-initialized members marked IsRequired.
        /// </summary>
        [ProtoMember(5, IsRequired = true)]
        public bool idRef = true;
        [ProtoMember(6)]
        public bool backMask = false;
        [ProtoMember(7)]
        public bool horizontal = false;
        [ProtoMember(8)]
        public bool annotative = false;
        [ProtoMember(9)]
        public bool existing = false;
        [ProtoMember(10)]
        public bool proposed = false;
        [ProtoMember(11)]
        public bool showFailures = false;
        [ProtoMember(12)]
        public bool room_hz = false;
        [ProtoMember(13)]
        public bool roomRef = false;
        [ProtoMember(14)]
        public bool hidePrefixes = false;
        [ProtoMember(15, IsRequired = true)]
        public bool showDFSDAMedian = true;
        [ProtoMember(16, IsRequired = true)]
        public bool showDFSDAArea = true;
        [ProtoMember(17)]
        public bool extraRoomRefLabel = false;

        [ProtoMember(18, IsRequired = true)]
        public bool showAmenityArea = true;

        [ProtoMember(19)]
        public string font = "Arial";

        /// <summary>
        /// Kept as text and turned into a number only by TextHeight; "0.15" gives 0.15.
        /// </summary>
        [ProtoMember(20)]
        public string textHeight = "0.15";

        [ProtoMember(21)]
        public string offset = "0";

        /// <summary>
        /// A value of 0 means not parsed yet, so a stored text height of exactly "0" is reparsed on
        /// every read.
        /// </summary>
        double txtHeight = 0;
        public double TextHeight
        {
            get
            {
                // Once a non-zero value is cached, the text is not parsed again.
                if (txtHeight != 0)
                    return txtHeight;
                
                // A dot is read as the decimal point first, then the current culture is tried; falls
                // back to 0.15, the field's default, when the text does not parse.
                if (!double.TryParse(textHeight, NumberStyles.Float, CultureInfo.InvariantCulture, out txtHeight) && !double.TryParse(textHeight, out txtHeight))
                     txtHeight = 0.15;
                
                // Example: "0.25" parses invariantly to 0.25; "0,25" fails invariantly and may
                // parse under a comma-decimal culture; "abc" gives 0.15.
                return txtHeight;
            }
        }

        /// <summary>
        /// -1 marks not parsed yet, so an offset of exactly "-1" is reparsed on every read.
        /// </summary>
        double textOffset = -1;
        public double TextOffset
        {
            get
            {
                if (textOffset != -1)
                    return textOffset;

                // Unlike TextHeight, only the current culture is used, and unparseable text gives
                // 0; e.g. "abc" reads as 0, "0.5" as 0.5 under a dot-decimal culture.
                if (!double.TryParse(offset, out textOffset))
                    textOffset = 0;

                return textOffset;
            }
        }
        /// <summary>
        /// The stored selection that IsSelected queries; Clone copies it into a new set.
        /// </summary>
        [ProtoMember(22)]
        public HashSet<BridaNex.Helper.CalculationType> SelectedCalcTypes = new HashSet<Helper.CalculationType>();

        /// <summary>
        /// Not written by GetObjectData and has no ProtoMember, so neither format stores it. After
        /// either kind of construction it holds a new empty set from its initializer.
        /// </summary>
        [NonSerialized]
        public HashSet<BridaNex.Helper.CalculationType> CalcTypesToLoad = new HashSet<Helper.CalculationType>();
        /// <summary>
        /// Likewise not stored in either format; a deserialized instance starts at View.NONE.
        /// </summary>
        [NonSerialized]
        public BridaNex.Helper.View viewType = Helper.View.NONE;

        /// <summary>
        /// Used by protobuf-net and by callers; every default comes from the field initializers.
        /// </summary>
        public LabelDetails()
        {

        }
        /// <summary>
        /// Keys here must match the names handled in the deserializing constructor; "HText",
        /// "showfailures", "room_ref" and "textH" differ from the field names. FileVer is written
        /// but not read back.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Always the first entry; the deserializing constructor has no case for it, so it
            // falls through the switch.
            info.AddValue("FileVer", BridaNex.Helper.GetFileVersion());
            info.AddValue("buildingRef", this.buildingRef, typeof(bool));
            info.AddValue("floorRef", this.floorRef, typeof(bool));
            info.AddValue("roomUse", this.roomUse, typeof(bool));
            info.AddValue("flatNo", this.flatNo, typeof(bool));
            info.AddValue("idRef", this.idRef, typeof(bool));
            info.AddValue("backMask", this.backMask, typeof(bool));
            info.AddValue("HText", this.horizontal, typeof(bool));
            info.AddValue("annotative", this.annotative, typeof(bool));
            info.AddValue("existing", this.existing, typeof(bool));
            info.AddValue("proposed", this.proposed, typeof(bool));
            info.AddValue("showfailures", this.showFailures, typeof(bool));
            info.AddValue("room_hz", this.room_hz, typeof(bool));
            info.AddValue("room_ref", this.roomRef, typeof(bool));
            info.AddValue("hidePrefixes", this.hidePrefixes, typeof(bool));
            info.AddValue("showDFSDAMedian", this.showDFSDAMedian, typeof(bool));
            info.AddValue("showDFSDAArea", this.showDFSDAArea, typeof(bool));
            info.AddValue("extraRoomRefLabel", this.extraRoomRefLabel, typeof(bool));
            info.AddValue("showAmenityArea", this.showAmenityArea, typeof(bool));
            // The set object is handed to the formatter as it stands, so its element type must
            // itself be serializable by that formatter.
            info.AddValue("SelectedCalcTypes", this.SelectedCalcTypes, typeof(HashSet<BridaNex.Helper.CalculationType>));
            info.AddValue("textH", this.textHeight, typeof(string));
            info.AddValue("offset", this.offset, typeof(string));
            info.AddValue("font", this.font, typeof(string));

        }
        /// <summary>
        /// Field initializers run before this body, so the loop only overwrites fields whose
        /// entries are present.
        /// </summary>
        public LabelDetails(SerializationInfo info, StreamingContext context)
        {
            // Reads entries by name so unknown or absent keys are skipped and fields keep their
            // initializer defaults.
            var enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var entry = enumerator.Current;
                // A value of the wrong type is ignored per entry and the field keeps its default.
                try
                {
                    // Names are matched case-sensitively, so they must be spelled exactly as
                    // GetObjectData writes them, e.g. "showfailures", not "showFailures".
                    switch (entry.Name)
                    {
                        case "buildingRef":
                            this.buildingRef = (bool)entry.Value;
                            break;
                        case "floorRef":
                            this.floorRef = (bool)entry.Value;
                            break;
                        case "idRef":
                            this.idRef = (bool)entry.Value;
                            break;
                        case "roomUse":
                            this.roomUse = (bool)entry.Value;
                            break;
                        case "flatNo":
                            this.flatNo = (bool)entry.Value;
                            break;
                        case "backMask":
                            this.backMask = (bool)entry.Value;
                            break;
                        case "HText":
                            this.horizontal = (bool)entry.Value;
                            break;
                        case "annotative":
                            this.annotative = (bool)entry.Value;
                            break;
                        case "showfailures":
                            this.showFailures = (bool)entry.Value;
                            break;
                        case "room_hz":
                            this.room_hz = (bool)entry.Value;
                            break;
                        case "room_ref":
                            this.roomRef = (bool)entry.Value;
                            break;
                        case "hidePrefixes":
                            this.hidePrefixes = (bool)entry.Value;
                            break;
                        case "showDFSDAMedian":
                            this.showDFSDAMedian = (bool)entry.Value;
                            break;
                        case "showDFSDAArea":
                            this.showDFSDAArea = (bool)entry.Value;
                            break;
                        case "extraRoomRefLabel":
                            this.extraRoomRefLabel = (bool)entry.Value;
                            break;
                        case "showAmenityArea":
                            this.showAmenityArea = (bool)entry.Value;
                            break;
                        case "existing":
                            this.existing = (bool)entry.Value;
                            break;
                        case "proposed":
                            this.proposed = (bool)entry.Value;
                            break;
                        case "SelectedCalcTypes":
                            // The deserialized set replaces the one made by the initializer rather
                            // than being merged into it.
                            this.SelectedCalcTypes = (HashSet<BridaNex.Helper.CalculationType>)entry.Value;
                            break;
                        case "textH":
                            this.textHeight = (string)entry.Value;
                            // Uses the current culture, unlike the invariant-first parse in
                            // TextHeight.
                            double d;
                            // Unparseable text is replaced by the default so TextHeight reads back
                            // as 0.15.
                            if (!double.TryParse(textHeight, out d))
                                textHeight = "0.15";
                            break;
                        // Same pattern as textH: "abc" is stored as "0", so TextOffset later reads
                        // 0.
                        case "offset":
                            this.offset = (string)entry.Value;
                            double d1 = 0;
                            if (!double.TryParse(offset, out d1))
                                offset = "0";
                            break;
                        case "font":
                            this.font = (string)entry.Value;
                            break;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// A type counts as selected only if it is in SelectedCalcTypes; CalcTypesToLoad is not
        /// consulted.
        /// </summary>
        public bool IsSelected(BridaNex.Helper.CalculationType calcType)
        {
            return SelectedCalcTypes.Contains(calcType);
        }

        public LabelDetails Clone()
        {
            // The memberwise copy would share the set, so it is copied so that changes to the
            // clone do not affect the source; CalcTypesToLoad stays shared.
            var cld = (LabelDetails)this.MemberwiseClone();
            // The remaining fields are bools, doubles, strings and an enum, so the memberwise copy
            // already leaves them independent, including the cached txtHeight and textOffset
            // values.
            cld.SelectedCalcTypes = new HashSet<BridaNex.Helper.CalculationType>(this.SelectedCalcTypes);
            return cld;
        }
    }
}
