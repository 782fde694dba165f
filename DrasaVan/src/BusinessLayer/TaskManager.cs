/*
 * Forwards progress-bar control (limit, start with a message, step, stop) to a data-layer task
 * manager obtained from a factory, and silently does nothing whenever that instance is null.
 */
using DAL = DrasaVan.DataAccessLayer;

namespace DrasaVan.BusinessLayer
{
    public class TaskManager
    {
        private DAL.ITaskManager taskDal;

        public TaskManager()
        {
            // The factory result may be null; every member below checks for that instead of
            // throwing.
            taskDal = DAL.DataLayerFactory.CreateTaskManagerInstance();
        }

        public int ProgressBarLimit 
        {
            get
            {
                // Without a data layer the limit reads as 0 and assignments are discarded.
                return taskDal == null ? 0 : taskDal.ProgressBarLimit;
            }
            set
            {
                if (taskDal != null)
                {
                    taskDal.ProgressBarLimit = value;
                }
            }
        }

        public void StartProgressBar(string message)
        {
            if (taskDal == null)
            {
                return;
            }
            taskDal.StartProgressBar(message);
        }

        public void StepProgressBar()
        {
            if (taskDal == null)
            {
                return;
            }
            taskDal.StepProgressBar();
        }

        public void StopProgressBar()
        {
            if (taskDal == null)
            {
                return;
            }
            taskDal.StopProgressBar();
        }
    }
}
