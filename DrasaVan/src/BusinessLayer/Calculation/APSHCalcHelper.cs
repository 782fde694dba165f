using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using dt = DrasaVan.BusinessLayer.DiagramType;

namespace DrasaVan.BusinessLayer.Calculation
{
    /// <summary>
    /// This class is to help for APSH sunlight calculation
    /// </summary>
    public class APSHCalcHelper : CalculationHelper
    {
        /// <summary>
        /// When false, TALDETEC sun dots from the config folder are used and sums stay as raw weights,
        /// not percentages.
        /// </summary>
        public bool apshWeatherData;                    //for APSH sunlight calculation in either TALDETEC or ESR format

        public List<SunDot> roomSunlocationsEx;
        public List<SunDot> roomSunlocationsPr;
        public List<SunDot> commonspots;

        /// <summary>
        /// With this multiplier, 25 sunlight hours become 0.25.
        /// </summary>
        public double facadeResultMultiplier = 0.01;        //sunlight hours to % multipler

        public APSHCalcHelper(CalculationBll calc) : base(calc)
        {
            commonspots = new List<SunDot>();
        }

        /// <summary>
        /// Overriding the Init method in CalculationHelper
        /// </summary>
        public override void Init(List<GROUPS> renderGroups)
        {
            base.Init(renderGroups);

            // Sun positions load only once; a SunLocation set earlier is kept.
            if (SunLocation == null)
            {
                apshWeatherData = ProjectDetails.Instance.ApshWeatherData;

                string weatherFilePath;
                LocationDetails location;

                if (apshWeatherData)
                {
                    weatherFilePath = ProjectDetails.Instance.WeatherFilePath;
                    location = ProjectDetails.Instance.WeatherInfo.LocationInfo;
                }
                else
                {
                    weatherFilePath = Path.Combine(Helper.GetConfigFolder(), ProjectDetails.Instance.TALDETECLocationInfo.Location + "SunDots.txt");
                    location = ProjectDetails.Instance.TALDETECLocationInfo;
                };

                SunLocation = SunLocation.Create(location);
                SunLocation.LoadAPSHSunPositions(apshWeatherData, weatherFilePath);
            }
        }

        /// <summary>
        /// Setting the image option.
        /// </summary>
        public override void SetBriroliaImageOption()
        {
            WithImage = Settings.Settings.Instance.ConfigSection.Calculation.CreateAPSHImage;
        }

        /// <summary>
        /// Set Each Room Results
        /// </summary>
        public virtual void SetRoomResults(List<SunDot> sundots, Room room, GROUPS gr)
        {
            // Index 0 holds existing results and index 1 holds proposed.
            var i = gr == GROUPS.EXISTING ? 0 : 1;
            room.SunlightSummer[i] = room.SunlightWinter[i] = 0;

            //Adding sunlight different:  addition takes time!
            sundots.ForEach(sd => room.SunlightSummer[i] += sd.weightSummer);
            sundots.ForEach(sd => room.SunlightWinter[i] += sd.weightWinter);

            if(apshWeatherData)
            {
                // Weather data turns the sum into a percentage of all sun dots. For example, 30
                // weighted dots out of 600 gives 5.
                room.SunlightSummer[i] = room.SunlightSummer[i] / SunLocation.SunlightDots.Count * 100;
                room.SunlightWinter[i] = room.SunlightWinter[i] / SunLocation.SunlightDots.Count * 100;
            }
        }

        /// <summary>
        /// Set Each Result to Window 
        /// </summary>
        public virtual void SetWindowResults(Window win, double[] results)
        {
            if (hasEx)
            {
                win.SunlightSummerExisting = (float)results[0];
                win.SunlightWinterExisting = (float)results[1];

                if (apshWeatherData)
                {
                    win.SunlightSummerExisting = win.SunlightSummerExisting / SunLocation.SunlightDots.Count * 100;
                    win.SunlightWinterExisting = win.SunlightWinterExisting / SunLocation.SunlightDots.Count * 100;
                }
            }
            if (hasPr)
            {
                win.SunlightSummerProposed = (float)results[2];
                win.SunlightWinterProposed = (float)results[3];

                if (apshWeatherData)
                {
                    win.SunlightSummerProposed = win.SunlightSummerProposed / SunLocation.SunlightDots.Count * 100;
                    win.SunlightWinterProposed = win.SunlightWinterProposed / SunLocation.SunlightDots.Count * 100;
                }
            }
        }

        /// <summary>
        /// Merging the East Existing and Proposed Image and Saving it out.
        /// </summary>
        public void MergeAndSaveImage(Window win, Bitmap exBmp, Bitmap prBmp,
            int[] exImageData, int[] prImageData,
            double[] resultsEx, double[] resultsPr, double uniqEx, double uniqPr,
            string diagramName, int backcolor, SkyIlluminance skyillum)
        {
            //Merge East existing and proposed image
            Bitmap imgEx = null, imgPr = null;
            int[] mergeData = null;

            if (hasEx && hasPr)
            {
                // The proposed bitmap is the base and the existing one is blended over it.
                imgEx = imageHelper.Merge(prBmp, exBmp, imageTransparency);

                if (prImageData != null && exImageData != null)
                {
                    // Wherever the proposed pixel is clear but the existing one is blocked, the
                    // existing pixel is copied, so both obstructions count. This changes
                    // prImageData in place.
                    Parallel.For(0, prImageData.Length, (i)=>
                    {
                        if(prImageData[i] == backcolor && exImageData[i] != backcolor)
                        {
                            prImageData[i] = exImageData[i];
                        }
                    });

                    mergeData = prImageData;
                }
            }
            else if(!hasEx)
            {
                imgEx = prBmp;
                mergeData = prImageData;
            }
            else if(!hasPr)
            {
                imgEx = exBmp;
                mergeData = exImageData;
            }

            DrawSunlight(imgEx, mergeData, SunLocation.SunlightDots, win.Face.Normal.Angle2D, skyillum, backcolor);
            imgEx = DrawDrooplinesAndMergeBackground(imgEx, skyillum.DiagramType);

            imgPr = DrawHeader(win.UniqueId ,resultsEx, resultsPr, uniqEx, uniqPr);

            var diagrams = new List<Bitmap>(2)
            {
                imgEx,
                imgPr
            };

            using (Bitmap final = ImageHelper.Combine(diagrams, true, true))
            {
                var path = Path.Combine(diagramDir, string.Format("{0}.{1}", diagramName, imgFormat));
                // Tag stores the path even if the save below fails.
                win.Tag = path;

                try
                {
                    final.Save(path, imgFormat);
                }
                catch (PathTooLongException)
                {
                    Logger.Log("Error when saving brirolia diagram for " + diagramName + ". File path too long.");
                }
                catch (ExternalException)
                {
                    if (path.Length > 240)
                    {
                        Logger.Log("Error when saving image file for " + diagramName + ". File path too long.");
                    }
                    else
                    {
                        Logger.Log("Error when saving image file for " + diagramName + ". Possible permission issue. Check the image is not open in another application.");
                    }
                }
                catch (Exception)
                {
                    Logger.Log("Error occurred when saving image file: " + path);
                }
            }
        }

        /// <summary>
        /// Get the Sunlight hours for one Window using brirolia method
        /// </summary>
        public double[] GetSunlightResultWithBrirolia(List<SunDot> sundots, double normalAngle, SkyIlluminance skyillum,
        int[] data, int backcolor)
        {
            double resultSummer = 0, resultWinter = 0;
            /////////////////////////////////////////////
            //summer and winter:
            //0: summer(Old Method), 1: winter (New Method)
            /////////////////////////////////////////////
            double normAngleShift = Helper.Normalize(normalAngle, Rad360);
            // Headings are moved so that zero lies at 270°, to match the sun dot azimuths. The
            // Normalize and Shift order here is the reverse of DrawSunlight's, so keep each as it
            // is.
            double normAngle = Helper.ShiftZeroAndNormalize(normAngleShift, Rad270, Rad360);
            //assume H, V for sundots as horizon and vertical, as we will get all the dots around horizon FOV +-90
            //rotate the horizon to current angle and do Mathf.ATan
            var horizonLeft = normAngle - Math.PI / 2;
            var horizonRight = normAngle + Math.PI / 2;
            horizonLeft = Helper.Normalize(horizonLeft, Rad360);
            horizonRight = Helper.Normalize(horizonRight, Rad360);
            // Only dots within ±90° of the window normal can be seen from the facade.
            List<SunDot> dots = SunLocation.GetSunpathDots(sundots, horizonLeft, horizonRight);

            int px = 0;
            foreach (SunDot dot in dots)
            {
                //EXCLUDE LOWER SUNDOTS
                if (dot.Va >= 0)
                {
                    /////////////////////////////////////////////
                    // Rotate back to 180 as it was calculated based on a viewport that diagram is calculated got rotated, 
                    // so Horizon = Horizon - GetSkyRadius.ConvertToDegree(faceVertex.Normal.Angle);
                    /////////////////////////////////////////////
                    double dotHa = Helper.ShiftZeroAndNormalize(dot.Ha, Rad270, Rad360);
                    var angle = normAngleShift - dotHa;

                    px = (int)skyillum.CalcBriroliaX(angle);
                    // Row index times width gives a flat buffer offset. There is no bounds check,
                    // so CalcBriroliaX and CalcBriroliaY must stay inside the image.
                    int py = (int)skyillum.CalcBriroliaY(dot.Va) * calcObj.Width;
                    int pixIt = data[px + py];

                    //We are only checking the alpha here because either shadow color (225,255,255,255) or backcolor (16777215) is full alpha, 
                    //if somehow the true color of the diagram is full alpha, then that is not right. 
                    //So checking only the alpha was designed to save doing extra checks.
                    double sunlight = 0;
                    if (pixIt == backcolor)
                    {
                        sunlight = 1.0;
                    }
                    else
                    {
                        //pixIt + 255 is original code that we ignore the signed char for negative color. But this should be fixed in the light calculation not at this case. 
                        byte alpha = (byte)(pixIt >> 24);
                        // Fully opaque blocked pixels give 0. Partly transparent pixels give
                        // partial sunlight; for example, alpha 51 gives 0.8.
                        if (0 < alpha && alpha < 255)
                        {
                            sunlight = 1.0 - (alpha / 255.0);
                        }
                    }

                    if (sunlight > 0)
                    {
                        if (dot.Season == "SummerDot")
                        {
                            resultSummer += sunlight;

                            float weight = (float)sunlight;
                            // Each dot keeps the highest weight seen across calls, so shared dots
                            // are not counted twice in room totals.
                            if (dot.weightSummer == 0 || weight > dot.weightSummer)
                            {
                                dot.weightSummer = weight;
                            }
                        }
                        else
                        {
                            resultWinter += sunlight;

                            float weight = (float)sunlight;
                            if (dot.weightWinter == 0 || weight > dot.weightWinter)
                            {
                                dot.weightWinter = weight;
                            }
                        }
                    }
                }
            }

            return new double[] { resultSummer, resultWinter };
        }

        /// <summary>
        /// Draw the header picture for each window
        /// </summary>
        /// <param name="winId"></param>
        /// <param name="resultsEx"></param>
        /// <param name="resultPr"></param>
        /// <param name="uniqEx"></param>
        /// <param name="uniqPr"></param>
        /// <returns></returns>
        public virtual Bitmap DrawHeader(string winId, double[] resultsEx, double[] resultPr, double uniqEx, double uniqPr)
        {
            // Index 0 is the summer-only sum and index 1 the winter sum. The annual figure is
            // their total, and winter stays on its own.
            var exSummer = resultsEx[0] + resultsEx[1];
            var exWinter = resultsEx[1];
            var prSummer = resultPr[0] + resultPr[1];
            var prWinter = resultPr[1];

            // This uses the base weatherData flag, not apshWeatherData, to decide on percentage
            // conversion.
            if (weatherData)
            {
                exSummer = exSummer / SunLocation.SunlightDots.Count * 100.0;
                exWinter = exWinter / SunLocation.SunlightDots.Count * 100.0;

                prSummer = prSummer / SunLocation.SunlightDots.Count * 100.0;
                prWinter = prWinter / SunLocation.SunlightDots.Count * 100.0;

                uniqEx = uniqEx / SunLocation.SunlightDots.Count * 100.0;
                uniqPr = uniqPr / SunLocation.SunlightDots.Count * 100.0;
            }

            return imageHelper.DrawSunlightHeader(calcObj.ModelName, winId, strCalcType, SunLocation.Location, SunLocation.Latitude, SunLocation.Longitude,
                exSummer, exWinter, prSummer, prWinter, uniqEx, uniqPr);
        }

        /// <summary>
        /// Draw Sunlight on digram and mark the spots
        /// </summary>
        public void DrawSunlight(Bitmap bmp, int[] mergedData, List<SunDot> sundots, double normalAngle, SkyIlluminance skyillum, int backcolor)
        {
            double normAngle = Helper.Normalize(normalAngle, Rad360);
            double normAngleShift = Helper.ShiftZeroAndNormalize(normAngle, Rad270, Rad360);

            //assume H, V for sundots as horizon and vertical, as we will get all the dots around horizon FOV +-90
            //rotate the horizon to current angle and do Mathf.ATan
            var horizonLeft = normAngleShift - Math.PI / 2;
            var horizonRight = normAngleShift + Math.PI / 2;
            horizonLeft = Helper.Normalize(horizonLeft, Rad360);
            horizonRight = Helper.Normalize(horizonRight, Rad360);
            List<SunDot> dots = SunLocation.GetSunpathDots(sundots, horizonLeft, horizonRight);

            Graphics gmp = Graphics.FromImage(bmp);

            var listSP = new List<SundotDiagramDeatils>();    //positions of sundots - Sunlight Spot
            foreach(var dot in dots)
            {
                if (dot.Va >= 0)
                {
                    var dotHa = Helper.ShiftZeroAndNormalize(dot.Ha, Rad270, Rad360);
                    var angle = normAngle - dotHa;

                    var x = (float)skyillum.CalcBriroliaX(angle);
                    var y = (float)skyillum.CalcBriroliaY(dot.Va);

                    float px = x - 2.5f;
                    float py = y - 2.5f;
                    var pIndex = (int)y * calcObj.Width;
                    var pix = (int)x + pIndex;
                    int bgpix;

                    // Falls back to treating the dot as sunlit when there is no buffer or the
                    // index is past its end.
                    if (mergedData != null && pix < mergedData.Length)
                    {
                        bgpix = mergedData[(int)x + pIndex];
                    }
                    else
                    {
                        bgpix = backcolor;
                    }
                    Pen p = new Pen(Brushes.Yellow, 5);

                    if (dot.Season == "SummerDot")
                    {
                        if (bgpix == backcolor)
                        {
                            // A dot already marked by an earlier window is drawn thin, so overlaps
                            // show. commonspots grows across calls and is never cleared here.
                            if (commonspots.Exists(s => Entity.IsEqual(s.Ha, dot.Ha) && Entity.IsEqual(s.Va, dot.Va)))
                            {
                                p.Width = 2;
                                p.Brush = Brushes.Red;
                            }
                            else
                            {
                                p.Width = 5;
                                p.Brush = Brushes.Yellow;
                            }

                            commonspots.Add(dot);
                        }
                        else
                        {
                            p.Width = 5;
                            p.Brush = Brushes.LightYellow;
                        }
                    }
                    else
                    {
                        if (bgpix == backcolor)
                        {
                            if (commonspots.Exists(s => Entity.IsEqual(s.Ha, dot.Ha) && Entity.IsEqual(s.Va, dot.Va)))
                            {
                                p.Width = 2;
                                p.Brush = Brushes.DarkBlue;
                            }
                            else
                            {
                                p.Width = 5;
                                p.Brush = Brushes.DarkBlue;
                            }

                            commonspots.Add(dot);
                        }
                        else
                        {
                            p.Width = 5;
                            p.Brush = Brushes.LightBlue;
                        }
                    }

                    // The offsets of 2.5 centre the 5-pixel ellipse on the dot.
                    listSP.Add(new SundotDiagramDeatils(p, px, py));
                }
            }

            //draw the spots out.
            foreach(var sunspot in listSP)
            {
                gmp.DrawEllipse(sunspot.pen, sunspot.x, sunspot.y, 5, 5);
                // Each pen is created per dot and disposed right after it is drawn.
                sunspot.pen.Dispose();
            }

            gmp.Dispose();
        }

        /// <summary>
        /// Details for each sun dots in the diagram
        /// </summary>
        private struct SundotDiagramDeatils
        {
            public Pen pen;
            public float x;
            public float y;

            public SundotDiagramDeatils(Pen p, float x, float y)
            {
                pen = p;
                this.x = x;
                this.y = y;
            }
        }
    }
}
