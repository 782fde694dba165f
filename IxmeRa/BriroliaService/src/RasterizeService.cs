using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading.Tasks;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.DataAccessLayer.Framework;

namespace BriroliaService
{
    /// <summary>
    /// The calculation service a client sends a run to: BeginModelCalc hands it each group's model
    /// and the settings the calculations use, then each task comes with BeginEntityCalc and goes
    /// back with the engine's results, or cancelled with the engine's error in Tag.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
    public class RasterizeService : IMBSService
    {
        private Dictionary<GROUPS, ModelDetails> models = new Dictionary<GROUPS, ModelDetails>();

        // The engines share the loaded scenes (CalculationBll's static scenes), so tasks run one at a time.
        private readonly object calculation = new object();

        public object TestService(object param) => param;

        public object BeginModelCalc(Dictionary<GROUPS, ModelDetails> modelDetails, ProjectDetails projSettings, Settings userSettings, MaterialLibrary materialLib)
        {
            ProjectDetails.Instance = projSettings;
            Settings.Instance = userSettings;
            MaterialLibrary.Instance = materialLib;
            models = modelDetails ?? new Dictionary<GROUPS, ModelDetails>();
            return models.Count > 0;
        }

        public void EndModelCalc()
        {
        }

        public IAsyncResult BeginEntityCalc(ServiceDetails serviceDetails, AsyncCallback callback, object state)
        {
            var task = Task.Factory.StartNew(s => Calculate(serviceDetails), state);
            if (callback != null)
                task.ContinueWith(t => callback(t));
            return task;
        }

        public ServiceDetails EndEntityCalc(IAsyncResult result) => ((Task<ServiceDetails>)result).Result;

        private ServiceDetails Calculate(ServiceDetails sd)
        {
            lock (calculation)
            {
                var watch = Stopwatch.StartNew();
                sd.IsStarted = true;
                sd.StartDate = DateTime.Now;
                try
                {
                    var calc = CalculationFactory.CreateCalculation(sd.RenderingMethod, sd.Calc_Type, sd.Regulation, sd.Width, sd.Height, sd.RaytracingMethod,
                        false, sd.NewShadowOnly, sd.LocationInfo, sd.LocalTime, sd.GlareViewDivs);
                    calc.JobFolder = sd.BriroliaDir;
                    calc.ModelName = sd.AcadModelName;
                    calc.SkyDistribution = sd.SkyDistrib;
                    // The engines that contour their entities (DD, ROL, AMENITY) do it with the entity logic, here without a drawing.
                    calc.BllObject = sd.Amenities != null ? new AmenityBll(false) : new RoomBll(false);
                    foreach (var group in sd.RenderingGroups)
                    {
                        if (models.ContainsKey(group))
                            calc.LoadScene(models[group]);
                    }

                    if (sd.Rooms != null)
                        calc.CalcRooms(sd.Rooms, sd.RenderingGroups);
                    if (sd.Windows != null)
                        calc.CalcWindows(sd.Windows, sd.RenderingGroups);
                    if (sd.Amenities != null)
                        calc.CalcAmenities(sd.Amenities, sd.RenderingGroups);
                    sd.EntityErrorList = calc.EntityErrorList;
                    calc.Dispose();
                    sd.IsComplete = true;
                }
                catch (Exception ex)
                {
                    Logger.Log(ex);
                    sd.IsCanceled = true;
                    sd.Tag = ex.Message;
                }

                sd.EndDate = DateTime.Now;
                sd.CalcElapsedtime = watch.Elapsed.TotalSeconds;
                return sd;
            }
        }

        public IAsyncResult BeginConvertModel(Dictionary<GROUPS, ModelDetails> modelDetails, AsyncCallback callback, object asyncState)
        {
            var task = Task.Factory.StartNew(s => ConvertModel(modelDetails), asyncState);
            if (callback != null)
                task.ContinueWith(t => callback(t));
            return task;
        }

        public bool EndConvertModel(IAsyncResult result) => ((Task<bool>)result).Result;

        // The plug-in converts its model itself (ConverterClient); the service keeps what it is sent.
        public bool ConvertModel(Dictionary<GROUPS, ModelDetails> modelDetails)
        {
            models = modelDetails ?? models;
            return models.Count > 0;
        }
    }
}
