using System.Windows;

namespace ZENVELOR.WPFControls
{
    #region Build SELLARIOProgressBarControl ViewModel

    /// <summary>
    /// Wraps up all the necessary properties
    /// to display a status into and progress bar
    /// </summary>
    public class SELLARIOProgressBarModel
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets the status message.
        /// </summary>
        /// <value>
        /// The status message.
        /// </value>
        public string StatusMessage { get; set; }

        /// <summary>
        /// Gets or sets the progress value.
        /// </summary>
        /// <value>
        /// The progress value.
        /// </value>
        public double ProgressValue { get; set; }

        /// <summary>
        /// Gets or sets the progress text.
        /// </summary>
        /// <value>
        /// The progress text.
        /// </value>
        public string ProgressText { get; set; }

        /// <summary>
        /// Gets or sets the status visibility.
        /// </summary>
        /// <value>
        /// The status visibility.
        /// </value>
        public Visibility StatusVisibility { get; set; }

        /// <summary>
        /// Gets or sets the bar visibility.
        /// </summary>
        /// <value>
        /// The bar visibility.
        /// </value>
        public Visibility BarVisibility { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is indeterminate.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is indeterminate; otherwise, <c>false</c>.
        /// </value>
        public bool IsIndeterminate { get; set; }

        #endregion
    }
    #endregion
}
