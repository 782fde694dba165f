/*
 * Holds frustum parameters, a named group of faces, a layered object identity, and an image film.
 * The film accumulates RGB radiance per pixel and, when GetImage runs, turns it into a Bitmap by
 * averaging over iterations, optional global and local tonemapping, exposure, gamma encoding and
 * clamping to bytes. Pixel reads and writes flip y, so y = 0 addresses the bottom row of the
 * stored array.
 */
using BridaNex;
using DrasaVan.BusinessLayer;
using DrasaVan.DataAccessLayer.Framework.Materials;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace DrasaVan.DataAccessLayer.Framework
{
    [Serializable]
    [System.Xml.Serialization.XmlType]
    public class FrustumDetails
    {
        float far_clip, near_clip, lr_size, bt_size;
        float aspectRatio;
        public float Far_clip
        {
            get { return far_clip; }
            set { far_clip = value; }
        }
        public float Near_clip
        {
            get { return near_clip; }
            set { near_clip = value; }
        }
        public float Left_Right_Size
        {
            get { return lr_size; }
            set { lr_size = value; }
        }
        public float Bottom_Top_Size
        {
            get { return bt_size; }
            set { bt_size = value; }
        }
        
        public float AspectRatio
        {
            get { return aspectRatio; }
            set { aspectRatio = value; }
        }
        /// <summary>
        /// AspectRatio is not set here and stays 0 until it is assigned.
        /// </summary>
        public FrustumDetails(float left_right, float bottom_top, float near, float far)
        {
            lr_size = left_right;
            bt_size = bottom_top;
            near_clip = near;
            far_clip = far;
        }
    }
    [Serializable]
    public class Group : DataAccessLayer.Framework.Entity
    {
        double percentage;
        string name;
        /// <summary>
        /// Percentage, Name and Faces are plain pass-through properties with no validation.
        /// </summary>
        List<Face> faces;

        public double Percentage
        {
            set { percentage = value; }
            get { return percentage; }
        }
        public string Name
        {
            set { name = value; }
            get { return name; }
        }
        public List<Face> Faces
        {
            set { faces = value; }
            get { return faces; }
        }
   }

    [Serializable]
    [ProtoContract]
    public class ID
    {
        /// <summary>
        /// Hex formatting of the Int32 -2 in two's complement, giving "FFFFFFFE"; IsDummyId
        /// compares HandleId to it.
        /// </summary>
        public static readonly string DummyId = (-2).ToString("X");

        /// <summary>
        /// Neither NativeObject nor SessionId is a ProtoMember, so only SerializableId and HandleId
        /// survive protobuf serialization.
        /// </summary>
        public object NativeObject;
        public object SessionId { get; set; }
        [ProtoMember(1)]
        public long SerializableId { get; set; }
        [ProtoMember(2)]
        public string HandleId { get; set; }

        public ID(object sessionId)
        {
            this.SessionId = sessionId;
        }
        public ID(string hndlId)
        {
            HandleId = hndlId;
        }
        public ID() { }

        public ID Clone()
        {
            // NativeObject is not carried over to the copy.
            return new ID() { HandleId = this.HandleId, SerializableId = SerializableId, SessionId = SessionId };
        }

        public static bool IsNull(ID id)
        {
            if (id == null)
                return true;

            // An ID counts as null only when all three identity parts are empty, so a new ID() is
            // null. Setting any one part, for example SerializableId = 5, makes it non-null.
            return id.SessionId == null && string.IsNullOrWhiteSpace(id.HandleId) && id.SerializableId <= 0;
        }
        public static bool IsDummyId(ID id)
        {
            return id != null && id.HandleId == DummyId;
        }
    }

    [ProtoContract]
    [ProtoInclude(150, typeof(ImageFilmSplat))]
    public class ImageFilm : ImageFilmBase<LightVector>
    {
        //======================================================================
        //Constants
        //======================================================================
        //Source: http://en.wikipedia.org/wiki/Gamma_correction
        public static readonly double GAMMA_ENCODE = 0.45;
        /// <summary>
        /// Evaluates to roughly 2.222, the inverse of the 0.45 encode exponent.
        /// </summary>
        public static readonly double GAMMA_DECODE = 1d / ImageFilm.GAMMA_ENCODE;
        private const string PPM_ID = "P6";
        private const string MINILIGHT_URI = "http://www.renderer.example/minilight/";
        private const string LOMONT_URI = "http://www.numerics.example";

        /// <summary>
        /// Not serialized. The sized constructor sets it to a TonemapWard instance.
        /// </summary>
        public TonemapOperators TonemapOperator;



        [ProtoMember(4)]
        public int Iterations { get; set; }

        [ProtoMember(5)]
        public Helper.ImageMode ImageMode { get; set; }

        [ProtoMember(6)]
        public double MaxLux { get; set; }
        #region Constructors

        public ImageFilm() { }

        public ImageFilm(int width, int height, double initializeValue = 0.0)
        {
            this.Width = width;
            this.Height = height;
            // Each pixel starts with all three channels at initializeValue and a second field of
            // 0.
            this.pixels = new Pixel<LightVector>[Width, Height];
            for (int x = 0; x < Width; x++)
                for (int y = 0; y < height; y++)
                    pixels[x, y] = new Pixel<LightVector>(new LightVector(initializeValue), 0);

            helper = new BusinessLayer.ImageHelper(Width, Height);
            this.TonemapOperator = new TonemapWard();
        }

        #endregion
        #region methods

       

        //*************************************************************
        public override void AddToPixel(int x, int y, LightVector sampleCoord, LightVector radiance)
        {
            // Accumulates rather than replaces. Example: with Height 480, y = 0 writes stored row
            // 479. sampleCoord plays no part in the result.
            pixels[x, (Height-1) -y].radiance += radiance;
        }
        public override void SetPixel(int x, int y, Pixel<LightVector> pixel)
        {
            pixels[x, (Height - 1) - y] = pixel;
        }

        /// <summary>
        /// Applies the same flip as AddToPixel and SetPixel, so writing and then reading with the
        /// same (x, y) returns the same pixel.
        /// </summary>
        public override Pixel<LightVector> GetPixel(int x, int y)
        {
            return pixels[x, (Height - 1) - y];
        }

        //*************************************************************

        protected int[] GetImageInt(int iteration, bool applyTonemapping, double exposure)
        {
            int[] colorArray = new int[Width * Height];
            // Accumulated radiance is averaged by multiplying by 1/iteration. Example: iteration 4
            // scales every sum by 0.25.
            double colorScale = 1.0 / iteration;
            exposure = Math.Abs(exposure);

            if (applyTonemapping)
                TonemapOperator.GlobalToneMapping(pixels, colorScale);

            // Reads the stored array without flipping, so stored row 0, which AddToPixel's y =
            // Height-1 writes to, becomes the first row of the row-major output at index x +
            // y*Width.
            for (int y = 0; y < Height; y++)
            {
                int tmp = y * Width;
                for (int x = 0; x < Width; x++)
                {
                    byte[] bytes = new byte[3];
                    var vec = pixels[x, y].radiance * colorScale;
                    if (applyTonemapping)
                        vec = TonemapOperator.LocalToneMapping(vec);
               
                    for (int i = 0; i < 3; i++)
                    {
                        // Example: a channel of 0.5 with exposure 1 becomes 0.5^0.45 ≈ 0.732, then
                        // floor(0.732*255 + 0.5) = 187. Negative values clamp to 0 before the
                        // power, and anything above 255 is capped.
                        double value = vec[i] * exposure;
                        value = Math.Pow(value > 0.0 ? value : 0.0, GAMMA_ENCODE);
                        value = Math.Floor((value * 255.0) + 0.5);        // to byte
                        bytes[i] = (byte)(value <= 255 ? value : 255);  // clamp
                    }
                    // Color.FromArgb with three arguments is fully opaque, so each int carries
                    // alpha 255.
                    var value1 = Color.FromArgb(bytes[0], bytes[1], bytes[2]); // 24bit rgb
                    colorArray[x + tmp] = value1.ToArgb();
                }
            }
           
            return colorArray;
        }

       public override Bitmap GetImage(int iteration, bool tonemapping, double exposure)
       {
           // The override below is empty, so the accumulated radiance reaches GetImageInt
           // unchanged.
           NormalizeFilterWeights();
           int[] colorarray = GetImageInt(iteration, tonemapping, exposure);
           return this.helper.CreateImage(colorarray, true,PixelFormat.Undefined);
       }

       #region filters

       public override void NormalizeFilterWeights()
       {
        }

        #endregion

        #region Conversions

        protected override double GetPixelScalar(Pixel<LightVector> pxl, double divider)
       {
           var red = pxl.radiance.X * divider;
           var green = pxl.radiance.Y * divider;
           var blue = pxl.radiance.Z * divider;

           // The channels are scaled by divider before conversion, so passing 1/iterations gives
           // the scalar of the averaged radiance.
           return Helper.ToScalarRadiation(red, green, blue);
       }
       public ImageFilm ToGrayScale()
       {
           // The new film gets the constructor's default tonemapper, not this film's
           // TonemapOperator.
           ImageFilm img = new ImageFilm(this.Width, this.Height);
           for (int x = 0; x < this.Width; x++)
               for (int y = 0; y < this.Height; y++)
               {
                   var p = GetPixel(x, y);
                   // GetPixel and SetPixel flip y the same way, so orientation is kept. The
                   // luminance dot product is copied into all three channels.
                   img.SetPixel(x, y, new Pixel<LightVector>(new LightVector(TonemapOperators.RGB_LUMINANCE.Dot(p.radiance)),0 ));
               }
           return img;
       }
       protected override Color PixelToRGB(Pixel<LightVector> pxl)
       {
           var pix = pxl.radiance ;
           byte[] bytes = new byte[3];
           for (int i = 0; i < 3; i++)
           {
               // No exposure or gamma is applied here. Example: a channel of 1.0 maps to 255, and
               // larger values clamp to 255.
               double value = Math.Floor((pix[i] * 255.0) + 0.5);        // to byte
               bytes[i] = (byte)(value <= 255 ? value : 255);  // clamp
           }
           return Color.FromArgb(bytes[0], bytes[1], bytes[2]);
       }

       protected override void Clone1(ImageFilmBase<LightVector> img)
       {
           (img as ImageFilm).TonemapOperator = this.TonemapOperator;
       }
       #endregion
       #endregion
   }
}
