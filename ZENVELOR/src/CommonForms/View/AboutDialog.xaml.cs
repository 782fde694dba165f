/*
 * Builds the About panel from the executing assembly's attributes and version and from a timestamp
 * read out of the assembly file's header, then binds the result as the DataContext. InitializeData
 * runs right after InitializeComponent and fills a view model. BitmapToImageSource converts the
 * logo bitmap into a WPF image, and RetrieveLinkerTimestamp supplies the date.
 */
namespace ZENVELOR.CommonForms.View
{
  using ZENVELOR.CommonForms.ViewModel;
  using System;
  using System.Drawing.Imaging;
  using System.IO;
  using System.Reflection;
  using System.Windows.Controls;
  using System.Windows.Media.Imaging;
  using System;
  using System.Reflection;
  using System.Windows;

  /// <summary>
  /// Interaction logic for AboutDialog.xaml
  /// </summary>
  public partial class AboutDialog : UserControl
  {
    public AboutDialog()
    {
      InitializeComponent();
      InitializeData();
    }

    private void InitializeData()
    {
      Assembly assembly = Assembly.GetExecutingAssembly();
      var copyrightAttribute = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute));
      var comapnyAttribute = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCompanyAttribute));
      var productAttribute = (AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
      Version version = assembly.GetName().Version;

      AboutVM aboutVM = new AboutVM()
      {
        ProductName = productAttribute.Product,
        ProductVersion = "Version: " + version.ToString(),
        ProductDate = "Date: " + this.RetrieveLinkerTimestamp().ToString("MMMM dd, yyyy"),
        CompanyName = "Company: " + comapnyAttribute.Company,
        CopyRightText = copyrightAttribute.Copyright,
        CompanyLogo = this.BitmapToImageSource(ZENVELOR.Properties.Resources.SELLARIOLogo),
      };
      this.DataContext = aboutVM;
    }

    private BitmapImage BitmapToImageSource(System.Drawing.Bitmap bitmap)
    {
      // CacheOption OnLoad makes EndInit decode the whole image at once, so the returned image
      // stays usable after this using block disposes the stream.
      using (MemoryStream memory = new MemoryStream())
      {
        bitmap.Save(memory, ImageFormat.Bmp);
        // Rewinds to the start, because Save leaves the position at the end of the written data.
        memory.Position = 0;
        BitmapImage bitmapImage = new BitmapImage();
        bitmapImage.BeginInit();
        bitmapImage.StreamSource = memory;
        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
        bitmapImage.EndInit();
        return bitmapImage;
      }
    }

    private DateTime RetrieveLinkerTimestamp()
    {
      string filePath = Assembly.GetCallingAssembly().Location;
      const int c_PeHeaderOffset = 60;
      const int c_LinkerTimestampOffset = 8;
      // Only the first 2048 bytes are read, so the PE header offset plus 12 must fall inside this
      // buffer for the reads below.
      byte[] b = new byte[2048];
      System.IO.Stream s = null;
      try
      {
        s = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
        s.Read(b, 0, 2048);
      }
      finally
      {
        if (s != null)
        {
          s.Close();
        }
      }
      // Offset 60 holds the file offset of the PE signature, and the timestamp lies 8 bytes past
      // it, after the 4-byte signature and the machine and section-count fields; if bytes 60–63
      // hold 128, the seconds come from bytes 136–139.
      int i = BitConverter.ToInt32(b, c_PeHeaderOffset);
      int secondsSince1970 = BitConverter.ToInt32(b, i + c_LinkerTimestampOffset);
      DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0);
      dt = dt.AddSeconds(secondsSince1970);
      // The full local UTC offset is added, so a zone with a 5:30 offset is shifted by 5 hours
      // and 30 minutes.
      dt = dt.Add(TimeZone.CurrentTimeZone.GetUtcOffset(dt));
      return dt;
    }
  }
}
