namespace TelbeVia.Properties
{
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the status images of the updater grid (Resources.resx).
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("TelbeVia.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static Bitmap PROCESS_MISSING => (Bitmap)ResourceManager.GetObject("PROCESS_MISSING", Culture);

        internal static Bitmap PROCESS_READY => (Bitmap)ResourceManager.GetObject("PROCESS_READY", Culture);

        internal static Bitmap PROCESS_PROCESSING => (Bitmap)ResourceManager.GetObject("PROCESS_PROCESSING", Culture);

        internal static Bitmap PROCESS_WRONG => (Bitmap)ResourceManager.GetObject("PROCESS_WRONG", Culture);

        internal static Bitmap PROCESS_RIGHT => (Bitmap)ResourceManager.GetObject("PROCESS_RIGHT", Culture);
    }
}
