/*
 * Weather data for one location: protobuf writes the location and both file paths, while XML
 * serialization writes only the location.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DrasaVan.DataAccessLayer.Framework
{
    [Serializable]
    [ProtoContract]
    public struct WeatherData
    {

        [ProtoMember(7)]
        public LocationDetails LocationInfo;

        [XmlIgnore]
        [ProtoMember(5)]
        public string WeaFilepath;

        [XmlIgnore]
        [ProtoMember(6)]
        public string RadianceSMXfilepath;

        /// <summary>
        /// Records carry no protobuf tag and are XML-ignored, so neither serializer writes them.
        /// </summary>
        [XmlIgnore]
        public List<WeatherDataRecord> Records;


    }
}
