/*
 * Represents a planar polygon by an ordered vertex list, edge segments derived from it and a
 * normal, and computes geometry on it: area, centroid, bounding box, point containment,
 * self-intersection, offsetting and sampling into perimeter and area grid points. Vertices are the
 * primary data: CreateEdges, SetVeticies, CalcNormal and CalculateArea derive the edges, the
 * normal and the cached area. Centre and bounding box are computed lazily on first read and then
 * kept until CalculateCenter, CalculateBoundingBox or one of the transform methods refreshes them.
 * ToWorld, ToLocal, Transfer and rotateZ move the stored points and then recompute those caches.
 * Containment and area gridding work in the XY plane, while normal, area and centroid use full 3D
 * cross products, and the class persists both through protobuf-net members and through
 * ISerializable with version-gated reads.
 */
using System;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;

using MathNet.Numerics.LinearAlgebra;
using BridaNex;
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework
{
    /// Face DataStructure implementation
    /// Only initial values are set in the constructor. Depending on what needs to
    /// be done with the face, further calculations can be performed.
    [ProtoContract(AsReferenceDefault = true)]
    [Serializable()]
    public class Face: Entity, ISerializable
    {
        /// <summary>
        /// Edge segments of the outline. When CreateEdges builds them, each line joins vertex i to
        /// vertex i+1 and the last vertex back to the first, using copied points, so moving a
        /// vertex object in place does not move its edges.
        /// </summary>
        [ProtoMember( 1 )]
        private List<Line> edges;

        /// <summary>
        /// Face normal; it can be null until CalcNormal runs, either directly or through
        /// CalculateArea, ToWorld or ToLocal. IsSlope, IsVertical, IsHorizontal, CoordinateSystem
        /// and rotateZ read it without a null check.
        /// </summary>
        [ProtoMember( 2 )]
        private Vector normal;

        /// <summary>
        /// Ordered outline points. Most calculations index into this list directly: CalcNormal
        /// needs three entries, CoordinateSystem two and CalculateArea2D one.
        /// </summary>
        [ProtoMember( 3 ) ]
        private List<Point3D> vertecies;

        /// <summary>
        /// Starts as an empty string rather than null; it is written by the protobuf path only, not
        /// by GetObjectData.
        /// </summary>
        [ProtoMember( 4 )]
        private string group = string.Empty;

        [ProtoMember( 5 )]
        private string layerName;

        /// <summary>
        /// Transfer adds its z shift here; no other method in this class changes it.
        /// </summary>
        [ProtoMember( 6 )]
        private double elevation;

        /// <summary>
        /// Cached area, written by CalculateArea, which always stores the unsigned value even when
        /// it returns a signed one. CalculateArea2D uses a local of the same name and leaves this
        /// field unchanged; HasChanged reads the cached value without recomputing it.
        /// </summary>
        [ProtoMember( 7 )]
        private double area;
        
        /// <summary>
        /// Set to true by JoinEnds when it appends a closing vertex; nothing here sets it back to
        /// false.
        /// </summary>
        [ProtoMember( 8 )]
        private bool closed;

        /// <summary>
        /// Second bounding box that this class never computes; Transfer and rotateZ move it along
        /// with the geometry, while ToWorld and ToLocal leave it as it is.
        /// </summary>
        [ProtoMember( 9 )]
        private BoundingBox bBoxmin;

        /// <summary>
        /// Lazily computed centre read through Centre. It keeps its value until it is assigned or
        /// until CalculateCenter, ToWorld, ToLocal, Transfer or rotateZ updates it, so direct edits
        /// to Vertecies leave it as before.
        /// </summary>
        [ProtoMember( 10 )]
        private Point3D center;

        /// <summary>
        /// Extra curves that take part in the bounding box and are moved by Transfer and rotateZ.
        /// </summary>
        [ProtoMember( 11 )]
        private List<Curve> curves;

        /// <summary>
        /// Cached bounding box built from vertecies and curves; filled on the first read of
        /// BoundingBox and replaced by CalculateBoundingBox.
        /// </summary>
        [ProtoMember( 12 )]
        private BoundingBox bBox;

        /// <summary>
        /// Sample points along the outline, rebuilt from scratch by CreatePrimeterValues or
        /// CreatePrimeterValues3D.
        /// </summary>
        [ProtoMember( 13 )]
        public List<GridPoint> PerimeterGridPoints{ get; set; }

        /// <summary>
        /// Interior sample points produced by CreateGridPoints, each accepted by IsWithin.
        /// </summary>
        [ProtoMember( 14 )]
        public List<GridPoint> AreaGridPoints{ get; set; }

        /// <summary>
        /// Nested faces; the perimeter sampling methods recurse into them, and ToWorld and ToLocal
        /// map their vertices and perimeter points.
        /// </summary>
        [ProtoMember( 15 )]
        public List<Face> InnerFaces { get; set; }


        [ProtoMember( 16 )]
        public Dictionary<int, List<GridPoint>> RefinedGridPoints { get; set; }


        /// <summary>
        /// MaterialID, AreaAtReg and CentreAtReg are public fields that neither the protobuf
        /// members nor GetObjectData write.
        /// </summary>
        public ID MaterialID;
        /// <summary>
        /// Reference area for HasChanged; the value -1 switches the area comparison off. As an
        /// unassigned double it starts at 0, so a fresh face is compared against zero.
        /// </summary>
        public double AreaAtReg;
        /// <summary>
        /// Reference centre for HasChanged; null switches the centre comparison off.
        /// </summary>
        public Point3D CentreAtReg;

        public List<Line> Edges
        {
            get { return edges; }
            set { edges = value; }
        }

        public Vector Normal
        {
            get { return normal; }
            set { normal = value; }
        }

        public List<Point3D> Vertecies
        {
            get { return vertecies; }
            set { vertecies = value; }
        }

        public List<double> Bulges
        {
            get;
            set;
        }

        public string GroupName
        {
            get { return group; }
            set { group = value; }
        }

        public string LayerName
        {
            get { return layerName; }
            set { layerName = value; }
        }

        public double Elevation 
        {
            get { return elevation; }
            set { elevation = value; }
        }

        public double Area
        {
            get { return area; }
            set { area = value; }
        }
        

        /// <summary>
        /// Sum of the current edge lengths, 0 when edges is null or empty. It does not read
        /// vertecies, so it matches the outline only as far as edges is kept in step with it.
        /// </summary>
        public double Primeter
        {
            get
            {
                double p = 0;

                if ( edges != null )
                {
                    foreach ( Line l in edges )
                    {
                        p += l.Length;
                    }
                }
                return p;
            }
        }
        
        public bool Closed
        {
            get { return closed; }
            set { closed = value; }
        }

        public BoundingBox BoundingBoxMin
        {
            get { return bBoxmin; }
            set { bBoxmin = value; }
        }

        /// <summary>
        /// Reading computes the centre once through CalculateCenter when none is cached; a value
        /// assigned here is returned as it is on later reads.
        /// </summary>
        public Point3D Centre
        {
            get
            {
                if ( center == null )
                    CalculateCenter();

                return center;
            }
            set
            {
                center = value;
            }
        }

        public List<Curve> Curves
        {
            get { return curves; }
            set { curves = value; }
        }

        /// <summary>
        /// Built on first read; later reads return the cache until CalculateBoundingBox replaces
        /// it. There is no setter.
        /// </summary>
        public BoundingBox BoundingBox
        {
            get
            {
                if ( bBox == null )
                    CalculateBoundingBox();

                return bBox;
            }
        }

        /// <summary>
        /// These predicates delegate to normal and need it to be set first.
        /// </summary>
        public bool IsSlope()
        {
            return normal.IsSlope();
        }

        public bool IsVertical( double tol )
        {
            return normal.IsVertical( tol );
        }

        public bool IsVertical()
        {
            return normal.IsVertical();
        }
        
        public bool IsHorizontal()
        {
            return normal.IsHorizontal();
        }


        /// <summary>
        /// Local frame of the face: origin at vertex 0, X along the direction from vertex 0 to
        /// vertex 1, Z from a clone of the normal, and Y = Z × X. It needs a non-null normal and at
        /// least two vertices; X and Z are orthogonal only when the first edge lies in the plane
        /// the normal describes.
        /// </summary>
        public CoordinateSystem CoordinateSystem
        {
            get
            {
                Vector z = ( Vector ) normal.Clone();
                Vector x = new Vector( vertecies[ 0 ], vertecies[ 1 ] );
                x.Normalize();
                Vector y = z.Cross( x );
                CoordinateSystem CS = new CoordinateSystem( vertecies[ 0 ], x, y, z );
                return CS;
            }
        }


        public Matrix Transformation { get; set; }

        /// default Constructor
        public Face()
        {   }

        /// Constructor that takes in only vertecies definitions of a face
        public Face( List<Point3D> vrtx )
        {
            // The caller's list is kept rather than copied, so later changes to that list change
            // the face. Edges are derived right away, and the normal stays null.
            vertecies = vrtx;
            CreateEdges( vertecies );
        }

        /// Constructor that takes a normal and the edges of a face;
        /// the vertices of the face are calculated with SetVeticies() function.
        public Face( Vector normal, List<Line> edges )
        {
            this.edges = edges;
            this.normal = normal;
            // SetVeticies appends to the existing list, so it needs an empty list before it runs.
            vertecies = new List<Point3D>();
            SetVeticies();
        }

        /// Constructor that takes a normal, the edges and the vertices of a face
        public Face( Vector normal, List<Line> edges, List<Point3D> vertices )
        {
            // All three are stored as given, with no check that the edges and vertices agree.
            this.normal = normal;
            this.edges= edges;
            this.vertecies = vertices;
        }


        /// <summary>
        /// Orders four rectangle corners given in any order into an outline walk. Point 0 stays
        /// first; of points 1 and 2, the one nearer to it becomes the second vertex, and of the
        /// remaining two, the one farther from vertex 0 becomes third. Example:
        /// (0,0),(4,3),(4,0),(0,3) gives d12 = 5 and d13 = 4, so (4,0) is second; then d14 = 3 is
        /// not larger than 5, so the result is (0,0),(4,0),(4,3),(0,3). Needs at least four points.
        /// </summary>
        public static Face CreateRectangle( List<Point3D> points )
        {
            List<Point3D> vertices = new List<Point3D>();
            Point3D p1 = points[ 0 ];
            Point3D p2 = points[ 1 ];
            Point3D p3 = points[ 2 ];
            Point3D p4 = points[ 3 ];
            vertices.Add( points[ 0 ] );

            double d12 = p1.DistanceTo( p2 );
            double d13 = p1.DistanceTo( p3 );

            // p32 holds whichever of points 1 and 2 was not taken as the second vertex.
            Point3D p32;
            if ( d12 < d13 )
            {
                p32 = p3;
                vertices.Add( p2 );
            }
            else
            {
                p32 = p2;
                vertices.Add( p3 );
            }

            // Comparing distances from vertex 0 puts the diagonal corner third, so the four points
            // form a loop and not a crossed bow tie.
            double d14 = p1.DistanceTo( p4 );
            double d132 = p1.DistanceTo( p32 );

            if ( d14 > d132 )
            {
                vertices.Add( p4 );
                vertices.Add( p32 );
            }
            else
            {
                vertices.Add( p32 );
                vertices.Add( p4 );
            }

            Face f1 = new Face( vertices );
            f1.CalculateArea( false );

            // When the reordered outline has zero area, a face is built from all the given points
            // in their original order instead, including any after the fourth.
            if ( f1 == null || f1.Area == 0 )
            {
                f1 = new Face( points );
                f1.CalculateArea( false );
            }

            return f1;
        }

        /// Given the vertecies, the face normal is calculated.
        /// Normal to the face is calculated using the cross product of the
        /// any two non parallel vectors lying on the plane of the face.
        /// Note: CalcNormal will throw an exception if it cannot calculate the non zero vectors with the vertices
        /// Vector representing Normal
        public Vector CalcNormal()
        {
            // Three vertices are needed; with fewer, this throws before the stored normal is
            // cleared.
            if ( Vertecies.Count < 3 )
            {
                throw new Exception( "cannot define plane for the face with less than 3 vertices" );
            }

            normal = null;
            // Walks consecutive triples without wrapping and uses the two edge vectors u and v of
            // each. The first triple whose edges are non-zero, whose angle exceeds Tolerance and
            // whose cross product has a non-zero component sets the normal, so its direction
            // follows the turn at that triple.
            for ( int i = 0; i < vertecies.Count - 2; ++i )
            {
                var u = ( vertecies[ i + 1 ] - vertecies[ i ] ).ToLightVector();

                if ( u.Length() == 0 )
                {
                    continue;
                }

                var v = ( vertecies[ i + 2 ] - vertecies[ i + 1 ] ).ToLightVector();

                if ( v.Length() == 0 )
                {
                    continue;
                }

                if ( u.Angle( v ) <= Tolerance )
                    continue;

                normal = Vector.FromLightVector( u.Cross( v ) );

                if ( !isZero( normal.X ) || !isZero( normal.Y ) || !isZero( normal.Z ) )
                    break;
            }

            // Reached when every triple was skipped before a cross product was taken.
            if ( normal == null )
            {
                throw new Exception( "Cannot calculate face normal." );
            }

            normal.Normalize();

            // A cross product that was zero in every component can remain after the loop; the NaN
            // check reports a normal that could not be normalized.
            if ( double.IsNaN( normal.X ) || double.IsNaN( normal.Y ) || double.IsNaN( normal.Z ) )
            {
                throw new Exception( "all vertices lie on one line." );
            }

            return normal;
        }

        /// It calculates a center point of the face should be used with some caution
        /// as it calculates the center based on the diagonal if the number
        /// of vertecies is more than three
        /// center Point of a instance of Face class
        public Point3D CalculateCenter()
        {
            // Three vertices give the exact triangle centroid. Any other count uses the midpoint
            // of bounding-box corners 0 and 2 and builds the box cache if needed;
            // CalculateCentriod gives the area-weighted centre instead.
            if ( vertecies.Count == 3 )
            {
                center = ( vertecies[ 0 ] + vertecies[ 1 ] + vertecies[ 2 ] ) / 3 ;
            }

            else
            {
                Point3D minPnt = BoundingBox.Corners[ 0 ];
                Point3D maxPnt = BoundingBox.Corners[ 2 ];
                center = ( minPnt + maxPnt ) * 0.5;
            }

            return center;
        }

        /// Calculates the centrid of a given polygon this will correlate
        /// to the center of mass
        public Point3D CalculateCentriod()
        {
            // Area-weighted centroid of a planar polygon. The polygon is fanned into triangles
            // from a start vertex, and the triangle centroids are averaged, each weighted by its
            // signed area.
            int count = vertecies.Count;
            LightVector pntSum = LightVector.Zero;

            if ( count == 3 )
            {
                return ( vertecies[ 0 ] + vertecies[ 1 ] + vertecies[ 2 ] ) / 3;
            }

            // Each fan covers the whole polygon, so extra fans scale the weighted sum and the
            // total area by the same factor and leave their ratio unchanged. Quadrilaterals use
            // fans from vertices 0 and 1; other counts use one fan per vertex.
            int limit = count == 4 ? 2 : count;
            double sum = 0.0;

            LightVector refNormal = LightVector.Zero;
            // refNormal is the sum of v_i × v_(i+1) over the closed outline; its direction gives
            // the outline's winding, against which each triangle's sign is judged.
            for ( int i = 0; i < count; ++i )
            {
                refNormal += vertecies[ i ].ToLightVector().Cross( vertecies[ ( i + 1 ) % count ].ToLightVector() );
            }

            for ( int step = 0; step < limit; ++step )
            {
                int second = step + 1;
                for ( int i = 1; i < count - 1; ++i )
                {
                    var p1 = vertecies[ step ].ToLightVector();
                    var p2 = vertecies[ second >= count ? second % count : second ].ToLightVector();
                    // p3 takes the index after p2, wrapping to 0, and second is advanced to that
                    // index so the next triangle starts from it. For a fan from step 0 on five
                    // vertices, this yields (0,1,2), (0,2,3) and (0,3,4).
                    var p3 = vertecies[ ( second + 1 < count ? ++second : ( second = ( second + 1 ) % count ) ) ].ToLightVector();

                    var cross = ( p2 - p1 ).Cross( p3 - p2 );
                    double subArea = Math.Sqrt( cross.Dot( cross ) ) * 0.5;
                    // Triangles wound against the outline subtract their weight.
                    if ( cross.Dot( refNormal ) < 0 )
                    {
                        subArea = -subArea;
                    }
                    sum += subArea;
                    pntSum += ( p1 + p2 + p3 ) * subArea;
                }
            }

            // Divides by three times the total signed area because each triangle centroid is
            // (p1+p2+p3)/3. Example: the square (0,0),(2,0),(2,2),(0,2) fans into triangles of
            // area 2 with centroids (4/3,2/3) and (2/3,4/3), giving (1,1).
            pntSum /= ( sum * 3 );
            return new Point3D( pntSum.X, pntSum.Y, pntSum.Z );
        }

        /// Calculates the bounding box enclosing a given face
        public void CalculateBoundingBox()
        {
            // Replaces the cached box; methods that change vertecies or curves call this to
            // refresh it.
            bBox = BoundingBox.Create( vertecies, curves );
        }
        

        /// Calculates the area of a given flat planar polygon
        /// the area
        public double CalculateArea2D()
        {


            // Shoelace formula in the XY plane; Z is ignored. At least one vertex is needed,
            // because the closing step indexes vertecies[0].
            double area = 0.0;
            double temp = 0.0;
            Point3D p1 = null;
            Point3D p2 = null;

            int i;
            for ( i = 0; i < vertecies.Count - 1; ++i )
            {
                p1 = vertecies[ i ];
                p2 = vertecies[ i + 1 ];
                area += p1.Y * p2.X;
                temp += p2.Y * p1.X;
            }

            // After the loop, i is the last index, so this pairs the last vertex with the first.
            p1 = vertecies[ i ];
            p2 = vertecies[ 0 ];

            // For polygon to be closed first and last points are the same
            // the closing segment is added only if they differ
            if ( !p1.Equal( p2 ) )
            {
                area += p1.Y * p2.X;
                temp += p2.Y * p1.X;
            }

            // Example: (0,0),(2,0),(2,2),(0,2) gives area = 0 and temp = 8, so the result is |0 −
            // 8| / 2 = 4. The result is unsigned and is not stored in the field.
            return Math.Abs( ( area - temp ) / 2.0 );

        }

        /// <summary>
        /// Vector area: the sum of v_i × v_(i+1) over the closed outline has a length of twice the
        /// polygon area in whatever plane the polygon lies, so sloped faces are measured too. A
        /// repeated closing vertex adds v × v = 0 and leaves the sum unchanged.
        /// </summary>
        public double CalculateArea( bool signedArea = false )
        {
            LightVector vrtxSum = LightVector.Zero;
            LightVector vSum = LightVector.Zero;
            LightVector v1 = LightVector.Zero; 
            LightVector v2 = LightVector.Zero; 
            for ( int i = 0; i < vertecies.Count; ++i )
            {
                v1 = Vertecies[ i ].ToLightVector();

                if ( i == vertecies.Count - 1 )
                {
                    v2 = Vertecies[ 0 ].ToLightVector();
                }
                else
                {
                    v2 = Vertecies[ i + 1 ].ToLightVector();
                }
                var vCross = v1.Cross( v2 );
                vSum += vCross;
            }

            // Example: the square (0,0,0),(2,0,0),(2,2,0),(0,2,0) sums to (0,0,8), so area is 4.
            area = vSum.Length() * .5;
            // The normal is computed only when missing, so a stored one is used as it is;
            // CalcNormal throws for fewer than three vertices.
            if ( normal == null )
            {
                CalcNormal();
            }
            if ( signedArea )
            {
                // The sign compares the winding vector with the stored normal: positive when they
                // point the same way or are perpendicular, negative when they are opposed. For the
                // square above with normal (0,0,1), the result is +4.
                if ( !( normal.ToLightVector().Dot( vSum ) < 0 ) )
                {
                    return area;
                }
                else
                {
                    return -area;
                }
            }

            return area;
        }


        /// <summary>
        /// Offsets the outline in its XY plane through the Clipper library and returns a new face
        /// that holds only vertices, all at the Z of the first original vertex. It returns null
        /// when Clipper yields no polygon or when any step throws.
        /// </summary>
        public Face Offset2D( double offset, double shortCurveTolerance )
        {
            try
            {
                var pts = new List<ClipperLib.IntPoint>();
                var result = new List<List<ClipperLib.IntPoint>>();
                // Points are shifted to the centre of their axis-aligned extent before scaling,
                // which keeps the integer coordinates small.
                var min = new Point3D( double.MaxValue, double.MaxValue, double.MaxValue );
                var max = new Point3D( double.MinValue, double.MinValue, double.MinValue );
                for ( int i = 0; i < vertecies.Count; ++i )
                {
                    min.X = Math.Min( vertecies[ i ].X, min.X );
                    min.Y = Math.Min( vertecies[ i ].Y, min.Y );
                    min.Z = Math.Min( vertecies[ i ].Z, min.Z );

                    max.X = Math.Max( vertecies[ i ].X, max.X );
                    max.Y = Math.Max( vertecies[ i ].Y, max.Y );
                    max.Z = Math.Max( vertecies[ i ].Z, max.Z );
                }

                var center = ( min + max ) / 2.0;
                // Clipper works on integers, so coordinates are scaled by 1024, giving a grid of
                // 1/1024 unit; for example, x = 10.5 with centre x = 5 becomes 5632. The offset
                // distance is scaled by the same factor.
                double factor = 1024.0;
                for ( int i = 0; i < vertecies.Count; ++i )
                {
                    pts.Add( new ClipperLib.IntPoint( ( vertecies[ i ].X - center.X ) * factor, ( vertecies[ i ].Y - center.Y ) * factor ) );
                }

                // Clipper offset settings: a miter limit of 2.0, as a multiple of the offset, and
                // an arc tolerance of 0.25 in scaled units.
                var co = new ClipperLib.ClipperOffset( 2.0, .25 );
                co.AddPath( pts, ClipperLib.JoinType.jtMiter, ClipperLib.EndType.etClosedPolygon );
                co.Execute( ref result, offset * factor );
                
                var res = new List<Face>();
                foreach ( var l2 in result )
                {
                    var ret = new Face();
                    ret.Vertecies = new List<Point3D>();
                    foreach ( var i in l2 )
                    {
                        ret.vertecies.Add( new Point3D( i.X / factor + center.X, i.Y / factor + center.Y, vertecies[ 0 ].Z ) );
                    }
                    res.Add( ret );
                }

                // Only the first resulting polygon is kept, and any further polygons Clipper
                // returns are dropped.
                if ( res.HasElement() )
                {
                    var f = res[ 0 ];
                    f.RemoveRedundantVertices();
                    f.CreateEdges( f.Vertecies );
                    // Merges short edges. When the previous edge is shorter than
                    // shortCurveTolerance, or the final edge is, the pair is replaced by one line
                    // from the first start to the second end. Stepping i back checks the merged
                    // line again against its new neighbour, except near the end of the list.
                    for ( int i = 1; i < f.Edges.Count; ++i )
                    {
                        var l0 = f.Edges[ i - 1 ];
                        var l1 = f.Edges[ i ];
                        var p0 = l0.StartPoint;
                        var p1 = l0.EndPoint;
                        var p2 = l1.StartPoint;
                        var p3 = l1.EndPoint;
                        if ( l0.Length < shortCurveTolerance || ( i == f.Edges.Count - 1 && l1.Length < shortCurveTolerance ) )
                        {
                            var inter = new Line( p0, p3 );
                            f.Edges.RemoveAt( i );
                            f.Edges.RemoveAt( i - 1 );
                            f.Edges.Insert( i - 1, inter );
                            if ( i < f.Edges.Count - 1 )
                            {
                                --i;
                            }
                        }
                    }

                    // The result is rebuilt from the start point of each remaining edge, so merged
                    // corners disappear; its edges, normal and caches are left unset.
                    var ff = new Face();
                    ff.Vertecies = new List<Point3D>();
                    foreach ( var l in f.Edges )
                    {
                        ff.Vertecies.Add( l.StartPoint );
                    }

                    return ff;
                }
            }
            catch
            {
            }

            // Reached when Clipper gave no polygon or an exception was caught.
            return null;
        }

        
        /// <summary>
        /// Reports whether any two non-adjacent edges cross in the XY plane. Removals happen on the
        /// list returned by Helper.CloneObject rather than on edges.
        /// </summary>
        public bool IsSelfIntersect()
        {
            try
            {

                var edgeClone = Helper.CloneObject<List<Line>>( edges );
                // Zero-length edges are dropped first; i is decremented so that the element
                // shifted into slot i is still checked.
                for ( int i = 0; i < edgeClone.Count; ++i )
                {
                    var c = edgeClone[ i ];
                    if ( c.StartPoint.Equal( c.EndPoint ) )
                    {
                        edgeClone.RemoveAt( i );
                        --i;
                        continue;
                    }
                }

                for ( int i = 0; i < edgeClone.Count; ++i )
                {
                    for ( int j = i + 1; j < edgeClone.Count; ++j )
                    {
                        var line1 = edgeClone[ i ];
                        var line2 = edgeClone[ j ];
                        
                        Point3D inter = null;
                        if ( line1.Intersect2D( line2, out inter ) )
                        {
                            // The 2D intersection is given line1's start Z before it is compared
                            // with the edge endpoints.
                            inter.Z = line1.StartPoint.Z;
                            // A crossing is ignored only when it lies on an endpoint of both lines
                            // and the lines are neighbours in the list, including the wrap pair of
                            // the first and last edge, where (j + 1) % Count == i. Any other
                            // contact, such as a vertex touching a non-adjacent edge, counts as
                            // self-intersection.
                            if ( inter.Equal( line1.StartPoint ) || inter.Equal( line1.EndPoint ) )
                            {
                                if ( inter.Equal( line2.StartPoint ) || inter.Equal( line2.EndPoint ) )
                                {
                                    // if intersect at the joint point of tow connected lines

                                    // checking if the two lines are connected lines
                                    if ( j == i + 1 || ( ( j + 1 ) % edgeClone.Count ) == i )
                                    {
                                        continue;
                                    }
                                }
                            }

                            return true;
                        }
                    }
                }

            }
            catch ( Exception ex )
            {
                // Any exception is logged, and the method then answers false.
                Helper.Logger.Log( ex );
            }
            return false;
        }

        public bool HasChanged()
        {
            // Compares the cached area field, not a recomputed area, with AreaAtReg, using
            // Tolerance.
            if ( AreaAtReg != -1 && Math.Abs( Area - AreaAtReg ) >= Tolerance )
            {
                return true;
            }
            // Reading Centre may compute the centre here if none is cached.
            if ( CentreAtReg != null && !Centre.Equal( CentreAtReg ) )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns at the first edge, in list order, that Intersect2D reports as crossing l, with
        /// intersectP taken from that call. edges must be non-null.
        /// </summary>
        public bool IntersectWith( Line l, out Point3D intersectP )
        {
            intersectP = null;

            foreach ( Line edge in edges )
            {
                if ( edge.Intersect2D( l, out intersectP ) )
                {
                    return true;
                }
            }

            return false;
        }

        public void RemoveRedundantVertices()
        {
            // Removes every duplicate vertex as judged by Point3DEqualityComparer, not only
            // consecutive ones, so a closing vertex equal to the first is dropped too. Edges are
            // then rebuilt from the reduced list.
            var set = new HashSet<Point3D>( new Point3DEqualityComparer() );
            foreach ( var p in vertecies )
            {
                set.Add( p );
            }
            vertecies = set.ToList();
            CreateEdges( vertecies );
        }

        private void Reverse()
        {
            // Reverses traversal: the vertex list and the edge list are reversed, and each edge's
            // endpoints are swapped, so the edges stay chained end to start. The normal and the
            // isClockWise cache are left unchanged.
            vertecies.Reverse();
            if ( edges != null )
            {
                edges.Reverse();
                foreach ( Line l in edges )
                {
                    var p = l.StartPoint; ;
                    l.StartPoint = l.EndPoint;
                    l.EndPoint = p;
                }
            }
        }

        /// <summary>
        /// Last computed winding, reused by IsWithin. It is written by IsClockWise, MakeClockWise
        /// and MakeAntiClockWise, and other changes to the geometry do not reset it.
        /// </summary>
        bool? isClockWise = null;
        
        /// 
        /// Return true if the face is clock wise
        /// 
        public bool IsClockWise 
        {
            get
            {
                // Recomputed on every read; as a side effect, CalculateArea stores the area and
                // may compute the normal.
                var a = CalculateArea( true );
                isClockWise = a < 0;
                return isClockWise.Value;
            }
        }

        public void MakeClockWise()
        {
            // Reverse flips both vertices and edges; the flag is then set directly rather than
            // recomputed.
            if ( !IsClockWise )
            {
                Reverse();
                isClockWise = true;
            }
        }

        public void MakeAntiClockWise()
        {
            if ( IsClockWise )
            {
                // Reverses only the vertex list, then moves a clone of its last entry to the
                // front, so the original first vertex stays first: [a,b,c,d] becomes [a,d,c,b].
                // Edges are not touched.
                Vertecies.Reverse();
                int lEnd = Vertecies.Count - 1;
                Point3D pEnd =  ( Point3D ) Vertecies[ lEnd ].Clone();
                Vertecies.RemoveAt( lEnd );
                Vertecies.Insert( 0, pEnd );
                // The normal is set to +Z whatever its previous value.
                Normal = new Vector( 0, 0, 1 );
                isClockWise = false;
            }
        }

        public void JoinEnds()
        {
            if ( vertecies.Count < 2 )
            {
                return;
            }
            // lastPt holds the first vertex and firstPt the last. When they differ, a copy of the
            // first is appended and Closed is set; edges are not rebuilt. With fewer than two
            // vertices the face is unchanged.
            var lastPt = vertecies[ 0 ];
            var firstPt = vertecies[ vertecies.Count - 1 ];
            if ( !lastPt.Equal( firstPt ) )
            {
                vertecies.Add( new Point3D( lastPt.X, lastPt.Y, lastPt.Z ) );
                Closed = true;
            }
        }

        public bool IsFurtherThan( LightVector p, double distanceToEdges )
        {
            // True only when p is at least distanceToEdges from every edge segment in 2D; an empty
            // edge list gives true.
            foreach ( var l in edges )
            {
                if ( p.ShortestDistanceToLine2D( l.StartPoint.ToLightVector(), l.EndPoint.ToLightVector() ) < distanceToEdges )
                {
                    return false;
                }
            }

            return true;
        }

        /// Checks whether a given point is within the region defined by the polygon
        public bool IsWithin( Point3D p ) 
        {
            // Ray-casting containment test in the XY plane. Points on an edge, or within Tolerance
            // of one, count as outside, and any exception also gives false.
            int iCntPnts;
            Point3D v1 = new Point3D(), v2 = new Point3D(), v3 = new Point3D();
            var lstUPntCor = new List<double>();

            try
            {

                // Uses the cached winding when one is present; otherwise it is computed and stored
                // once here.
                if ( !isClockWise.HasValue )
                {
                    isClockWise = IsClockWise;
                }

                if ( isClockWise == false )
                {
                    // An anticlockwise outline is tested through a closed, clockwise copy built on
                    // a new list, so the face's own vertex order is untouched. MakeClockWise sets
                    // the copy's flag to true, so the nested call goes straight to the ray test.
                    var fac = new Face( new List<Point3D>( vertecies ) );
                    fac.JoinEnds();
                    fac.MakeClockWise();
                    return fac.IsWithin( p );
                }

                // A ray is cast in the XY plane. Each vertex is paired with the next, and the last
                // with the first, so an outline that does not repeat its first vertex is closed too.
                for ( int i = 0, j = 1; i < vertecies.Count; ++i, j = ( i + 1 ) % vertecies.Count )
                {
                    // For an edge whose endpoints differ in X, v1 becomes the endpoint with the
                    // smaller X and v2 the other.
                    if ( vertecies[ j ].X - vertecies[ i ].X != 0.0 )
                    {
                        if ( vertecies[ i ].X > vertecies[ j ].X )
                        {
                            v1.X = vertecies[ j ].X;
                            v1.Y = vertecies[ j ].Y;
                            v2.X = vertecies[ i ].X;
                            v2.Y = vertecies[ i ].Y;

                        }
                        else
                        {
                            v1.X = vertecies[ i ].X;
                            v1.Y = vertecies[ i ].Y;
                            v2.X = vertecies[ j ].X;
                            v2.Y = vertecies[ j ].Y;
                        }
                        // The half-open range [v1.X, v2.X) counts a vertex where the outline
                        // passes across the ray only once.
                        if ( p.X >= v1.X && p.X < v2.X )
                        {
                            v3.X = p.X - v1.X;
                            // v3.X is the offset from v1, and v3.Y is the edge's Y at p.X by
                            // linear interpolation. Example: edge (0,0)-(4,2) with p.X = 1 gives
                            // v3.Y = 0.5.
                            v3.Y = ( ( v2.Y - v1.Y ) / ( v2.X - v1.X ) ) * ( v3.X ) + v1.Y;
                            // A point within Tolerance of the edge lies on the boundary and is
                            // reported as outside.
                            if ( p.Y > v3.Y - Tolerance && p.Y < v3.Y + Tolerance )
                            {
                                return false;
                            }
                            lstUPntCor.Add( v3.Y );
                        }

                    }
                    else if ( p.X > vertecies[ i ].X - Tolerance && p.X < vertecies[ i ].X + Tolerance )
                    {
                        // An edge with equal X at both ends, lying within Tolerance of p.X: p is
                        // on it, and reported outside, when its Y falls within the edge's span
                        // widened by Tolerance.
                        if ( vertecies[ i ].Y > vertecies[ j ].Y )
                        {
                            v1.X = vertecies[ j ].X;
                            v1.Y = vertecies[ j ].Y;
                            v2.X = vertecies[ i ].X;
                            v2.Y = vertecies[ i ].Y;
                        }
                        else
                        {
                            v1.X = vertecies[ i ].X;
                            v1.Y = vertecies[ i ].Y;
                            v2.X = vertecies[ j ].X;
                            v2.Y = vertecies[ j ].Y;
                        }
                        if ( p.Y >= v1.Y - Tolerance && p.Y <= v2.Y + Tolerance )
                        {
                            return false;
                        }
                    }
                }

                // Counts crossings at or below p.Y, that is, a ray cast toward -Y; an odd count
                // means inside. Example: the square (0,0),(2,0),(2,2),(0,2) and p = (1,1) record Y
                // values 0 and 2; only 0 is at or below 1, so the result is true.
                iCntPnts = 0;
                for ( int i = 0; i < lstUPntCor.Count; i++ )
                {
                    if ( lstUPntCor[ i ] <= p.Y )
                    {
                        iCntPnts++;
                    }
                }
                if ( iCntPnts % 2 == 0 )
                {
                    return false;
                }
                return true;
            }
            catch ( Exception )
            {
                return false;
            }
        }


        /// Check whether a given Point lies on one of the edges of the face.
        public bool IsOn( Point3D p )
        {
            // Delegates to Line.IsOn for each edge; edges must be non-null.
            foreach ( Line l in edges )
            {
                if ( l.IsOn( p ) )
                {
                    return true;
                }
            }
            return false;
        }

        public void Transform( Matrix mat )
        {
            // Applies the matrix to each vertex object; edges, normal, centre, area and bounding
            // box are not updated here.
            foreach ( Point3D p in Vertecies )
            {
                p.Transform( mat );
            }
        }


        /// Transform the face information to World
        /// The vertecies, AreaGridPoints, PerimeterGridPoints and inner faces are transformed;
        /// Normal, area and bounding box are recalculated
        /// CoordinateSystem cs: at which the geometric information of the is transformed
        public void ToWorld( CoordinateSystem cs )
        {
            for ( int i = 0; i < vertecies.Count; ++i )
            {
                // Vertices, edges, grid points and the centre are mapped; curves keep their old
                // coordinates.
                vertecies[ i ] = vertecies[ i ].ToWorld( cs );
            }

            if ( edges != null )
            {
                foreach ( Line l in edges )
                {
                    l.StartPoint = l.StartPoint.ToWorld( cs );
                    l.EndPoint = l.EndPoint.ToWorld( cs );
                }
            }

            if ( center != null )
            {
                center = center.ToWorld( cs );
            }

            // Grid points are LightVectors and use the axis-and-origin overload, so the frame is
            // unpacked once here.
            var X = cs.XAxis.ToLightVector();
            var Y = cs.YAxis.ToLightVector();
            var Z = cs.ZAxis.ToLightVector();
            var O = cs.Origin.ToLightVector();

            if ( AreaGridPoints.HasElement() )
            {
                foreach ( GridPoint p in AreaGridPoints )
                {
                    p.Point = p.Point.ToWorld( X, Y, Z, O );
                }
            }

            if ( PerimeterGridPoints.HasElement() )
            {
                foreach ( GridPoint p in PerimeterGridPoints )
                {
                    p.Point = p.Point.ToWorld( X, Y, Z, O );
                }
            }

            // Inner faces get only their vertices and perimeter points mapped; their edges, normal
            // and caches are not recalculated.
            if ( InnerFaces.HasElement() )
            {
                foreach ( var f in InnerFaces )
                {
                    for ( int i = 0; i < f.vertecies.Count; ++i )
                    {
                        f.vertecies[ i ] = f.vertecies[ i ].ToWorld( cs );
                    }

                    var gps = f.PerimeterGridPoints;
                    if ( gps.HasElement() )
                    {
                        foreach ( GridPoint p in gps )
                        {
                            p.Point = p.Point.ToWorld( X, Y, Z, O );
                        }
                    }
                }
            }


            // CalcNormal runs before CalculateArea because CalculateArea computes a normal only
            // when none is stored, and the old normal does not match the mapped vertices.
            // CalcNormal throws for fewer than three vertices.
            CalcNormal();
            CalculateArea( false );

            CalculateBoundingBox();
        }


        /// Transform the face information from World
        /// The vertecies, AreaGridPoints, PerimeterGridPoints and inner faces are transformed;
        /// Normal, area and bounding box are recalculated
        /// CoordinateSystem cs: at which the geometric information of the is transformed
        public void ToLocal( CoordinateSystem cs )
        {
            // Inverse of ToWorld, with the same steps and the same scope: curves keep their
            // coordinates, and inner faces get only their vertices and perimeter points mapped.
            for ( int i = 0; i < vertecies.Count; ++i )
            {
                vertecies[ i ] = vertecies[ i ].ToLocal( cs );
            }

            if ( edges != null )
            {
                foreach ( Line l in edges )
                {
                    l.StartPoint = l.StartPoint.ToLocal( cs );
                    l.EndPoint = l.EndPoint.ToLocal( cs );
                }
            }

            if ( center != null )
            {
                center = center.ToLocal( cs );
            }
            var X = cs.XAxis.ToLightVector();
            var Y = cs.YAxis.ToLightVector();
            var Z = cs.ZAxis.ToLightVector();
            var O = cs.Origin.ToLightVector();

            if ( AreaGridPoints.HasElement() )
            {
                foreach ( GridPoint p in AreaGridPoints )
                {
                    p.Point = p.Point.ToLocal( X, Y, Z, O );
                }
            }

            if ( PerimeterGridPoints.HasElement() )
            {
                foreach ( GridPoint p in PerimeterGridPoints )
                {
                    p.Point = p.Point.ToLocal( X, Y, Z, O );
                }
            }

            if ( InnerFaces.HasElement() )
            {
                foreach ( var f in InnerFaces )
                {
                    for ( int i = 0; i < f.vertecies.Count; ++i )
                    {
                        f.vertecies[ i ] = f.vertecies[ i ].ToLocal( cs );
                    }

                    var gps = f.PerimeterGridPoints;
                    if ( gps.HasElement() )
                    {
                        foreach ( GridPoint p in gps )
                        {
                            p.Point = p.Point.ToLocal( X, Y, Z, O );
                        }
                    }
                }
            }


            // Same order as in ToWorld: a fresh normal comes first so that CalculateArea does not
            // reuse the old one.
            CalcNormal();
            CalculateArea( false );

            CalculateBoundingBox();
        }

        public override void Transfer( double x, double y, double z )
        {
            // Grid points are reassigned from the value Transfer returns, while vertices, edges,
            // curves and bBoxmin call Transfer on the objects themselves.
            if ( AreaGridPoints != null )
            {
                foreach ( GridPoint p in AreaGridPoints )
                {
                    p.Point = p.Point.Transfer( x, y, z );
                }
            }
            if ( PerimeterGridPoints != null )
            {
                foreach ( GridPoint p in PerimeterGridPoints )
                {
                    p.Point = p.Point.Transfer( x, y, z );
                }
            }

            if ( edges != null )
            {
                foreach ( Line l in Edges )
                {
                    l.Transfer( x, y, z );
                }
            }

            if ( vertecies != null )
            {
                foreach ( Point3D p in Vertecies )
                {
                    p.Transfer( x, y, z );
                }
            }

            // Elevation follows the Z shift.
            elevation = elevation + z;

            if ( curves != null )
            {
                foreach ( Curve c in curves )
                {
                    c.Transfer( x, y, z );
                }
            }

            if ( bBoxmin != null )
            {
                bBoxmin.Transfer( x, y, z );
            }

            // The box is rebuilt after the vertices and curves have moved, and before the centre
            // step that may read it.
            CalculateBoundingBox();
            
            // A cached centre is shifted by the same amounts; without one, CalculateCenter derives
            // it from the rebuilt geometry.
            if ( center != null )
            {
                center.Transfer( x, y, z );
            }
            else if ( BoundingBox != null )
            {
                CalculateCenter();
            }
        }

        
        public override void rotateZ( double angle )
        {
            // Rotates the normal, edges, vertices, curves and bBoxmin through their own rotateZ;
            // edges must be non-null. The box is rebuilt and the centre recomputed rather than
            // rotated.
            normal.rotateZ( angle );

            foreach ( Line e in Edges )
            {
                e.rotateZ( angle );
            }

            foreach ( Point3D p in Vertecies )
            {
                p.rotateZ( angle );
            }

            if ( curves != null )
            {
                foreach ( Curve c in curves )
                {
                    c.rotateZ( angle );
                }
            }

            if ( bBoxmin != null )
            {
                bBoxmin.rotateZ( angle );
            }

            CalculateBoundingBox();

            CalculateCenter();

        }

        public void CreateEdges( List<Point3D> vrtx )
        {
            // Null or empty input leaves edges as they were.
            if ( vrtx.HasNoElement() )
                return;

            Point3D firstPoint = null;
            Point3D secondPoint = null;
            // Each call replaces edges with a new list. Each line gets fresh Point3D copies, so
            // these edges share no point objects with the vertex list.
            edges = new List<Line>();
            for ( int i = 0; i < vrtx.Count; i++ )
            {
                firstPoint = vrtx[ i ];

                if ( i == vrtx.Count - 1 )
                {
                    secondPoint = vrtx[ 0 ];
                }
                else
                {
                    secondPoint = vrtx[ i + 1 ];
                }
                // The closing edge runs from the last vertex back to the first, so four vertices
                // give four edges. A list that already repeats its first point at the end gets a
                // zero-length last edge.
                edges.Add( new Line( new Point3D( firstPoint.X, firstPoint.Y, firstPoint.Z ),
                    new Point3D( secondPoint.X, secondPoint.Y, secondPoint.Z ) ) );

            }

        }

        public void SetVeticies()
        {
            // Fills vertecies from edge endpoints, start before end, skipping points that are
            // isEqual to one already present. Chained edges a-b, b-c, c-a give a, b, c. It appends
            // to the current list, and each check scans that whole list.
            bool alreadyExisted = false;

            foreach ( Line tmpLine in edges )
            {
                foreach ( Point3D p in vertecies )
                {
                    if ( tmpLine.StartPoint.isEqual( p ) )
                    {
                        alreadyExisted = true;
                        break;
                    }
                }

                if ( !alreadyExisted )
                {
                    Point3D tmpSp = tmpLine.StartPoint;
                    vertecies.Add( new Point3D( tmpSp.X, tmpSp.Y, tmpSp.Z ) );
                }

                alreadyExisted = false;

                foreach ( Point3D p in vertecies )
                {
                    if ( tmpLine.EndPoint.isEqual( p ) )
                    {
                        alreadyExisted = true;
                        break;
                    }
                }
                if ( !alreadyExisted )
                {
                    Point3D tmpEP = tmpLine.EndPoint;
                    vertecies.Add( new Point3D( tmpEP.X, tmpEP.Y, tmpEP.Z ) );
                }

                alreadyExisted = false;

            }
        }

        public int CreatePrimeterValues3D( double spacing )
        {
            // Samples each non-zero-length edge at its start, then at every multiple of spacing
            // along it in 3D until within Tolerance of its end, then at its end. Example: a 1.0
            // edge with spacing 0.3 gives points at 0, 0.3, 0.6, 0.9 and 1.0. spacing must be
            // positive for the walk to reach the end.
            PerimeterGridPoints = new List<GridPoint>();
            try
            {
                for ( int i = 0; i < edges.Count; ++i )
                {
                    var l = edges[ i ];
                    if ( l.Length == 0 )
                    {
                        continue;
                    }

                    var px = new GridPoint();
                    px.Point = l.StartPoint.ToLightVector();
                    // A start point that compares equal, via !=, to the last point added is
                    // skipped, so a shared corner is not stored twice.
                    if ( PerimeterGridPoints.Count == 0 || px.Point != PerimeterGridPoints.Last().Point )
                    {
                        PerimeterGridPoints.Add( px );
                    }

                    double length = l.Length;
                    double counter = spacing;

                    while ( counter < length - Tolerance )
                    {
                        var pnt = new GridPoint();
                        pnt.Point = l.GetPointAlongTheLine3D( counter ).ToLightVector();
                        PerimeterGridPoints.Add( pnt );
                        counter += spacing;
                    }

                    var p = new GridPoint();
                    p.Point = l.EndPoint.ToLightVector();
                    if ( p.Point != PerimeterGridPoints[ PerimeterGridPoints.Count - 1 ].Point )
                    {
                        PerimeterGridPoints.Add( p );
                    }


                }

                if ( InnerFaces.HasElement() )
                {
                    // Inner faces are sampled with the 2D variant.
                    InnerFaces.ForEach( f => f.CreatePrimeterValues( spacing ) );
                }

            }
            catch 
            {
                // Any exception returns 0, and whatever points were already added stay in
                // PerimeterGridPoints.
                return 0;
            }
            return PerimeterGridPoints.Count;
        }

        public int CreatePrimeterValues( double spacing )
        {
            // 2D variant: lengths come from Length2D and points from GetPointAlongTheLine. The end
            // point of an edge is not added, so the next edge's start stands for it; on a closed
            // outline, the last edge ends at the first start.
            PerimeterGridPoints = new List<GridPoint>();
            try
            {
                for ( int i = 0; i < edges.Count; ++i )
                {
                    var l = edges[ i ];
                    double length = l.Length2D;
                    if ( length == 0 )
                    {
                        continue;
                    }

                    var px = new GridPoint();
                    px.Point = l.StartPoint.ToLightVector();
                    if ( PerimeterGridPoints.Count == 0 || px.Point != PerimeterGridPoints.Last().Point )
                    {
                        PerimeterGridPoints.Add( px );
                    }

                    double counter = spacing;

                    while ( counter < length - Tolerance )
                    {
                        var pnt = new GridPoint();
                        pnt.Point = l.GetPointAlongTheLine( counter ).ToLightVector();
                        PerimeterGridPoints.Add( pnt );

                        counter += spacing;
                    }
                }

                if ( InnerFaces.HasElement() )
                {
                    InnerFaces.ForEach( f => f.CreatePrimeterValues( spacing ) );
                }

            }
            catch 
            {
                return 0;
            }
            return PerimeterGridPoints.Count;
        }

        public int CreateGridPoints( double spacing, double startingOffset )
        {
            // Lays a square grid over the bounding box in XY, starting startingOffset in from
            // BottomLeft, and keeps the points IsWithin accepts, all with Z = 0. Example: a box
            // from 0 to 1 on both axes, offset 0.25 and spacing 0.5 give candidates at 0.25 and
            // 0.75 on each axis, four in all. spacing must be positive.
            double xMax = BoundingBox.TopRight.X;
            double yMax = BoundingBox.TopRight.Y;
            double xMin = BoundingBox.BottomLeft.X;
            double yMin = BoundingBox.BottomLeft.Y;
            
            xMin += startingOffset;
            yMin += startingOffset;

            AreaGridPoints = new List<GridPoint>();
                        
            for ( double y = yMin; y < yMax - Tolerance; y += spacing )
            {
                for ( double x = xMin; x < xMax - Tolerance; x += spacing )
                {
                    var p = new Point3D( x, y, 0 );
                    if ( IsWithin( p ) )
                    {
                        var point = new GridPoint();
                        point.Point = p.ToLightVector();
                        AreaGridPoints.Add( point );
                    }
                }
            }

            return AreaGridPoints.Count;
        }

        /// ISerializable Interface
        void ISerializable.GetObjectData( SerializationInfo info, StreamingContext context )
        {
            // Writes the file version first so that the deserializing constructor can decide which
            // keys to read. InnerFaces, GroupName, Bulges and RefinedGridPoints are not among the
            // keys.
            info.AddValue( "FileVer", Helper.GetFileVersion() );
            info.AddValue( "area", area, typeof( double ) );
            info.AddValue( "closed", closed, typeof( bool ) );
            info.AddValue( "color", Color, typeof( Color ) );
            info.AddValue( "elevation", elevation, typeof( double ) );
            info.AddValue( "layerName", layerName, typeof( string ) );
            info.AddValue( "normal", normal, typeof( Vector ) );
            info.AddValue( "center", center, typeof( Point3D ) );
            info.AddValue( "edges", edges, typeof( List<Line> ) );
            info.AddValue( "vertecies", vertecies, typeof( List<Point3D> ) );
            info.AddValue( "bBox", bBox, typeof( BoundingBox ) );
            info.AddValue( "bBoxmin", bBoxmin, typeof( BoundingBox ) );
            info.AddValue( "curves", curves, typeof( List<Curve> ) );
            info.AddValue( "tag", Tag, typeof( object ) );
            info.AddValue( "polyGridValues", AreaGridPoints, typeof( List<GridPoint> ) );
            info.AddValue( "polyValues", PerimeterGridPoints, typeof( List<GridPoint> ) );
        }

        /// Serialization Constructor
        private Face( SerializationInfo info, StreamingContext context )
        {
            // Default version for data without a FileVer key: SerializationInfo.GetValue throws
            // for a missing key, and the empty catch keeps this value.
            string ver = "1.0.7.0";
            try
            {
                ver = (String)info.GetValue( "FileVer", typeof( String ) );
            }
            catch ( Exception )
            {
                ;
            }
            
            area = (Double)info.GetValue( "area", typeof( Double ) );
            closed = (Boolean)info.GetValue( "closed", typeof( Boolean ) );
            Color = (Color)info.GetValue( "color", typeof( Color ) );
            elevation = (Double)info.GetValue( "elevation", typeof( Double ) );
            layerName = (String)info.GetValue( "layerName", typeof( String ) );
            normal = (Vector)info.GetValue( "normal", typeof( Vector ) );
            center = (Point3D)info.GetValue( "center", typeof( Point3D ) );
            edges = (List<Line>)info.GetValue( "edges", typeof( List<Line> ) );
            bBox = (BoundingBox)info.GetValue( "bBox", typeof( BoundingBox ) );
            bBoxmin = (BoundingBox)info.GetValue( "bBoxmin", typeof( BoundingBox ) );
            curves = (List<Curve>)info.GetValue( "curves", typeof( List<Curve> ) );
            // Later keys are read only when the stored version compares at or above each gate,
            // since GetValue throws for keys that the data does not hold.
            if ( Helper.CompareVer( ver, "1.2.5.0" ) >= 0 )
            {
                Tag = info.GetValue( "tag", typeof( object ) );
            }

            if ( Helper.CompareVer( ver, "1.4.0.1" ) >= 0 )
            {
                AreaGridPoints = ( List<GridPoint> )info.GetValue( "polyGridValues", typeof( List<GridPoint> ) );
                PerimeterGridPoints = ( List<GridPoint> )info.GetValue( "polyValues", typeof( List<GridPoint> ) );
            }

            // For data below the gate, vertecies stays an empty list, while edges were restored
            // above.
            vertecies = new List<Point3D>();
            if ( Helper.CompareVer( ver, "1.4.0.1" ) >= 0 )
            {
                vertecies = ( List<Point3D> )info.GetValue( "vertecies", typeof( List<Point3D> ) );
            }
        }
    }
}
