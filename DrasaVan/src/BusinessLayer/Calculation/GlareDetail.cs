using System;
using System.Linq;

namespace DrasaVan.BusinessLayer.Calculation
{
    /// <summary>
    /// Holds details of the intersecting Glare Rays 
    /// </summary>
    public class GlareDetail
    {
        /// <summary>
        /// Fields hold sums, not means, once AddIterationResult has run; divide by divisor to get
        /// the average of the merged results.
        /// </summary>
        public DateTime Date;           // Date format: YYYY/MM/DD-HH:MM
        public double L_veil;           //Veiling luminance in cdm-2
        public double Distance;         //Distance between viewer and window.
        public double Theta;            //Angle deviation from sun angle
        public double SunAltitude;      //Sun altitude
        public double ReflectionAngle;  //Angle between view vector and normal to window.
        public double Egl;              //Glare illuminance at the view point factor

        public DateTime AltDate;
        public int PX = -1;         // Pix coordinate index in the buffer.
        public int PY = -1;         // Pix coordinate index in the buffer.
        public int pixels = 1;      // Add only found intersecting pixels.
        /// <summary>
        /// Starts at 1 for the instance's own values and goes up by one per merged result, so it
        /// never reaches zero.
        /// </summary>
        public int divisor = 1;     // We are averaging the results of other iterations. Always 1 if there is just one iteration.
        public int PixelIndex = -1; // Index for pixel coordinates in Nx3 array: [N][PX,PY,Pixels]

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="px">Pixel in X</param>
        /// <param name="py">Pixxel in Y</param>
        /// <param name="pixelIndex">Index in the pix numeric array</param>
        /// <param name="datetime">date and time in string format: MMMdd-HH:mm</param>
        /// <param name="theta">Theta: angle between ray direction and sun direction</param>
        /// <param name="egl">influence of surface brightness on glare sensation</param>
        /// <param name="l_veil">Veiling luminance, L_veil=10xEgl/(dIIθ2), dII=10 for overhead sun</param>
        /// <param name="dist">Distance between viewer and window.</param>
        /// <param name="reflectionAng">angle between view vector and normal to window</param>
        /// <param name="sunAltitude">Sun altitude</param>
        public GlareDetail(int px, int py, int pixelIndex, DateTime datetime, double theta, double egl, double l_veil, double dist,
            double reflectionAng, double sunAltitude)
        {
            PX = px;
            PY = py;
            PixelIndex = pixelIndex;
            Date = datetime;
            Theta = theta;
            Egl = egl;
            L_veil = l_veil;
            Distance = dist;
            SunAltitude = sunAltitude;
            ReflectionAngle = reflectionAng;
        }

        /// <summary>
        /// For Moving Light
        /// </summary>
        /// <param name="gd"></param>
        /// <param name="date"></param>
        public GlareDetail(GlareDetail gd, DateTime date)
        {
            Date = date;
            PX = gd.PX;
            PY = gd.PY;
            PixelIndex = gd.PixelIndex;
            Theta = gd.Theta;
            Egl = gd.Egl;
            L_veil = gd.L_veil;
            Distance = gd.Distance;
            SunAltitude = gd.SunAltitude;
            ReflectionAngle = gd.ReflectionAngle;

            //Leave it for comparison
            AltDate = DateTime.MinValue;
        }

        /// <summary>
        /// Add glare results [Theta, Cir, Cgl, Cveil] to [locationId.PixelIndex] - for merging multiple light results and for iterations of an integrated light source only
        /// </summary>
        public void AddIterationResult(GlareDetail glareDetails)
        {
            Theta += glareDetails.Theta;
            Egl += glareDetails.Egl;
            L_veil += glareDetails.L_veil;
            Distance += glareDetails.Distance;
            SunAltitude += glareDetails.SunAltitude;
            ReflectionAngle += glareDetails.ReflectionAngle;
            divisor++;
        }
    }
}
