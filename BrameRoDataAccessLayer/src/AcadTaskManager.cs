/*
 * Wraps an AutoCAD ProgressMeter: set ProgressBarLimit before StartProgressBar, call
 * StepProgressBar for each unit of work, then StopProgressBar.
 */
#region Usings
using Autodesk.AutoCAD.Runtime;
using DrasaVan.DataAccessLayer;
#endregion


namespace BrameRo.DataAccessLayer
{
    public class AcadTaskManager : ITaskManager
    {
        #region Fields
        private ProgressMeter pm;
        #endregion


        #region Properties 
        public int ProgressBarLimit { get; set; }
        #endregion


        #region Methods
        public void StartProgressBar(string message)
        {
            pm = new ProgressMeter();
            pm.SetLimit(ProgressBarLimit);
            pm.Start(message);
        }

        public void StepProgressBar()
        {
            // After StopProgressBar the meter is disposed but still referenced, so these checks
            // make later Step or Stop calls do nothing.
            if (pm != null && !pm.IsDisposed)
            {
                pm.MeterProgress();
            }
        }

        public void StopProgressBar()
        {
            if (pm != null && !pm.IsDisposed)
            {
                pm.Stop();
                pm.Dispose();
            }
        }
        #endregion
    }

}
