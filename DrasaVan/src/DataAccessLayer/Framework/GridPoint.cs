/*
 * Holds one analysis grid point: its position, normal and an array of per-point results. Each
 * member carries a ProtoBuf tag, and a pair of methods writes and reads Point and Results by name.
 */
using System;
using ProtoBuf;
using System.Runtime.Serialization;

namespace DrasaVan.DataAccessLayer.Framework
{
    using BridaNex;
    [Serializable()]
    [ProtoContract]
    public class GridPoint
    {
        [ProtoMember(1)]
        public LightVector Point;
        [ProtoMember(2)]
        public double[] Results;
        /// <summary>
        /// Defaults to 1.0 unless a caller or deserialization sets it.
        /// </summary>
        [ProtoMember(3)]
        public double Area=1.0f;

        [ProtoMember(4)]
        public LightVector Normal;

        [ProtoMember(5)]
        public LightVector[] Attributes;

        [ProtoMember(6)]
        public bool IsCloseToWall;


        public GridPoint(){ }
        public GridPoint(LightVector p,LightVector normal,double[] results)
        {
            Point = p;
            Normal = normal;
            Results = results;
        }

        /// <summary>
        /// Gives the copy its own Results array; when source.Results.HasElement() is false Results
        /// stays null, and Area, Attributes and IsCloseToWall keep their defaults.
        /// </summary>
        public GridPoint(GridPoint source)
        {
            Point = source.Point; 
            Normal = source.Normal;
            if (source.Results.HasElement())
            {
                Results = new double[ source.Results.Length];
                for(int i=0;i<source.Results.Length;i++)
                    Results[i] = source.Results[i];
            }
        }

        /// <summary>
        /// This function is supposed for serialisation
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {

            info.AddValue("FileVer", Helper.GetFileVersion());
            info.AddValue("Point", Point ,typeof(LightVector));
            // The key "Result" must match the one read by the constructor below.
            info.AddValue("Result", Results, typeof(double[]));

         }

        /// <summary>
        /// This function is supposed for deserialisation
        /// </summary>
        public GridPoint(SerializationInfo info, StreamingContext context)
        {
            string ver =(string)info.GetValue("FileVer", typeof(string));
            Point = (LightVector)info.GetValue("Point", typeof(LightVector));
            Results = (double[])info.GetValue("Result", typeof(double[]));
        }
    }


  
}
