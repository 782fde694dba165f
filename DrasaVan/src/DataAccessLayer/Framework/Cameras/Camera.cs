/*
 * Models cameras that map between world space and pixel coordinates so a renderer can shoot rays
 * and weight samples. Create chooses a perspective, orthographic or fisheye subclass, and can
 * first lift the eye above a bounding box for a straight-down plan view. Each constructor runs
 * CreateWorldToCamera, which stores Position, LookAt, Forward and the view matrices; the subclass
 * then derives its raster matrices or lens mapping from them. The base class builds We, Pdf and
 * per-pixel solid angle on the subclasses' WorldToRaster and RasterToWorld. Rotate, Pan and Zoom
 * move the eye and must rerun CreateWorldToCamera before Initialise so the derived matrices match
 * the new pose. NamedCameras keeps a list of cameras whose names are unique ignoring case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using BridaNex;
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework.Cameras
{
    /// <summary>
    /// Tags 101–103 record the concrete subclass in protobuf data, so they and the member numbers
    /// below must stay stable for stored cameras to load.
    /// </summary>
    [Serializable]
    [ProtoContract]
    [ProtoInclude(101, typeof(Fisheye))]
    [ProtoInclude(102, typeof(OrtographicCamera))]
    [ProtoInclude(103, typeof(PerspectiveCamera))]
    public abstract class Camera
    {
        [ProtoMember(2)]
        public LightVector Position ;
        /// <summary>
        /// Unit view direction from Position toward LookAt, written only by CreateWorldToCamera;
        /// Pdf, We, Pan and Zoom treat it as the camera axis.
        /// </summary>
        [ProtoMember(3)]
        public LightVector Forward ;
        [ProtoMember(4)]
        public LightVector LookAt ;
        [ProtoMember(5)]
        public int Width ;
        [ProtoMember(6)]
        public int Height;
        /// <summary>
        /// Held in degrees; subclasses convert it with Helper.ToRadian or by multiplying by π/360
        /// for the half angle.
        /// </summary>
        [ProtoMember(7)]
        public double HorizontalFoV = 0;
        [ProtoMember(8)]
        public double VerticalFoV;

        /// <summary>
        /// Film area in pixel units, written by PerspectiveCamera.Initialise; Pdf and We divide by
        /// it, so it must be set before they are called.
        /// </summary>
        [ProtoMember(9)]
        public double mFilmArea ;
        
        /// <summary>
        /// Lens radius; a value above zero makes PerspectiveCamera sample a lens disk for depth of
        /// field, and Rotate, Pan and Zoom pass it back into Initialise.
        /// </summary>
        [ProtoMember(10)]
        public double LensRadii;
        [ProtoMember(11)]
        public double FocalLength;

        /// <summary>
        /// These matrices and mFocalDistance are outside the protobuf contract; CreateWorldToCamera
        /// and each subclass's setup fill them.
        /// </summary>
        protected Mat4 mRasterToWorld;
        protected Mat4 mWorldToRaster;
        protected Mat4 mWorldToCamera;
        protected double mFocalDistance;
        protected Mat4 myCameraToWorld;
        protected Mat4 myWorldToCamera;

        protected  double mAspectRatio;
        /// <summary>
        /// Orbit azimuth in radians, kept in [0, 2π) by ChangeHorizontalAngle; together with tetha
        /// (elevation) it gives the view direction that Rotate builds.
        /// </summary>
        [ProtoMember(12)]
        public double phi;
        [ProtoMember(13)]
        public double tetha = 0.3;

        [ProtoMember(1)]
        public string Name { get; set; }

        public bool IsSelected { get; set; }

        /// <summary>
        /// Each subclass returns a fixed value and discards assignments, so setting this property
        /// changes nothing.
        /// </summary>
        [ProtoMember(14, IsRequired = true)]
        abstract public Helper.CameraType CameraType
        {
            get;
            set;
        }

        public Camera()
        {
        }

        /// <summary>
        /// Only builds the view basis; subclasses then set up their own projection.
        /// </summary>
        public Camera(LightVector position , LightVector lookAt, int width, int height)
        {
            this.CreateWorldToCamera(position, lookAt, width, height);
        }

        /// <summary>
        /// A type other than Perspective, Orthogonal, Fisheye or ARBIT reaches the throw at the
        /// end.
        /// </summary>
        public static Camera Create(Helper.CameraType type,LBBox bbox, LightVector position, LightVector lookAt, int width, int height,double fov,double lensAperture,bool isplanview=false)
        {
            // Plan view: the eye is placed above the box centre at a height where a frustum of the
            // given fov just covers half the larger horizontal extent. Example: box
            // (0,0,0)–(10,6,3), fov 90 → centre (5,3,1.5), Z set to 3, length = max(10,6)·0.5 = 5,
            // tan 45° = 1, so the eye ends at (5,3,8).
            if (isplanview && bbox!=null)
            {
                LightVector planumCenter = (bbox.Min() + bbox.Max()) * 0.5;
                position = planumCenter;
                position.Z = bbox.Max().Z; //the high level is the camera position
                LightVector dist = bbox.Min() - bbox.Max();
                double length = Math.Max(Math.Abs(dist.X), Math.Abs(dist.Y)) * 0.5;
                double ang = Math.Tan(Helper.ToRadian(fov / 2));
                position.Z += length / ang; //dist to look at           
                LightVector dir = new LightVector(0, 0, -1); //+z is forward as mWorldToCamera
                lookAt = position.Extent(dir, 10); //10 is dummy dist to look at: any length is ok, as long as we have exactly down pointing view direc.

            }
            // ARBIT builds the same Fisheye class with the equisolid-angle flag set; plain Fisheye
            // uses the linear angle mapping.
            if (type == Helper.CameraType.Perspective)
                return new PerspectiveCamera(position, lookAt, width, height, fov, lensAperture);
            else if (type == Helper.CameraType.Orthogonal)
                return new OrtographicCamera(bbox, position, lookAt, width, height,fov);
            else if (type == Helper.CameraType.Fisheye || type == Helper.CameraType.ARBIT)
                return new Fisheye(position, lookAt, width, height, fov, type == Helper.CameraType.ARBIT);

            throw new NotImplementedException() ;
        }

        abstract public LightRay GenerateRay(double x, double y, double u1, double u2);
        abstract public LightRay GenerateRay(double x, double y, double u1, double u2,bool fullFishEye);
        abstract public LightVector WorldToRaster(LightVector aWorldPos);
        abstract public LightVector RasterToWorld(double pxlX, double pxlY);

        virtual protected void Initialise(double lensAperture, double aHorizontalFOV) { ;}

        /// <summary>
        /// Half-open ranges: X must lie in [0, Width) and Y in [0, Height), so a coordinate equal
        /// to Width or Height counts as outside.
        /// </summary>
        public bool CheckRaster(LightVector aRasterPos)
        {
            return aRasterPos.X >= 0 && aRasterPos.Y >= 0 && aRasterPos.X<Width && aRasterPos.Y<Height;
        }

        /// <summary>
        /// Computes (d/cosθ)² / (A·cosθ) = d²/(A·cos³θ), with d = mFocalDistance and A = mFilmArea;
        /// directionFromCamera is expected to be unit length.
        /// </summary>
        public double Pdf(LightVector directionFromCamera)
        {
            double cosTheta = Forward.Dot(directionFromCamera);
            double focalLengthDivCosTheta = mFocalDistance / cosTheta ;
            return focalLengthDivCosTheta * focalLengthDivCosTheta / (mFilmArea * cosTheta) ;
        }

        /// <summary>
        /// Importance of a world point: zero with pxl set from -1 when the point is behind the
        /// camera or projects off the raster, otherwise d²/(A·cos⁴θ) with pxl set to the raster
        /// position.
        /// </summary>
        public double We(LightVector pWorld,out LightVector pxl)
        {
            LightVector direction = (pWorld - Position);
            direction.Normalize();
            var cosTheta = Forward.Dot(direction);

            if(cosTheta <= 0)
            {
                pxl = new LightVector(-1);
                return 0;
            }
                
            //project to raster
            var rastercoord = WorldToRaster(pWorld);
            if(CheckRaster(rastercoord)==false)
            {
                pxl = new LightVector(-1);
                return 0;
            }

            pxl = rastercoord;
            // Example: a 100×50 perspective camera with fov 90 has d = 50 and A = 5000, so a point
            // on the axis (cosθ = 1) gets 2500/5000 = 0.5.
            var focalLengthDivCosTheta = mFocalDistance / cosTheta;
            return focalLengthDivCosTheta * focalLengthDivCosTheta / (mFilmArea * cosTheta * cosTheta);
        }

        /// <summary>
        /// Overwrites Width, Height, mAspectRatio, Position, LookAt and Forward, so callers that
        /// later read them see the new pose.
        /// </summary>
        protected void CreateWorldToCamera(LightVector position, LightVector lookAt, int width, int height)
        {
            Width = width;
            Height = height;
            mAspectRatio = (double)Width / (double)Height;
            //  To get the needed matrix we have to find the axis of CS. LookAt point will be the Z axis
            LightVector zAxis = lookAt - position;
            zAxis.Normalize();

            // A view straight up or down would be parallel to the temporary up vector below,
            // making the cross product zero and its normalisation undefined; nudging Y avoids
            // that.
            if (Entity.isZero(zAxis.X) && Entity.isZero(zAxis.Y))
            {
                zAxis.Y = 0.00001;
            }

            //Temp up vector
            LightVector up = new LightVector(0, 0, -1) ;

            // The basis comes from repeated cross products: xAxis is perpendicular to the view and
            // temporary up, and realUp and ReXAxis are rebuilt from it so all three axes are
            // mutually perpendicular.
            LightVector xAxis = zAxis.Cross(up);
            xAxis.Normalize();

            LightVector yAxis = zAxis.Cross(xAxis);

            //Now we have to get the real up vector
            LightVector realUp =  yAxis.Cross(-zAxis);
            realUp.Normalize();

            LightVector ReXAxis = -zAxis.Cross(realUp);

            Position = position;
            LookAt = lookAt;
            Forward = zAxis;
            //This matrix transform the point to the new Camera CS
            var translate = new LightVector(realUp.Dot(position), ReXAxis.Dot(position), -zAxis.Dot(position));
            mWorldToCamera = Mat4.Create(-translate, realUp, ReXAxis, -zAxis);

            myCameraToWorld = Mat4.Create(-Position, realUp, ReXAxis, -zAxis);
        }

        /// <summary>
        /// Rebuilds the pose from vp and lookat at a 1×1 raster, which also overwrites Width and
        /// Height, then returns how far pointOnFocalPlane lies along the view axis as |Z| after the
        /// transform.
        /// </summary>
        public double CalcFocalLength(LightVector pointOnFocalPlane, LightVector vp, LightVector lookat)
        {
            CreateWorldToCamera(vp, lookat,1,1);
            myWorldToCamera = (Mat4.Invert(myCameraToWorld));
            LightVector tranFocalPoint = myWorldToCamera.TransformPoint(pointOnFocalPlane);
            double focal_length = Math.Abs(tranFocalPoint.Z);
            return focal_length;
        }
        /// <summary>
        /// Solid angle seen through pixel (i, j): the four corner rays are projected onto the unit
        /// sphere and the quad is split into two spherical triangles whose areas are summed.
        /// </summary>
        public  double  PixelSolidangle(int i,int j)
        {
            
            // Fisheye.RasterToWorld returns NaN outside its image circle, so any corner outside
            // gives a solid angle of 0.
            LightVector imgpos=RasterToWorld(i,j);
            if(double.IsNaN(imgpos.X))
                return 0;
            LightVector imgposx=RasterToWorld(i+1,j);
            if(double.IsNaN(imgposx.X))
                return 0;
            LightVector imgposy=RasterToWorld(i,j+1);
            if(double.IsNaN(imgposy.X))
                return 0;
            LightVector imgposxy=RasterToWorld(i+1,j+1);
            if(double.IsNaN(imgposxy.X))
                return 0;
            // Corner directions are normalised so they lie on the unit sphere around the eye, as
            // the triangle-area formula below requires.
            LightVector imgposyn = imgposy - this.Position;
            imgposyn.Normalize();
            LightVector imgposxyn = imgposxy - this.Position;
                imgposxyn.Normalize();
            LightVector imgposxn = imgposx - this.Position;
                imgposxn.Normalize();
            LightVector imgposn = imgpos - this.Position;
                imgposn.Normalize();

            // Triangle (y, xy, x): each interior angle is the angle between the two tangent
            // directions at a vertex, and the area is the angle sum minus π. A tiny triangle has
            // angles summing to almost π, giving an area near 0.
            double dAngle1=Math.Acos(tanvec(imgposyn, imgposxyn).Dot(tanvec(imgposyn, imgposxn)));
            double dAngle2=Math.Acos(tanvec(imgposxyn, imgposyn).Dot( tanvec(imgposxyn, imgposxn)));
            double dAngle3=Math.Acos( tanvec(imgposxn, imgposyn).Dot( tanvec(imgposxn, imgposxyn)));
            double dAngleTotal=dAngle1+dAngle2+dAngle3-Math.PI;

            // Second triangle (y, x, origin corner) covers the other half of the quad.
            dAngle1=Math.Acos( tanvec(imgposyn, imgposxn).Dot( tanvec(imgposyn, imgposn)));
            dAngle2=Math.Acos( tanvec(imgposn, imgposyn).Dot( tanvec(imgposn, imgposxn)));
            dAngle3=Math.Acos( tanvec(imgposxn, imgposn).Dot( tanvec(imgposxn, imgposyn)));
            double dAngleTotal2=dAngle1+dAngle2+dAngle3-Math.PI;

            return dAngleTotal+dAngleTotal2;
        }

        /// <summary>
        /// Returns the unit direction, tangent to the sphere at p0, pointing along the great circle
        /// toward p1: (p0 × v) × p0 keeps the part of v perpendicular to p0.
        /// </summary>
        private LightVector tanvec(LightVector p0,LightVector p1)
        {
	        LightVector v = p1-p0;
	        LightVector _tan=p0.Cross(v);
            _tan=_tan.Cross(p0);
	        _tan.Normalize();

	        return _tan;
        }

        /// <summary>
        /// Wraps phi into [0, 2π). Example: phi = 6.0, m = 0.5 → 6.5 − 2π ≈ 0.217.
        /// </summary>
        public void ChangeHorizontalAngle(double m)
        {
            phi += m;
            phi -= 2.0*Math.PI*Math.Floor(phi/(2.0*Math.PI));
        }

        /// <summary>
        /// The 0.05 rad margin keeps the elevation from reaching ±π/2, so Rotate never produces a
        /// vertical view direction.
        /// </summary>
        public void ChangeVerticalAngle(double m)
        {
            tetha += m;
            double margin = 0.05;
            tetha = Helper.Clamp(tetha, -Math.PI / 2.0 + margin, Math.PI / 2.0 - margin);
        }
        /// <summary>
        /// Orbits the eye around target at its current distance, using phi and tetha for the
        /// direction.
        /// </summary>
        public void Rotate(LightVector target)
        {
            // Spherical-to-Cartesian direction: phi is measured in the XY plane from +X, tetha is
            // the elevation above that plane.
            LightVector newdir = new LightVector(Math.Cos(phi)*Math.Cos(tetha), Math.Sin(phi)*Math.Cos(tetha), Math.Sin(tetha));
            double dist = target.DistanceTo(Position);
            Position = target+(newdir*-dist);
            // The view basis must be rebuilt before Initialise, since Initialise derives its
            // raster matrices from the new mWorldToCamera; OrtographicCamera does not override
            // Initialise, so its raster matrices stay as its constructor built them.
            CreateWorldToCamera(Position, target,Width,Height);
            Initialise(LensRadii, HorizontalFoV);
        }

        /// <summary>
        /// Moves the eye by v and returns the new target, which the caller needs for later Rotate
        /// or Zoom calls.
        /// </summary>
        public LightVector Pan(LightVector v,LightVector target)
        {
            double dist_center = (RasterToWorld(Width / 2.0, Height / 2.0) - Position).Length(); //dist to imager center, in orth. this will be huge (10^10m)
            double dist_target = target.DistanceTo(Position);


            // The move length is scaled by target distance over the distance to the image centre,
            // so the scene near the target shifts by roughly the screen distance given.
            double multiply = v.Length() * dist_target / dist_center; //normalized for ortprojection

            v.Normalize();
            Position += (v * multiply);

            Plane xy_plane = new Plane(LightVector.Zero, new LightVector(0, 0, 1)) ;
            LightVector intersection_pnt = LightVector.Zero;
            // When the forward ray reaches the z = 0 plane within 1e10, the new target lies along
            // Forward at the distance to that hit, raised by one unit; otherwise the former target
            // distance is kept.
            if (xy_plane.Intersect(new LightRay(Position, Position + Forward * 1e10), ref intersection_pnt) == 1)
            //if we are on the top of xy plane
            {
                intersection_pnt.Z += 1; //in case of straight down looking at, don't raise an error
                target = Position + Forward * Position.DistanceTo(intersection_pnt); //towards xy plane center
            }
            else
            {
                target = Position + Forward * dist_target ; //keep the former target distance, has to be done after changing position
            }



            CreateWorldToCamera(Position, target, Width, Height);
            Initialise(LensRadii, HorizontalFoV);
            return target;
        }

        /// <summary>
        /// A positive step moves the eye toward where it looks and a negative one moves it back;
        /// the view is then re-aimed at target.
        /// </summary>
        public void Zoom(LightVector target, double step)
        {
           
            Position +=(Forward*step);
            CreateWorldToCamera(Position, target, Width, Height);
            Initialise(LensRadii, HorizontalFoV);
        }

    }

    /// <summary>
    /// Keeps at most one camera per name when names are compared ignoring case; the list is created
    /// on first add.
    /// </summary>
    [Serializable()]
    [ProtoContract]
    public class NamedCameras
    {
        [ProtoMember(1)]
        public List<Camera> Cameras { get;set;}

        public void AddCamera(Camera camera)
        {
            if (Cameras == null)
                Cameras = new List<Camera>();

            // A camera whose name already exists replaces every entry with that name, ignoring
            // case, and goes to the end of the list. Null or empty names are never reported as
            // existing, so such cameras are simply appended.
            if (CameraExists(camera.Name))
            {
                Cameras.RemoveAll(c =>c.Name.ToLower() == camera.Name.ToLower());
                Cameras.Add(camera);
            }
            else
            {
                Cameras.Add(camera);
            }

        }

        public bool CameraExists(string name)
        {
            if (Cameras == null || string.IsNullOrEmpty(name))
                return false;

            return this.Cameras.Exists(c => c.Name.ToLower() == name.ToLower());
        }

    }

    /// <summary>
    /// Fisheye camera: pixels inside a circle of radius scale are mapped to directions whose angle
    /// from the axis grows with the distance from the image centre.
    /// </summary>
    [ProtoBuf.ProtoContract]
    [Serializable()]
    class Fisheye: Camera
    {
        /// <summary>
        /// Not part of the protobuf contract; the constructor and Initialise set them.
        /// </summary>
        double scale;
        bool equiSolidangle;

        public Fisheye() { }

        public override Helper.CameraType CameraType
        {
            get
            {
                return Helper.CameraType.Fisheye; 
            }set
            { }
        }

        /// <summary>
        /// The lens aperture is not used; Initialise receives 0.
        /// </summary>
        public Fisheye(LightVector position , LightVector lookAt, int width, int height, double fov,bool isEquiSolidangle): base(position, lookAt, width, height)
        {
            equiSolidangle = isEquiSolidangle;
            this.Initialise(0, fov);
        }
        protected override void Initialise(double lensAperture, double aHorizontalFOV)
        {
            HorizontalFoV = aHorizontalFOV;
            var fovinRadian = Helper.ToRadian(aHorizontalFOV);

            // scale² = 1 − cos(fov), so at the rim of the image circle both angle mappings give
            // exactly fov. Example: fov 90° → scale = 1 and the rim reaches 90° off axis, a full
            // hemisphere.
            var cosofHalf = 1 - Math.Cos(fovinRadian);
            //all pixel shold be on the half sphere of this scale!! (fov0 use-full part)
            scale = Math.Sqrt(cosofHalf);

            LightVector up = new LightVector(0, 0, 1);
            var zAxis = Forward;
            var xAxis = (zAxis.Cross(up));
            xAxis.Normalize();
            var yAxis = (zAxis.Cross(xAxis)); 
            yAxis.Normalize();

            // Builds a frame with Forward as its Z axis and world +Z as the reference up; the
            // inverse is the matrix the ray code applies to camera-space directions.
            myCameraToWorld = Mat4.Create(Position, xAxis, yAxis, zAxis);
            myWorldToCamera = Mat4.Invert(myCameraToWorld);
        }
        public override LightRay GenerateRay(double i, double j, double u1, double u2)
        {
            //Normalize the image pixels from -1 to 1
            var lvCS = LightVector.Zero;
            // Raster X (i) becomes y and raster Y (j) becomes x, each mapped linearly to [−scale,
            // scale]. Example: Width 101, i = 50 → y = 0; when x is also 0 the angle is 0 and the
            // ray runs along the axis.
            double x = (2.0 * j / (this.Height - 1) - 1.0) * scale;
            double y = (2.0 * i / (this.Width - 1) - 1.0) * scale;
            double xS = x * x + y * y;
            // The off-axis angle is acos(1 − r²) in equisolid mode, otherwise fov·r/scale;
            // iAzimuth places the direction around the axis.
            double sin_px =equiSolidangle ?   Math.Acos(1.0 - xS) : (Helper.ToRadian(this.HorizontalFoV) * (Math.Sqrt(xS) / scale));
            double iAzimuth = Math.Atan2(x, y);
            lvCS.X = Math.Sin(sin_px) * Math.Cos(iAzimuth);
            lvCS.Y = Math.Sin(sin_px) * Math.Sin(iAzimuth);
            lvCS.Z = Math.Cos(sin_px);
            lvCS = this.myWorldToCamera.TransformVec3(lvCS);

            return new  LightRay(this.Position, lvCS);
        }

        public override LightRay GenerateRay(double i, double j, double u1, double u2,bool fullFishEye)
        {
            //Normalize the image pixels from -1 to 1
            var lvCS = LightVector.Zero;
            double x = (2.0 * j / (this.Height - 1) - 1.0) * scale;
            double y = (2.0 * i / (this.Width - 1) - 1.0) * scale;
            double xS = x * x + y * y;
            double fov2x2 = scale * scale;
            // With fullFishEye set, pixels outside the image circle plus Entity.Tolerance keep a
            // zero direction vector.
            if(!fullFishEye || xS <= fov2x2+Entity.Tolerance)
            {
                double sin_px =equiSolidangle ?   Math.Acos(1.0 - xS) : (Helper.ToRadian(this.HorizontalFoV) * (Math.Sqrt(xS) / scale));
                double iAzimuth = Math.Atan2(x, y);
                lvCS.X = Math.Sin(sin_px) * Math.Cos(iAzimuth);
                lvCS.Y = Math.Sin(sin_px) * Math.Sin(iAzimuth);
                lvCS.Z = Math.Cos(sin_px);
                lvCS = this.myWorldToCamera.TransformVec3(lvCS);
            }
            return new LightRay(this.Position, lvCS);
        }

        /// <summary>
        /// Inverts the linear angle-to-radius mapping, whatever the equiSolidangle flag.
        /// </summary>
        public override LightVector WorldToRaster(LightVector aWorldPos)
        {
            LightVector vecViewDir = (aWorldPos - this.Position);
            vecViewDir.Normalize();
            vecViewDir = myCameraToWorld.TransformVec3(vecViewDir);

            //calculate X and Y

            double angleFromViewAxis = Math.Acos(Helper.Clamp(vecViewDir.Z, -1, 1)); //z component of normalized vec3 is the cos of the angle between

            double sinOfAngle = Math.Sin(angleFromViewAxis);

            double cosOfPhi = vecViewDir.X / sinOfAngle;
            double sinOfPhi = vecViewDir.Y / sinOfAngle;
            double tanOfPhi = Math.Tan(Math.Acos(Helper.Clamp(cosOfPhi, -1, 1)));
            // √(1 + tan²φ) equals 1/|cosφ|, so this is angle·scale·|cosφ|/fov, and y below becomes
            // angle·scale·|sinφ|/fov.
            double imgplanedistFromCenter = Math.Abs(angleFromViewAxis * scale / ((Math.Sqrt(1.0 + tanOfPhi * tanOfPhi) * Helper.ToRadian(this.HorizontalFoV))));

            double x = Math.Abs(imgplanedistFromCenter);
            double y = Math.Abs(x * tanOfPhi);



            // Both magnitudes are taken as absolute values above, so the quadrant is restored here
            // from the signs of cosφ and sinφ.
            if (cosOfPhi < 0.0)
                x = -Math.Abs(x);
            if (sinOfPhi < 0.0)
                y = -Math.Abs(y);


            // Maps [−scale, scale] back to [0, Width−1] and [0, Height−1] pixel positions.
            LightVector loc = new LightVector((x / scale + 1.0) * (this.Width - 1) / 2.0, (y / scale + 1.0) * (this.Height - 1) / 2.0,0);
            // Rounded to 2 decimals and clamped to [0, Width]; a value equal to Width still fails
            // CheckRaster.
            loc.X = Helper.Clamp(Math.Round(loc.X,2), 0, this.Width);
            loc.Y = Helper.Clamp(Math.Round(loc.Y,2), 0, this.Height);

            return loc;
        }

        public override LightVector RasterToWorld(double i, double j)
        {
            var vecCS = LightVector.Zero;
            double x = (2.0 * j / (Height - 1) - 1.0) * scale;
            double y = (2.0 * i / (Width - 1) - 1.0) * scale;
            double xS = x * x + y * y;
            double fov2x2 = scale * scale;
            if (xS <= fov2x2+ Entity.Tolerance)
            {
                double sin_px =equiSolidangle ?  Math.Acos(1.0 - xS) : (Helper.ToRadian(HorizontalFoV) * (Math.Sqrt(xS) / scale));
                double iAzimuth = Math.Atan2(x, y);
                vecCS.X = Math.Sin(sin_px) * Math.Cos(iAzimuth);
                vecCS.Y = Math.Sin(sin_px) * Math.Sin(iAzimuth);
                vecCS.Z = Math.Cos(sin_px);

                vecCS = myWorldToCamera.TransformVec3(vecCS);
                // Returns a point one unit from the eye along the pixel's direction, not a scene
                // hit; callers subtract Position to recover the direction.
                return Position + vecCS;
            }
            return new LightVector(double.NaN, double.NaN, double.NaN);
        }
    }

    [ProtoBuf.ProtoContract]
    [Serializable()]
    class OrtographicCamera : Camera
    {
        public OrtographicCamera() { }

        public override Helper.CameraType CameraType
        {
            get
            {
                return Helper.CameraType.Orthogonal; 
            }
            set
            {
            }
        }

        /// <summary>
        /// The fov parameter is not used; the projection comes from the bounding box.
        /// </summary>
        public OrtographicCamera(LBBox bbox, LightVector position, LightVector lookAt, int width, int height,double aHorizontalFOV): base(position, lookAt, width, height)
        {          
            LightVector pMin = bbox.Min();
            LightVector pMax = bbox.Max();

            //Trasform everything to uv space
            Mat4 cameraToBBox = Mat4.Scale(new LightVector(1, 1, 1 / (pMax.Y - pMin.Y))) *
            Mat4.Translate(new LightVector(-pMin.X, -pMin.Y, -pMin.Z))*
            mWorldToCamera;
            // The world-to-box chain is: world to camera, shift by −pMin, then scale depth by 1
            // over the box's Y span; its inverse is needed for raster-to-world.
            Mat4 BBoxToCamera = Mat4.Invert(cameraToBBox );
            //Back to camera space
            mWorldToRaster = Mat4.Scale(new LightVector(width * 0.5, height * 0.5, 0))*
                Mat4.Translate(new LightVector(1, 1, 0))*
                cameraToBBox;

            // Exact reverse of mWorldToRaster: pixel to [0,2] range, shift to [−1,1], then back
            // through the inverted box transform. Depth is scaled to zero both ways.
            mRasterToWorld = BBoxToCamera*
                Mat4.Translate(new LightVector(-1, -1, 0))*
                Mat4.Scale(new LightVector(2.0/width, 2.0/height, 0));
        }
        public override LightVector WorldToRaster(LightVector aWorldPos)
        {
            LightVector rasterCoord= mWorldToRaster.TransformVec3(aWorldPos);
            return new LightVector(rasterCoord[0], rasterCoord[1], 0) ;
        }

        public override LightVector RasterToWorld(double pxlX, double pxlY)
        {
            return mRasterToWorld.TransformVec3(new LightVector(pxlX, pxlY, 0));
        }

        /// <summary>
        /// Each pixel starts its ray at its own world point, and every ray points along world +Z
        /// whatever Forward is.
        /// </summary>
        public override LightRay GenerateRay(double x, double y, double u1, double u2)
        {
            LightVector origin = RasterToWorld(x, y);
            LightVector dir = new LightVector (0, 0, 1); //constant for orth. camera

            LightRay ray = new LightRay(origin, dir);

            return ray;
        }

        public override LightRay GenerateRay(double x, double y, double u1, double u2,bool fullFishEye)
        {
            return GenerateRay(x, y, u1, u2);
        }
    }

    [ProtoBuf.ProtoContract]
    [Serializable()]
    class PerspectiveCamera : Camera
    {
        public PerspectiveCamera() { }

        public override Helper.CameraType CameraType
        {
            get
            {
                return Helper.CameraType.Perspective;
            }
            set
            {
            }
        }

        public PerspectiveCamera(LightVector position, LightVector lookAt, int width, int height, double aHorizontalFOV,double lensAperture) : base(position, lookAt, width, height)
        {
            // Seeds the orbit angles from the current view so the first Rotate continues from this
            // direction; this is the inverse of the direction formula in Rotate.
            tetha = Math.Asin(this.Forward.Z);
            phi = Math.Atan2(this.Forward.Y, this.Forward.X);

            this.Initialise(lensAperture, aHorizontalFOV);
        }

        protected override void Initialise(double lensAperture, double aHorizontalFOV)
        {
            mAspectRatio = (double)Width / (double)Height;
            
            LensRadii = lensAperture;
            //For DOF
            if (LensRadii > 0)
            {
                // Only the thin-lens path in GenerateRay uses myWorldToCamera.
                myWorldToCamera = Mat4.Invert(myCameraToWorld);
            }

            // The raster matrices below map screen x in [−aspect, aspect] and y in [−1, 1] to
            // pixels, with depth scaled to zero. Example: 200×100, aspect 2 → x = −2 gives 0 and x
            // = 2 gives 4·50 = 200; y = 1 gives 2·50 = 100.
            HorizontalFoV = aHorizontalFOV;

            //This matrix transforms the points from Viewport CS to Prespective Projection
            Mat4 screenToCamera = Mat4.Perspective(aHorizontalFOV, 0.1, 4000) * mWorldToCamera;

            //Invert to have the opposite!!
            Mat4 cameraToScreen = Mat4.Invert(screenToCamera);

            //Transform from render image CS to View Port CS
            mWorldToRaster = Mat4.Scale(new LightVector(Width * 0.5 / mAspectRatio, Height * 0.5 , 0)) *
                Mat4.Translate(new LightVector(1 * mAspectRatio, 1, 0)) * screenToCamera;

            //imagetoview * view to camera (m_inv_projMatrix) * camera to world
            mRasterToWorld = cameraToScreen * Mat4.Translate(new LightVector(mAspectRatio * (-1.0), -1.0, 0)) *
                                 Mat4.Scale(new LightVector(mAspectRatio * 2 / Width, 2.0 / Height, 0));



            //We need filmArea to calc. PDF (pbr book)
            double tanFovDiv2 = (Math.Tan(aHorizontalFOV * Math.PI / 360.0));

            // Focal distance in pixels for the horizontal fov; with it the film width equals Width
            // and the area equals Width·Height. Example: Width 100, fov 90 → tan 45° = 1, distance
            // 50, area 100·50 = 5000 for a 100×50 raster.
            mFocalDistance = this.Width / (2.0 * tanFovDiv2);
            double filmWidth = 2.0 * mFocalDistance * tanFovDiv2; //the same as Sensor Width
            // Film width equals Width by construction; the height divides by the aspect ratio.
            double filmHeight = filmWidth / mAspectRatio;
            mFilmArea = filmWidth * filmHeight;

           
        }

        public override LightVector WorldToRaster(LightVector aWorldPos)
        {
            var rasterCoord = mWorldToRaster.TransformPoint(aWorldPos);
            return new LightVector(rasterCoord[0], rasterCoord[1], 0);
        }

        public override LightVector RasterToWorld(double pxlX, double pxlY)
        {
            return mRasterToWorld.TransformPoint(new LightVector(pxlX, pxlY, 0));
        }
        public override LightRay GenerateRay(double x, double y, double u1, double u2)
        {
            LightVector worldCoord = RasterToWorld(x, y);
            LightVector dir = worldCoord - Position;
            dir.Normalize();
            LightRay ray = new LightRay(this.Position, dir);

            // Thin-lens path: the ray starts at a sampled lens point and aims through the point
            // where the pinhole direction meets the focal plane, so only geometry at that depth
            // stays sharp.
            if (LensRadii > 0.0)
            {
                var posInCameraSpace = this.myWorldToCamera.TransformPoint(this.Position);

                //Give back a dis from the center with hte concentric mapping
                var tmpPos = this.ConcentricSampleDisk(u1, u2) * LensRadii;

                var direction = this.myWorldToCamera.TransformPoint(worldCoord);
                direction.Normalize();

                //Intersect with the focal plane
                double ratioOfPoints = direction.X * this.FocalLength / direction.Z;
                // ratios reduces to FocalLength/|direction.Z|, so focusPoint lies at depth
                // FocalLength. Example: FocalLength 2, direction.Z = 0.5 → ratio 4.
                double XXX = Math.Sqrt(ratioOfPoints * ratioOfPoints + this.FocalLength * this.FocalLength);
                double YYY = Math.Sqrt(direction.X * direction.X + direction.Z * direction.Z);
                double ratios = XXX / Math.Abs(YYY);

                var focusPoint = direction * ratios;

                // The lens sample and the focus point are both in camera space and must go to
                // world space before building the ray.
                tmpPos = this.myCameraToWorld.TransformPoint(tmpPos);
                focusPoint = this.myCameraToWorld.TransformPoint(focusPoint);

                ray.Start = tmpPos;
                ray.Dir = focusPoint - tmpPos;
                ray.Dir.Normalize();

            }
            return ray;
        }
        public override LightRay GenerateRay(double x, double y, double u1, double u2,bool fullFishEye)
        {
            return GenerateRay(x, y, u1, u2);
        }


        /// <summary>
        /// Given two randam variables uniformly distributed [0; 1),
        /// this function will return a point uniformly distributed
        /// over a 2D disk where "Concentric" means, that the square
        /// is mapped onto the disk by concentric rings, which keeps
        /// the distribution of the samples even.
        /// </summary>
        /// <param name="r1"></param>
        /// <param name="r2"></param>
        /// <returns></returns>
        private LightVector ConcentricSampleDisk(double r1, double r2)
        {
            LightVector a = new LightVector(r1, r2, 0.0) * 2.0 - LightVector.One;
            // The exact centre returns early, which avoids 0/0 in the wedge ratios.
            if (a.X == 0.0 && a.Y == 0.0)
                return LightVector.Zero;

            double azimuth;
            double radius;
            // Picks the wedge by the larger coordinate, so that coordinate is the radius. Example:
            // r1 = 0.75, r2 = 0.5 → a = (0.5, 0), radius 0.5, azimuth 0 → (0.5, 0, 0).
            if (Math.Abs(a.X) > Math.Abs(a.Y))
            {
                radius = a.X;
                azimuth = Math.PI / 4.0 * (a.Y / a.X);
            }
            else
            {
                radius = a.Y;
                azimuth = Math.PI / 2.0 - Math.PI / 4.0 * (a.X / a.Y);
            }

            return new LightVector(Math.Cos(azimuth), Math.Sin(azimuth), 0) * radius;
        }

    }
}
