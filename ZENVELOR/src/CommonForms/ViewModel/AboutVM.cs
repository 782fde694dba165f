namespace ZENVELOR.CommonForms.ViewModel
{
    using System.Windows.Media;

    /// <summary>
    /// Defines the <see cref="AboutVM" />.
    /// </summary>
    public class AboutVM
    {
        /// <summary>
        /// Gets or sets the product name.
        /// </summary>
        /// <value>
        /// The product name.
        /// </value>
        public string ProductName { get; set; }

        /// <summary>
        /// Gets or sets the product version.
        /// </summary>
        /// <value>
        /// The product version.
        /// </value>
        public string ProductVersion { get; set; }

        /// <summary>
        /// Gets or sets the product date.
        /// </summary>
        /// <value>
        /// The product date.
        /// </value>
        public string ProductDate { get; set; }

        /// <summary>
        /// Gets or sets the name of the company.
        /// </summary>
        /// <value>
        /// The name of the company.
        /// </value>
        public string CompanyName { get; set; }

        /// <summary>
        /// Gets or sets the copy right text.
        /// </summary>
        /// <value>
        /// The copy right text.
        /// </value>
        public string CopyRightText { get; set; }

        /// <summary>
        /// Gets or sets the company logo.
        /// </summary>
        /// <value>
        /// The company logo.
        /// </value>
        public ImageSource CompanyLogo { get; set; }

    }
}
