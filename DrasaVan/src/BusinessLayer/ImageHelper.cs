/*
 * Turns row-major ARGB int buffers into GDI+ bitmaps and draws overlays on them: a bordered title
 * block, colour-key legends, a gradient scale, angle circles for a camera lens and outlined text.
 * It also multiplies, rotates, merges and stacks finished bitmaps. Each instance keeps a target
 * size, a current font and brush, and a cached header buffer. Constructors set the size and text
 * style, InitializeTextFormats or DrawLegend replace the font and brush, and LoadHeader must run
 * before any header-drawing method because those build their canvas from headerData and
 * HeaderSize. Many methods flip their result vertically with Rotate180FlipX, so keep track of how
 * many flips an image has had.
 */
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;
using DrasaVan.DataAccessLayer.Framework.Cameras;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace DrasaVan.BusinessLayer
{
    public class ImageHelper
    {
        #region Global veriables

        /// <summary>
        /// Width and height of the header buffer, set only at the end of LoadHeader. Until then it
        /// is 0x0, and every header-drawing method that sizes a bitmap from it fails.
        /// </summary>
        public Size HeaderSize;
        /// <summary>
        /// Row-major ARGB header pixels built once by LoadHeader. Because LoadHeader returns early
        /// when this already has elements, the first layout is kept for the life of the object,
        /// even if Width, Height or the header flag change later.
        /// </summary>
        int[] headerData;

        #endregion Global veriables


        #region Static Methods

        /// <summary>
        /// Front-to-back compositing step. The source colour is scaled by srcAlpha and packed with
        /// srcAlpha into a four-component vector. That vector is then added to the destination
        /// weighted by (1 - dstVector.W), so the more coverage W already holds, the less the source
        /// adds. For example, with W at 0.75 the source contributes a quarter of its weight.
        /// </summary>
        public static void AlphaBlend(LightVector srcVector, double srcAlpha, ref LightVector4 dstVector)
        {
            LightVector4 src = new LightVector4(srcAlpha, srcVector * srcAlpha);

            dstVector = dstVector + src * (1 - dstVector.W);
        }

        /// <summary>
        /// Estimates the pixel width of the widest label for layout. It takes the longest string by
        /// character count (the first one wins on ties), replaces every character other than ASCII
        /// letters, parentheses and space with 'W', uppercases the result and measures it on the
        /// shared one-pixel bitmap. For example, "12.5 kWh" becomes "WWWW KWH" before it is
        /// measured.
        /// </summary>
        public static int GetMaxPixelWidth(List<string> items, Font font)
        {
            try
            {
                string longest = items.OrderByDescending(item => item.Length).First();

                Regex rgx = new Regex("[^a-zA-Z() ]");
                longest = rgx.Replace(longest, "W");
                longest = longest.ToUpper();

                using (Graphics d = Graphics.FromImage(measureBmp))
                {
                    SizeF size = d.MeasureString(longest, font);
                    // Ten pixels of padding are added to the truncated measured width.
                    return (int)size.Width + 10;
                }
            }
            catch (Exception)
            {
                // An empty list makes First throw, and that case, like any other failure, yields a
                // width of 0.
                return 0;
            }
        }
        /// <summary>
        /// Multiply blend of two equally sized images. Each colour channel of the result is main
        /// times second divided by 255, and the alpha is taken from the main image. The method
        /// returns bmpMain itself rather than a new bitmap when the sizes differ or when either
        /// format is not 24bpp RGB or 32bpp (P)ARGB, so callers can receive their own input back.
        /// </summary>
        public static Bitmap MultiplyImages(Bitmap bmpMain, Bitmap bmpSecond)
        {
            Size s1 = bmpMain.Size, s2 = bmpSecond.Size;
            if (s1 != s2)
            {
                return bmpMain;
            }

            // The result is always 32 bits per pixel whatever the inputs are, so its offsets use 4
            // bytes per pixel while each input keeps its own 3 or 4.
            Bitmap bmpMerged = new Bitmap(s1.Width, s2.Height,PixelFormat.Format32bppPArgb);
            Rectangle rect = new Rectangle(0, 0, s1.Width, s1.Height);
            byte bppMain, bppSecond, bppMerged;
            bppMerged = 4;  //Format32bppPArgb

            if (bmpMain.PixelFormat == PixelFormat.Format24bppRgb)
            {
                bppMain = 3;
            }
            else if (bmpMain.PixelFormat == PixelFormat.Format32bppPArgb || bmpMain.PixelFormat == PixelFormat.Format32bppArgb)
            {
                bppMain = 4;
            }
            else
            {
                return bmpMain;
            }

            if (bmpSecond.PixelFormat == PixelFormat.Format24bppRgb)
            {
                bppSecond = 3;
            }
            else if (bmpSecond.PixelFormat == PixelFormat.Format32bppPArgb || bmpSecond.PixelFormat == PixelFormat.Format32bppArgb)
            {
                bppSecond = 4;
            }
            else
            {
                return bmpMain;
            }

            // Each bitmap is locked in its own pixel format, so the three buffers can have
            // different strides; this is why every pixel position below is computed separately per
            // buffer.
            BitmapData bmdMain = bmpMain.LockBits(rect, ImageLockMode.ReadOnly, bmpMain.PixelFormat);
            BitmapData bmdSecond = bmpSecond.LockBits(rect, ImageLockMode.ReadOnly, bmpSecond.PixelFormat);
            BitmapData bmdMerged = bmpMerged.LockBits(rect, ImageLockMode.ReadWrite, bmpMerged.PixelFormat);

            int bytesMain = bmdMain.Stride * bmdMain.Height;
            int bytesSecond = bmdSecond.Stride * bmdSecond.Height;
            int bytesMerged = bmdMerged.Stride * bmdMerged.Height;

            byte[] bytesM = new byte[bytesMain];
            byte[] bytesS = new byte[bytesSecond];
            byte[] bytesT = new byte[bytesMerged];

            Marshal.Copy(bmdMain.Scan0, bytesM, 0, bytesMain);
            Marshal.Copy(bmdSecond.Scan0, bytesS, 0, bytesSecond);
            // The fresh target is read as well, so any stride padding bytes keep their values when
            // the whole buffer is written back.
            Marshal.Copy(bmdMerged.Scan0, bytesT, 0, bytesMerged);

            for (int row = 0; row < s1.Height; row++)
            {
                for (int col = 0; col < s1.Width; col++)
                {
                    // Position is row times stride plus column times bytes per pixel. For example,
                    // with a 4-byte format and a stride of 3200, pixel (row 2, col 5) starts at
                    // byte 6420.
                    int posMain = row * bmdMain.Stride + col * bppMain;
                    int posSecond = row * bmdSecond.Stride + col * bppSecond;
                    int posMerged = row * bmdMerged.Stride + col * bppMerged;

                    // GDI+ stores pixels in memory as B, G, R(, A), so offset 0 is blue and offset
                    // 2 is red. 24bpp sources have no alpha byte and are treated as fully opaque
                    // (255).
                    Color cMain = Color.FromArgb(bppMain == 4 ? bytesM[posMain + 3] : 255, bytesM[posMain + 2], bytesM[posMain + 1], bytesM[posMain]);
                    Color cSecond = Color.FromArgb(bppSecond == 4 ? bytesS[posSecond + 3] : 255, bytesS[posSecond + 2], bytesS[posSecond + 1], bytesS[posSecond]);

                    // Integer division truncates, so 200 times 128 gives 25600/255 = 100. White
                    // (255) in either image leaves the other channel unchanged, and black (0)
                    // gives 0.
                    bytesT[posMerged] = (byte)(cMain.B * cSecond.B / 255);
                    bytesT[posMerged + 1] = (byte)(cMain.G * cSecond.G / 255); ;
                    bytesT[posMerged + 2] = (byte)(cMain.R * cSecond.R / 255);
                    bytesT[posMerged + 3] = cMain.A;
                }
            }

            // The pixels are written back before UnlockBits; unlocking first would leave the
            // merged bitmap with its initial contents.
            Marshal.Copy(bytesT, 0, bmdMerged.Scan0, bytesT.Length);

            bmpMain.UnlockBits(bmdMain);
            bmpSecond.UnlockBits(bmdSecond);
            bmpMerged.UnlockBits(bmdMerged);

            return bmpMerged;
        }
        /// <summary>
        /// Rotates the image about its centre onto a canvas of the same size, so corners that turn
        /// outside the bounds are clipped and uncovered areas stay transparent. With the default
        /// prepend order, each point is shifted so the centre is at the origin, rotated, and
        /// shifted back. The centre uses integer halves, so odd sizes pivot half a pixel off the
        /// exact middle.
        /// </summary>
        public static Bitmap RotateImage(Bitmap bmp, float rotationAngleDegrees)
        {
            var rotatedImage = new Bitmap(bmp.Width, bmp.Height);
            // Copies the source DPI so the image is drawn at its pixel size rather than being
            // rescaled for a resolution mismatch.
            rotatedImage.SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);

            using (Graphics gfx = Graphics.FromImage(rotatedImage))
            {
                gfx.TranslateTransform(bmp.Width / 2, bmp.Height / 2);
                gfx.RotateTransform(rotationAngleDegrees);
                gfx.TranslateTransform(-bmp.Width / 2, -bmp.Height / 2);
                gfx.DrawImage(bmp, new Point(0, 0));
            }
            return rotatedImage;
        }

        #endregion Static Methods

        #region  Constructors

        /// <summary>
        /// Sets the output size used by the instance-size CreateImage overloads and the header and
        /// legend scaling. The text style starts as 20 pt regular Arial in black.
        /// </summary>
        public ImageHelper(int width, int height)
        {
            this.Width = width;
            this.Height = height;
            this.InitializeTextFormats(Color.Black, "Arial", 20f);
        }

        /// <summary>
        /// Same as above, but the text colour is given as a packed ARGB int.
        /// </summary>
        public ImageHelper(int width, int height, int textArgbColor)
        {
            this.Width = width;
            this.Height = height;
            this.InitializeTextFormats(Color.FromArgb(textArgbColor), "Arial", 20f);
        }

        #endregion

        #region  Properties

        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// Replaced, not modified, by InitializeTextFormats. Because DrawLegend reinitialises it
        /// from its TextFormats argument, later drawing calls on the same instance use the legend's
        /// font and colour.
        /// </summary>
        public Font font { get; set; }
        public SolidBrush brush { get; set; }

        #endregion Properties

        #region Graphics

        /// <summary>
        /// One-pixel bitmap used only to obtain a Graphics for MeasureString. It is static and is
        /// never drawn to.
        /// </summary>
        private static Bitmap measureBmp = new Bitmap(1, 1);

        /// <summary>
        /// Loads References/sky.jpg from the configuration folder, or returns null when the file is
        /// missing. The caller owns the returned bitmap, and GDI+ keeps the file open until that
        /// bitmap is disposed.
        /// </summary>
        public Bitmap GetBackgroundSkyImage()
        {
            string file = Path.Combine(Helper.GetConfigFolder(), "References", "sky.jpg");
            if (File.Exists(file))
            {
                return (Bitmap)Bitmap.FromFile(file);
            }
            return null;
        }

        /// <summary>
        /// Returns a scaled copy and leaves the input undisposed. Any failure, such as a
        /// non-positive size, is logged and gives null.
        /// </summary>
        public Bitmap Resize(Bitmap image, int newWidth, int newHeight)
        {
            try
            {
                return new Bitmap(image, newWidth, newHeight);
            }
            catch (Exception ex)
            {
                Helper.Logger.Log("ImageHelper.Resize method");
                Helper.Logger.Log(ex);
            }
            return null;
        }

        /// <summary>
        /// Every call builds a new Font and SolidBrush and assigns them to the instance properties.
        /// </summary>
        public void InitializeTextFormats(Color fontColor, string fontname = "Arial", float fontsize = 20f)
        {
            this.font = new Font(fontname, fontsize, FontStyle.Regular);
            this.brush = new SolidBrush(fontColor);
        }

        public void ClearData(int[] imgData, Color backgroundColor)
        {
            ClearData(imgData, backgroundColor.ToArgb());
        }
        /// <summary>
        /// Writes one value to every element in parallel. Each index is touched by exactly one
        /// iteration, so no locking is needed.
        /// </summary>
        public void ClearData(int[] imgData, int backgroundColor)
        {
            Parallel.For(0, (imgData.Length), i =>
            {
                imgData[i] = backgroundColor;
            });
        }

        /// <summary>
        /// Produces a background buffer of the requested size from the sky image. It returns null
        /// when either dimension is zero or when the image is missing.
        /// </summary>
        public int[] GetBackgroundData(int width, int height)
        {
            if (width == 0 || height == 0)
            {
                return null;
            }

            Bitmap bmpSkyOrg = GetBackgroundSkyImage();

            if (bmpSkyOrg != null)
            {
                // The original is disposed only after a successful resize. If resizing returns
                // null, the method carries on with the original bitmap.
                if (bmpSkyOrg.Width != width || bmpSkyOrg.Height != height)
                {
                    Bitmap bmpSkyResized = this.Resize(bmpSkyOrg, width, height);
                    if (bmpSkyResized != null)
                    {
                        bmpSkyOrg.Dispose();

                        bmpSkyOrg = bmpSkyResized;
                    }
                }

                // The sky is flipped vertically before conversion, so that it has the same row
                // order as buffers that CreateImage will flip back.
                bmpSkyOrg.RotateFlip(RotateFlipType.Rotate180FlipX);
                // The using block disposes whichever bitmap survived, original or resized, once
                // BmpToInt has copied its pixels.
                using (bmpSkyOrg)
                {
                    return Helper.BmpToInt(bmpSkyOrg, PixelFormat.Format32bppArgb);
                }
            }

            return null;
        }

        /// <summary>
        /// Post-processes a rendered buffer in place, then wraps it in a bitmap of the instance
        /// Width by Height. Preconditions: imgData holds Width times Height pixels, and
        /// backgroundData, if given, has the same length. Each pixel is handled independently in
        /// parallel, so the order in which pixels are processed does not matter.
        /// </summary>
        public Bitmap CreateImage(int[] imgData, int[] backgroundData, int backColor, bool rotateY = false, PixelFormat pixelFormat = PixelFormat.Format32bppArgb, bool resetBackGroundAlpha = false, bool applyGammaCorrection = true)
        {
            Parallel.For(0, (imgData.Length), i =>
            {
                double[] c = Helper.IntToColorDouble(imgData[i]);
                LightVector4 lv4 = new LightVector4(c[0], c[1], c[2], c[3]);

                if (applyGammaCorrection)
                {
                    // Each colour channel is raised to the ImageFilm.GAMMA_ENCODE exponent. An
                    // exponent below 1 brightens mid-tones; for example, 0.25 raised to 0.5 is
                    // 0.5.
                    lv4.X = Math.Pow(lv4.X, ImageFilm.GAMMA_ENCODE);
                    lv4.Y = Math.Pow(lv4.Y, ImageFilm.GAMMA_ENCODE);
                    lv4.Z = Math.Pow(lv4.Z, ImageFilm.GAMMA_ENCODE);
                    // The stored pixel is rewritten with alpha 255, so the comparison against
                    // backColor further down sees this gamma-encoded opaque value.
                    imgData[i] = Helper.ColorDoubleToInt(255, lv4.X, lv4.Y, lv4.Z);
                }

                // A per-pixel background wins; the single backColor is used only when no
                // background buffer is passed.
                int bkColor = backgroundData != null ? backgroundData[i] : backColor;
                int newbkColor = bkColor;

                if (resetBackGroundAlpha)
                {
                    if (backgroundData != null)
                    {
                        // Keeps the background pixel's RGB but sets its alpha to 0, making
                        // replaced pixels transparent. This applies only when a background buffer
                        // exists.
                        newbkColor = Color.FromArgb(0, Color.FromArgb(bkColor)).ToArgb();
                    }
                }

                // Only partial coverage is blended. Pixels with W at 0 or 1 fall to the
                // replacement branch.
                if (0 < lv4.W && lv4.W < 1)
                {
                    double[] c1 = Helper.IntToColorDouble(bkColor);
                    // Elements 1 to 3 of the background decode are used as the colour, and element
                    // 0 is skipped. Blending with alpha 1 fills all remaining coverage with the
                    // background, and the pixel is stored as opaque.
                    AlphaBlend(new LightVector(c1[1], c1[2], c1[3]), 1, ref lv4);
                    imgData[i] = Helper.ColorDoubleToInt(255, lv4.X, lv4.Y, lv4.Z, 242);
                }
                else
                {
                    if (backgroundData != null)
                    {
                        // An exact match against backColor marks an empty pixel, which then takes
                        // the background pixel (or its transparent copy). Near matches are left
                        // alone.
                        if (imgData[i] == backColor)
                        {
                            imgData[i] = newbkColor;
                        }
                    }
                }
            });

            return CreateImage(imgData, this.Width, this.Height, rotateY, pixelFormat);
        }

        /// <summary>
        /// Wraps the buffer without any per-pixel processing. Unlike the private overload, no flip
        /// is applied unless it is requested.
        /// </summary>
        public Bitmap CreateImage(int[] imgData, bool rotateY = false, PixelFormat pixelFormat = PixelFormat.Undefined)
        {
            return CreateImage(imgData, this.Width, this.Height, rotateY, pixelFormat);
        }

        /// <summary>
        /// Copies the ints straight into the locked bits, one int per pixel, row after row. This
        /// works because for the 32-bit formats used here the stride is width times 4, so the
        /// buffer must be width by height and must not be longer. A zero-filled buffer gives a
        /// fully transparent canvas, and several legend methods rely on this for their blank
        /// backgrounds.
        /// </summary>
        private Bitmap CreateImage(int[] imgData, int width, int height, bool rotateY = true, PixelFormat pixelFormat = PixelFormat.Undefined)
        {
            Bitmap bmp;
            if (pixelFormat == PixelFormat.Undefined)
            {
                // Undefined selects the default Bitmap constructor, which produces 32bpp ARGB.
                bmp = new Bitmap(width, height);
            }
            else
            {
                bmp = new Bitmap(width, height, pixelFormat);
            }
            BitmapData bmpData = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, bmp.PixelFormat);
            Marshal.Copy(imgData, 0, bmpData.Scan0, imgData.Length);
            bmp.UnlockBits(bmpData);

            if (rotateY)
            {
                // With the default rotateY of true, the returned image has the buffer's rows in
                // reverse order.
                bmp.RotateFlip(RotateFlipType.Rotate180FlipX);
            }
            return bmp;
        }

        /// <summary>
        /// This method draws header section that surrounds outer and inner rectangles
        /// </summary>
        /// <param name="header"></param>
        public void LoadHeader(bool header)
        {
            // The buffer is cached. A second call, even with a different header flag or a changed
            // size, returns without rebuilding.
            if (headerData.HasElement())
            {
                return;
            }

            double rYVal = Height / 640.0;  //vertical ratio
            double rXVal = Width / 800.0;   //horizontal ratio
            // The strip is one tenth of the height, minus four scaled pixels. For example, a 800
            // by 640 target gives ratios of 1 and 1, so h = 64 - 4 = 60 and w = 800.
            int h = (int)(Height / 10 - 4 * rYVal);
            int w = Width;

            // The canvas is filled white first. The loops skip a two-pixel margin on every side,
            // so that margin stays white.
            headerData = new int[w * h];
            this.ClearData(headerData, Color.White);

            for (int x = 2; x < w - 2; x++)
            {
                for (int y = 2; y < h - 2; y++)
                {
                    if (header)
                    {
                        // In the 800 by 640 case, horizontal rules are drawn at y = 8 and y = 52
                        // across x 8 to 550 and x 558 to 792, and vertical rules at x = 8, 550,
                        // 558 and 792. This gives two framed boxes separated by a gap of eight
                        // pixels. The tests compare ints with doubles, so a rule appears only
                        // where its scaled position is a whole number.
                        if (y == 8 * rYVal || y == h - 8 * rYVal)
                        {
                            if (x >= 8 * rYVal && x <= 550 * rXVal || x >= 550 * rXVal + 8 * rYVal && x <= w - 8 * rYVal)
                            {
                                headerData[x + (y * Width)] = Color.Black.ToArgb();
                            }
                        }
                        else if (x == 8 * rYVal || x == 550 * rXVal || x == 550 * rXVal + 8 * rYVal || x == w - 8 * rYVal)
                        {
                            if (y >= 8 * rYVal && y <= h - 8 * rYVal)
                            {
                                headerData[x + (y * Width)] = Color.Black.ToArgb();
                            }
                        }
                        else
                        {
                            headerData[x + (y * Width)] = Color.White.ToArgb();
                        }
                    }
                    else
                    {
                        headerData[x + (y * Width)] = Color.White.ToArgb();
                    }
                }
            }

            this.HeaderSize = new Size(w, h);   // header height and width

        }
        /// <summary>
        /// Stamps two text lines onto the cached header: info2 in the upper row and info1 below it,
        /// in bold Arial scaled from the 800 by 640 layout. LoadHeader must have run first. The
        /// private CreateImage already flips the canvas, so with rotateFlipY true the final flip
        /// returns the border pattern to buffer order and leaves the text stored upside down; a
        /// single later vertical flip, such as Combine's, shows both upright.
        /// </summary>
        public Bitmap DrawHeader(string info1, string info2, bool rotateFlipY = true)
        {
            Bitmap headerImage = this.CreateImage(headerData, this.HeaderSize.Width, this.HeaderSize.Height, true, PixelFormat.Undefined);

            //vertical and horizontal ratios
            double rYVal = Height / 640.0;
            double rXVal = Width / 800.0;

            // The point size scales with height and is truncated, for example 10 at a height of
            // 640 and 4 at a height of 300. A height below 64 gives 0, which the Font constructor
            // does not accept.
            int fontSize = (int)(10 * rYVal);
            Font font = new Font("Arial", fontSize, FontStyle.Bold);

            Graphics g = Graphics.FromImage(headerImage);
            g.DrawString(info1, font, SystemBrushes.WindowText, new Point((int)(10 * rXVal), (int)(30 * rYVal)));
            g.DrawString(info2, font, SystemBrushes.WindowText, new Point((int)(10 * rXVal), (int)(15 * rYVal)));
            g.Dispose();
            font.Dispose();

            if (rotateFlipY)
            {
                headerImage.RotateFlip(RotateFlipType.Rotate180FlipX);
            }
            return headerImage;
        }

        /// <summary>
        /// Draws a column of colour bands, each overlaid with its label, on a transparent canvas as
        /// tall as the instance Height. Each band is a rectangle outline whose pen width equals the
        /// text height, so it reads as a solid block. There must be at least as many colours as
        /// texts, and texts must not be empty, because texts[0] is read unconditionally.
        /// </summary>
        public Bitmap DrawLegend(Color[] colors, List<string> texts, TextFormats textFormat, bool useLongestTextForWidth = false)
        {
            if (colors.Length < texts.Count)
            {
                throw new Exception("DrawHeader: Color array length is less than texts array count.");
            }

            // A ColorCode of 0 is treated as unset and falls back to black. The result also
            // becomes the default text colour for later calls on this instance.
            Color backColor = textFormat.ColorCode == 0 ? Color.Black : Color.FromArgb(textFormat.ColorCode);
            InitializeTextFormats(backColor, textFormat.FontName, textFormat.FontSize);

            Bitmap measureSurface = new Bitmap(4, 4);
            Graphics background = Graphics.FromImage(measureSurface);
            background.Clear(backColor);

            SolidBrush textbrush = new SolidBrush(Color.White);

            // Without useLongestTextForWidth, only the first label sets the legend width, so
            // longer labels can run past the right edge.
            string longest = texts[0];
            if (useLongestTextForWidth)
            {
                longest = texts.OrderByDescending(item => item.Length).First();

                Regex rgx = new Regex("[^a-zA-Z() ]");
                longest = rgx.Replace(longest, "W");
                longest = longest.ToUpper();
            }

            // Despite the names, w holds the measured text height (the band thickness and row
            // pitch) and h holds the text width.
            float w = background.MeasureString(longest, font).Height;
            float h = background.MeasureString(longest, font).Width;

            LightVector p = new LightVector(10.0, 10, 0);
            // The first band starts one text height below (10, 10). Rows then advance by twice the
            // text height; for example, a text height of 30 puts rows at y = 40, 100 and 160.
            p.Y += w;
            int width = (int)h + 10;
            int[] data = new int[width * this.Height];
            // The flip inside CreateImage acts on an empty canvas, so it has no visible effect.
            // Bands and text drawn afterwards stay upright.
            Bitmap bmp = this.CreateImage(data, width, this.Height, true);

            List<string> textsThatNeedWhiteBrush = new List<string> { "Dec", "Jan", "Beyond Lens", "Inside Room", "Ground" };
            // A label uses the white brush when it begins with any listed prefix. The match is
            // case-sensitive, so "dec" does not qualify.
            Func<string, bool> hasWhiteBrush = text => textsThatNeedWhiteBrush.Any(t => text.StartsWith(t));

            background.Dispose();
            measureSurface.Dispose();
            background = Graphics.FromImage(bmp);

            for (int j = 0; j < texts.Count; j++)
            {
                Pen pen = new Pen(colors[j], w);
                background.DrawRectangle(pen, (float)p.X, (float)p.Y, h, w);
                pen.Dispose();
                background.DrawString(texts[j], this.font, hasWhiteBrush(texts[j]) ? textbrush : this.brush, new Point((int)p.X, (int)p.Y));

                p.Y += (2 * w);
            }

            background.Dispose();
            return bmp;
        }

        /// <summary>
        /// Draws rounded colour swatches from the last entry to the first, top-down, with each
        /// value label either inside its swatch or to its right. The canvas is width plus ten font
        /// sizes when textOutside is set, and it is returned blank and transparent when there are
        /// no entries. Any failure in the layout, such as dividing by zero when there are no
        /// entries and no header, is logged and gives back the partly drawn or blank canvas.
        /// </summary>
        public Bitmap DrawVerticalLegend(LegendColor legendColor, string headerInfo, int width, int height, bool fillHeight, bool textOutside)
        {
            int txtWidth = textOutside ? (int)(10 * font.Size) : 0;
            int headerHeightRatio = string.IsNullOrWhiteSpace(headerInfo) ? 0 : 1;

            width = width + txtWidth;

            int[] data = new int[width * height];
            Bitmap legend = this.CreateImage(data, width, height, true);

            if (legendColor?.Entries == null)
            {
                return legend;
            }
            try
            {
                // Long lists get tighter spacing: a margin of 5 when there are more than seven
                // entries, otherwise 10.
                int margin = legendColor.Entries.Count > 7 ? 5 : 10;
                int counter = legendColor.Entries.Count + headerHeightRatio;
                int MaxWidth = 40;
                // The space per row is height divided by the rows (a header counts as one), minus
                // top and bottom margins. For example, height 400 with five entries and no header
                // gives 400/5 - 20 = 60, which is capped at 40 unless fillHeight is set.
                int fontHeight = height / counter - margin * 2;
                if (!fillHeight)
                {
                    fontHeight = Math.Min(MaxWidth, fontHeight);
                }
                double leftmargin = 5.0;
                double topmargin = 5.0;
                Point stPoint = new Point(0, 0);
                Graphics g = Graphics.FromImage(legend);

                stPoint.X += (int)(leftmargin);
                stPoint.Y += margin;

                if (headerHeightRatio > 0)
                {
                    // The header row covers the first swatch slot with a white outline as thick as
                    // the row, then writes the header at (0, 5) and moves the swatch cursor down
                    // by one row.
                    Pen pen = new Pen(Color.White, fontHeight);
                    g.DrawRectangle(pen, stPoint.X, stPoint.Y, MaxWidth, fontHeight);
                    g.DrawString(headerInfo, this.font, this.brush, new Point(0, (int)topmargin));
                    stPoint.Y += fontHeight;
                }

                SolidBrush whiteBrush = new SolidBrush(Color.White);
                SolidBrush blackBrush = new SolidBrush(Color.Black);

                // Classifies the current text colour as near black (every channel below 51) or
                // near white (every channel above 200), so that it can be swapped for contrast on
                // swatches with a similar tone.
                bool isDarkTextColor = (this.brush.Color.R < 51 && this.brush.Color.G < 51 && this.brush.Color.B < 51);
                bool isLightTextColor = (this.brush.Color.R > 200 && this.brush.Color.G > 200 && this.brush.Color.B > 200);

                for (int i = legendColor.Entries.Count - 1; i >= 0; i--)
                {
                    Color legendColorKey = legendColor.Entries[i].Color;
                    // Key is a string, as DrawLegendImage assigns it directly to one, so the 0.##
                    // numeric format passes it through unchanged.
                    string legendKey = string.Format("{0:0.##}", legendColor.Entries[i].Key);

                    SolidBrush rbrush = new SolidBrush(legendColorKey);
                    Rectangle rect = new Rectangle(stPoint.X, stPoint.Y, MaxWidth, fontHeight);

                    g.FillRoundedRectangle(rbrush, rect, 5);

                    double txtX = stPoint.X + leftmargin + (textOutside ? MaxWidth : 0);
                    double txtY = (int)(stPoint.Y + topmargin);

                    // Only labels drawn inside the swatch are recoloured. Light text on a swatch
                    // whose channel sum is over 500 becomes black, dark text on one under 155
                    // becomes white, and every other label keeps the instance brush.
                    if (!textOutside & isLightTextColor && legendColorKey.R + legendColorKey.G + legendColorKey.B > 500)
                    {
                        g.DrawString(legendKey, this.font, blackBrush, new Point((int)txtX, (int)txtY));
                    }
                    else if (!textOutside & isDarkTextColor && legendColorKey.R + legendColorKey.G + legendColorKey.B < 155)
                    {
                        g.DrawString(legendKey, this.font, whiteBrush, new Point((int)txtX, (int)txtY));
                    }
                    else
                    {
                        g.DrawString(legendKey, this.font, this.brush, new Point((int)txtX, (int)txtY));
                    }
                    stPoint.Y += fontHeight + margin * 2;
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex.Message);
            }

            return legend;
        }

        /// <summary>
        /// Draws a horizontal row of rounded swatches, in entry order left to right, on an opaque
        /// white canvas, with optional header text above and footer text below. The requested
        /// height grows by 20% for each of the header and footer; for example, 100 with both
        /// becomes 140. Missing entries give the blank canvas, and layout failures such as a zero
        /// entry count are logged and give back what was drawn.
        /// </summary>
        public Bitmap DrawHorizontalLegend(LegendColor legendColor, string headerInfo, string footerInfo, int width, int height, int topMargin, int leftMargin, bool fillWidth = false)
        {
            bool showHeader = !string.IsNullOrWhiteSpace(headerInfo);
            bool showFooter = !string.IsNullOrWhiteSpace(footerInfo);

            height = (int)(height * (1 + (showHeader ? .2 : 0) + (showFooter ? .2 : 0)));

            int[] data = new int[width * height];
            this.ClearData(data, Color.White);
            Bitmap legend = this.CreateImage(data, width, height, true);

            if (legendColor?.Entries == null)
            {
                return legend;
            }
            try
            {
                int counter = legendColor.Entries.Count;
                int headingHeight = (int)(height * .2);
                int blockHeight = height - (topMargin * 2);
                // Each block takes an equal share of the width minus side margins. Unless
                // fillWidth is set, it is capped at the available height so that blocks stay
                // square or narrower.
                int blockWidth = width / counter - (leftMargin * 2);

                if (!fillWidth)
                {
                    blockWidth = Math.Min(blockWidth, blockHeight);
                }

                // Header and footer each take 20% of the enlarged height away from the blocks.
                blockHeight = blockHeight - (showHeader ? headingHeight : 0) - (showFooter ? headingHeight : 0);

                // A block taller than it is wide is cut to a square, and half the removed height
                // is added to the top margin to keep the row centred. For example, a 120 by 80
                // block becomes 80 by 80 and moves 20 pixels down.
                if (blockHeight > blockWidth)
                {
                    int ofst = blockHeight - blockWidth;
                    blockHeight = blockWidth;
                    topMargin = topMargin + (ofst / 2);
                }

                double leftMarginOffset = (double)leftMargin;
                // Labels sit five pixels above the block's vertical middle and leftMargin pixels
                // in from its left edge.
                double topMarginOffset = (double)((blockHeight / 2) - 5);
                Graphics g = Graphics.FromImage(legend);
                Point stPoint = new Point(leftMargin, topMargin);

                Color fontClr = Color.FromArgb(legendColor.LegendKeyTextColour);
                SolidBrush textbrush = new SolidBrush(fontClr);

                if (showHeader)
                {
                    Pen pen = new Pen(fontClr, 5);
                    int hY = stPoint.Y;
                    g.DrawString(headerInfo, this.font, textbrush, new Point((int)leftMarginOffset, hY));
                    stPoint.Y += headingHeight;
                }

                SolidBrush whiteBrush = new SolidBrush(Color.White);
                SolidBrush blackBrush = new SolidBrush(Color.Black);

                bool isDarkTextColor = (fontClr.R < 51 && fontClr.G < 51 && fontClr.B < 51);
                bool isLightTextColor = (fontClr.R > 200 && fontClr.G > 200 && fontClr.B > 200);

                for (int i = 0; i < legendColor.Entries.Count; i++)
                {
                    Color legendColorKey = legendColor.Entries[i].Color;
                    string legendKey = string.Format("{0:0.##}", legendColor.Entries[i].Key);

                    SolidBrush rbrush = new SolidBrush(legendColorKey);
                    Rectangle rect = new Rectangle(stPoint.X, stPoint.Y, blockWidth, blockHeight);

                    g.FillRoundedRectangle(rbrush, rect, 5);

                    double txtX = stPoint.X + leftMarginOffset;
                    double txtY = (int)(stPoint.Y + topMarginOffset);

                    // The same contrast swap as in the vertical legend, applied to every block,
                    // because here the label is always inside the swatch.
                    if (isLightTextColor && legendColorKey.R + legendColorKey.G + legendColorKey.B > 500)
                    {
                        g.DrawString(legendKey, this.font, blackBrush, new Point((int)txtX, (int)txtY));
                    }
                    else if (isDarkTextColor && legendColorKey.R + legendColorKey.G + legendColorKey.B < 155)
                    {
                        g.DrawString(legendKey, this.font, whiteBrush, new Point((int)txtX, (int)txtY));
                    }
                    else
                    {
                        g.DrawString(legendKey, this.font, textbrush, new Point((int)txtX, (int)txtY));
                    }
                    stPoint.X += blockWidth + (leftMargin * 2);
                }

                if (showFooter)
                {
                    Pen pen = new Pen(fontClr, 5);
                    // The footer goes one top margin below the bottom edge of the blocks.
                    int hX = stPoint.Y + blockHeight + topMargin;
                    g.DrawString(footerInfo, this.font, textbrush, new Point((int)leftMarginOffset, hX));
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex.Message);
            }

            return legend;
        }

        /// <summary>
        /// Draws a legend whose dimensions scale with factorHghtRes truncated to an int. With the
        /// default of 3, the padding is 30, each band is 36 high, and bands are spaced 72 apart. A
        /// null legend or one without entries gives a transparent canvas of the instance size.
        /// </summary>
        public Bitmap DrawLegendImage(LegendColor legendColor, float factorHghtRes = 3f, bool textOutside = true)
        {
            if (legendColor == null || legendColor.Entries.HasNoElement())
            {
                return this.CreateImage(new int[this.Width * Height], this.Width, this.Height, true);
            }

            int fontHieghtWidth = 0;

            int lpad = 10 * (int)factorHghtRes;
            int tpad = 10 * (int)factorHghtRes;
            int rectLength = 12 * (int)factorHghtRes;
            // The height reserves one double-height row per entry plus one extra. For example,
            // five entries at factor 3 give 2 times 36 times 6 = 432, and a title adds 36 + font
            // size + 30.
            int height = 2 * rectLength * (legendColor.Entries.Count + 1);
            if (!string.IsNullOrWhiteSpace(legendColor.LegendTitle))
            {
                height += rectLength + (int)font.Size + lpad;
            }
            if (textOutside)
            {
                // The label column is measured only when text is drawn outside the bands.
                // Otherwise labels overlap the bands and need no extra width.
                fontHieghtWidth = GetMaxPixelWidth(legendColor.Entries.Select(e => e.Key).ToList(), font);
            }
            int width = 8 * rectLength;
            int wdth = width + fontHieghtWidth + tpad;

            int[] data = new int[wdth * height];
            Bitmap legend = this.CreateImage(data, wdth, height, true);

            try
            {
                double fix = 0;
                // Shifts labels down within each row: about a third of the padding for Center (9.9
                // at padding 30), the full padding for Bottom, and none otherwise.
                if (legendColor.LegendKeyVerticalAlign == VerticalAlignStyle.Center)
                {
                    fix = tpad * .33;
                }
                else if (legendColor.LegendKeyVerticalAlign == VerticalAlignStyle.Bottom)
                {
                    fix = tpad;
                }

                Point stPoint = new Point(lpad, tpad);
                Graphics g = Graphics.FromImage(legend);

                if (!string.IsNullOrWhiteSpace(legendColor.LegendTitle))
                {
                    g.DrawString(legendColor.LegendTitle, font, brush, new Point(stPoint.X, stPoint.Y));
                    stPoint.Y += rectLength + (int)font.Size + lpad;
                }

                if (legendColor.Entries.HasElement())
                {
                    // Entries are drawn from the last to the first, so the highest index appears
                    // at the top.
                    for (int i = legendColor.Entries.Count - 1; i >= 0; i--)
                    {
                        string legendKey = legendColor.Entries[i].Key;
                        // The band outline is drawn with a pen as thick as the band's height,
                        // which makes it a filled block of about twice that height centred on the
                        // rectangle.
                        Pen pen = new Pen(Color.FromArgb(legendColor.Entries[i].ArgbColor), rectLength);
                        g.DrawRectangle(pen, stPoint.X, stPoint.Y, width, rectLength);

                        double txtX = stPoint.X + lpad + (textOutside ? width : 0);
                        double txtY = (int)(stPoint.Y + fix);

                        g.DrawString(legendKey, this.font, this.brush, new Point((int)txtX, (int)txtY));
                        stPoint.Y += 2 * rectLength;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex.Message);
            }

            return legend;
        }

        /// <summary>
        /// Fills the header area with a vertical gradient through the given colours at equal
        /// spacing, then optionally writes the header text and value labels from maxfactor at the
        /// top down to minfactor. LoadHeader must have run, because the canvas size comes from
        /// HeaderSize. At least two colours are needed, because the per-band height divides by the
        /// colour count minus one. textInterval must be at least 1 for the label loop to advance.
        /// </summary>
        public Bitmap DrawHeaderGradientColourBands(Color[] legendColors, string headerInfo, double minfactor, double maxfactor, float fontsize, bool drawText = true, int textInterval = 1, double textMultiplier = 1, int fontColor = -16777216)
        {
            int[] data = new int[this.HeaderSize.Width * this.HeaderSize.Height];
            Bitmap headerImage = this.CreateImage(data, this.HeaderSize.Width, this.HeaderSize.Height, true);

            int x = 10;
            int headerHeight = (int)this.font.Size;

            bool isDarkTextColor = (this.brush.Color.R < 51 && this.brush.Color.B < 51 && this.brush.Color.B < 51);
            SolidBrush textbrush = new SolidBrush(Color.White);

            using (Graphics g = Graphics.FromImage(headerImage))
            {
                g.Clear(Color.White);

                // When text is drawn, three font sizes are reserved below the gradient for the
                // header line.
                int headerOffset = drawText && !string.IsNullOrWhiteSpace(headerInfo) ? (int)(3.0f * this.font.Size) : 0;
                Point stPoint = new Point(x, 0);

                if (legendColors != null)
                {
                    // Stops are equally spaced, so five colours give positions 0, 0.25, 0.5, 0.75
                    // and 1. GDI+ requires the first position to be 0 and the last to be 1, and
                    // this spacing ensures both.
                    double fractionRatio = 1.0 / (legendColors.Length - 1);
                    double factorRange = (maxfactor - minfactor) * fractionRatio;

                    Point startPoint = new Point(0, 0);
                    Size gradientSize = new Size(this.HeaderSize.Width, this.HeaderSize.Height - headerOffset);

                    int nlegendBlocks = legendColors.Length;
                    int nheight = gradientSize.Height / (nlegendBlocks - 1);

                    List<float> gradientLocationList = new List<float>();

                    for (int i = 0; i < legendColors.Length; i++)
                    {
                        gradientLocationList.Add((float)fractionRatio * i);
                    }

                    Rectangle LinearGradientBrushSurface = new Rectangle(startPoint, gradientSize);
                    // The red and blue endpoints only set up the brush. Assigning
                    // InterpolationColors replaces them with the supplied blend.
                    using (LinearGradientBrush bgBrush = new LinearGradientBrush(LinearGradientBrushSurface, Color.Red, Color.Blue, LinearGradientMode.Vertical))
                    {
                        ColorBlend cblend = new ColorBlend();
                        cblend.Positions = gradientLocationList.ToArray();
                        cblend.Colors = legendColors;
                        bgBrush.InterpolationColors = cblend;

                        g.FillRectangle(bgBrush, LinearGradientBrushSurface);
                    }

                    headerImage.RotateFlip(RotateFlipType.Rotate180FlipX);

                    if (drawText)
                    {
                        g.DrawString(headerInfo, this.font, this.brush, stPoint);

                        // An interval that would skip every label but the first falls back to
                        // labelling every band.
                        if (textInterval >= legendColors.Length - 1)
                        {
                            textInterval = 1;
                        }

                        int blockCounter = 0;
                        for (int i = legendColors.Length - 1; i >= 0; i = i - textInterval)
                        {
                            // The first label uses maxfactor exactly, and the rest interpolate
                            // linearly. For example, min 0, max 100 and five colours give a step
                            // of 25 and labels 100, 75, 50, 25 and 0, each then multiplied by
                            // textMultiplier.
                            double factor = i == legendColors.Length - 1 ? maxfactor : minfactor + factorRange * i;
                            factor = factor * textMultiplier;
                            int y = blockCounter * nheight;

                            // The bottom label is raised by two font heights so that it stays
                            // inside the canvas instead of starting at the bottom edge.
                            if (i == 0)
                            {
                                y = y - (headerHeight * 2);
                            }

                            string text = string.Format("{0:0.##}", factor);
                            g.DrawString(text, this.font, this.brush, new Point(x, startPoint.Y + headerOffset + y));
                            blockCounter = blockCounter + textInterval;
                        }
                    }
                }
            }
            return headerImage;
        }

        /// <summary>
        /// Fills the two-box header template: the drawing and window references on the left, and
        /// the calculation type plus two info lines on the right, all positioned on an 800 by 640
        /// reference grid and scaled to the instance size. Unlike the two-line overload, it always
        /// applies the final flip. LoadHeader must have run, and calcType must not be null.
        /// </summary>
        public Bitmap DrawHeader(string modelName, string id, string line1, string line2, string calcType)
        {
            Bitmap headerImage = this.CreateImage(headerData, this.HeaderSize.Width, this.HeaderSize.Height, true);

            //vertical ratio,horizontal ratio
            double rYVal = Height / 640.0;
            double rXVal = Width / 800.0;

            int fontSize = (int)(10 * rYVal);
            Graphics g = Graphics.FromImage(headerImage);
            g.DrawString(string.Format("Drawing Ref: {0}", modelName), new Font("Arial", fontSize, FontStyle.Bold), SystemBrushes.WindowText,
                         new Point((int)(10 * rXVal), (int)(15 * rYVal)));

            g.DrawString(string.Format("Window Ref: {0}", id), new Font("Arial", fontSize, FontStyle.Bold), SystemBrushes.WindowText,
                         new Point((int)(10 * rXVal), (int)(30 * rYVal)));

            // A calculation type such as "SE#3" is split so that "3" goes on the lower row and
            // "SE" on the upper one. With more than one '#', only the text after the last '#' is
            // kept.
            if (calcType.StartsWith("SE#"))
            {
                string seIndex = calcType.Split('#').Last();
                g.DrawString(string.Format("{0}", seIndex), new Font("Arial", fontSize, FontStyle.Bold), SystemBrushes.WindowText,
                             new Point((int)(560 * rXVal), (int)(30 * rYVal)));

                calcType = "SE";
            }

            g.DrawString(string.Format("{0}", calcType), new Font("Arial", fontSize, FontStyle.Bold), SystemBrushes.WindowText,
                         new Point((int)(560 * rXVal), (int)(15 * rYVal)));

            g.DrawString(line1, new Font("Arial", fontSize, FontStyle.Regular), SystemBrushes.WindowText,
                         new Point((int)(630 * rXVal), (int)(15 * rYVal)));

            g.DrawString(line2, new Font("Arial", fontSize, FontStyle.Regular), SystemBrushes.WindowText,
                         new Point((int)(630 * rXVal), (int)(30 * rYVal)));

            //rotate bitmap along X axis
            headerImage.RotateFlip(RotateFlipType.Rotate180FlipX);
            return headerImage;
        }

        /// <summary>
        /// Builds the sunlight header: references on the left, a location block with coordinates,
        /// and a small table of existing and proposed annual and winter values. The location and
        /// table labels use fixed 7 pt and 8 pt fonts, so only their positions scale with the
        /// instance size. LoadHeader must have run first.
        /// </summary>
        public Bitmap DrawSunlightHeader(string modelName, string winRef, string calcType, string location, double latitude, double longitude,
                                            double exAnnual, double exWinter, double proAnnual, double proWinter,
                                            double exUniq, double prUniq)
        {
            Bitmap headerImage = this.CreateImage(headerData, this.HeaderSize.Width, this.HeaderSize.Height, true);

            //rHeight,rWidth
            double rYVal = Height / 640.0;
            double rXVal = Width / 800.0;

            int fontSize = (int)(10 * rYVal);
            Graphics g = Graphics.FromImage(headerImage);
            g.DrawString(string.Format("Drawing Ref: {0}", modelName), new Font("Arial", fontSize, FontStyle.Bold), SystemBrushes.WindowText,
                         new Point((int)(10 * rXVal), (int)(15 * rYVal)));

            g.DrawString(string.Format("Window Ref: {0}", winRef), new Font("Arial", fontSize, FontStyle.Bold), SystemBrushes.WindowText,
                         new Point((int)(10 * rXVal), (int)(30 * rYVal)));

            // The N and E suffixes are fixed, so a southern latitude prints as, for example,
            // "-33.9 N". Latitude gets one decimal and longitude two.
            string suncoord = string.Format("{0:F1} N, {1:F2} E", latitude, longitude);

            g.DrawString("LOCATION", new Font("Arial", 8, FontStyle.Bold), SystemBrushes.WindowText,
                         new Point((int)(465 * rXVal), (int)(9 * rYVal)));

            g.DrawString(location, new Font("Arial", 7, FontStyle.Regular), SystemBrushes.WindowText,
                         new Point((int)(465 * rXVal), (int)(25 * rYVal)));
            g.DrawString(suncoord, new Font("Arial", 7, FontStyle.Regular), SystemBrushes.WindowText,
                         new Point((int)(465 * rXVal), (int)(37 * rYVal)));

            g.DrawString(string.Format("{0}", calcType), new Font("Arial", fontSize, FontStyle.Bold), SystemBrushes.WindowText,
                         new Point((int)(560 * rXVal), (int)(9 * rYVal)));

            g.DrawString("Annual", new Font("Arial", 8, FontStyle.Bold), SystemBrushes.WindowText,
                         new Point((int)(630 * rXVal), (int)(9 * rYVal)));

            g.DrawString("Winter", new Font("Arial", 8, FontStyle.Bold), SystemBrushes.WindowText,
                         new Point((int)(720 * rXVal), (int)(9 * rYVal)));

            g.DrawString("Ex", new Font("Arial", 8, FontStyle.Bold), SystemBrushes.WindowText,
                         new Point((int)(620 * rXVal), (int)(25 * rYVal)));

            g.DrawString("Pr", new Font("Arial", 8, FontStyle.Bold), SystemBrushes.WindowText,
                         new Point((int)(620 * rXVal), (int)(37 * rYVal)));

            // A negative count suppresses the "(n uniq.)" suffix, and a negative value prints
            // "N/R". For example, an annual value of 3.456 with 2 unique gives "3.46 (2 uniq.)".
            string extext = exUniq < 0 ? "" : string.Format(" ({0:0.##} uniq.)", exUniq);
            string prtext = prUniq < 0 ? "" : string.Format(" ({0:0.##} uniq.)", prUniq);

            g.DrawString(exAnnual < 0 ? "N/R" : string.Format("{0:0.##}{1}", exAnnual,extext), new Font("Arial", 8, FontStyle.Bold), SystemBrushes.WindowText,
                         new Point((int)(635 * rXVal), (int)(25 * rYVal)));

            g.DrawString(exWinter < 0 ? "N/R" : string.Format("{0:0.##}", exWinter), new Font("Arial", 8, FontStyle.Bold), SystemBrushes.WindowText,
                         new Point((int)(735 * rXVal), (int)(25 * rYVal)));

            g.DrawString(proAnnual < 0 ? "N/R" : string.Format("{0:0.##}{1}", proAnnual, prtext), new Font("Arial", 8, FontStyle.Bold), SystemBrushes.WindowText,
                         new Point((int)(635 * rXVal), (int)(37 * rYVal)));
            g.DrawString(proWinter < 0 ? "N/R" : string.Format("{0:0.##}", proWinter), new Font("Arial", 8, FontStyle.Bold), SystemBrushes.WindowText,
                         new Point((int)(735 * rXVal), (int)(37 * rYVal)));

            //rotate bitmap along X axis
            headerImage.RotateFlip(RotateFlipType.Rotate180FlipX);

            return headerImage;
        }

        /// <summary>
        /// Builds the sunpath header: references on the left, a location block and a fixed
        /// three-line date key at scaled positions. LoadHeader must have run first.
        /// </summary>
        public Bitmap DrawSunpathHeader(string modelName, string id, string location, double latitude, double longitude)
        {
            Bitmap headerImage = this.CreateImage(headerData, this.HeaderSize.Width, this.HeaderSize.Height, true);

            //vertical and horizontal ratios
            double rYVal = Height / 640.0;
            double rXVal = Width / 800.0;

            int fontSize = (int)(10 * rYVal);
            Graphics g = Graphics.FromImage(headerImage);

            g.DrawString(string.Format("Window Ref: {0}", id), new Font("Arial", fontSize, FontStyle.Bold), SystemBrushes.WindowText,
                         new Point((int)(10 * rXVal), (int)(30 * rYVal)));

            g.DrawString(string.Format("Drawing Ref: {0}", modelName), new Font("Arial", fontSize, FontStyle.Bold), SystemBrushes.WindowText,
                         new Point((int)(10 * rXVal), (int)(15 * rYVal)));

            string slat = string.Format("{0:F1} N", latitude);
            string slon = string.Format("{0:F2} E", longitude);

            g.DrawString("LOCATION", new Font("Arial", 7, FontStyle.Bold), SystemBrushes.WindowText,
                        new Point((int)(570 * rXVal), (int)(9 * rYVal)));


            g.DrawString(location, new Font("Arial", 6, FontStyle.Regular), SystemBrushes.WindowText,
                         new Point((int)(570 * rXVal), (int)(22 * rYVal)));

            g.DrawString(slat, new Font("Arial", 6, FontStyle.Regular), SystemBrushes.WindowText,
                         new Point((int)(570 * rXVal), (int)(32 * rYVal)));

            g.DrawString(slon, new Font("Arial", 6, FontStyle.Regular), SystemBrushes.WindowText,
                         new Point((int)(570 * rXVal), (int)(42 * rYVal)));


            g.DrawString("SUNPATH", new Font("Arial", 7, FontStyle.Bold), SystemBrushes.WindowText,
                         new Point((int)(660 * rXVal), (int)(9 * rYVal)));

            g.DrawString("June 21st (Summer Solstice)", new Font("Arial", 6, FontStyle.Bold), SystemBrushes.WindowText,
                         new Point((int)(660 * rXVal), (int)(22 * rYVal)));

            g.DrawString("March 21st (Spring Equinox)", new Font("Arial", 6, FontStyle.Bold), SystemBrushes.WindowText,
                         new Point((int)(660 * rXVal), (int)(32 * rYVal)));

            g.DrawString("Dec. 21st (Winter Solstice)", new Font("Arial", 6, FontStyle.Bold), SystemBrushes.WindowText,
                         new Point((int)(660 * rXVal), (int)(42 * rYVal)));

            //rotate bitmap along X axis
            headerImage.RotateFlip(RotateFlipType.Rotate180FlipX);

            return headerImage;
        }

        /// <summary>
        /// Converts an off-axis angle va into a circle radius in pixels. For the equisolid case,
        /// sin(acos(sqrt(cos va))) equals sqrt(1 - cos va), and the caller's scale of 1/sqrt(1 -
        /// cos fov) makes the radius w times sqrt(1 - cos va) over sqrt(1 - cos fov). For example,
        /// va 60° and fov 90° on w 500 give about 353.6, and va equal to fov gives exactly w. The
        /// other case is linear: 30° of a 90° field on 500 pixels gives 166.7. Angles over 90° make
        /// sqrt(cos va) NaN.
        /// </summary>
        private float GetRadiusForFov(double va, double fov, bool isEquiSolidangle, double scale, int w)
        {
            double phi = Math.Acos(Math.Sqrt(Math.Cos(va)));
            double va_frac_fov = va / fov;
            // The azimuth is fixed at zero, so the vector lies along X and its length is just the
            // radius.
            double the = 0;

            LightVector nprime = isEquiSolidangle ?
                    new LightVector(
                    Math.Sin(phi) * Math.Cos(the),
                    Math.Sin(phi) * Math.Sin(the),
                    0) :
                    new LightVector(
                    va_frac_fov * Math.Cos(the),
                    va_frac_fov * Math.Sin(the),
                    0);

            nprime *= scale * w;

            return (float)nprime.Length();
        }
        /// <summary>
        /// Draws concentric angle circles every DegreeInterval degrees out to the camera's field of
        /// view, centred at (halfWidth, halfWidth), with optional degree labels, a red 3° circle, a
        /// 30° cutoff and a 5° visor line, on a transparent canvas of the camera size. Fisheye
        /// cameras use the equisolid radius mapping; all others are linear.
        /// </summary>
        public Bitmap DrawSphericalAltitudes(Camera cam, ImageDetails imageDetails)
        {
            bool isEquiSolidangle = cam.CameraType == Helper.CameraType.Fisheye;
            double fov = Helper.ToRadian(cam.HorizontalFoV);
            double lensScale = isEquiSolidangle ? 1.0 / Math.Sqrt(1.0 - Math.Cos(fov)) : 1.0;
            double step = Helper.ToRadian(1);
            double tol = imageDetails.DegreeInterval * step;

            int halfWidth = cam.Width / 2;
            // Label offsets use a linear scale of pixels per degree, independent of the lens
            // mapping. Labels therefore follow the circles exactly only for the linear lens.
            double degreeTextScale = halfWidth / cam.HorizontalFoV;

            double outside30 = Helper.ToRadian(30);

            float fnt = cam.Width >= 1000 ? 24.0f : imageDetails.TextFormat.FontSize;
            Font font = new Font(imageDetails.TextFormat.FontName, fnt, FontStyle.Bold);
            SolidBrush brush = new SolidBrush(Color.Orange);

            Bitmap bmp = new Bitmap(cam.Width, cam.Height);

            List<string> degreeTextLocations = new List<string> { "Up", "Down", "Left", "Right" };
            // An unrecognised location string gives an IndexOf result of -1, which Math.Max turns
            // into 0, so labels default to above the centre.
            int degreeTextLocationIndex = Math.Max(0, degreeTextLocations.IndexOf(imageDetails.DegreeTextLocation));

            Action<double, Graphics, Pen> DrawCircle = (va, g, pen) =>
            {
                double degree = Helper.ToDegree(va);
                // With the 30° option, circles beyond 30° are skipped entirely, both the ring and
                // its label.
                if (imageDetails.IgnoreGlareOutSide30Degrees && degree > 30)
                {
                    return;
                }

                float R = GetRadiusForFov(va, fov, isEquiSolidangle, lensScale, halfWidth);
                g.DrawEllipse(pen, halfWidth - R, halfWidth - R, 2 * R, 2 * R);

                if (imageDetails.ShowDegreeTexts)
                {
                    int x, y;
                    if (degreeTextLocationIndex == 0) //Up
                    {
                        x = halfWidth - 20;
                        y = halfWidth - (int)(degreeTextScale * degree);
                    }
                    else if (degreeTextLocationIndex == 1) //Down
                    {
                        x = halfWidth - 20;
                        y = halfWidth - 20 + (int)(degreeTextScale * degree);
                    }
                    else if (degreeTextLocationIndex == 2) //Left
                    {
                        x = halfWidth - (int)(degreeTextScale * degree);
                        y = halfWidth - 20;
                    }
                    else //Right
                    {
                        x = halfWidth - 20 + (int)(degreeTextScale * degree);
                        y = halfWidth - 20;
                    }

                    g.DrawString(string.Format("{0:F0}°", degree), font, brush, x, y);
                }
            };
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.SmoothingMode = SmoothingMode.HighQuality;

                if (imageDetails.ShowThreeDegreeLine)
                {
                    DrawCircle(3 * step, g, Pens.Red);
                }

                bool isDrawn = false;
                // The angle is accumulated by repeated addition, so the 30° check uses
                // Entity.IsEqual instead of exact equality. If no step lands on 30°, the circle is
                // drawn after the loop.
                for (double va = tol; va <= fov; va += tol)
                {
                    DrawCircle(va, g, Pens.Black);
                    if (Entity.IsEqual(va, outside30))
                    {
                        isDrawn = true;
                    }
                }
                if (imageDetails.IgnoreGlareOutSide30Degrees && !isDrawn)
                {
                    DrawCircle(outside30, g, Pens.Black);
                }
                // When the field of view is not a multiple of the interval, the loop stops short
                // of the edge. For example, 85° with a 10° step ends at 80°, so the boundary
                // circle is added here.
                if (cam.HorizontalFoV % imageDetails.DegreeInterval != 0)
                {
                    DrawCircle(fov, g, Pens.Black);
                }

                g.DrawLine(Pens.Black, 0, halfWidth, cam.Width, halfWidth);
                g.DrawLine(Pens.Black, halfWidth, 0, halfWidth, cam.Height);

                if (imageDetails.ShowFiveDegreeVisorLine)
                {
                    float R = GetRadiusForFov(5 * step, fov, isEquiSolidangle, lensScale, halfWidth);

                    // The visor line is horizontal, at the 5° radius above the centre row.
                    g.DrawLine(Pens.Black, 0, halfWidth - R, cam.Width, halfWidth - R);

                    if (imageDetails.ShowDegreeTexts)
                    {
                        g.DrawString("5° Visor Line", font, brush, 5, halfWidth - R - 5);
                    }
                }
            }
            return bmp;
        }

        /// <summary>
        /// Draws image2 over image1 in place at the origin, with its alpha scaled by the given 0 to
        /// 255 value (128 gives about 0.502 opacity). The colour matrix multiplies only the alpha
        /// channel. The method returns image1 itself and disposes image2, so callers must not use
        /// the overlay afterwards; on failure it logs and returns null.
        /// </summary>
        public Bitmap Merge(Bitmap image1, Bitmap image2, float alpha)
        {
            try
            {
                float newAlpha = (float)alpha / 255;

                Bitmap source = image1;
                using (Bitmap overlay = image2)
                {
                    // create a color matrix object  
                    ColorMatrix matrix = new ColorMatrix(new float[][]
                    {
                        new float[] {1, 0, 0, 0,     0},
                        new float[] {0, 1, 0, 0,     0},
                        new float[] {0, 0, 1, 0,     0},
                        new float[] {0, 0, 0, newAlpha, 0},
                        new float[] {0, 0, 0, 0,     1}
                    });

                    // create image attributes  
                    ImageAttributes attributes = new ImageAttributes();

                    // set the color(opacity) of the image  
                    attributes.SetColorMatrix(matrix);
                    using (Graphics g = Graphics.FromImage(source))
                    {
                        g.CompositingMode = CompositingMode.SourceOver;
                        g.CompositingQuality = CompositingQuality.HighSpeed;
                        g.DrawImage(image2, new Rectangle(0, 0, image2.Width, image2.Height), 0, 0, image2.Width, image2.Height, GraphicsUnit.Pixel, attributes);
                    }
                }

                return source;
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex.Message + ": " + ex.Source);
            }
            return null;
        }
        /// <summary>
        /// Draws image2 over image1 in place at the origin at its own opacity and returns image1.
        /// Neither bitmap is disposed.
        /// </summary>
        public Bitmap Merge2(Bitmap image1, Bitmap image2)
         {
            try
            {
                using (Graphics g = Graphics.FromImage(image1))
                {
                    g.CompositingMode = CompositingMode.SourceOver;
                    g.CompositingQuality = CompositingQuality.HighSpeed;
                    g.DrawImage(image2, new Rectangle(0, 0, image2.Width, image2.Height), 0, 0, image2.Width, image2.Height, GraphicsUnit.Pixel);
                }

                return image1;
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex.Message + ": " + ex.Source);
            }
            return null;
        }

        /// <summary>
        /// Draws image2 onto image1 in place at a corner chosen by headerAlignment, with a 0 to 255
        /// opacity. A negative alpha draws it unchanged. The method returns image1, and any failure
        /// is logged and gives null.
        /// </summary>
        public Bitmap MergeToCorner(Bitmap image1, Bitmap image2, float alpha, int headerAlignment = 0)
        {
            try
            {
                ImageAttributes attributes = new ImageAttributes();
                if (alpha >= 0)
                {
                    float newAlpha = (float)alpha / 255;

                    // create a color matrix object  
                    ColorMatrix matrix = new ColorMatrix(new float[][]
                    {
                        new float[] {1, 0, 0, 0,     0},
                        new float[] {0, 1, 0, 0,     0},
                        new float[] {0, 0, 1, 0,     0},
                        new float[] {0, 0, 0, newAlpha, 0},
                        new float[] {0, 0, 0, 0,     1}
                    });

                    // set the color(opacity) of the image  
                    attributes.SetColorMatrix(matrix);
                }


                int topLeftX = 0, topLeftY = 0;

                // Offsets push the overlay to the far edge of image1. For example, a 200 by 60
                // overlay on 800 by 640 is placed at (600, 0) for 1, (0, 580) for 2 and (600, 580)
                // for 3, and any other value keeps (0, 0). An overlay larger than the base gives
                // negative offsets, so part of it is drawn outside.
                if(headerAlignment == 1) //Right alignment
                {
                    topLeftX = image1.Width - image2.Width;
                }
                else if (headerAlignment == 2) //Top alignment
                {
                    topLeftY = image1.Height - image2.Height;
                }
                else if (headerAlignment == 3) //Top Right
                {
                    topLeftX = image1.Width - image2.Width;
                    topLeftY = image1.Height - image2.Height;
                }

                using (Graphics g = Graphics.FromImage(image1))
                {
                    g.CompositingMode = CompositingMode.SourceOver;
                    g.CompositingQuality = CompositingQuality.HighSpeed;
                    if (alpha >= 0)
                    {
                        g.DrawImage(image2, new Rectangle(topLeftX, topLeftY, image2.Width, image2.Height), 0, 0, image2.Width, image2.Height, GraphicsUnit.Pixel, attributes);
                    }
                    else
                    {
                        g.DrawImage(image2, new Rectangle(topLeftX, topLeftY, image2.Width, image2.Height), 0, 0, image2.Width, image2.Height, GraphicsUnit.Pixel);
                    }
                }

                return image1;
            }
            catch (Exception ex)
            {
                Helper.Logger.Log(ex.Message + ": " + ex.Source);
            }
            return null;
        }


        /// <summary>
        /// Returns a new bitmap filled with one colour, or null if creation fails, for example when
        /// the size is not positive.
        /// </summary>
        public static Bitmap CreateImage(Color c, int width, int height)
        {
            Bitmap bmp;
            try
            {
                bmp = new Bitmap(width, height);
                Rectangle rect = new Rectangle(0, 0, width, height);

                using (Graphics g = Graphics.FromImage(bmp))
                {
                    using (SolidBrush brush = new SolidBrush(c))
                    {
                        g.FillRectangle(brush, rect);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            return bmp;
        }

        /// <summary>
        /// Draws every list image at the top-left of a canvas sized from the first image, so later
        /// images cover earlier ones. The finally block disposes every input and clears its slot
        /// whether drawing succeeds or not, so the list must not be reused. An empty list fails on
        /// images[0], and the exception is passed on to the caller.
        /// </summary>
        public Bitmap Merge(List<Bitmap> images)
        {
            Bitmap tmpImage = null;
            try
            {
                tmpImage = new Bitmap(images[0].Width, images[0].Height);
                using (Graphics grp = Graphics.FromImage(tmpImage))
                {
                    int i = 0;
                    foreach (Bitmap item in images)
                    {
                        grp.DrawImage(item, new Rectangle(0, i, item.Width, item.Height));
                    }
                }
            }
            catch (Exception ex)
            {
                if (tmpImage != null)
                {
                    tmpImage.Dispose();
                    tmpImage = null;
                }
                throw ex;
            }
            finally
            {
                for (int i = 0; i < images.Count; i++)
                {
                    images[i].Dispose();
                    images[i] = null;
                }
            }

            return tmpImage;
        }

        public enum HeaderLocation
        {
            Top, Left, Bottom, Right
        }
        /// <summary>
        /// Stacks the images top-to-bottom or left-to-right in list order and, by default, flips
        /// the result vertically, so after the flip the first image lies at the bottom. The cross
        /// dimension comes from the last image; for example, 800 by 60 and 800 by 640 stacked
        /// vertically give 800 by 700. Every input is disposed in the finally block, and an empty
        /// list gives a 0 by 0 size, which makes the Bitmap constructor throw.
        /// </summary>
        public static Bitmap Combine(List<Bitmap> images, bool rotateFlipY = true, bool combineVertical = true)
        {
            Bitmap tmpImage = null;
            try
            {
                int width = 0;
                int height = 0;

                foreach (Bitmap item in images)
                {
                    if (combineVertical)
                    {
                        width = item.Width;
                        height += item.Height;
                    }
                    else
                    {
                        width += item.Width;
                        height = item.Height;
                    }
                }

                tmpImage = new Bitmap(width, height);

                using (Graphics grp = Graphics.FromImage(tmpImage))
                {
                    int i = 0;
                    foreach (Bitmap item in images)
                    {
                        if (combineVertical)
                        {
                            grp.DrawImage(item, new Rectangle(0, i, item.Width, item.Height));
                            i += item.Height;
                        }
                        else
                        {
                            grp.DrawImage(item, new Rectangle(i, 0, item.Width, item.Height));
                            i += item.Width;
                        }
                    }
                }

                if (rotateFlipY)
                {
                    tmpImage.RotateFlip(RotateFlipType.Rotate180FlipX);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                if (tmpImage != null)
                {
                    tmpImage.Dispose();
                    tmpImage = null;
                }
                throw ex;
            }
            finally
            {
                for (int i = 0; i < images.Count; i++)
                {
                    images[i].Dispose();
                    images[i] = null;
                }
            }

            return tmpImage;
        }

        /// <summary>
        /// Renders text as a path so that it can be outlined. With highlightText, the outline is
        /// drawn with a pen of the format colour, width FontSize/2 and round joins, and it is then
        /// filled black. Because the fill covers the inner half of the stroke, a halo of FontSize/4
        /// remains outside each glyph. Without highlightText, the text is filled in the format
        /// colour with no outline.
        /// </summary>
        public void DrawText(Bitmap bmp, int i, int j, string s, TextFormats txtfrmt, bool highlightText = true, bool centre = false)
        {
            using (Graphics g = Graphics.FromImage(bmp))
            {
                GraphicsPath p = new GraphicsPath();
                StringFormat m = new StringFormat();
                Brush whitebrush = new SolidBrush(highlightText ? Color.Black : Color.FromArgb(txtfrmt.ColorCode));
                Pen blacPen = null;
                FontFamily family = new FontFamily(txtfrmt.FontName);

                // Converts points to pixels for AddString, which expects an em size in world
                // units. For example, 12 pt at 96 DPI gives 16 pixels.
                float emSize = g.DpiY * txtfrmt.FontSize / 72;
                if (centre)
                {
                    // Centering measures the string with a Font at FontSize in points and moves
                    // the start point so that the measured box sits in the middle of the bitmap.
                    SizeF size = g.MeasureString(s, new Font(family, txtfrmt.FontSize));
                    i = (int)(0.5 * (bmp.Width - size.Width));
                    j = (int)(0.5 * (bmp.Height - size.Height));
                }

                p.AddString(s, family, (int)txtfrmt.FontStyle, emSize, new Point(i, j), m);

                g.SmoothingMode = SmoothingMode.HighQuality;
                if (highlightText)
                {
                    blacPen = new Pen(Color.FromArgb(txtfrmt.ColorCode), txtfrmt.FontSize / 2) { LineJoin = LineJoin.Round };
                    g.DrawPath(blacPen, p);
                }
                g.FillPath(whitebrush, p);

                p.Dispose();
                whitebrush.Dispose();
                if (blacPen != null)
                {
                    blacPen.Dispose();
                }
            }
        }
        #endregion Graphics
    }
}
