/*
 * Runs daylight-factor calculations on the native daylight application. A CPU daylight-factor
 * calculation, created in the constructor with the same regulation and size, handles result
 * processing. The constructor starts the 1136-byte native application before it ensures the shared
 * native model. CalcFacade gives each vertex or quad three -1 slots and passes the meshes to
 * CalcFacadeMesh.
 */
using System;
using System.Collections.Generic;

using DrasaVan.BusinessLayer.Calculation;
using DrasaVan.DataAccessLayer.Framework;

using DrasaVan.BusinessLayer.Settings;

using BridaNex;

using System.Runtime;
using DrasaVan.BusinessLayer.CBDM;
using static BridaNex.Helper;

namespace CLI
{
    class DFCalculation : DfNativeCalculationBase
    {
        private int totalCalcpoints = 0;
        private bool materialsLoaded = false;

        private DrasaVan.BusinessLayer.Calculation.CalculationBll cpuRayBll;

        /// <summary>
        /// Each native allocation is freed if its construction throws, and any failure in the body
        /// runs base.Dispose(true).
        /// </summary>
        public unsafe DFCalculation(int width, int height, BridaNex.Helper.Regulations regulation):base(width, height)
        {
            bool constructed = false;
            try
            {
                DFApplication* appMemory = (DFApplication*)Module1.@new(1136ul);
                DFApplication* app = null;
                bool appConstructed = false;
                try
                {
                    if (appMemory != null)
                        app = Module1.RunDaylightCalculation(appMemory, width, height, (SELLARIOCuda.CalcType)CalculationType.DF, tdr_delay);
                    appConstructed = true;
                }
                finally
                {
                    if (!appConstructed)
                        Module1.delete(appMemory, 1136ul);
                }
                m_nativeInstance = app;

                // Built only when no shared model exists yet; a null allocation leaves it null for
                // a later constructor.
                if (DfNativeCalculationBase.m_nativeMD == null)
                {
                    ModelDetails* mdMemory = (ModelDetails*)Module1.@new(512ul);
                    ModelDetails* md = null;
                    bool mdConstructed = false;
                    try
                    {
                        if (mdMemory != null)
                            md = Module1.ConstructModelDetails(mdMemory);
                        mdConstructed = true;
                    }
                    finally
                    {
                        if (!mdConstructed)
                            Module1.delete(mdMemory, 512ul);
                    }
                    DfNativeCalculationBase.m_nativeMD = md;
                }

                //Initialization for Lighting tools.
                //So we use GPU raytracer for falsecolor calculation and doing all radiation calculation on CPU.
                DrasaVan.DataAccessLayer.Framework.LocationDetails ld = default(DrasaVan.DataAccessLayer.Framework.LocationDetails);
                // The CPU calculation gets a default LocationDetails, a default DateTime, the
                // Office room type and no raytracing method.
                System.DateTime dt = new DateTime();
                this.cpuRayBll = DrasaVan.BusinessLayer.Calculation.CalculationFactory.CreateCalculation(
                    BridaNex.Helper.RenderingMethod.CPU, BridaNex.Helper.CalculationType.DaylightFactor, regulation, this.Width, this.Height, BridaNex.Helper.RaytracingMethod.None,
                    false, false, ld, dt, (int)BridaNex.Helper.RoomType.Office);
                // Writes the chosen regulation to the console.
                System.Console.WriteLine(string.Format("Regulation: {0}", regulation));
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Result processing goes to the CPU calculation, not to the native one.
        /// </summary>
        public override void ProcessResult(Room room, GROUPS gr, object options)
        {
            this.cpuRayBll.ProcessResult(room, gr, options);
        }

        /// <summary>
        /// Points the facade pass does not reach keep their three -1 slots. div is narrowed to
        /// float for CalcFacadeMesh.
        /// </summary>
        public override void CalcFacade(List<Mesh> meshes, List<GROUPS> grps, bool vertexCalculation, double div)
        {
            Module1.FacadeCalculationFlag = false;
            this.materialsLoaded = false;

            for (int i = 0; i < meshes.Count; i++)
            {
                Mesh m = meshes[i];
                if (vertexCalculation)
                {
                    for (int j = 0; j < m.Vertices.Count; j++)
                        m.Vertices[j].Results = new double[] { -1, -1, -1 };
                }
                else
                {
                    for (int j = 0; j < m.Quads.Count; j++)
                        m.Quads[j].Results = new double[] { -1, -1, -1 };
                }
            }
            this.CalcFacadeMesh(meshes, grps, vertexCalculation, (float)div);
        }
    }
}
