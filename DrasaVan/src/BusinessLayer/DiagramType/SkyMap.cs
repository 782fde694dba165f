/*
 * Samples sky luminance from an image that LoadSkyMap unpacks into a packed RGB byte array.
 * CalcLuminance converts a direction to a longitude (azimuth over a full turn) and a latitude
 * (elevation over a quarter turn), both in 0..1. It scales these to pixel coordinates and
 * bilinearly blends the four neighbouring pixels, each gamma-decoded by GetPixel. The angle-based
 * CalcLuminance, CalcIlluminance and CalcSkyComponent throw NotImplementedException, so only the
 * vector overload can be used. The parameterless constructor loads no image, so LoadSkyMap must
 * succeed before any sampling.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
namespace DrasaVan.BusinessLayer.DiagramType
{
    class SkyMap : SkyIlluminance
    {
        /// <summary>
        /// Three bytes per pixel in R, G, B order, row-major with _width pixels per row; null when
        /// nothing was loaded.
        /// </summary>
        byte[] imagedata;
        int _width, _height;
        public SkyMap() : base(0, 0) { }
        public SkyMap(string filepath) : base(0, 0)
        {
            LoadSkyMap(filepath);
        }
        public override double CalcIlluminance(double elevLow, double elevHight, double planLeft, double planRight)
        {
            throw new NotImplementedException();
        }

        public override double CalcLuminance(double ha, double va)
        {
            throw new NotImplementedException();
        }
        public override LightVector CalcLuminance(LightVector skyelement)
        {
            // theta is the angle away from +Z; phi is the azimuth, shifted below into [0, 2π).
            double theta = Math.Acos(skyelement.Z);
            double phi = Math.Atan2(skyelement.Y, skyelement.X);
            if (phi < 0)
            {
                phi += 2 * Math.PI;
            }

            double longitude = phi / (2 * Math.PI);
            // Latitude is 1 at the zenith and 0 at the horizon; directions below the horizon give
            // negative values that the Floor step wraps.
            double latitude = (Math.PI / 2 - theta) / (Math.PI / 2);

            // Keeps only the fractional part so both values lie in [0, 1); e.g. a latitude of
            // -0.25 becomes 0.75.
            longitude -= (float)Math.Floor(longitude);
            latitude -= (float)Math.Floor(latitude);

            // Scaling by size-1 keeps the +1 neighbours inside the image; e.g. width 5 and
            // longitude 0.6 gives 2.4, which blends columns 2 and 3 with weights 0.6 and 0.4.
            longitude *= (_width - 1);
            latitude *= (_height - 1);

            int intlongitude = (int)longitude;
            int intLatitude = (int)latitude;

            double longitudeRemainder = longitude - intlongitude;
            double latitudeRemainder = latitude - intLatitude;

            LightVector ll = GetPixel(intlongitude, intLatitude);
            LightVector lr = GetPixel(intlongitude + 1, intLatitude);
            LightVector ul = GetPixel(intlongitude, intLatitude + 1);
            LightVector ur = GetPixel(intlongitude + 1, intLatitude + 1);
            // The four bilinear weights always sum to 1.
            return ll * (1 - longitudeRemainder) * (1 - latitudeRemainder) +
                   lr * (longitudeRemainder) * (1 - latitudeRemainder) +
                   ul * (1 - longitudeRemainder) * (latitudeRemainder) +
                   ur * (longitudeRemainder) * (latitudeRemainder);
        }

        private LightVector GetPixel(int x, int y)
        {
            // Pixel (x, y) starts at byte 3·(y·_width + x).
            var index = y * _width + x;
            // Each channel is scaled from 0..255 to 0..1 and then raised to
            // ImageFilm.GAMMA_DECODE.
            var r = Math.Pow(imagedata[index * 3] / 255.0, ImageFilm.GAMMA_DECODE);
            var g = Math.Pow(imagedata[index * 3 + 1] / 255.0, ImageFilm.GAMMA_DECODE);
            var b = Math.Pow(imagedata[index * 3 + 2] / 255.0, ImageFilm.GAMMA_DECODE);
            return new LightVector(r, g, b);
        }

        public override double CalcSkyComponent(double planAngLeft, double planAngRight, double elevAngHigh, double elevAngLow)
        {
            throw new NotImplementedException();
        }

        public void LoadSkyMap(string filepath)
        {
            Bitmap bitmap = null;
            // Cleared first so a missing file or a non-bitmap image leaves no old pixel data,
            // although _width and _height keep their previous values.
            imagedata = null;
            if (System.IO.File.Exists(filepath))
            {
                var img = Image.FromFile(filepath);
                bitmap = img as Bitmap;
                if (bitmap != null)
                {
                    _width = bitmap.Width;
                    _height = bitmap.Height;
                    // Rotating 180° and then flipping X amounts to a vertical flip, so the image's
                    // bottom row becomes row 0, which CalcLuminance reads as latitude 0 (the
                    // horizon).
                    bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
                    var image = Helper.BmpToInt(bitmap, PixelFormat.Format32bppRgb);
                    imagedata = new byte[image.Length * 3];
                    for (int i = 0; i < image.Length; i++)
                    {
                        // Only R, G and B are kept; the alpha byte is dropped.
                        var p = Color.FromArgb(image[i]);
                        var index = i * 3;
                        imagedata[index] = p.R;
                        imagedata[index + 1] = p.G;
                        imagedata[index + 2] = p.B;
                    }
                }
                // img and bitmap are the same object, so this one call releases both.
                img.Dispose();
            }
        }
    }
}
