using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace DrasaVan.BusinessLayer.Calculation
{
    public class CalculationHelper
    {
        protected CalculationBll calcObj;

        public string strCalcType = string.Empty;
        public string diagramDir = string.Empty;

        public bool WithImage = true;
        public SunLocation SunLocation;
        public ImageFormat imgFormat;
        public float imageTransparency;
        public bool hasEx;
        public bool hasPr;

        public ImageHelper imageHelper;
        public Dictionary<Diagram_Type, SkyIlluminance> skyIllums;
        public double skydiv;

        public bool weatherData;

        /// <summary>
        /// Precalculated drooplines
        /// </summary>
        public Dictionary<Diagram_Type, int[]> droopImgData;

        //constant variable
        public const double Rad360 = Math.PI * 2.0;
        public const double Rad270 = Math.PI * 1.5;
        /// <summary>
        /// Default tolerance in radians; a configured value of 0 falls back to it.
        /// </summary>
        public double slopeTol = 0.000001;      //0.00001 degree

        public CalculationHelper(CalculationBll calc)
        {
            calcObj = calc;
        }

        /// <summary>
        /// Initializing Calculation Helper 
        /// </summary>
        public virtual void Init(List<GROUPS> renderGroups)
        {
            // These flags decide which of the existing and proposed result columns later code
            // fills.
            hasEx = renderGroups.Contains(GROUPS.EXISTING);
            hasPr = renderGroups.Contains(GROUPS.PROPOSED);

            strCalcType = calcObj.CalcType.ToString();
            // Must run before the WithImage check below, since it sets WithImage and subclasses
            // override it.
            SetBriroliaImageOption();
            slopeTol = Settings.Settings.Instance.ConfigSection.Calculation.SurfaceInclinationTol;

            if (slopeTol == 0)
                slopeTol = 0.000001;

            weatherData = ProjectDetails.Instance.ApshWeatherData;

            if (WithImage)
            {
                imageHelper = new ImageHelper(calcObj.Width, calcObj.Height);
                imageHelper.LoadHeader(true);

                //configure image specifications
                imgFormat = Helper.ConvertToImageFormat(Settings.Settings.Instance.ConfigSection.Calculation.ImageFormat);
                imageTransparency = Settings.Settings.Instance.ConfigSection.Color.ImageTransparency;

                diagramDir = Path.Combine(calcObj.JobFolder, "BriroliaDiagrams", strCalcType);

                try
                {
                    // If the job folder cannot be written, diagrams go to a per-model temp folder
                    // instead.
                    Directory.CreateDirectory(diagramDir);
                }
                catch (Exception)
                {
                    diagramDir = Path.Combine(Helper.GetTempFolder(), calcObj.ModelName + "_Brirolia", "BriroliaDiagrams", strCalcType);
                    if (diagramDir.Length > 0 && !Directory.Exists(diagramDir))
                    {
                        Directory.CreateDirectory(diagramDir);
                    }
                }
            }  
        }

        /// <summary>
        /// Setting the image option for Brirolia.
        /// Can be override for subclass if needed.
        /// </summary>
        public virtual void SetBriroliaImageOption()
        {
            WithImage = Settings.Settings.Instance.ConfigSection.Calculation.CreateImage;
        }

        /// <summary>
        /// Save the diagram image to folder 
        /// </summary>
        /// <param name="image"> the bitmap to save</param>
        /// <param name="modelname">name of the model</param>
        /// <param name="diagramName">name of diagram that will use as image name</param>
        /// <param name="exPercent">percentage of the window existing</param>
        /// <param name="prPercent">percentage of the window proposed</param>
        /// <param name="diagramType">The diagram type</param>
        /// <param name="flipY">flip the image along the Y axis</param>
        /// <returns> the image path  </returns>
        public string SaveDiagramImage(System.Drawing.Bitmap image, string modelname, string winId, string diagramName, double exPercent, double prPercent, string diagramType, bool flipY = true)
        {
            // The lock is taken only when the calculation needs it, and the finally block releases
            // it under the same flag. The flag must not change between the two checks.
            if (calcObj.WaldImgSaveLockNeeded)
            {
                System.Threading.Monitor.Enter(waldImgSaveLockObj); //intial lock
            }
            string imagePath = string.Empty;

            try
            {
                imagePath = Path.Combine(diagramDir, string.Format("{0}.{1}", diagramName, imgFormat));
                // A negative percentage means not relevant and is shown as N/R. Values are rounded
                // to 2 decimals.
                var existing = (exPercent < 0) ? "Existing: N/R" : string.Format("Existing: {0}", Helper.Round(exPercent, 2));
                var proposed = (prPercent < 0) ? "Proposed: N/R" : string.Format("Proposed: {0}", Helper.Round(prPercent, 2));

                var resHeader = imageHelper.DrawHeader(modelname, winId, existing,proposed, diagramType);
                var list = new List<Bitmap>(2)
                {
                    image,
                    resHeader
                };

                using (var final = ImageHelper.Combine(list, true, true))
                {
                    final.Save(imagePath, imgFormat);
                }
            }
            catch (PathTooLongException)
            {
                Logger.Log("Error when saving image file for " + diagramName + ". File path too long.");
            }
            catch (ExternalException)
            {
                // GDI+ reports a path that is too long as a generic ExternalException, so length
                // over 240 is used to pick the message.
                if (imagePath.Length > 240)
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
                Logger.Log("Error occurred when saving image file: " + imagePath);
            }
            finally
            {
                if (calcObj.WaldImgSaveLockNeeded)
                {
                    System.Threading.Monitor.Exit(waldImgSaveLockObj);
                }
            }

            // The path is returned even when the save failed, so callers cannot tell from it that
            // the file exists.
            return imagePath;
        }

        /// <summary>
        /// Reference for multithreading locking when updating images.
        /// </summary>
        private readonly object waldImgSaveLockObj = new object();

        /// <summary>
        /// Draw drooplines over image with transparency.
        /// </summary>
        /// <param name="image"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public Bitmap DrawDrooplinesAndMergeBackground(Bitmap image, Diagram_Type dt)
        {
            // Diagrams with no precomputed droop lines, such as the oblique one or any type when images are
            // off, are returned unchanged.
            if (droopImgData.ContainsKey(dt))
            {
                var img = imageHelper.CreateImage(droopImgData[dt]);

                //GDI+ alpha window transparency does not work very well on Mac.
                if (Helper.PlatFormID == PlatformID.MacOSX)
                {
                    image = imageHelper.Merge(image, img, imageTransparency);
                }
                else
                {
                    image = imageHelper.Merge(new List<Bitmap>(2) { image, img });
                }
            }
            return image;
        }

        /// <summary>
        /// Initialise droop lines and sky illuminance
        /// </summary>
        /// <param name="calcType"></param>
        public void CacheSkyIllums(CalculationType calcType)
        {
            // Both caches are rebuilt from scratch, so calling this again drops earlier entries.
            droopImgData = new Dictionary<Diagram_Type, int[]>();
            skyIllums = new Dictionary<Diagram_Type, SkyIlluminance>();

            var diagrams = new List<Diagram_Type>();
            // Ground sunlight calculations also need the uniform diagrams, on top of the
            // overcast ones.
            if (calcType == CalculationType.CalcSunlightHoursOnGround)
            {
                diagrams.Add(Diagram_Type.VERTICAL_UNIFORM);
                diagrams.Add(Diagram_Type.HORIZONTAL_UNIFORM);
            }

            diagrams.Add(Diagram_Type.VERTICAL_OVERCAST);
            diagrams.Add(Diagram_Type.HORIZONTAL_OVERCAST);
            diagrams.Add(Diagram_Type.OBLIQUE_OVERCAST);

            for (int i = 0; i < diagrams.Count; i++)
            {
                //Precalculate skyillums
                var skyillum = SkyIlluminanceFactory.CreateByDiagramType(diagrams[i], calcObj.Width, calcObj.Height, 1);

                //Precalculate drooplines
                if (WithImage && diagrams[i] != Diagram_Type.OBLIQUE_OVERCAST)
                {
                    var data = new int[calcObj.Width * calcObj.Height];

                    // The canvas is cleared to fully transparent white, so only the drawn droop
                    // lines show after merging.
                    imageHelper.ClearData(data, Color.FromArgb(0, Color.White));
                    skyillum.DrawDroopLines(data);

                    droopImgData.Add(diagrams[i], data);
                }

                //Save to the dictionary
                skyIllums.Add(diagrams[i], skyillum);
            }
        }
    }
}
