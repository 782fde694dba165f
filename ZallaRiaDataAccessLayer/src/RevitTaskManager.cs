/*
 * Implements ITaskManager with a settable limit and empty progress-bar methods, so progress calls
 * have no effect here.
 */
using DrasaVan.DataAccessLayer;

namespace ZallaRia.DataAccessLayer
{
    public class RevitTaskManager : ITaskManager
    {
        public int ProgressBarLimit { get; set; }

        public void StartProgressBar(string message)
        {
        }

        public void StepProgressBar()
        {
        }

        public void StopProgressBar()
        {
        }
    }
}
