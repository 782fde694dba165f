/*
 * Keeps the status text and progress bar state in a model object and exposes it through properties
 * that each raise PropertyChanged, so the bound view refreshes on every assignment.
 * ToggleReportEvents wires four business-layer report events to three handlers. A start shows the
 * bar, progress moves it, and both creation and error hide it and reset its values.
 */
using System.Windows;
using DrasaVan.Notification;

namespace ZENVELOR.WPFControls.ViewModel
{
    /// <summary>
    /// Status line and progress bar of the WPF dialogs (SELLARIOProgressBarModel). The bar follows
    /// the report events of the business layer while ToggleReportEvents has it subscribed.
    /// </summary>
    public class SELLARIOProgressBarViewModel : ViewModelBase
    {
        private readonly SELLARIOProgressBarModel model = new SELLARIOProgressBarModel();

        /// <summary>
        /// The status line starts visible; only the bar's visibility is chosen by the caller.
        /// </summary>
        public SELLARIOProgressBarViewModel(Visibility barVisibility)
        {
            model.BarVisibility = barVisibility;
            model.StatusVisibility = Visibility.Visible;
        }

        public string StatusMessage { get { return model.StatusMessage; } set { model.StatusMessage = value; Changed(); } }
        public double ProgressValue { get { return model.ProgressValue; } set { model.ProgressValue = value; Changed(); } }
        public string ProgressText { get { return model.ProgressText; } set { model.ProgressText = value; Changed(); } }
        public Visibility BarVisibility { get { return model.BarVisibility; } set { model.BarVisibility = value; Changed(); } }
        public bool IsIndeterminate { get { return model.IsIndeterminate; } set { model.IsIndeterminate = value; Changed(); } }

        public void UpdateStatusBarLabel(string message)
        {
            StatusMessage = message;
        }

        /// <summary>
        /// Has an event-handler signature, so it can be subscribed directly to a status message
        /// event.
        /// </summary>
        public void StatusMessageChange_Notified(object sender, string message)
        {
            UpdateStatusBarLabel(message);
        }

        /// <summary>
        /// Resets value and text as well as hiding the bar, so the next report starts from an empty
        /// bar.
        /// </summary>
        public void HideProgressBar()
        {
            BarVisibility = Visibility.Collapsed;
            IsIndeterminate = false;
            ProgressValue = 0;
            ProgressText = string.Empty;
        }

        /// <summary>
        /// Subscribes the bar to (or unsubscribes it from) the report events of events.
        /// </summary>
        public void ToggleReportEvents(Events events, bool subscribe)
        {
            if (events == null)
                return;
            // Removing first keeps a repeated subscribe call from attaching each handler twice;
            // removing a handler that was never attached does nothing.
            events.ReportStarted -= Events_ReportStarted;
            events.ReportProgress -= Events_ReportProgress;
            events.ReportCreated -= Events_ReportCreated;
            // Errors share the creation handler, so a failed report also hides the bar and shows
            // ErrorMessage when it is set.
            events.ReportError -= Events_ReportCreated;
            if (!subscribe)
                return;
            events.ReportStarted += Events_ReportStarted;
            events.ReportProgress += Events_ReportProgress;
            events.ReportCreated += Events_ReportCreated;
            events.ReportError += Events_ReportCreated;
        }

        private void Events_ReportStarted(object sender, ReportArgs args)
        {
            // A null args is replaced by a new ReportArgs, so the reads below need no null checks.
            args = args ?? new ReportArgs();
            BarVisibility = Visibility.Visible;
            // A TotalJobs of zero or less means there is no known count, so the bar runs without a
            // value.
            IsIndeterminate = args.TotalJobs <= 0;
            ProgressValue = 0;
            if (!string.IsNullOrEmpty(args.Message))
                StatusMessage = args.Message;
        }

        private void Events_ReportProgress(object sender, ReportArgs args)
        {
            args = args ?? new ReportArgs();
            IsIndeterminate = args.TotalJobs <= 0;
            // Guards the division below. For example, job 3 of 12 gives a value of 25 on the 0–100
            // scale and the text "3/12".
            if (args.TotalJobs > 0)
            {
                ProgressValue = 100.0 * args.CurrentJob / args.TotalJobs;
                ProgressText = $"{args.CurrentJob}/{args.TotalJobs}";
            }
            // An empty message keeps the previous status text.
            if (!string.IsNullOrEmpty(args.Message))
                StatusMessage = args.Message;
        }

        private void Events_ReportCreated(object sender, ReportArgs args)
        {
            HideProgressBar();
            // Reports often end with null arguments; the last message then stays.
            if (args != null)
                StatusMessage = string.IsNullOrEmpty(args.ErrorMessage) ? args.Message : args.ErrorMessage;
        }
    }
}
