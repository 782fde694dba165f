/*
 * Builds pixel lookups between several camera-mode screen images and the Brirolia sky diagram held
 * in SkyIllumn. For each mode and screen pixel, GetHaVa turns the pixel into horizontal and
 * vertical angles through FrustumDetails, and some modes shift the horizontal angle by 60 degrees.
 * The resulting diagram coordinates are written into both the screen-to-diagram and the
 * diagram-to-screen maps. FindBriroliaBlankReplacedPixels then gives each diagram pixel that no
 * screen pixel reached the nearest reached pixel. SkyIllumn and FrustumDetails must be set, and
 * the maps loaded, before the blank search.
 */
using System;

using BridaNex;

using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.DataAccessLayer.Framework;

namespace DrasaVan.BusinessLayer.Calculation
{
    /// <summary>
    /// Projects each camera mode's screen pixels onto the Brirolia sky diagram and fills diagram
    /// pixels that no screen pixel reaches.
    /// </summary>
    public class RasterizeCalcBll : CalculationBll
    {
        private FrustumDetails frustumDetails;

        public SkyIlluminance SkyIllumn { get; set; }

        public FrustumDetails FrustumDetails
        {
            get
            {
                return frustumDetails;
            }

            set
            {
                frustumDetails = value;
            }
        }

        public RasterizeCalcBll(int width, int height) : base(width, height)
        {
        }

        /// <summary>
        /// The result is returned but not stored, so the caller must assign it to FrustumDetails
        /// before GetHaVa runs. Example: half of 45 degrees is 22.5, so the half-height is 0.0001 ×
        /// tan 22.5° ≈ 0.0000414. An 800 by 600 screen gives an aspect ratio of 1.333.
        /// </summary>
        public FrustumDetails CreateFrustum(int width, int height)
        {
            float gfar = 1000f;
            float gnear = 0.0001f;
            float horIFOV = 85.0f;
            float vertIFOV = 45.0f;
            float aspectRatio = (float)width / (float)height; //the aspect ratio must reflect the screen ratio
            float iTopBottom = gnear * (float)Math.Tan(Helper.ToRadian(vertIFOV / 2.0f));
            float iLeftRight = gnear * (float)Math.Tan(Helper.ToRadian(horIFOV / 2.0f));

            return new FrustumDetails(iLeftRight, iTopBottom, gnear, gfar) {AspectRatio = aspectRatio};
        }

        public void LoadBriroliaPixelDataArray()
        {
            float xH = 0; 
            float xA = 0; 

            int wx = 0;
            int wy = 0;

            // m is compared with CameraMode's int values in GetHaVa, so the enum's values must run
            // from 0 to count−1.
            int totalModes = Enum.GetNames(typeof(Helper.CameraMode)).Length;

            for (int m = 0; m < totalModes; m++)
            {
                for (int y = 0; y < Height; y++)
                {
                    for (int x = 0; x < Width; x++)
                    {
                        xH = xA = 0;

                        GetHaVa(x, y, m, out xH, out xA);

                        // Modes 0 and 3 add 60 degrees and modes 2 and 5 subtract 60 degrees; the
                        // other modes keep the computed angle.
                        if (m == 0)
                            xH += 60f * Helper.deg2rad;
                        else if (m == 2)
                            xH -= 60f * Helper.deg2rad;
                        else if (m == 3)
                            xH += 60f * Helper.deg2rad;
                        else if (m == 5)
                            xH -= 60f * Helper.deg2rad;

                        // Only angles within ±90° fit on the diagram. This clear resets this
                        // screen pixel's own entry and leaves the diagram map untouched.
                        if (xH < -(float)Math.PI / 2 || xH > (float)Math.PI / 2)
                        {
                            SkyIllumn.ScreenToBriroliaPixels[m, x * 2, y] = 0;
                            SkyIllumn.ScreenToBriroliaPixels[m, x * 2 + 1, y] = 0;
                            continue;
                        }

                        // The casts truncate toward zero. Screen entries are interleaved, with x
                        // at index x*2 and y at x*2+1.
                        wx = (int)SkyIllumn.CalcBriroliaX(xH);
                        wy = (int)SkyIllumn.CalcBriroliaY(xA);

                        SkyIllumn.ScreenToBriroliaPixels[m, x * 2, y] = wx;
                        SkyIllumn.ScreenToBriroliaPixels[m, x * 2 + 1, y] = wy;
                        // If several screen pixels land on one diagram cell, the last one
                        // processed wins, and its mode is not recorded.
                        SkyIllumn.BriroliaToScreenPixels[wx * 2, wy] = x; 
                        SkyIllumn.BriroliaToScreenPixels[wx * 2 + 1, wy] = y;
                    }
                }
            }
        }

        /// <summary>
        /// An existing blank list is reused and only its replacements are recomputed.
        /// </summary>
        public void FindBriroliaBlankReplacedPixels()
        {
            if(SkyIllumn.BlankReplacePixels.Count == 0)
                FindBriroliaBlankPixels();

            int wx = 0;
            int wy = 0;
            int[] coord = null;
            int totalBlank = SkyIllumn.BlankReplacePixels.Count;
            bool pixelFound = false;
            for (int i = 0; i < totalBlank; i++)
            {
                coord = SkyIllumn.BlankReplacePixels[i];
                wx = coord[0];
                wy = coord[1];
                pixelFound = false;
                // Searches square rings of growing radius c and skips cells inside the ring, so
                // the first hit has the smallest Chebyshev distance. Ties go to smaller x first,
                // then smaller y. Example: for a blank at (10,10), radius 1 tries (9,9), (9,10),
                // (9,11), (10,9) and so on.
                for (int c = 1; (wx-c >= 0) || (wx + c <= Width) || (wy - c >= 0) || (wy + c <= Height); c++)
                {
                    for (int j = -c; j <= c; j++)
                    {
                        for (int k = -c; k <= c; k++)
                        {
                            if (wx + j > 0 && wx + j < Width && wy + k > 0 && wy + k < Height)
                            {
                                if (Math.Abs(j) != c && Math.Abs(k) != c)
                                    continue;

                                if (!IsBriroliaBlankPixel(wx + j, wy + k))
                                {
                                    // The replacement goes into slots 2 and 3 of the same array
                                    // held in BlankReplacePixels.
                                    coord[2] = wx + j;
                                    coord[3] = wy + k;
                                    pixelFound = true;
                                }
                            }

                            if (pixelFound)
                                break;
                        }

                        if (pixelFound)
                            break;
                    }

                    if (pixelFound)
                        break;
                }
            }

            // A blank that found no neighbour, as when every diagram cell is blank, still holds -1
            // and makes the method throw.
            for (int i = 0; i < totalBlank; i++)
            {
                coord = SkyIllumn.BlankReplacePixels[i];
                wx = coord[2];
                wy = coord[3];

                if (wx == -1 || wy == -1)
                {
                    throw new Exception();
                }
            }
        }

        /// <summary>
        /// Each entry is {diagram x, diagram y, -1, -1}, and the last two wait for a replacement.
        /// Loading writes only screen coordinates into this map, so unreached cells must already
        /// hold -1 to count as blank.
        /// </summary>
        private void FindBriroliaBlankPixels()
        {
            SkyIllumn.BlankReplacePixels.Clear();

            int screenX = 0;
            int[] coord = null;

            for (int wx = 0; wx < Width; wx++)
            {
                for (int wy = 0; wy < Height; wy++)
                {
                    screenX = SkyIllumn.BriroliaToScreenPixels[wx * 2, wy];
                    var screenY = SkyIllumn.BriroliaToScreenPixels[wx * 2 + 1, wy];

                    if (screenX == -1 && screenY == -1)
                    {
                        //no pixel found near this brirolia pixels so mark as blank
                        coord = new [] { wx, wy, -1, -1 };
                        SkyIllumn.BlankReplacePixels.Add(coord);
                    }
                }
            }
        }

        private bool IsBriroliaBlankPixel(int wx, int wy)
        {
            var screenX = 0;
            var screenY = SkyIllumn.BriroliaToScreenPixels[wx * 2, wy];
            screenX = SkyIllumn.BriroliaToScreenPixels[wx * 2 + 1, wy];
            if (screenY == -1 && screenX == -1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps the pixel onto the near plane. x=0 gives −Left_Right_Size, and y=0 gives
        /// +Bottom_Top_Size. newpY shifts the vertical value into the range 0 to 2 ×
        /// Bottom_Top_Size. The horizontal angle is the sideways offset over the depth rectan. The
        /// vertical angle is the height comhee over the horizontal distance.
        /// </summary>
        private void GetHaVa(int x, int y, int cameraMode, out float pHa, out float pVa)
        {
            float pernear = frustumDetails.Left_Right_Size * (2*x / (float) Width - 1);
            float pY = frustumDetails.Bottom_Top_Size *
                       (2*(1 - (y/(float) Height)) - 1);

            float py = frustumDetails.Near_clip * Helper.COS22a5f + frustumDetails.Bottom_Top_Size * Helper.SIN22a5f;
            float newpY = pY + frustumDetails.Bottom_Top_Size; //get modelview y

            float rectan = py - Math.Abs(newpY) * Helper.SIN22a5f; //get z'
            // The three Portrait_*_60 modes build depth and height from COS22a5f and SIN22a5f in
            // swapped roles.
            if (cameraMode == (int)Helper.CameraMode.Portrait_left_60 || cameraMode == (int)Helper.CameraMode.Portrait_right_60 || cameraMode == (int)Helper.CameraMode.Portrait_down_60)
                rectan = py - (2 * frustumDetails.Bottom_Top_Size * Helper.SIN22a5f + Math.Abs(newpY) * Helper.COS22a5f); //get z'

            pHa = (float)Math.Atan2(pernear, rectan);

            float comhee = Math.Abs(newpY) * Helper.COS22a5f;
            if (cameraMode == (int)Helper.CameraMode.Portrait_left_60 || cameraMode == (int)Helper.CameraMode.Portrait_right_60 || cameraMode == (int)Helper.CameraMode.Portrait_down_60)
                comhee = 2 * frustumDetails.Bottom_Top_Size * Helper.COS22a5f + Math.Abs(newpY) * Helper.SIN22a5f;

            pVa = (float)Math.Atan2(comhee, Math.Sqrt(rectan * rectan + pernear * pernear));
        }
    }
}
