/*
 * Plain serializable data holder for a grid: its bounding box, cell size, shape array, a map from
 * int keys to int lists, a mesh and a counter, with no logic of its own.
 */
using DrasaVan.DataAccessLayer.Framework.Materials;
using MathNet.Numerics;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure
{
    [Serializable]
    [ProtoContract]
    public class DummyGrid
    {
        [ProtoMember(1)]
        public LBBox BoundingBox;
        [ProtoMember(2)]
        public double Cellsize;
        /// <summary>
        /// DefaultValue matches the field initializer, so protobuf-net omits the field when it is
        /// -2 and restores -2 on read.
        /// </summary>
        [ProtoMember(3)]
        [DefaultValue(-2)]
        public int EntityType = -2;
        [ProtoMember(4, AsReference = true)]
        public LEntity[] Shapes { get; set; }
        /// <summary>
        /// The dictionary is written in group format rather than length-prefixed.
        /// </summary>
        [ProtoMember(5, DataFormat = DataFormat.Group)]
        public Dictionary<int, List<int>> Nonemptycells = new Dictionary<int, List<int>>();
        [ProtoMember(6, AsReference = true)]
        public LightMesh Mesh;
        [ProtoMember(7)]
        public int NexTriSetId = 0;
        //Constructors
        public DummyGrid() { }
    }
}
