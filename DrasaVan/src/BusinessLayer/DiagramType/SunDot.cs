/*
 * Holds one sun position sample: season label, angles, clock time, diagram pixel and seasonal
 * weights. It can be written two ways: ProtoBuf uses the eleven numbered members, while the
 * ISerializable pair writes and reads eight of them by name.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace DrasaVan.BusinessLayer.DiagramType
{
    [Serializable(), ProtoContract]
    public class SunDot : ISerializable
    {
        [ProtoMember(1)]
        public string Season;

        [ProtoMember(2)]
        public double Ha;

        [ProtoMember(3)]
        public double Va;

        [ProtoMember(4)]
        public int Hour;

        [ProtoMember(5)]
        public int Min;

        [ProtoMember(6)]
        public int Sec;

        [ProtoMember(7)]
        public int BriroliaPixelX;

        [ProtoMember(8)]
        public int BriroliaPixelY;

        [ProtoMember(9)]
        public float weightSummer;
        [ProtoMember(10)]
        public float weightWinter;

        [ProtoMember(11)]
        public DateTime SolarTime;

        /// <summary>
        /// Leaves every field at its default, for serializers that build the object first and fill
        /// fields afterwards.
        /// </summary>
        public SunDot()
        { }
        public SunDot(string season, double ha, double va)
        {
            Ha = ha;
            Va = va;
            Season = season;
            // Weights start at zero; Hour, Min, Sec, the pixel coordinates and SolarTime keep
            // their defaults.
            weightSummer = 0;
            weightWinter = 0;
        }

        #region ISerializable Members
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The deserializing constructor never reads FileVer, and weightSummer, weightWinter
            // and SolarTime are not written here, so on this path they come back as defaults.
            info.AddValue("FileVer", BridaNex.Helper.GetFileVersion());
            info.AddValue("ha", this.Ha, typeof(double));
            info.AddValue("va", this.Va, typeof(double));
            info.AddValue("hour", this.Hour, typeof(int));
            info.AddValue("min", this.Min, typeof(int));
            info.AddValue("sec", this.Sec, typeof(int));
            info.AddValue("briroliaPixelX", this.BriroliaPixelX, typeof(int));
            info.AddValue("briroliaPixelY", this.BriroliaPixelY, typeof(int));
            info.AddValue("season", this.Season, typeof(string));
        }

        public SunDot(SerializationInfo info, StreamingContext context)
        {
            // Keys must match those written in GetObjectData exactly; GetValue throws when a key
            // is absent.
            Ha = (double)info.GetValue("ha", typeof(double));
            Va = (double)info.GetValue("va", typeof(double));
            Hour = (int)info.GetValue("hour", typeof(int));
            Min = (int)info.GetValue("min", typeof(int));
            Sec = (int)info.GetValue("sec", typeof(int));
            BriroliaPixelX = (int)info.GetValue("briroliaPixelX", typeof(int));
            BriroliaPixelY = (int)info.GetValue("briroliaPixelY", typeof(int));
            Season = (string)info.GetValue("season", typeof(string));
        }
        #endregion
    }

}
