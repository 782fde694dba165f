// Stand-in for the Radiance lighting programs (rtrace, rfluxmtx, rcontrib, oconv, gendaymtx,
// epw2wea, dcglare, GenCumulativeSky and the image tools), an outside renderer that no registry
// here serves. It traces no rays: each program reads the arguments and files the project's code
// passes and writes what that code reads back, in its plainest form, as seen from a point with
// nothing around it under a uniform sky. programs/<name> runs this with the program name first;
// put programs/ on PATH (and RADIANCE_BIN=programs for the scripts with absolute paths).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace RadianceStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Radiance writes and reads numbers with "." whatever the machine's locale.
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            var a = args.Skip(1).ToList();
            switch (args.Length > 0 ? args[0] : "")
            {
                case "rtrace":
                    // One value per input ray (point and normal): the irradiance of an unobstructed
                    // uniform sky normalised to 100 on a horizontal plane.
                    ForEachRay(n => { var v = 100 * (1 + n) / 2; Console.WriteLine($"{v}\t{v}\t{v}\t"); });
                    break;
                case "rfluxmtx":
                    int i = a.IndexOf("-");
                    var sky = i >= 0 && i + 1 < a.Count && File.Exists(a[i + 1]) ? File.ReadAllText(a[i + 1]) : "";
                    var m = Regex.Match(sky, @"h=[+-]?r(\d+)");
                    Coefficients(m.Success ? int.Parse(m.Groups[1].Value) : 1);
                    break;
                case "rcontrib":
                    Coefficients(int.Parse(Value(a, "-e", "MF:1").Split(':')[1]));
                    break;
                case "gendaymtx":
                    SkyMatrix(int.Parse(Value(a, "-m", "1")), a.Contains("-d"), a.Last());
                    break;
                case "epw2wea":
                    EpwToWea(a[0], a[1]);
                    break;
                case "dcglare":
                    // dcglare -vf views -l limit DCdirect DCtotal skymatrix: the glare autonomy of each
                    // view, the share of the sky matrix's hours whose daylight glare probability stays
                    // under the limit. Nothing around the point is a glare source, so the probability
                    // is 5.87e-5 Ev + 0.16 of the eye illuminance Ev the total coefficients give.
                    var dc = Rows(a[a.Count - 2]).ToList();
                    var smx = Rows(a.Last()).SelectMany(t => t).ToList();
                    int hrs = smx.Count / (dc.Count > 0 ? dc[0].Length : 1);
                    var limit = double.Parse(Value(a, "-l", "1"));
                    foreach (var c in dc.Take(File.ReadAllLines(Value(a, "-vf", "")).Count(l => l.Trim().Length > 0)))
                        Console.WriteLine(Enumerable.Range(0, hrs).Count(h => 5.87e-5 * 179 * Enumerable.Range(0, c.Length).Sum(p =>
                            0.265 * c[p][0] * smx[p * hrs + h][0] + 0.67 * c[p][1] * smx[p * hrs + h][1] + 0.065 * c[p][2] * smx[p * hrs + h][2]) + 0.16 < limit) / (double)hrs);
                    break;
                case "cnt":
                    for (int k = 0; k < int.Parse(a[0]); k++) Console.WriteLine(k);
                    break;
                case "GenCumulativeSky":
                    // The cumulative sky of the 145 Tregenza patches (rows of 30, 30, 24, 24, 18, 12,
                    // 6 and the zenith): each carries the file's summed diffuse horizontal
                    // irradiance / pi, in kWh.
                    var total = File.ReadAllLines(a.Last()).Skip(8).Select(l => l.Split(',')).Where(t => t.Length > 15).Sum(t => double.Parse(t[15])) / 1000 / Math.PI;
                    int[] row = { 30, 30, 24, 24, 18, 12, 6 };
                    for (int r = 0; r < 7; r++)
                        Console.Write($"row{r}=select(\n" + string.Concat(Enumerable.Repeat($"{total},\n", row[r])) + "}\n");
                    Console.Write($"row7=0,{total}\n}}\n");
                    break;
                case "ra_bmp":
                    // A blank 1 x 1 picture (rpict here renders nothing).
                    var bmp = new byte[58];
                    new byte[] { 66, 77, 58, 0, 0, 0, 0, 0, 0, 0, 54, 0, 0, 0, 40, 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 1, 0, 24 }.CopyTo(bmp, 0);
                    using (var o = Console.OpenStandardOutput()) o.Write(bmp, 0, bmp.Length);
                    break;
                case "oconv":
                    Console.WriteLine("#?RADIANCE octree stand-in: " + string.Join(" ", a));
                    break;
                default:
                    // The image tools and the rest write nothing; a redirect leaves an empty file.
                    Console.Error.WriteLine(args.FirstOrDefault() + ": stand-in, no output");
                    break;
            }
            return 0;
        }

        private static string Value(List<string> a, string key, string fallback)
        {
            int i = a.IndexOf(key);
            return i >= 0 && i + 1 < a.Count ? a[i + 1] : fallback;
        }

        /// <summary>
        /// The RGB triplets of each data row of a matrix file (header, blank and letter-led lines
        /// skipped): a coefficient row per ray, or a sky matrix's hours one triplet a line.
        /// </summary>
        private static IEnumerable<double[][]> Rows(string file)
        {
            foreach (var line in File.ReadLines(file))
            {
                var v = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (v.Length < 3 || line.StartsWith("#") || char.IsLetter(line[0])) continue;
                yield return Enumerable.Range(0, v.Length / 3).Select(k => new[] { double.Parse(v[3 * k]), double.Parse(v[3 * k + 1]), double.Parse(v[3 * k + 2]) }).ToArray();
            }
        }

        /// <summary>Calls back with the normal's Z of each input line "x y z nx ny nz".</summary>
        private static void ForEachRay(Action<double> write)
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                var v = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (v.Length < 6) continue;
                var n = new[] { double.Parse(v[3]), double.Parse(v[4]), double.Parse(v[5]) };
                write(n[2] / Math.Sqrt(n[0] * n[0] + n[1] * n[1] + n[2] * n[2]));
            }
        }

        /// <summary>
        /// One row per ray of daylight coefficients for the ground patch (0) and the 144 s^2 + 1
        /// sky patches: each sky patch adds an equal share of the unobstructed view of the sky.
        /// </summary>
        private static void Coefficients(int subdiv)
        {
            int patches = 144 * subdiv * subdiv + 2;
            ForEachRay(n =>
            {
                var c = Math.PI * (1 + n) / 2 / (patches - 1);
                Console.WriteLine("0\t0\t0\t" + string.Concat(Enumerable.Repeat($"{c}\t{c}\t{c}\t", patches - 1)));
            });
        }

        /// <summary>
        /// A sky matrix (patches x hours): every sky patch of an hour carries the diffuse
        /// horizontal irradiance / pi of that hour (the direct normal irradiance with -d), the
        /// ground patch 0.
        /// </summary>
        private static void SkyMatrix(int subdiv, bool directOnly, string wea)
        {
            var hours = File.ReadAllLines(wea).Skip(6).Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(t => t.Length >= 5).Select(t => double.Parse(directOnly ? t[3] : t[4]) / Math.PI).ToList();
            int patches = 144 * subdiv * subdiv + 2;
            Console.Write($"#?RADIANCE\ngendaymtx stand-in\nNROWS={patches}\nNCOLS={hours.Count}\nNCOMP=3\nFORMAT=ascii\n\n");
            for (int p = 0; p < patches; p++)
            {
                foreach (var h in hours)
                {
                    var v = p == 0 ? 0 : h;
                    Console.Write($"{v} {v} {v}\n");
                }
                Console.Write("\n");
            }
        }

        /// <summary>Writes the weather file's location and hourly direct normal and diffuse horizontal irradiance.</summary>
        private static void EpwToWea(string epw, string wea)
        {
            var lines = File.ReadAllLines(epw);
            var loc = lines[0].Split(',');
            var wr = new List<string>
            {
                "place " + loc[1], "latitude " + loc[6], "longitude " + (-double.Parse(loc[7])),
                "time_zone " + (-double.Parse(loc[8]) * 15), "site_elevation " + loc[9], "weather_data_file_units 1",
            };
            foreach (var l in lines.Skip(8))
            {
                var t = l.Split(',');
                if (t.Length > 15) wr.Add($"{t[1]} {t[2]} {int.Parse(t[3]) - 0.5} {t[14]} {t[15]}");
            }
            File.WriteAllLines(wea, wr);
        }
    }
}
