/*
 * Builds a minimal PDF file by hand from a list of images with optional captions. GetJPGStream
 * re-encodes every image as JPEG so it can be embedded directly with the DCTDecode filter. Create
 * then lays the images out two per page into per-page content streams and writes the objects in a
 * fixed order: font, images, content and page pairs, page tree, catalog. Each object's byte offset
 * is recorded for the cross-reference table written at the end. AddText and EscapePdfString
 * produce the caption text operators.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;

namespace BridaNex
{
    public class PDFHelper
    {
        /// <summary>
        /// Create a PDF file with images in the same folder 
        /// </summary>
        public static void Create(String path, string[] imagePaths, List<string> imageCaptions)
        {
            // All images are loaded and encoded before any output is written, so an unreadable
            // image throws before the target file is created.
            var imgdata = GetJPGStream(imagePaths);
            double pageWidth = 612, pageHeight = 729;

            double marginH = 60, marginV = 40;
            double contentWidth = pageWidth - 2 * marginH;
            // Each image slot is half the usable height, (729 - 3*40)/2 = 304.5 points, and 612 -
            // 2*60 = 492 points wide. Every image is stretched to exactly this box, regardless of
            // its own aspect ratio.
            double contentHeight = (pageHeight - (3 * marginV)) / 2;
            double captionHeight = 30;

            // Simple page division into parts.

            // --- 2. Layout Logic ---
            // Determine scaling factor and positions.
            List<string> pagePartitions = new List<string>();
            StringBuilder sb = new StringBuilder();

            // yCalc is the top of the next slot, starting 10 points below the page height. Trace:
            // slot 1 spans 719 down to 414.5, and yCalc becomes 384.5 after the 30-point caption
            // gap. Slot 2 spans 384.5 down to 80, leaving yCalc at 50. Slot 3 would end at -254.5,
            // below the 40-point margin, so it starts a new page; hence two images per page.
            double yCalc = (pageHeight - 10);
            for (int i = 0; i < imgdata.Count; i++)
            {
                double wrScale = contentWidth;
                double hrScale = contentHeight;

                if (yCalc - hrScale < marginV)
                {
                    // Page break: if placement goes beyond bottom margin, create new page.
                    pagePartitions.Add(sb.ToString());
                    sb.Clear();
                    yCalc = (pageHeight - 10);
                }

                double x = marginH;
                double y = yCalc - hrScale;

                // Draw the caption.
                if (imageCaptions.HasElement())
                {
                    // Captions are matched to images by overall index, so when any are given the
                    // list must have at least as many entries as there are images. Each caption
                    // sits 5 points above its image's top edge.
                    AddText(sb, imageCaptions[i], x, yCalc + 5);
                }

                // Image names are 1-based (/Im1, /Im2, ...) and must match the names registered in
                // each page's XObject resources below.
                int imageIndex = i + 1;

                sb.AppendLine("q");
                // The cm matrix scales the unit image square to the slot size and moves it to (x,
                // y), the slot's bottom-left corner. Invariant culture keeps the '.' decimal
                // separator that PDF syntax needs. q and Q save and restore the graphics state, so
                // the transform does not carry over to the next image.
                sb.AppendLine(String.Format(CultureInfo.InvariantCulture, "{0:F2} 0 0 {1:F2} {2:F2} {3:F2} cm", wrScale, hrScale, x, y));
                sb.AppendLine(String.Format("/Im{0} Do", imageIndex));
                sb.AppendLine("Q");

                yCalc = y - captionHeight;
            }

            // Flushes the last page. With no images there is no page content, and the Pages object
            // gets an empty Kids list with Count 0.
            if (sb.Length > 0)
            {
                pagePartitions.Add(sb.ToString());
            }

            int totalPages = pagePartitions.Count;

            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            using (BinaryWriter writer = new BinaryWriter(fs, System.Text.Encoding.ASCII))
            {
                // offsets[k] holds the byte position of object k+1, because beginObj records the
                // position before writing the "N 0 obj" header and numbers objects from 1 in
                // writing order.
                var offsets = new List<long>();
                int objCount = 0;

                // Local function to write a string into the output. (Helper)
                void write(string s)
                {
                    // Text goes out as raw ASCII bytes; BinaryWriter.Write(byte[]) adds no length
                    // prefix, unlike Write(string).
                    writer.Write(System.Text.Encoding.ASCII.GetBytes(s));
                }

                // Local function to begin a new object and record its offset.
                int beginObj()
                {
                    objCount++;
                    offsets.Add(fs.Position);
                    write(String.Format("{0} 0 obj\n", objCount));
                    return objCount;
                }

                // --- 3. Write the PDF Header ---
                write("%PDF-1.5\n");

                // --- 5. Write Font Object ---
                beginObj();
                // The font is always object 1, which is why fontResourceIndex is fixed at 1 below.
                write("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>\n");
                write("endobj\n");

                // --- 6. Write Image Objects (one per image) ---
                int[] imageObjNums = new int[imgdata.Count];
                // Images become objects 2 to imgdata.Count+1. The dictionary declares 8-bit RGB
                // with the DCTDecode filter, so the JPEG bytes are embedded unchanged and /Length
                // is their byte count.
                for (int i = 0; i < imgdata.Count; i++)
                {
                    var ih = imgdata[i];
                    int thisImgObj = beginObj();
                    imageObjNums[i] = thisImgObj;
                    write("<< /Type /XObject\n");
                    write("   /Subtype /Image\n");
                    write(String.Format("   /Width {0}\n", ih.Width));
                    write(String.Format("   /Height {0}\n", ih.Height));
                    write("   /ColorSpace /DeviceRGB\n");
                    write("   /BitsPerComponent 8\n");
                    write("   /Filter /DCTDecode\n");
                    write(String.Format("   /Length {0} >>\n", ih.Data.Length));
                    write("stream\n");
                    writer.Write(ih.Data);
                    write("\nendstream\n");
                    write("endobj\n");
                }
                // --- 7. Write Page Content and Page Objects ---
                List<int> pageObjectNums = new List<int>();
                List<int> contentObjectNums = new List<int>();
                int fontResourceIndex = 1;

                // Calculate next free object number after images.
                int nextObjForPages = 1 + (1 + imgdata.Count + totalPages + totalPages);
                // nextObjForPages can be fixed before the pages are written because the Pages
                // object follows every content and page pair: 1 font + n images + 2 per page, plus
                // one. With 3 images on 2 pages this is 1 + (1 + 3 + 2 + 2) = 9, the number the
                // later beginObj call for Pages returns.
                foreach (string content in pagePartitions)
                {
                    // /Length counts only the stream bytes. The content is ASCII, so the byte
                    // count equals what writer emits next, including the newlines added by
                    // AppendLine.
                    byte[] contentBytes = System.Text.Encoding.ASCII.GetBytes(content);
                    int contentObj = beginObj();
                    contentObjectNums.Add(contentObj);
                    write(String.Format("<< /Length {0} >>\n", contentBytes.Length));
                    write("stream\n");
                    writer.Write(contentBytes);
                    write("\nendstream\n");
                    write("endobj\n");

                    // Page Object.
                    int pageObjNum = beginObj();
                    pageObjectNums.Add(pageObjNum);

                    write("<< /Type /Page\n");
                    write(String.Format("   /Parent {0} 0 R\n", nextObjForPages));
                    write("   /MediaBox [0 0 612 792]\n");
                    write(String.Format("   /Contents {0} 0 R\n", contentObj));
                    write("   /Resources <<\n");
                    write(String.Format("       /Font << /F1 {0} 0 R >>\n", fontResourceIndex));
                    write("        /XObject <<\n");
                    // Each page's resources register every image, not only those drawn on it, so
                    // any /ImN name resolves on any page.
                    for (int i = 0; i < imgdata.Count; i++)
                    {
                        int imageIndex = i + 1;
                        write(String.Format("           /Im{0} {1} 0 R\n", imageIndex, imageObjNums[i]));
                    }
                    write("       >>\n");
                    write("   >>\n");
                    write(">>\n");
                    write("endobj\n");
                }
                // --- 8. Write Pages Object (fixed number assigned earlier) ---
                int pagesObjNum = beginObj();
                write("<< /Type /Pages\n");
                write("   /Kids [");
                foreach (int kidObj in pageObjectNums)
                {
                    write(String.Format(" {0} 0 R", kidObj));
                }
                write(" ]\n");
                write(String.Format("   /Count {0}\n", pageObjectNums.Count));
                write(">>\n");
                write("endobj\n");

                // --- 9. Write Catalog Object ---
                int catalogObjNum = beginObj();
                write("<< /Type /Catalog\n");
                write(String.Format("   /Pages {0} 0 R\n", pagesObjNum));
                write(">>\n");
                write("endobj\n");

                // --- 10. Build the Cross-Reference Table (xref) ---
                long xrefPos = fs.Position;
                // The xref covers objects 0 to objCount. Entry 0 is the mandatory free-list head
                // with generation 65535. Each in-use entry is exactly 20 bytes: a 10-digit offset,
                // a 5-digit generation, 'n', and a space-newline ending.
                write("xref\n");
                write(String.Format("0 {0}\n", objCount + 1));
                write("0000000000 65535 f \n");
                for (int i = 0; i < objCount; i++)
                {
                    write(offsets[i].ToString("0000000000") + " 00000 n \n");
                }

                // --- 11. Write the Trailer ---
                write("trailer\n");
                // /Size is one more than the highest object number because it includes entry 0.
                // startxref gives the offset of the xref keyword, captured before it was written.
                write(String.Format("<< /Size {0} /Root {1} 0 R >>\n", objCount + 1, catalogObjNum));
                write("startxref\n");
                write(xrefPos.ToString() + "\n");
                write("%%EOF\n");
            }

        }

        private static List<ImgObj> GetJPGStream(string[] imagePaths)
        {
            var allBytes = new List<ImgObj>();
            // --- 1. Load Images and Convert to JPEG ---
            // Here we load the original images and re-encode them as JPEG.
            foreach (var imagePath in imagePaths)
            {

                // The file is read fully into memory, so it is not held open. Image.FromStream
                // needs its stream open for the image's lifetime, hence the nested usings.
                using (var fileStream = new MemoryStream(File.ReadAllBytes(imagePath)))
                {
                    using (Image img = Image.FromStream(fileStream))
                    {
                        int width = img.Width;
                        int height = img.Height;
                        byte[] bytes;
                        using (MemoryStream ms = new MemoryStream())
                        {
                            // Re-encoding every image to JPEG, whatever its source format, lets
                            // every image use the DCTDecode filter. Width and height are the
                            // source pixel size and feed /Width and /Height.
                            img.Save(ms, ImageFormat.Jpeg);
                            bytes = ms.ToArray();
                        }
                        allBytes.Add(new ImgObj
                        {
                            Name = Path.GetFileName(imagePath),
                            Width = width,
                            Height = height,
                            Data = bytes
                        });
                    }
                }
            }

            return allBytes;
        }

        // Helper function to append a text drawing command to the content stream.
        internal static void AddText(StringBuilder stringBuilder, string text, double x, double y, string fontCode = "/F1", int fontSize = 12)
        {
            // BT and ET bracket one text object: Tf selects the font and size, Td moves to (x, y),
            // and Tj draws the escaped string. The coordinates use invariant culture, so a value
            // such as 389.5 keeps its '.'.
            stringBuilder.AppendLine("BT");
            stringBuilder.AppendLine(String.Format("{0} {1} Tf", fontCode, fontSize));
            stringBuilder.AppendLine(String.Format(CultureInfo.InvariantCulture, "{0} {1} Td", x, y));
            stringBuilder.AppendLine("(" + EscapePdfString(text) + ") Tj");
            stringBuilder.AppendLine("ET");
        }

        // Escapes a string for use inside a PDF literal string.
        private static string EscapePdfString(string text)
        {
            var sb = new StringBuilder();
            foreach (char c in text)
            {
                // Parentheses and backslash are escaped because they delimit PDF literal strings.
                // Characters 127 to 255 become three-digit octal escapes, read through the font's
                // WinAnsiEncoding; 'é' (233), for example, becomes \351. Anything above 255 is
                // replaced by '?'.
                if (c == '(' || c == ')' || c == '\\')
                    sb.Append('\\').Append(c);
                else if (c > 126 && c <= 255)
                    sb.Append('\\').Append(Convert.ToString((int)c, 8));
                else if (c > 255)
                    sb.Append('?');
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
