using System;
using System.Collections.Generic;
using System.Drawing;
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework
{
    /**
     * This class represents a quad. In contrast to the triangle, the
     * four vertices of a quad are actually shared with the neighbouring quads 
     * (= the grid structure), thus the vertices are named by an index to the 
     * Point3 vector, which is to be kept in the manager class
     */
    [Serializable, ProtoContract(AsReferenceDefault = true)]
    public class Quad : ComputableEntity
    {
        /// <summary>
        /// One result per calculation slot for this quad.
        /// </summary>
        [ProtoMember(1)]
        public double[] Results;
        /**
        * Contains the indicies to the vertices shared by all quads.
        */
        [ProtoMember(2)]
        public int[] VertexIndices;

        public Quad()
        {
            Init();
        }

        public Quad(int[] vertexindices)
        {
            this.VertexIndices= vertexindices;
            Init();
        }

        /// <summary>
        /// This overload skips Init, so Face is exactly the face passed in. The two indices here
        /// are a start and an end index, not four corner indices.
        /// </summary>
        public Quad(Face face, int vertexStartIndex, int vertexEndIndex)
        {
            this.Face = face;
            VertexIndices = new int[] { vertexStartIndex, vertexEndIndex };
        }

        /// <summary>
        /// Gives an empty but non-null face, so code that reads the vertices, centre or normal does
        /// not meet null.
        /// </summary>
        private void Init()
        {
            Face = new Face();
            Face.Vertecies = new List<Point3D>();
            Face.Centre = new Point3D();
            Face.Normal = new Vector();
            Face.Color = Color.Empty;

        }
    }
}
