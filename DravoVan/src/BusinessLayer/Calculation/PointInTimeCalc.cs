/*
 * Calculates illuminance for rooms at one local date and time at a given location, using the
 * daylight-factor machinery it inherits. The constructor stores the location and the time.
 * CalcRooms maps the job folder, then builds the octree and the sky for that moment. It adds a sun
 * to the proposed scene when the sky type is Sun, and runs CalcRoom on the proposed group for each
 * room in turn. ProcessResult then turns each room's grid values into a lit area against a
 * threshold and an area-weighted mean, and records the darkest grid point.
 */
using BridaNex;
using static BridaNex.Helper;
using Settings = DrasaVan.BusinessLayer.Settings;
using DravoVan.BusinessLayer.Calculation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrasaVan.BusinessLayer;
using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.BusinessLayer.DiagramType;
using DrasaVan.DataAccessLayer.Framework;

namespace DravoVan.BusinessLayer.Calculation
{
    class PointInTimeCalc : DaylightFactorCalc
    {
        /// <summary>
        /// Location and local time are fixed at construction; both the octree and the sky model are
        /// built from them on every CalcRooms call.
        /// </summary>
        LocationDetails locationInfo;
        DateTime localTime;

        /// <summary>
        /// Passes Regulations.STANDART to the base, so the caller cannot choose the regulation set.
        /// </summary>
        public PointInTimeCalc(RaytracingMethod raytracingMethod, LocationDetails location, DateTime datetime)
            : base(raytracingMethod, Regulations.STANDART)
        {
            this.locationInfo = location;
            this.localTime = datetime;
        }

        public override int CalcRooms(List<Room> rooms, List<GROUPS> renderGroups)
        {
            // An empty room list returns -1 before any drive is mapped, so nothing needs undoing.
            if (rooms.HasNoElement()) return -1;

            // A drive mapped here is unmapped on leaving the method only if wasMapped was false. An
            // abort or a failing setup still unmaps it.
            string mapped = BridaNex.Helper.MapDrive(JobFolder, out bool wasMapped);
            try
            {
            Integrator.ModelInfo = new ModelDetails(mapped, GROUPS.PROPOSED, AggregateMethod.INCREMENTAL);
            Integrator.ModelInfo.Skytype = SkyDistribution;
            Console.WriteLine(locationInfo.ToString().Replace('#', ' '));
            Console.WriteLine("Time: {0}", localTime.ToString("MMMM dd, HH:mm"));
            Console.WriteLine("{0} sky", SkyDistribution);

            // Octree, sky and sun are each prepared once, before the room loop, and every room is
            // traced against them.
            Integrator.CreateOctree(localTime, locationInfo, Settings.ProjectDetails.Instance.WeatherFilePath);
            SkyIlluminance.SkyDistribution = SkyIlluminanceFactory.CreateBySkyType(SkyDistribution, locationInfo.Longitude, locationInfo.Latitude, locationInfo.Timezone, localTime, "");
            if (SkyDistribution == SkyType.Sun)
            {
                // Only a Sun sky gets an explicit sun object, built from the solar position and
                // radiance of the sky model just created. It goes on the proposed scene only, the
                // one group traced here.
                CalculationBll.ProposedScene.Sun = new AccelerateBll().CreateSun(SkyIlluminance.SkyDistribution.SolarDetails.SolarPosition, SkyIlluminance.SkyDistribution.SolarDetails.SunRadiance);
            }
            Console.WriteLine("\nRay tracer: {0}\n", Integrator.Type.ToString());
            Console.WriteLine("{0} Rooms...", rooms.Count);

            for (int i = 0; i < rooms.Count; i++)
            {
                Room room = rooms[i];
                Console.WriteLine("{0}.{1}", i + 1, room.UniqueId);
                try
                {
                    // Abort is checked before each room; returning 0 still passes through the
                    // finally block, so the drive is unmapped.
                    if (Abort) return 0;
                    CalcRoom(room, GROUPS.PROPOSED);
                }
                catch (Exception ex)
                {
                    // A failing room is logged with its stack trace and added to EntityErrorList,
                    // and the loop moves on to the next room.
                    string message = string.Format("{0}: {1}\n", room.UniqueId, ex.Message);
                    Helper.Logger.Log(message + ex.StackTrace);
                    EntityErrorList.Add(room);
                    continue;
                }
            }

            }
            finally
            {
                if (!wasMapped) BridaNex.Helper.UnMapDrive(mapped);
            }
            // Finishing all rooms, with or without per-room errors, returns -1, as the empty-list
            // case does; only an abort returns 0.
            return -1;
        }

        protected override void InitializeIntegrator(GROUPS gr)
        {
            base.InitializeIntegrator(gr);
            // Appending "Time" after the base setup gives point-in-time results their own
            // aggregate name, e.g. PROPOSEDTime for the proposed group.
            Integrator.ModelInfo.AggregateName = gr.ToString() + "Time";
        }

        /// <summary>
        /// Sets the lit grid points, and determines those lit area according to threshold.
        /// </summary>
        public override void ProcessResult(Room room, GROUPS gr, Object options)
        {
            int index = 1; // VisualisationType.LUX
            // options must be a boxed double holding the lux threshold; any other type makes this
            // cast throw InvalidCastException.
            double threshold = (double)options;
            double litArea = 0;
            double totalArea = 0;
            double minLux = Double.MaxValue;
            // Reset to -1 so a room with no grid points reports no worst point; the first point
            // always replaces it, since minLux starts at Double.MaxValue.
            room.WorstLitPointGridIndex = -1;

            for (int i = 0; i < room.AreaGridPoints.Count; i++)
            {
                var grd = room.AreaGridPoints[i];
                // The scaling overwrites the stored result, so the grid keeps the scaled values
                // after this call and a second call would scale them again.
                grd.Results[index] = grd.Results[index] * 179;
                double lux = grd.Results[index];
                double area = grd.Area;

                // totalArea sums lux times area, so dividing it by the face area below gives an
                // area-weighted mean lux.
                totalArea += lux * area;
                // Points exactly at the threshold count as lit.
                if (lux >= threshold)
                    litArea += area;
                // The strict comparison keeps the first of several equally dark points.
                if (lux < minLux)
                {
                    minLux = lux;
                    room.WorstLitPointGridIndex = i;
                }
            }

            // Stores [lit area, mean lux]. Example with threshold 300: points of 250 lux over area
            // 1 and 400 lux over area 2 in a face of area 3 give litArea 2, totalArea 1050 and a
            // mean of 350, with the worst point at index 0.
            room.LitAreas[CalculationType.PointInTime] = new DoubleArrayWrapper(new[] { litArea, totalArea / room.Face.Area });
        }

        void CreateRadianceOctree()
        {
            var radiance = (DravoVan.Integrator.Radiance)Integrator;
            string modelFilePath = radiance.ModelInfo.AggregateFilePathRelative;
            radiance.ModelInfo.AggregateName += "Time";
            radiance.DeleteResources = true;

            var skyCreater = new DravoVan.Integrator.RadianceInterface.RadOctreeAcceleraterCreater();
            skyCreater.WriteSkyRad(radiance.ModelInfo.SkyFolder, radiance.ModelInfo.Skytype, false, localTime, locationInfo.Latitude, locationInfo.Longitude, locationInfo.Timezone, Settings.ProjectDetails.Instance.WeatherFilePath, "SkyTime");
            new DravoVan.Integrator.RadianceInterface.OconvCommand(radiance.ModelInfo.AssetFilePathRelative, Path.Combine(radiance.ModelInfo.SkyFolderRelative, "SkyTime.rad"), new string[] { radiance.ModelInfo.MaterialRadFilepathRelative, File.Exists(radiance.ModelInfo.MaterialWindowRadFilepath) ? radiance.ModelInfo.MaterialWindowRadFilepathRelative : string.Empty }, radiance.ModelInfo.AggregateFilePathRelative, false).Run(radiance.ModelInfo.BriroliaDir, false);
        }
    }
}
