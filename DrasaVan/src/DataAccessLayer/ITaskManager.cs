/*
 * Declares a progress bar driven by start, step and stop calls, with a settable limit.
 */
namespace DrasaVan.DataAccessLayer
{
    public interface ITaskManager
    {
        int ProgressBarLimit { get; set; }

        void StartProgressBar(string message);
        void StepProgressBar();
        void StopProgressBar();
    }
}
