/*
 * Accumulates rendered samples into a pixel grid and turns the grid into bitmaps. Pixel<T> pairs
 * summed radiance with its summed filter weight. ImageFilmBase<T> keeps an [x, y] grid, flattens
 * it into SerializablePixels for protobuf-net, rebuilds it after loading, and builds greyscale or
 * colour-banded images through ImageHelper. Subclasses spread each sample over a filter footprint
 * in AddToPixel and divide by the weight sum in NormalizeFilterWeights: ImageFilmDouble for
 * scalars, ImageFilmSplat for ImageFilm's LightVector radiance with a lock around each update.
 * GetPixel and SetPixel count rows from the bottom, while the image builders read storage top row
 * first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BridaNex;
using DrasaVan.BusinessLayer;
using ProtoBuf;

namespace DrasaVan.DataAccessLayer.Framework
{
    [ProtoContract]
    public struct Pixel<T>
    {
        [ProtoMember(1)] public T radiance;
        [ProtoMember(2)] public double filterWeightSum;

        public Pixel(T value, double filterweight = 0d)
        {
            radiance = value;
            filterWeightSum = filterweight;
        }
    }

    [ProtoContract]
    [ProtoInclude(151, typeof(ImageFilmDouble))]
    [ProtoInclude(152, typeof(ImageFilm))]
    public abstract class ImageFilmBase<T>
    {
        /// <summary>
        /// Working grid indexed [x, y]. It is not a protobuf member, so PixelsToSerializablePixels
        /// must run before serializing and SerializablePixelsToPixels after loading.
        /// </summary>
        protected Pixel<T>[,] pixels;
        [ProtoMember(1)] protected Pixel<T>[] SerializablePixels;
        [ProtoMember(2)] public int Height { get; set; }
        [ProtoMember(3)] public int Width { get; set; }
        /// <summary>
        /// helper and Filter are not stored by protobuf-net; Clone sets them again on the copy.
        /// </summary>
        public ImageHelper helper;
        public Filter Filter;
        public abstract void AddToPixel(int x, int y, LightVector sampleCoord, T radiance);
        public abstract void SetPixel(int x, int y, Pixel<T> pixel);
        public abstract Pixel<T> GetPixel(int x, int y);
        public virtual void NormalizeFilterWeights()
        {
        }

        protected abstract double GetPixelScalar(Pixel<T> pxl, double divider);

        /// <summary>
        /// Flattens row by row, so pixel (i, j) goes to index j × Width + i. With Width 3, pixel
        /// (2, 1) lands at index 5.
        /// </summary>
        public void PixelsToSerializablePixels()
        {
            SerializablePixels = new Pixel<T>[Width * Height];
            int n = 0;
            for (int j = 0; j < Height; j++)
            {
                for (int i = 0; i < Width; i++)
                {
                    SerializablePixels[n] = pixels[i, j];
                    n++;
                }
            }
        }

        public void SerializablePixelsToPixels()
        {
            // The zero-filled grid built here is replaced by the To2DArray result below, which
            // rebuilds the grid from the flat array using Width and Height.
            pixels = new Pixel<T>[Width, Height];
            for (int i = 0; i < Width; i++)
            {
                for (int j = 0; j < Height; j++)
                {
                    pixels[i, j] = new Pixel<T>
                    {
                        radiance = default(T),
                        filterWeightSum = 0d
                    };
                }
            }
            pixels = Helper.To2DArray<Pixel<T>>(SerializablePixels, Width, Height);
        }

        protected abstract Color PixelToRGB(Pixel<T> pxl);

        /// <summary>
        /// Reads the raw grid without normalizing or dividing by an iteration count. Storage row j
        /// becomes image row j, which holds what SetPixel wrote for y = Height − 1 − j. helper must
        /// already be set, as the ImageFilmDouble constructor and Clone do.
        /// </summary>
        public Bitmap ToBitmap()
        {
            int[] rgbVals = new int[Width * Height];

            for (int j = 0; j < Height; j++)
            {
                int pixelstart = j * Width;
                for (int i = 0; i < Width; i++)
                {
                    rgbVals[i + pixelstart] = PixelToRGB(pixels[i, j]).ToArgb();
                }
            }

            return helper.CreateImage(rgbVals);
        }

        /// <summary>
        /// Deep-copies the film with a protobuf-net serialize and deserialize.
        /// PixelsToSerializablePixels runs first because only the flat array is stored, and as a
        /// side effect it overwrites this film's own SerializablePixels.
        /// </summary>
        public ImageFilmBase<T> Clone()
        {
            PixelsToSerializablePixels();
            ImageFilmBase<T> img = SerializationHelper.ProtoBufHelper.DeSerialize<ImageFilmBase<T>>
                (SerializationHelper.ProtoBufHelper.Serialize(this));
            img.SerializablePixelsToPixels();
            // The copy gets the same Filter instance and a new ImageHelper sized to it, and Clone1
            // lets the subclass copy anything else.
            img.Filter = Filter;
            img.helper = new ImageHelper(img.Width, img.Height);
            Clone1(img);
            return img;
        }

        protected abstract void Clone1(ImageFilmBase<T> img);
        public abstract Bitmap GetImage(int iteration, bool tonemapping, double exposure);

        /// <summary>
        /// Passing -1 for min or max makes the range be computed from the data and written back
        /// through ref; other values are used as a fixed range. This normalizes the film's weights
        /// in place.
        /// </summary>
        public Bitmap GetColourBanding(Func<double, double, double, Color> interpolateFunc, int iteration,
            bool isLux, ref double min, ref double max)
        {
            NormalizeFilterWeights();
            int[] rgbVals = new int[Width * Height];
            // Example: iteration 4 turns an accumulated 8 into 2.
            double divider = 1.0d / iteration;

            var avgLux = 0.0;
            // Either bound at -1 triggers a rescan of both, so a fixed range is used only when
            // neither is -1. On an empty film, min stays double.MaxValue and max stays
            // double.MinValue.
            if (min == -1 || max == -1)
            {
                min = double.MaxValue;
                max = double.MinValue;
                for (int y = 0; y < Height; y++)
                {
                    for (int x = 0; x < Width; x++)
                    {
                        var value = GetPixelScalar(pixels[x, y], divider);
                        if (isLux) value = value.ToLuminance();

                        min = Math.Min(min, value);
                        max = Math.Max(max, value);
                        avgLux += value;
                    }
                }
                avgLux /= (Height * Width);
            }


            for (int y = 0; y < Height; y++)
            {
                var start = y * Width;

                for (int x = 0; x < Width; x++)
                {
                    var value = GetPixelScalar(pixels[x, y], divider);
                    if (isLux) value = value.ToLuminance();

                    rgbVals[x + start] = interpolateFunc(value, min, max).ToArgb();
                }
            }
            // helper is null after a protobuf load, so it is created here on demand.
            if (helper == null)
                helper = new ImageHelper(Width, Height);

            return helper.CreateImage(rgbVals);
        }
        /// <summary>
        /// Runs the same two passes as GetColourBanding, but each colour comes from legendResults
        /// and legendMode. min and max are still computed and returned through ref without being
        /// passed to interpolateFunc.
        /// </summary>
        public Bitmap GetColourBandingNew(Func<List<LegendResult>,Helper.LegendMode, double, Color> interpolateFunc, List<LegendResult> legendResults, Helper.LegendMode legendMode, int iteration,
            bool isLux, ref double min, ref double max)
        {
            NormalizeFilterWeights();
            int[] rgbVals = new int[Width * Height];
            double divider = 1.0d / iteration;

            var avgLux = 0.0;
            if (min == -1 || max == -1)
            {
                min = double.MaxValue;
                max = double.MinValue;
                for (int y = 0; y < Height; y++)
                {
                    for (int x = 0; x < Width; x++)
                    {
                        var value = GetPixelScalar(pixels[x, y], divider);
                        if (isLux) value = value.ToLuminance();

                        min = Math.Min(min, value);
                        max = Math.Max(max, value);
                        avgLux += value;
                    }
                }
                avgLux /= (Height * Width);
            }


            for (int y = 0; y < Height; y++)
            {
                var start = y * Width;

                for (int x = 0; x < Width; x++)
                {
                    var value = GetPixelScalar(pixels[x, y], divider);
                    if (isLux) value = value.ToLuminance();

                    rgbVals[x + start] = interpolateFunc(legendResults,legendMode,value).ToArgb();
                }
            }
            if (helper == null)
                helper = new ImageHelper(Width, Height);

            return helper.CreateImage(rgbVals);
        }
    }

    [ProtoContract]
    internal class ImageFilmDouble : ImageFilmBase<double>
    {
        /// <summary>
        /// Parameterless constructor for protobuf-net; pixels stays null until
        /// SerializablePixelsToPixels runs.
        /// </summary>
        public ImageFilmDouble() { }
        /// <summary>
        /// Pixels start zeroed. Filter is not set here and must be assigned before AddToPixel is
        /// called.
        /// </summary>
        public ImageFilmDouble(int width, int height)
        {
            Width = width;
            Height = height;
            pixels = new Pixel<double>[Width, Height];
            helper = new ImageHelper(Width, Height);
        }
        /// <summary>
        /// Spreads one sample over every pixel within Filter.Width of (i, j), clamped to the film;
        /// for example, Filter.Width.X 2 with i 0 and Width 10 covers columns 0 to 2. Each pixel
        /// receives the sample times the filter value at its centre, with negative weights counted
        /// as 0.
        /// </summary>
        public override void AddToPixel(int i, int j, LightVector sampleCoord, double radiance)
        {
            var x0 = (int)Math.Max(0, i - Filter.Width.X);
            var x1 = (int)Math.Min(Width - 1, i + Filter.Width.X);
            var y0 = (int)Math.Max(0, j - Filter.Width.Y);
            var y1 = (int)Math.Min(Height - 1, j + Filter.Width.Y);

            for (var x = x0; x <= x1; x++)
            {
                for (var y = y0; y <= y1; y++)
                {
                    // Evaluate filter value at sample position
                    double xPos = x + 0.5; // Sync with rendering px center
                    double yPos = y + 0.5; // Sync with rendering px center
                    double weight = Math.Max(0, Filter.Eval(xPos - sampleCoord.X, yPos - sampleCoord.Y));

                    // Update pixel values with filtered sample contribution
                    var pixel = GetPixel(x, y);
                    pixel.radiance += radiance * weight;
                    pixel.filterWeightSum += weight;
                    // Pixel<T> is a struct, so GetPixel returns a copy, and the changed copy has
                    // to be written back with SetPixel.
                    SetPixel(x, y, pixel);
                }
            }
        }

        public override void NormalizeFilterWeights() 
        {
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    var px = GetPixel(x, y);
                    // Example: radiance 6 with weight sum 3 becomes 2 with weight sum 1.
                    if (px.filterWeightSum != 0)
                    {
                        // The weight sum becomes 1, so a further call leaves the radiance as it
                        // is. Pixels that no sample reached keep their raw radiance.
                        px.radiance = px.radiance / px.filterWeightSum;
                        px.filterWeightSum = 1d;
                        SetPixel(x, y, px);
                    }
                }
            }
        }

        /// <summary>
        /// Flips y: with Height 4, y 0 maps to storage row 3, so y counts from the bottom while
        /// storage and bitmaps run top-down.
        /// </summary>
        public override Pixel<double> GetPixel(int x, int y) =>
            pixels[x, Height - 1 - y];

        public override void SetPixel(int x, int y, Pixel<double> pixel) =>
            pixels[x, Height - 1 - y] = pixel;
        protected override double GetPixelScalar(Pixel<double> pxl, double divider)
        {
            return pxl.radiance * divider;
        }
        protected override Color PixelToRGB(Pixel<double> pxl)
        {
            // Rounds to the nearest 0–255 step and caps at 255: 0.5 gives floor(128.0) = 128, and
            // 2.0 gives 255. The result is an opaque grey.
            double blub = Math.Floor(pxl.radiance * 255 + 0.5);
            
            var intensity = (byte)((blub <= 255) ? blub : 255);

            return Color.FromArgb(intensity, intensity, intensity);
        }
        protected override void Clone1(ImageFilmBase<double> img) { }
        public override Bitmap GetImage(int iteration, bool tonemapping, double exposure)
        {
            // Scalar films produce their images through ToBitmap and GetColourBanding instead.
            throw new NotSupportedException();
        }
    }

    [ProtoContract]
    public class ImageFilmSplat : ImageFilm
    {
        /// <summary>
        /// Per-instance lock around each pixel update in AddToPixel; it is not serialized.
        /// </summary>
        object lockObj = new object();
        public ImageFilmSplat() { }
        
        public ImageFilmSplat(int width, int height, double initializeValue = 0d) : base(width, height, initializeValue){ }

        public override void AddToPixel(int i, int j, LightVector sampleCoord, LightVector radiance)
        {
            var x0 = (int)Math.Max(0, i - Filter.Width.X);
            var x1 = (int)Math.Min(Width - 1, i + Filter.Width.X);
            var y0 = (int)Math.Max(0, j - Filter.Width.Y);
            var y1 = (int)Math.Min(Height - 1, j + Filter.Width.Y);

            for (var x = x0; x <= x1; x++)
            {
                for (var y = y0; y <= y1; y++)
                {
                    // Evaluate filter value at sample position
                    double xPos = x + 0.5; // Sync with rendering px center
                    double yPos = y + 0.5; // Sync with rendering px center
                    // Unlike in ImageFilmDouble, the weight is not clamped at 0, so negative
                    // filter values lower both the pixel and its weight sum.
                    double weight = Filter.Eval(xPos - sampleCoord.X, yPos - sampleCoord.Y);

                    // The pixel is read, changed and written back as a struct copy. Without the
                    // lock, two threads splatting onto the same pixel could overwrite each other's
                    // contribution.
                    lock (lockObj)
                    {
                        // Update pixel values with filtered sample contribution
                        var pixel = GetPixel(x, y);
                        pixel.radiance += radiance * weight;
                        pixel.filterWeightSum += weight;
                        SetPixel(x, y, pixel);
                    }
                }
            }
        }

        public override void NormalizeFilterWeights()
        {
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    var px = GetPixel(x, y);
                    // Example: radiance (3, 6, 9) with weight sum 3 becomes (1, 2, 3) with weight
                    // sum 1. Pixels with a zero sum are left as they are.
                    if (px.filterWeightSum != 0)
                    {
                        px.radiance = px.radiance / px.filterWeightSum;
                        // For splatting, the pixel value is not divided by the total weight 
                        // since all the samples are used here.
                        px.filterWeightSum = 1d;
                        SetPixel(x, y, px);
                    }
                        
                }
            }
        }
        /// <summary>
        /// Passes 1 instead of iteration to ImageFilm.GetImage, so the iteration count is not used
        /// as a divisor at that level.
        /// </summary>
        public override Bitmap GetImage(int iteration, bool tonemapping, double exposure) 
        {
            return base.GetImage(1, tonemapping, exposure);
        }
    }
}
