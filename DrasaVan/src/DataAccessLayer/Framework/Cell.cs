/*
 * Maps an integer 3D grid cell, stored as protobuf fields 1 to 3, to and from a flat index in
 * which x varies fastest, then y, then z. GetCellCoordinates undoes IndexOf when resXResY equals
 * ResolutionX times yRes.
 */
using ProtoBuf;
using System;
using System.Collections.Concurrent;

namespace DrasaVan.DataAccessLayer.Framework
{
    [ProtoContract]
    public struct Cell
    {
        [ProtoMember(1)]
        public Int32 x;

        [ProtoMember(2)]
        public Int32 y;

        [ProtoMember(3)]
        public Int32 z;

        public Cell(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// For example, xRes 4, yRes 3 and index 17 give a layer size of 12, so z is 1, the
        /// remainder is 5, y is 1 and x is 1. A zero xRes or yRes throws DivideByZeroException.
        /// </summary>
        public static Cell GetCellCoordinates(int index, int xRes, int yRes)
        {
            int resXResY = xRes * yRes;
            int z = index / resXResY;
            int temp = index % resXResY;
            int y = temp / xRes;
            return new Cell(temp - (y * xRes), y, z);
        }

        public static int IndexOf(int x, int y, int z, int ResolutionX, int resXResY)
        {
            return (x) + (y * ResolutionX) + (z * resXResY);
        }
    }
}
