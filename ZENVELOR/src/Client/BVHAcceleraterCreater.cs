/*
 * Builds a BVH acceleration structure by passing a copy of the model details, carrying the given
 * entities, to a CLI model converter. Create and CreateCombined follow the same path. Each clones
 * the details, starts a background task that polls Abort once a second and passes it on to the
 * converter, runs the conversion, and then stops the polling and closes the CLI log file in a
 * finally block. Both methods use the same cancellationLoopFlag field, so calls that overlap on
 * one instance share one flag.
 */
using BridaNex;
using static BridaNex.Helper;
using DrasaVan.BusinessLayer.Settings;
using DrasaVan.Converter;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.AccelerateDataStructure;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ZENVELOR.Client
{
    /// <summary>
    /// Prepares and generates BVH
    /// </summary>
    public class BVHAcceleraterCreater : IAcceleraterCreater
    {
        /// <summary>
        /// Keeps the polling task alive. It is set before the task starts and cleared in finally,
        /// so the task exits within about one second after the conversion ends.
        /// </summary>
        private bool cancellationLoopFlag;

        /// <summary>
        /// Callers can set this from another thread. Only the polling task reads it, so the
        /// converter can see an abort up to one second late.
        /// </summary>
        public bool Abort { get; set; }

        public AggregateMethod AggregateType => AggregateMethod.BVH;

        public AccelarateIntersect Create(List<LEntity> shapes, LBBox bbox, ModelDetails modeldetails, int nextTriSetStartIndx)
        {
            Console.WriteLine("\nConverting to bvh...");
            // The clone lets AggregateType and Entities be changed without touching the caller's
            // ModelDetails.
            ModelDetails convertMdldetails = Helper.CloneObject(modeldetails);
            // The material sections are taken from the original rather than from the clone.
            convertMdldetails.MaterialsSection = modeldetails.MaterialsSection;
            convertMdldetails.WindowMaterialsSection = modeldetails.WindowMaterialsSection;
            convertMdldetails.AggregateType = AggregateType;
            convertMdldetails.Entities = shapes;

            CLI.ModelConverter cliConverter = new CLI.ModelConverter();

            // This must be set before Task.Run, or the loop could read false and exit at once.
            this.cancellationLoopFlag = true;

            Task.Run(() =>
            {
                while (cancellationLoopFlag)
                {
                    Thread.Sleep(1000);
                    if (this.Abort)
                    {
                        cliConverter.Abort = true;
                    }
                }
            });

            bool isSuccess = false;
            // The converter's abort flag is cleared before the run, so it starts unaborted.
            cliConverter.Abort = false;

            try
            {
                isSuccess = cliConverter.ConvertToBVH(convertMdldetails,nextTriSetStartIndx);
                if (isSuccess)
                {
                    Console.WriteLine("\nFinished converting to bvh...");
                }
            }
            catch (Exception e)
            {
                throw (e);
            }
            finally
            {
                // This runs even when ConvertToBVH throws, so the polling task always stops and
                // the log file is closed.
                this.cancellationLoopFlag = false;
                CLI.Helper.CloseLogfile();
            }

            if (!isSuccess)
            {
                // Null is what tells the caller the conversion did not succeed.
                return null;
            }

            // The BVH is created empty here; no result from the conversion is passed into it.
            return new BVH();
        }

        /// <summary>
        /// Works like Create, but gives the converter two start indices, one for the second
        /// triangle set and one for the third.
        /// </summary>
        public AccelarateIntersect CreateCombined(List<LEntity> shapes, LBBox bbox, ModelDetails modeldetails, int set2StartIndx, int set3StartIndx)
        {
            Console.WriteLine("\nConverting to bvh...");
            ModelDetails convertMdldetails = Helper.CloneObject(modeldetails);
            convertMdldetails.MaterialsSection = modeldetails.MaterialsSection;
            convertMdldetails.WindowMaterialsSection = modeldetails.WindowMaterialsSection;
            convertMdldetails.AggregateType = AggregateType;
            convertMdldetails.Entities = shapes;

            CLI.ModelConverter cliConverter = new CLI.ModelConverter();

            this.cancellationLoopFlag = true;

            Task.Run(() =>
            {
                while (cancellationLoopFlag)
                {
                    Thread.Sleep(1000);
                    if (this.Abort)
                    {
                        cliConverter.Abort = true;
                    }
                }
            });

            bool isSuccess = false;
            cliConverter.Abort = false;

            try
            {
                isSuccess = cliConverter.ConvertToBVH(convertMdldetails, set2StartIndx, set3StartIndx);
                if (isSuccess)
                {
                    Console.WriteLine("\nFinished converting to bvh...");
                }
            }
            catch (Exception e)
            {
                throw (e);
            }
            finally
            {
                this.cancellationLoopFlag = false;
                CLI.Helper.CloseLogfile();
            }

            if (!isSuccess)
            {
                return null;
            }

            return new BVH();
        }

        /// <summary>
        /// The body is empty, so this interface member has no effect in this class.
        /// </summary>
        public void SaveModelMaterials(ModelDetails modeldetails, MaterialSection modelMaterials, bool useUserMaterialsMap)
        {
            
        }

        public void SaveWindowMaterials(ModelDetails modeldetails, MaterialSection windowMaterials, bool useUserMaterialsMap)
         {
        
        }
    }
}
