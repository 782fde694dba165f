/*
 * Represents an amenity area as a Room whose calculation type is AMENITY, with a default grid
 * spacing of 0.30. Its calculation height comes from the Z of the face's first vertex. Sorting
 * goes through CompareToEntity using the static IdsSortRef table. Binary serialization writes the
 * current program version under FileVer alongside the geometry and results. The private
 * deserialization constructor uses that stored version to choose which keys to read and how.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BridaNex;
using ProtoBuf;


namespace DrasaVan.DataAccessLayer.Framework
{
    [Serializable, ProtoContract]
    public class Amenity : Room, IComparable, ISerializable
    {
        /// <summary>
        /// Name ordering for amenities. It must be set before sorting, because CompareAscending
        /// looks values up in it directly.
        /// </summary>
        public static Dictionary<string, int> IdsSortRef { get; set; }

        public override double CalculationHeight
        {
            get
            {
                if (Helper.CompareVer(FileVersion, "1.2.9.1") < 0)
                {
                    return Face.Vertecies[0].Z;
                }
                else
                {
                    return Face.Vertecies[0].Z + 0.001;
                }
            }
        }

        public Amenity()
        {
            CalculationType = Helper.CalculationType.AMENITY;
            GridSpacing = 0.30;
        }

        #region interface methods
        /// <summary>
        /// Throws InvalidCastException if the object is not an Amenity. No attribute ordering is
        /// applied, only building, floor and name.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            return CompareToEntity((Amenity)obj, IdsSortRef, null, null, 0);
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Because the running program's version is stored, a later load of this data takes the
            // newest branches of the version checks in the deserialization constructor.
            info.AddValue("FileVer", Helper.GetFileVersion());
            info.AddValue("triangleVals", TriangleValues, typeof(List<Triangle>));
            info.AddValue("gridSpacing", GridSpacing, typeof(double));
            info.AddValue("id", Name, typeof(string));
            info.AddValue("buildingName", BuildingName, typeof(string));
            info.AddValue("floorId", FloorName, typeof(string));
            info.AddValue("litAreas", LitAreas, typeof(double[]));
            info.AddValue("ContourFaces", ContourFaces, typeof(ContourFacesWrapper[]));
            info.AddValue("floor", Face, typeof(Face));
            info.AddValue("CalculationsInfo", CalculationsInfo, typeof(Dictionary<Helper.CalculationType, string[]>));
        }

        /// <summary>
        /// Each field is read according to the FileVer of the stored data. Old files may have no
        /// FileVer entry, and the catch leaves FileVersion unset in that case.
        /// </summary>
        private Amenity(SerializationInfo info, StreamingContext context)
        {
            try
            {
                FileVersion = (string)info.GetValue("FileVer", typeof(string));
            }
            catch (Exception)
            {
            }
            TriangleValues = (List<Triangle>)info.GetValue("triangleVals", typeof(List<Triangle>));
            GridSpacing = (double)info.GetValue("gridSpacing", typeof(double));
            Name = (string)info.GetValue("id", typeof(string));
            BuildingName = (string)info.GetValue("buildingName", typeof(string));
            FloorName = (string)info.GetValue("floorId", typeof(string));
            if (LitAreas == null)
            {
                LitAreas = new Dictionary<Helper.CalculationType, DoubleArrayWrapper>();
            }
            try
            {
                if (Helper.CompareVer(FileVersion, "1.2.3.0") < 0)
                {
                    LitAreas[Helper.CalculationType.AMENITY] =
                        new DoubleArrayWrapper((double[])info.GetValue("litArea", typeof(double[])));
                }
                else if (Helper.CompareVer(FileVersion, "1.4.0.2") >= 0)
                {
                    LitAreas = (Dictionary<Helper.CalculationType, DoubleArrayWrapper>)info.GetValue("litAreas",
                        typeof(Dictionary<Helper.CalculationType, DoubleArrayWrapper>));
                }
                if (Helper.CompareVer(FileVersion, "1.4.0.2") >= 0)
                {
                    CalculationsInfo = (Dictionary<Helper.CalculationType, string[]>)info.GetValue("CalculationsInfo",
                         typeof(Dictionary<Helper.CalculationType, string[]>));
                }
                if (Helper.CompareVer(FileVersion, "1.5.0.6") >= 0)
                {
                    ContourFaces = (ContourFacesWrapper[]) info.GetValue("ContourFaces", typeof(ContourFacesWrapper[]));
                }

            }
            catch
            {
                // ignored
            }
            // Face is read outside the try, so a missing floor entry still throws and fails the
            // whole load.
            Face = (Face)info.GetValue("floor", typeof(Face));
        }
        #endregion
    }
}
