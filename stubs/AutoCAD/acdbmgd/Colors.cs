// Stand-in for the AutoCAD host's colour types (Autodesk.AutoCAD.Colors in acdbmgd): true colours,
// the 256-entry AutoCAD colour index (computed from its hue/shade layout) and transparency.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod : byte { ByLayer = 192, ByBlock = 193, ByColor = 194, ByAci = 195, ByPen = 196, Foreground = 197, LayerOff = 198, LayerFrozen = 199, None = 200 }

    public sealed class Color
    {
        public ColorMethod ColorMethod { get; }
        public short ColorIndex { get; }
        public System.Drawing.Color ColorValue { get; }
        private Color(ColorMethod method, short index, System.Drawing.Color value) { ColorMethod = method; ColorIndex = index; ColorValue = value; }

        public byte Red => ColorValue.R;
        public byte Green => ColorValue.G;
        public byte Blue => ColorValue.B;
        public bool IsByLayer => ColorMethod == ColorMethod.ByLayer;
        public bool IsByBlock => ColorMethod == ColorMethod.ByBlock;
        public bool IsByAci => ColorMethod == ColorMethod.ByAci;
        public short PenIndex => ColorIndex;
        public string ColorNameForDisplay => IsByLayer ? "ByLayer" : IsByBlock ? "ByBlock" : IsByAci ? ColorIndex.ToString() : $"{Red},{Green},{Blue}";

        public static Color FromColorIndex(ColorMethod method, short index)
        {
            if (method == ColorMethod.ByLayer || index == 256) return new Color(ColorMethod.ByLayer, 256, AciToRgb(7));
            if (method == ColorMethod.ByBlock || index == 0) return new Color(ColorMethod.ByBlock, 0, AciToRgb(7));
            return new Color(ColorMethod.ByAci, index, AciToRgb(index));
        }

        public static Color FromRgb(byte r, byte g, byte b) => new Color(ColorMethod.ByColor, NearestAci(r, g, b), System.Drawing.Color.FromArgb(r, g, b));
        public static Color FromColor(System.Drawing.Color c) => FromRgb(c.R, c.G, c.B);

        public override bool Equals(object obj) => obj is Color c && c.ColorMethod == ColorMethod && c.ColorIndex == ColorIndex && c.ColorValue.ToArgb() == ColorValue.ToArgb();
        public override int GetHashCode() => ColorValue.ToArgb() ^ ColorIndex;
        public static bool operator ==(Color a, Color b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(Color a, Color b) => !(a == b);
        public override string ToString() => ColorNameForDisplay;

        /// <summary>
        /// The colour index layout: 1-7 primaries and white, 8-9 greys, 10-249 are 24 hues of 15°,
        /// each with five shades in a full and a half-saturated version, 250-255 a grey ramp.
        /// </summary>
        public static System.Drawing.Color AciToRgb(int i)
        {
            switch (i)
            {
                case 1: return System.Drawing.Color.FromArgb(255, 0, 0);
                case 2: return System.Drawing.Color.FromArgb(255, 255, 0);
                case 3: return System.Drawing.Color.FromArgb(0, 255, 0);
                case 4: return System.Drawing.Color.FromArgb(0, 255, 255);
                case 5: return System.Drawing.Color.FromArgb(0, 0, 255);
                case 6: return System.Drawing.Color.FromArgb(255, 0, 255);
                case 8: return System.Drawing.Color.FromArgb(128, 128, 128);
                case 9: return System.Drawing.Color.FromArgb(192, 192, 192);
            }
            if (i >= 10 && i <= 249)
            {
                int hue = (i - 10) / 10, s = (i - 10) % 10;
                double v = new[] { 1.0, 0.8, 0.6, 0.5, 0.3 }[s / 2];
                double h = hue * 15 / 60.0, x = 1 - Math.Abs(h % 2 - 1);
                double r = 0, g = 0, b = 0;
                switch ((int)h) { case 0: r = 1; g = x; break; case 1: r = x; g = 1; break; case 2: g = 1; b = x; break; case 3: g = x; b = 1; break; case 4: r = x; b = 1; break; default: r = 1; b = x; break; }
                if (s % 2 == 1) { r = (1 + r) / 2; g = (1 + g) / 2; b = (1 + b) / 2; }
                return System.Drawing.Color.FromArgb((int)(255 * r * v + 1e-9), (int)(255 * g * v + 1e-9), (int)(255 * b * v + 1e-9));
            }
            if (i >= 250 && i <= 255)
            {
                int gr = (int)(51 + (i - 250) * 40.8 + 1e-9);
                return System.Drawing.Color.FromArgb(gr, gr, gr);
            }
            return System.Drawing.Color.FromArgb(255, 255, 255);
        }

        private static short NearestAci(byte r, byte g, byte b)
        {
            short best = 7; int bd = int.MaxValue;
            for (short i = 1; i < 256; i++)
            {
                var c = AciToRgb(i);
                int d = (c.R - r) * (c.R - r) + (c.G - g) * (c.G - g) + (c.B - b) * (c.B - b);
                if (d < bd) { bd = d; best = i; }
            }
            return best;
        }
    }

    /// <summary>
    /// Has no members in this stub, unlike the host's EntityColor, which holds a colour method and
    /// value.
    /// </summary>
    public struct EntityColor
    {
    }

    public enum TransparencyMethod { ByLayer = 0, ByBlock = 1, ByAlpha = 2, ErrorValue = 3 }

    public struct Transparency
    {
        private readonly byte alpha;
        private readonly TransparencyMethod method;
        public Transparency(byte alpha) { this.alpha = alpha; method = TransparencyMethod.ByAlpha; }
        public byte Alpha => alpha;
        public bool IsByAlpha => method == TransparencyMethod.ByAlpha;
        public bool IsInvalid => method == TransparencyMethod.ErrorValue;
    }

    public class EntityColorCollection : List<EntityColor> { }
    public class TransparencyCollection : List<Transparency> { }
}
